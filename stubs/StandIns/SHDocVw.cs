// Stand-in for Internet Explorer's browser object (the SHDocVw and AxSHDocVw interops), for running
// the add-in without IE: Navigate loads the page as an mshtml stand-in document and raises DocumentComplete.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

    public interface WebBrowser
    {
        object Document { get; }
        string LocationURL { get; }
        string LocationName { get; }
        int HWND { get; }
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
        void Refresh();
        void Stop();
        void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize);
        event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
    }

    /// <summary>The browser of one IE window; View is the control that shows the page.</summary>
    public class WebBrowserClass : WebBrowser
    {
        public readonly Control View;
        private mshtml.HTMLDocumentClass _document = new mshtml.HTMLDocumentClass("about:blank");
        private string _url = "about:blank";
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public WebBrowserClass(Control view) { View = view; }

        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        /// <summary>Raised by ShowBrowserBar: the explorer bar's CLSID and whether to show it.</summary>
        public event Action<string, bool> BrowserBarRequested;

        public object Document { get { return _document; } }
        public string LocationURL { get { return _url; } }
        public string LocationName { get { return _document.title.Length > 0 ? _document.title : _url; } }
        public int HWND { get { return View.FindForm().Handle.ToInt32(); } }
        public int Left { get { return View.PointToScreen(Point.Empty).X; } }
        public int Top { get { return View.PointToScreen(Point.Empty).Y; } }
        public int Width { get { return View.Width; } }
        public int Height { get { return View.Height; } }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            _url = URL;
            _document = new mshtml.HTMLDocumentClass(URL);
            SendOrPostCallback complete = delegate
            {
                object url = URL;
                if (DocumentComplete != null) DocumentComplete(this, ref url);
            };
            if (_context != null) _context.Post(complete, null); else complete(null);
        }

        public void Refresh() { object o = null; Navigate(_url, ref o, ref o, ref o, ref o); }
        public void Stop() { }

        public void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize)
        {
            if (BrowserBarRequested != null) BrowserBarRequested((string)pvaClsid, (bool)pvarShow);
        }
    }
}

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
        public object pDisp;
        public object uRL;
        public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
    }

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    /// <summary>The WebBrowser control, as a plain control that loads pages without showing them.</summary>
    public class AxWebBrowser : Control, System.ComponentModel.ISupportInitialize
    {
        private readonly SHDocVw.WebBrowserClass _browser;

        public AxWebBrowser()
        {
            _browser = new SHDocVw.WebBrowserClass(this);
            _browser.DocumentComplete += delegate(object pDisp, ref object URL)
            {
                if (DocumentComplete != null) DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(pDisp, URL));
            };
        }

        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public AxHost.State OcxState { get; set; }
        public bool Silent { get; set; }
        public object Document { get { return _browser.Document; } }
        public string LocationURL { get { return _browser.LocationURL; } }

        /// <summary>The form data of the last navigation that posted some, for a run to read.</summary>
        public string PostedData { get; private set; }

        public void Navigate(string URL)
        {
            object o = null;
            Navigate(URL, ref o, ref o, ref o, ref o);
        }
        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            if (PostData != null) PostedData = System.Text.Encoding.UTF8.GetString((byte[])PostData);
            Console.WriteLine("hidden browser: " + URL + (PostData == null ? "" : " (posted " + ((byte[])PostData).Length + " bytes)"));
            _browser.Navigate(URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
        }
        public void Stop() { _browser.Stop(); }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
