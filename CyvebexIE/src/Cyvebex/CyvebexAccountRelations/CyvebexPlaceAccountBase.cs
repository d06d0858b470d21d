using System.Collections;
using System.IO;
using System.Xml;

namespace Cyvebex
{
    public enum Provider
    {
        Aol, Yahoo, WindowsLive, Google, Flickr, MySpace, Hi5, Lastfm, YouTube, Twitter, LinkedIn, Facebook, Delicious, Digg, Zootoo, Amazon
    }

    /// <summary>
    /// An account of a place (provider) that the sidebar signs in to.
    /// </summary>
    public class CyvebexPlaceAccountBase
    {
        public Provider Provider;
        public string Action = "";
        public int Step = 0;
        public string Domain = "";
        public string NameLink = "";
        public ArrayList Cookies = new ArrayList();
        public string Account = "";
        public string Password = "";
        public int PlaceID = 0;
        public bool Authenticate = true;

        public static CyvebexPlaceAccountBase Create(Provider provider)
        {
            CyvebexPlaceAccountBase account;
            switch (provider)
            {
                case Provider.Google: account = new Google.CyvebexAccountGoogle(); break;
                case Provider.Hi5: account = new Hi5.CyvebexAccountHi5(); break;
                case Provider.Lastfm: account = new LastFm.CyvebexAccountLastFm(); break;
                case Provider.LinkedIn: account = new LinkedIn.CyvebexAccountLinkedIn(); break;
                case Provider.MySpace: account = new MySpace.CyvebexAccountMySpace(); break;
                default: account = new CyvebexPlaceAccountBase(); account.Provider = provider; break;
            }
            return account;
        }

        /// <summary>
        /// The sidebar's message telling whether this account signed in.
        /// </summary>
        public string SendMessageAuthentication()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Cyvebex");
            writer.WriteElementString("Command", "Authentication");
            writer.WriteElementString("provider", Provider.ToString().ToLower());
            writer.WriteElementString("placeid", PlaceID.ToString());
            writer.WriteElementString("account", Account);
            writer.WriteElementString("authenticate", Authenticate ? "true" : "false");
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();

            return stringWriter.ToString();
        }
    }
}

namespace Cyvebex.ContactsReader
{
    public class Utility
    {
        public const string Post = "POST";
        public const string UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
        public const string ContentTypeUrlEncoded = "application/x-www-form-urlencoded";
    }
}
