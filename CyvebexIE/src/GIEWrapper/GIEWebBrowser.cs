namespace GIEWrapper
{
    /// <summary>
    /// The browser window that the band sits in.
    /// </summary>
    public class GIEWebBrowser
    {
        private SHDocVw.WebBrowserClass _explorer;

        public GIEWebBrowser(SHDocVw.WebBrowserClass explorer)
        {
            _explorer = explorer;
        }

        public object GetBrowserControl()
        {
            return _explorer;
        }

        public void ShowDocument(string strURL)
        {
            object o = null;
            _explorer.Navigate(strURL, ref o, ref o, ref o, ref o);
        }

        public void Refresh()
        {
            _explorer.Refresh();
        }

        public void Stop()
        {
            _explorer.Stop();
        }

        public int GetBrowserTop() { return _explorer.Top; }
        public int GetBrowserLeft() { return _explorer.Left; }
        public int GetBrowserWidth() { return _explorer.Width; }
        public int GetBrowserHeight() { return _explorer.Height; }
    }
}
