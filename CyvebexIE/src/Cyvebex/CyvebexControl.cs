using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AxShockwaveFlashObjects;
using GIEBandObjectLib;
using GIEWrapper;

namespace Cyvebex
{
    /// <summary>
    /// The Cyvebex sidebar: an explorer bar with the sidebar movie; it opens the places list,
    /// the details panel and the photo uploader when its movie asks.
    /// </summary>
    public class CyvebexControl : BandObject
    {
        private CyvebexFlashPlayer axShockwaveFlash;

        private object lockData = new object();
        private Queue queueData = new Queue();

        private NamedPipeListener _ipcListener = null;
        private GIEWebBrowser _webBrowser = null;
        private NavigateIEControl _navigateIEControl = null;

        public PlacesForm m_placesForm = null;
        public GDetailsForm m_gDetailsForm = null;
        public GPhotoUploaderForm m_gPhotoUploaderForm = null;

        public CyvebexControl()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.axShockwaveFlash = new Cyvebex.CyvebexFlashPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).BeginInit();
            this.SuspendLayout();
            // 
            // axShockwaveFlash
            // 
            this.axShockwaveFlash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axShockwaveFlash.Location = new System.Drawing.Point(0, 0);
            this.axShockwaveFlash.Name = "axShockwaveFlash";
            this.axShockwaveFlash.Size = new System.Drawing.Size(220, 600);
            this.axShockwaveFlash.TabIndex = 0;
            this.axShockwaveFlash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.axShockwaveFlash_FSCommand);
            this.axShockwaveFlash.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(this.axShockwaveFlash_FlashCall);
            // 
            // CyvebexControl
            // 
            this.Controls.Add(this.axShockwaveFlash);
            this.Name = "CyvebexControl";
            this.Size = new System.Drawing.Size(220, 600);
            this.Title = "Cyvebex";
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        public override void SetSite(object pUnkSite)
        {
            base.SetSite(pUnkSite);
            if (Explorer == null)
                return;

            _webBrowser = new GIEWebBrowser(Explorer);
            _ipcListener = new NamedPipeListener();
            _ipcListener.MessageReceived += new NamedPipeListener.MessageReceivedHandler(QueueMessage);
            _ipcListener.CreateIPCConnection();
            _navigateIEControl = new NavigateIEControl(this);
            axShockwaveFlash.Init("\\Flex\\Cyvebex.swf");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                axShockwaveFlash.Term();
                if (_ipcListener != null)
                    _ipcListener.DestroyIPCConnection();
                _ipcListener = null;
            }
            base.Dispose(disposing);
        }

        public GIEWebBrowser WebBrowser
        {
            get { return _webBrowser; }
        }

        public BrowserNavigation WebNavigation
        {
            get { return _navigateIEControl; }
        }

        public NamedPipeListener NamedPipeListener
        {
            get { return _ipcListener; }
        }

        #region Flash Commands
        private void axShockwaveFlash_FlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
        {
            try
            {
                ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(e.request);
                string strFunction = call.FunctionName;

                if (strFunction == "hasDataReady")
                {
                    lock (lockData)
                    {
                        axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult((queueData.Count > 0).ToString()));
                    }
                }
                else if (strFunction == "getData")
                {
                    lock (lockData)
                    {
                        axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(queueData.Count > 0 ? (string)queueData.Dequeue() : ""));
                    }
                }
                else if (strFunction == "getGUID")
                {
                    axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.GuidIPC));
                }
                else if (strFunction == "processDataExe")
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(_ipcListener.SendIPCMessage), call.Arguments[0]);
                }
                else if (strFunction == "ShowPlaceForm")
                {
                    ShowPlacesForm();
                }
                else if (strFunction == "ShowDetailsForm")
                {
                    ShowDetailsForm(call.Arguments.Length > 0 ? (string)call.Arguments[0] : "");
                }
                else if (strFunction == "ShowPhotoUploader")
                {
                    ShowPhotoUploader(call.Arguments.Length > 0 ? Convert.ToInt32(call.Arguments[0]) : 0);
                }
            }
            catch (Exception)
            {
            }
        }

        private void axShockwaveFlash_FSCommand(object sender, _IShockwaveFlashEvents_FSCommandEvent e)
        {
            if (e.command.CompareTo("showDocument") == 0 && e.args.Length > 0)
            {
                ShowDocument(e.args);
            }
        }
        #endregion

        #region Windows
        public void ShowPlacesForm()
        {
            if (m_placesForm == null || m_placesForm.IsDisposed)
            {
                m_placesForm = new PlacesForm(this);
                m_placesForm.SetDates += new PlacesForm.SetDatesPlaceDelegate(QueueMessage);
            }
            m_placesForm.Show();
            m_placesForm.timerCheckForeground.Start();
            m_placesForm.timerCheckHide.Start();
        }

        public void ShowDetailsForm(string strXMLMessage)
        {
            if (m_gDetailsForm == null || m_gDetailsForm.IsDisposed)
            {
                m_gDetailsForm = new GDetailsForm(this);
                m_gDetailsForm.Location = new Point(-532, PointToScreen(Point.Empty).Y);
            }
            m_gDetailsForm.QueueMessage(strXMLMessage);
            m_gDetailsForm.Show();
            m_gDetailsForm.showWindow();
        }

        public void ShowPhotoUploader(int nPlaceId)
        {
            if (m_gPhotoUploaderForm == null || m_gPhotoUploaderForm.IsDisposed)
                m_gPhotoUploaderForm = new GPhotoUploaderForm(this);
            m_gPhotoUploaderForm.PlaceId = nPlaceId;
            m_gPhotoUploaderForm.Show();
        }
        #endregion

        public void ShowDocument(string strURL)
        {
            if (_webBrowser != null)
                _webBrowser.ShowDocument(strURL);
        }

        public void QueueMessage(string strMessage)
        {
            if (strMessage != null && strMessage.Length > 0)
            {
                lock (lockData)
                {
                    queueData.Enqueue(strMessage);
                }
            }
        }

        /// <summary>
        /// Asks the Cyvebex application to sign in to the place "user|site".
        /// </summary>
        public void OptionsAccount(string strArgs)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Cyvebex");
            writer.WriteElementString("Command", "OptionsAccount");
            writer.WriteElementString("GUID", _ipcListener.GuidIPC);
            writer.WriteElementString("account", strArgs.Substring(0, strArgs.IndexOf("|")));
            writer.WriteElementString("PlaceType", strArgs.Substring(strArgs.IndexOf("|") + 1));
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
            ThreadPool.QueueUserWorkItem(new WaitCallback(_ipcListener.SendIPCMessage), stringWriter.ToString());
        }

        /// <summary>
        /// An unread message with no place of its own is opened at the account's address.
        /// </summary>
        public void OpenUnreadMail(ref string strInbox, string strURL)
        {
            if (strInbox.Length == 0 && strURL != null && strURL.StartsWith("http"))
                strInbox = strURL;
        }

        public static bool ForgotPassword(string strURL)
        {
            string strLower = strURL.ToLower();
            return strLower.IndexOf("forgot") != -1 || strLower.IndexOf("password") != -1 || strLower.IndexOf("passwd") != -1;
        }

        public void GetAlbumPhotoUploader(string strXMLMessage)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(_ipcListener.SendIPCMessage), strXMLMessage);
        }

        public void GetAlbumPhotoUploaderHi5(string strXMLMessage)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(_ipcListener.SendIPCMessage), strXMLMessage);
        }

        #region Cookies
        private static string CookieUrl(Cookie cookie)
        {
            return "http://" + cookie.Domain.TrimStart('.') + (cookie.Path.Length > 0 ? cookie.Path : "/");
        }

        public static bool ClearSetInternetCookies(Cookie cookie)
        {
            return NativeMethods.InternetSetCookie(CookieUrl(cookie), cookie.Name, "deleted; expires=Sat, 01-Jan-2000 00:00:00 GMT");
        }

        public static bool SetInternetCookies(Cookie cookie)
        {
            string strData = cookie.Value;
            if (cookie.Expires != DateTime.MinValue)
                strData += "; expires=" + cookie.Expires.ToUniversalTime().ToString("ddd, dd-MMM-yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
            return NativeMethods.InternetSetCookie(CookieUrl(cookie), cookie.Name, strData);
        }
        #endregion
    }
}
