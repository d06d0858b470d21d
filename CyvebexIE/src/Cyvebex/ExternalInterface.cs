using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Cyvebex
{
    /// <summary>
    /// A call made by a Flash movie through ExternalInterface.
    /// </summary>
    public class ExternalInterfaceCall
    {
        public string FunctionName = "";
        public object[] Arguments = new object[0];
    }

    public class ExternalInterfaceCallEventArgs : EventArgs
    {
        private ExternalInterfaceCall _functionCall;

        public ExternalInterfaceCallEventArgs(ExternalInterfaceCall functionCall)
        {
            _functionCall = functionCall;
        }

        public ExternalInterfaceCall FunctionCall
        {
            get { return _functionCall; }
        }
    }

    /// <summary>
    /// Reads and writes Flash's ExternalInterface XML:
    /// &lt;invoke name="f" returntype="xml"&gt;&lt;arguments&gt;...&lt;/arguments&gt;&lt;/invoke&gt;,
    /// values as &lt;string&gt;, &lt;number&gt;, &lt;true/&gt;, &lt;false/&gt;, &lt;null/&gt;, &lt;undefined/&gt;,
    /// &lt;array&gt; and &lt;object&gt; of &lt;property id="..."&gt;.
    /// </summary>
    public class ExternalInterfaceSerializer
    {
        public static ExternalInterfaceCall DecodeInvoke(string strXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(strXml);

            ExternalInterfaceCall call = new ExternalInterfaceCall();
            call.FunctionName = doc.DocumentElement.GetAttribute("name");

            ArrayList arguments = new ArrayList();
            XmlNode argumentsNode = doc.DocumentElement.SelectSingleNode("arguments");
            if (argumentsNode != null)
            {
                foreach (XmlNode node in argumentsNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                        arguments.Add(DecodeValue((XmlElement)node));
                }
            }
            call.Arguments = arguments.ToArray();
            return call;
        }

        private static object DecodeValue(XmlElement element)
        {
            switch (element.Name)
            {
                case "string":
                    return element.InnerText;
                case "number":
                    return Double.Parse(element.InnerText, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "array":
                    ArrayList array = new ArrayList();
                    foreach (XmlElement property in element.SelectNodes("property"))
                        array.Add(DecodeValue((XmlElement)property.FirstChild));
                    return array;
                case "object":
                    Hashtable table = new Hashtable();
                    foreach (XmlElement property in element.SelectNodes("property"))
                        table[property.GetAttribute("id")] = DecodeValue((XmlElement)property.FirstChild);
                    return table;
                default:
                    return null;
            }
        }

        public static string EncodeResult(object value)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            EncodeValue(writer, value);
            writer.Flush();
            writer.Close();
            return stringWriter.ToString();
        }

        private static void EncodeValue(XmlTextWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteElementString("null", null);
            }
            else if (value is string)
            {
                writer.WriteElementString("string", (string)value);
            }
            else if (value is bool)
            {
                writer.WriteElementString((bool)value ? "true" : "false", null);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartElement("object");
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WriteStartElement("property");
                    writer.WriteAttributeString("id", entry.Key.ToString());
                    EncodeValue(writer, entry.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            else if (value is ICollection)
            {
                writer.WriteStartElement("array");
                int i = 0;
                foreach (object item in (ICollection)value)
                {
                    writer.WriteStartElement("property");
                    writer.WriteAttributeString("id", (i++).ToString());
                    EncodeValue(writer, item);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteElementString("number", Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
