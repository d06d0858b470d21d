using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using AxSHDocVw;

namespace Cyvebex
{
    /// <summary>
    /// Opens a place's pages in the browser, signing in to its account first where the place needs it.
    /// </summary>
    public partial class NavigateIEControl : UserControl, BrowserNavigation
    {
        #region Addresses
        private const string STR_AOL_WEBMAIL = "http://webmail.aol.com/";
        private const string STR_AOL_SHOWMESSAGE = "http://webmail.aol.com/42951/aol/en-us/mail/display-message.aspx?folder=";
        private const string STR_YAHOO_INBOX = "http://mail.yahoo.com/";
        private const string STR_YAHOO_SHOWMESSAGE_FIRST_PARTS = "http://us.mg1.mail.yahoo.com/dc/launch?.rand=1&action=showMessage&mid=";
        private const string STR_YAHOO_SHOWMESSAGE_SECONDS_PARTS = "&fid=";
        private const string STR_GOOGLE_LOGIN = "https://www.google.com/accounts/ServiceLoginAuth?continue=http%3A%2F%2Fmail.google.com%2Fmail&service=mail&rm=false&Email=";
        private const string STR_FACEBOOK_HOME = "http://www.facebook.com/home.php";
        private const string STR_DELICIOUS = "http://delicious.com/";
        private const string STR_DELICIOUS_LOGIN = "https://secure.delicious.com/login?jump=http%3A%2F%2Fdelicious.com%2Fhome";
        private const string STR_MYSPACE = "http://home.myspace.com/index.cfm?fuseaction=user";
        private const string STR_HI5_HOME = "http://www.hi5.com/friend/displayHomePage.do";
        private const string STR_LINKEDIN_HOME = "http://www.linkedin.com/home";
        private const string STR_YOUTUBE = "http://www.youtube.com/";
        private const string STR_ZOOTOO = "http://www.zootoo.com/";
        private const string STR_AMAZON = "http://www.amazon.com/";
        #endregion

        private CyvebexControl m_cyvebexControl = null;
        private CyvebexPlaceAccountBase userAccount = new CyvebexPlaceAccountBase();

        private string _strDestURL = "";
        private string _strValue = "";
        private string strNavigateURL = "";
        private string strURLFacebook = STR_FACEBOOK_HOME;
        private string strURLUser = "";
        private string strAccount = "";

        private int _nStep = 0;
        private int _nRetrySearch = 0;
        private int _nFB = 0;
        private int nTimes = 0;
        private int stepNavigate = 0;

        private bool bSuccess = false;
        private bool bFirstLoginFlickr = true;
        private bool _bLoginFirstLastFm = true;
        private bool _bLoginFirstZooToo = true;
        private bool bLoginWindowsLive = false;
        private bool bAgain = false;
        private bool bAboutBlankGmail = false;
        private bool bGmailAgain = false;
        private bool bContactGmail = false;
        private bool _bShowYouTubeCookies = false;

        private CookieCollection ccLoginDelicious = new CookieCollection();
        private ArrayList _arrayCookiesDelicious = new ArrayList();

        private AxWebBrowser axWebBrowser1;
        private System.Timers.Timer timerupdatePage;
        private System.Timers.Timer timerRefreshPage;
        private System.Timers.Timer timerLogoutMails;

        public NavigateIEControl(CyvebexControl cyvebexControl)
        {
            m_cyvebexControl = cyvebexControl;

            InitializeComponent();

            if (m_cyvebexControl.WebBrowser != null)
            {
                ((SHDocVw.WebBrowser)m_cyvebexControl.WebBrowser.GetBrowserControl()).DocumentComplete +=
                    new SHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(Explorer_DocumentComplete);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.timerupdatePage = new System.Timers.Timer();
            this.timerRefreshPage = new System.Timers.Timer();
            this.timerLogoutMails = new System.Timers.Timer();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerupdatePage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerRefreshPage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerLogoutMails)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.Name = "axWebBrowser1";
            this.axWebBrowser1.Silent = true;
            this.axWebBrowser1.Size = new System.Drawing.Size(300, 150);
            this.axWebBrowser1.TabIndex = 0;
            this.axWebBrowser1.Visible = false;
            this.axWebBrowser1.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.axWebBrowser1_DocumentComplete);
            // 
            // timerupdatePage
            // 
            this.timerupdatePage.Interval = 1000;
            this.timerupdatePage.SynchronizingObject = this;
            this.timerupdatePage.Elapsed += new System.Timers.ElapsedEventHandler(this.timerupdatePage_Elapsed);
            // 
            // timerRefreshPage
            // 
            this.timerRefreshPage.Interval = 2000;
            this.timerRefreshPage.SynchronizingObject = this;
            this.timerRefreshPage.Elapsed += new System.Timers.ElapsedEventHandler(this.timerRefreshPage_Elapsed);
            // 
            // timerLogoutMails
            // 
            this.timerLogoutMails.Interval = 1200000;
            this.timerLogoutMails.SynchronizingObject = this;
            this.timerLogoutMails.Elapsed += new System.Timers.ElapsedEventHandler(this.timerLogoutMails_Elapsed);
            // 
            // NavigateIEControl
            // 
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "NavigateIEControl";
            this.Visible = false;
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerupdatePage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerRefreshPage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerLogoutMails)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region BrowserNavigation
        /// <param name="strURL">Address of the account's page, if the sidebar has one</param>
        /// <param name="strBarHost">The place's provider, such as Yahoo</param>
        /// <param name="strViewType">The sidebar's view that asks</param>
        /// <param name="strInbox">What to open: a message's key, ShareCyvebex or an address; empty for the home page</param>
        /// <param name="strARKey">The account record: account|password|place id</param>
        public void Navigate(string strURL, string strBarHost, string strViewType, string strInbox, string strARKey)
        {
            string[] arKey = strARKey.Split('|');

            userAccount = CyvebexPlaceAccountBase.Create((Provider)Enum.Parse(typeof(Provider), strBarHost, true));
            userAccount.Account = arKey[0];
            userAccount.Password = arKey.Length > 1 ? arKey[1] : "";
            userAccount.PlaceID = arKey.Length > 2 ? Convert.ToInt32(arKey[2]) : 0;
            _strDestURL = strInbox;
            _strValue = "";
            _nStep = 0;

            switch (userAccount.Provider)
            {
                case Provider.Google:
                    GMailLogin(true);
                    break;
                case Provider.WindowsLive:
                    WindowsLiveLogin(true);
                    break;
                case Provider.YouTube:
                    YoutubeLogin(true);
                    break;
                case Provider.Delicious:
                    DeliciousLogin(false, userAccount.Account, userAccount.Password);
                    break;
                case Provider.Facebook:
                    strURLFacebook = strURL.StartsWith("http") ? strURL : STR_FACEBOOK_HOME;
                    ShowDestination();
                    break;
                default:
                    ShowDestination();
                    break;
            }
        }

