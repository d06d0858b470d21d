// Stand-in for Internet Explorer's MSHTML document object model (the mshtml interop), for running
// the add-in without IE. Pages are parsed with HtmlAgilityPack; click() and execScript are kept
// in Clicks and Scripts, and printed, so that a run can read them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLElement
    {
        string tagName { get; }
        string id { get; }
        string className { get; }
        string innerText { get; set; }
        string innerHTML { get; set; }
        IHTMLElement parentElement { get; }
        object document { get; }
        void click();
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface HTMLDocument
    {
        IHTMLElement body { get; }
        IHTMLElementCollection all { get; }
        IHTMLElementCollection getElementsByName(string v);
    }

    public interface IHTMLDocument2
    {
        string title { get; }
        string url { get; }
        IHTMLElement body { get; }
        FramesCollection frames { get; }
        IHTMLWindow2 parentWindow { get; }
    }

    public interface IHTMLWindow2
    {
        IHTMLWindow2 top { get; }
        IHTMLDocument2 document { get; }
        object execScript(string code, string language);
    }

    public interface FramesCollection
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    /// <summary>A page: parsed from a file path, a file: address or an http address on this machine; else empty.</summary>
    public class HTMLDocumentClass : HTMLDocument, IHTMLDocument2, IHTMLWindow2, FramesCollection
    {
        public static readonly List<string> Clicks = new List<string>();
        public static readonly List<string> Scripts = new List<string>();

        private readonly HtmlDocument _doc = new HtmlDocument();
        private readonly string _url;
        private readonly HTMLDocumentClass _top;
        private List<HTMLDocumentClass> _frames;

        public HTMLDocumentClass(string url) : this(url, null) { }

        private HTMLDocumentClass(string url, HTMLDocumentClass top)
        {
            _url = url ?? "";
            _top = top ?? this;
            _doc.LoadHtml(Load(_url));
        }

        static string Load(string url)
        {
            try
            {
                Uri uri;
                if (File.Exists(url)) return File.ReadAllText(url);
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return "";
                if (uri.IsFile) return File.ReadAllText(uri.LocalPath);
                if ((uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback)
                {
                    using (WebClient client = new WebClient()) return client.DownloadString(uri);
                }
            }
            catch (Exception) { }
            return "";
        }

        HtmlNode Root { get { return _doc.DocumentNode.SelectSingleNode("//html") ?? _doc.DocumentNode; } }

        public IHTMLElement body { get { HtmlNode n = _doc.DocumentNode.SelectSingleNode("//body"); return n == null ? new Element(this, Root) : new Element(this, n); } }
        public IHTMLElementCollection all { get { return new Collection(this, _doc.DocumentNode.Descendants()); } }
        public IHTMLElementCollection getElementsByName(string v)
        {
            List<HtmlNode> found = new List<HtmlNode>();
            foreach (HtmlNode n in _doc.DocumentNode.Descendants())
                if (n.GetAttributeValue("name", null) == v) found.Add(n);
            return new Collection(this, found);
        }
        public HtmlNode GetElementById(string id) { return _doc.GetElementbyId(id); }

        public string title { get { HtmlNode n = _doc.DocumentNode.SelectSingleNode("//title"); return n == null ? "" : WebUtility.HtmlDecode(n.InnerText); } }
        public string url { get { return _url; } }
        public FramesCollection frames { get { return this; } }
        public IHTMLWindow2 parentWindow { get { return this; } }
        public IHTMLWindow2 top { get { return _top; } }
        public IHTMLDocument2 document { get { return this; } }
        public object execScript(string code, string language) { Scripts.Add(code); Console.WriteLine("execScript: " + code); return null; }

        List<HTMLDocumentClass> Frames
        {
            get
            {
                if (_frames == null)
                {
                    _frames = new List<HTMLDocumentClass>();
                    foreach (HtmlNode n in _doc.DocumentNode.Descendants())
                    {
                        if (n.Name != "iframe" && n.Name != "frame") continue;
                        string src = n.GetAttributeValue("src", "");
                        Uri baseUri;
                        if (Uri.TryCreate(File.Exists(_url) ? Path.GetFullPath(_url) : _url, UriKind.Absolute, out baseUri))
                            src = new Uri(baseUri, src).ToString();
                        _frames.Add(new HTMLDocumentClass(src, _top));
                    }
                }
                return _frames;
            }
        }
        int FramesCollection.length { get { return Frames.Count; } }
        object FramesCollection.item(ref object pvarIndex) { return Frames[Convert.ToInt32(pvarIndex)]; }

        class Collection : IHTMLElementCollection
        {
            readonly List<IHTMLElement> _items = new List<IHTMLElement>();
            public Collection(HTMLDocumentClass owner, IEnumerable<HtmlNode> nodes)
            {
                foreach (HtmlNode n in nodes) if (n.NodeType == HtmlNodeType.Element) _items.Add(new Element(owner, n));
            }
            public int length { get { return _items.Count; } }
            public object item(object name, object index)
            {
                if (name is string)
                {
                    int skip = index == null ? 0 : Convert.ToInt32(index);
                    foreach (IHTMLElement e in _items)
                        if ((e.id == (string)name || ((Element)e).Node.GetAttributeValue("name", null) == (string)name) && skip-- == 0) return e;
                    return null;
                }
                int i = Convert.ToInt32(name);
                return i < _items.Count ? _items[i] : null;
            }
            public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        }

        class Element : IHTMLElement
        {
            readonly HTMLDocumentClass _owner;
            public readonly HtmlNode Node;
            public Element(HTMLDocumentClass owner, HtmlNode node) { _owner = owner; Node = node; }
            public string tagName { get { return Node.Name.ToUpperInvariant(); } }
            public string id { get { return Node.Id; } }
            public string className { get { return Node.GetAttributeValue("class", null); } }
            public string innerText
            {
                get { return WebUtility.HtmlDecode(Node.InnerText); }
                set { Node.RemoveAllChildren(); Node.AppendChild(_owner._doc.CreateTextNode(WebUtility.HtmlEncode(value))); }
            }
            public string innerHTML { get { return Node.InnerHtml; } set { Node.InnerHtml = value; } }
            public IHTMLElement parentElement { get { return Node.ParentNode == null ? null : new Element(_owner, Node.ParentNode); } }
            public object document { get { return _owner; } }
            public void click() { Clicks.Add(tagName + (string.IsNullOrEmpty(id) ? "" : "#" + id) + " " + innerText.Trim()); Console.WriteLine("click: " + Clicks[Clicks.Count - 1]); }
        }
    }
}
