using System;
using System.Drawing;
using System.Windows.Forms;
using mshtml;

namespace Cyvebex
{
    /// <summary>
    /// Browser helper object: IE hands it each browser window by SetSite; it puts the share button on it.
    /// </summary>
    public class CyvebexBHO
    {
        public SHDocVw.WebBrowser _webbrowser = null;

        private GButtonControl m_gButtonControl = null;
        private GShareForm m_gShareForm = null;

        public void SetSite(object site)
        {
            _webbrowser = site as SHDocVw.WebBrowser;
            if (_webbrowser == null)
                return;

            m_gButtonControl = new GButtonControl(this);
            m_gButtonControl.Location = new Point(_webbrowser.Width - 182, 4);
            Control.FromHandle(new IntPtr(_webbrowser.HWND)).Controls.Add(m_gButtonControl);
            m_gButtonControl.BringToFront();
        }

        public void showShareControl()
        {
            if (m_gShareForm == null)
                m_gShareForm = new GShareForm(this);
            m_gShareForm.ShowDetails();
        }

        public string getDocumentText200()
        {
            IHTMLDocument2 doc = (IHTMLDocument2)_webbrowser.Document;
            string strText = doc.body.innerText == null ? "" : doc.body.innerText.Trim();
            return strText.Length > 200 ? strText.Substring(0, 200) : strText;
        }
    }

    /// <summary>
    /// The share panel of a browser window.
    /// </summary>
    public class GShareForm
    {
        public bool m_bShowingDetails = false;

        private CyvebexBHO m_cyvebexBHO;
        private GShareDetailsForm m_gShareDetailsForm = null;

        public GShareForm(CyvebexBHO cyvebexBHO)
        {
            m_cyvebexBHO = cyvebexBHO;
        }

        public void ShowDetails()
        {
            if (m_bShowingDetails)
                return;
            if (m_gShareDetailsForm == null || m_gShareDetailsForm.IsDisposed)
                m_gShareDetailsForm = new GShareDetailsForm(m_cyvebexBHO, this);
            m_bShowingDetails = true;
            m_gShareDetailsForm.startCoolShow();
        }
    }

    public class TinyUrlHelper
    {
        public const string STR_TINYURL_API = "http://tinyurl.com/api-create.php?url=";

        /// <summary>Replaces each http address in the text by its TinyURL.</summary>
        public string ConvertUrlsToTinyUrls(string strText)
        {
            return System.Text.RegularExpressions.Regex.Replace(strText, @"https?://[^\s""'<>]+", delegate(System.Text.RegularExpressions.Match match)
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    return client.DownloadString(STR_TINYURL_API + System.Web.HttpUtility.UrlEncode(match.Value)).Trim();
                }
            });
        }
    }
}