        public void NavigateForgotPassword(string strURL, string strAccount)
        {
            userAccount = new CyvebexPlaceAccountBase();
            userAccount.Account = strAccount;
            userAccount.Action = "ForgotPassword";
            m_cyvebexControl.ShowDocument(strURL);
        }
        #endregion

        private void axWebBrowser1_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            if (userAccount.Provider == Provider.Google)
            {
                try
                {
                    GMailLogin(true);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        private void EnableClickSound()
        {
            try
            {
                NativeMethods.CoInternetSetFeatureEnabled(NativeMethods.FEATURE_DISABLE_NAVIGATION_SOUNDS, NativeMethods.SET_FEATURE_ON_PROCESS, false);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void SetAccountCookies()
        {
            for (int i = 0; i < userAccount.Cookies.Count; i++)
            {
                Cookie cookie = (Cookie)userAccount.Cookies[i];
                CyvebexControl.ClearSetInternetCookies(cookie);
                CyvebexControl.SetInternetCookies(cookie);
            }
        }

        /// <param name="bFirstLogin">false when signing in again after the automatic logout</param>
        private void WindowsLiveLogin(bool bFirstLogin)
        {
            bLoginWindowsLive = true;
            bAgain = bFirstLogin;
            _strLastWindowsLiveUser = userAccount.Account;
            SetAccountCookies();
            ShowDestination();
            timerLogoutMails.Start();
        }

        /// <param name="bCheckSignIn">check once the page is loaded that it is signed in</param>
        private void YoutubeLogin(bool bCheckSignIn)
        {
            SetAccountCookies();
            _bShowYouTubeCookies = bCheckSignIn;
            ShowDestination();
        }

        private void GetCookiesGmail()
        {
            Uri uri = new Uri("http://mail.google.com/mail/");
            CookieContainer cookContainer = PlacesForm.GetUriCookieContainer(uri);
            if (cookContainer != null)
            {
                foreach (Cookie cookie in cookContainer.GetCookies(uri))
                {
                    userAccount.Cookies.Add(cookie);
                }
            }
        }

        public void linkClickInnerText(mshtml.IHTMLDocument2 doc, string strButtonName)
        {
            for (int i = 0; i < doc.frames.length; i++)
            {
                object item = i;
                mshtml.HTMLDocument frameDoc = (mshtml.HTMLDocument)((mshtml.IHTMLWindow2)doc.frames.item(ref item)).document;
                foreach (mshtml.IHTMLElement element in frameDoc.all)
                {
                    if ((element.tagName == "A" || element.tagName == "SPAN" || element.tagName == "BUTTON") &&
                        element.innerText != null && element.innerText.ToLower().CompareTo(strButtonName) == 0)
                    {
                        element.click();
                        return;
                    }
                }
            }
        }

        private void DeliciousLoginWebrowser()
        {
            _strLastDeliciousUser = userAccount.Account;
            m_cyvebexControl.ShowDocument(STR_DELICIOUS_LOGIN);
        }

        /// <summary>
        /// Hands the cookies of a signed-in account to the Cyvebex application.
        /// </summary>
        private void Cookies(string strAccount, string strPassword, string strPlaceId, CookieCollection cookies)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Cyvebex");
            writer.WriteElementString("Command", "SetCookies");
            writer.WriteElementString("account", strAccount);
            writer.WriteElementString("placeid", strPlaceId);
            foreach (Cookie cookie in cookies)
            {
                writer.WriteStartElement("Cookie");
                writer.WriteAttributeString("name", cookie.Name);
                writer.WriteAttributeString("domain", cookie.Domain);
                writer.WriteString(cookie.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();

            if (m_cyvebexControl.NamedPipeListener != null)
                System.Threading.ThreadPool.QueueUserWorkItem(m_cyvebexControl.NamedPipeListener.SendIPCMessage, stringWriter.ToString());
        }
    }
}
