using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using System.Timers;

using System.Xml;
using System.Web;

namespace Cyvebex
{
    public class GDetailsForm : Form
    {
        public delegate void FadeOutDelegate();

        private CyvebexFlashPlayer axShockwaveFlash;
        private System.Timers.Timer timerShow2;
        private System.Timers.Timer timerHide;

        public IntPtr m_parentHandle = new IntPtr(0);

        public IntPtr m_shellDocHandle = new IntPtr(0);

        CyvebexControl m_cyvebexControl = null;

        #region Flash communication

        object lockData = new object();
        private Queue queueData = new Queue();

        NamedPipeListener _ipcListener = null;

        #endregion

        public bool m_bInside = false;

        public bool m_bAutomaticShowHide = false;

        public bool _bVisible = false;

        public bool _bReSise = true;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public GDetailsForm(CyvebexControl cyvebexControl)
        {
            m_cyvebexControl = cyvebexControl;

            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            _ipcListener = new NamedPipeListener();
            _ipcListener.MessageReceived += new NamedPipeListener.MessageReceivedHandler(OnMessageReceived);
            if (!_ipcListener.CreateIPCConnection())
            {
                Close();
            }

            axShockwaveFlash.Init("\\Flex\\CyvebexDetails.swf");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                axShockwaveFlash.Term();

                if (_ipcListener != null)
                {
                    _ipcListener.DestroyIPCConnection();
                }
                _ipcListener = null;

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GDetailsForm));
            this.axShockwaveFlash = new CyvebexFlashPlayer();
            this.timerShow2 = new System.Timers.Timer();
            this.timerHide = new System.Timers.Timer();
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerShow2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerHide)).BeginInit();
            this.SuspendLayout();
            // 
            // axShockwaveFlash
            // 
            this.axShockwaveFlash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axShockwaveFlash.Enabled = true;
            this.axShockwaveFlash.Location = new System.Drawing.Point(0, 0);
            this.axShockwaveFlash.Name = "axShockwaveFlash";
            this.axShockwaveFlash.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axShockwaveFlash.OcxState")));
            this.axShockwaveFlash.Size = new System.Drawing.Size(530, 320);
            this.axShockwaveFlash.TabIndex = 6;
            this.axShockwaveFlash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(axShockwaveFlash_FSCommand);
            this.axShockwaveFlash.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(axShockwaveFlash_FlashCall);
            // 
            // timerShow2
            // 
            this.timerShow2.Interval = 3;
            this.timerShow2.AutoReset = false;
            this.timerShow2.SynchronizingObject = this;
            this.timerShow2.Elapsed += new System.Timers.ElapsedEventHandler(this.timerShow2_Elapsed);
            // 
            // timerHide
            // 
            this.timerHide.Interval = 3;
            this.timerHide.SynchronizingObject = this;
            this.timerHide.Elapsed += new System.Timers.ElapsedEventHandler(this.timerHide_Elapsed);
            // 
            // GDetailsForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(530, 320);
            this.ControlBox = false;
            this.Controls.Add(this.axShockwaveFlash);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "GDetailsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "GDetailsForm";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerShow2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timerHide)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Flash Events and Communication Handling

        private void axShockwaveFlash_FlashCall(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEvent e)
        {
            try
            {
                ExternalInterfaceCall call = ExternalInterfaceSerializer.DecodeInvoke(e.request);
                ExternalInterfaceCallEventArgs externalCallEventArgs = new ExternalInterfaceCallEventArgs(call);
                if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("hasDataReady") == 0)
                {
                    lock (lockData)
                    {
                        axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult((queueData.Count > 0).ToString()));
                    }
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("getData") == 0)
                {
                    lock (lockData)
                    {
                        if (queueData.Count > 0)
                        {
                            axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult((string)queueData.Dequeue()));
                        }
                        else
                        {
                            axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(""));
                        }
                    }
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("getGUID") == 0)
                {
                    axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.GuidIPC));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("IsLoggedIn") == 0)
                {
                    axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.SendReceiveIPCMessage("IsLoggedIn")));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("processDataControl") == 0)
                {
                    processDataControl((string)externalCallEventArgs.FunctionCall.Arguments[0]);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("processDataMain") == 0)
                {
                    m_cyvebexControl.QueueMessage((string)externalCallEventArgs.FunctionCall.Arguments[0]);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("processDataExe") == 0)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(_ipcListener.SendIPCMessage), externalCallEventArgs.FunctionCall.Arguments[0]);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("close") == 0)
                {
                    BeginInvoke(new FadeOutDelegate(FadeOut));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("showAccountDocument") == 0)
                {
                    string strURL = (string)externalCallEventArgs.FunctionCall.Arguments[0];
                    string strBarHost = (string)externalCallEventArgs.FunctionCall.Arguments[1];
                    string strViewType = (string)externalCallEventArgs.FunctionCall.Arguments[2];
                    string strInbox = (string)externalCallEventArgs.FunctionCall.Arguments[3];
                    string strARKey = (string)externalCallEventArgs.FunctionCall.Arguments[4];

                    if (strInbox == "empty")
                    {
                        strInbox = String.Empty;
                    }
                    m_cyvebexControl.OpenUnreadMail(ref strInbox, strURL);

                    m_cyvebexControl.WebNavigation.Navigate(strURL, strBarHost, strViewType, strInbox, strARKey);

                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("loadIFrame") == 0)
                {
                    string strURL = (string)externalCallEventArgs.FunctionCall.Arguments[0];
                    m_cyvebexControl.ShowDocument(strURL);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void axShockwaveFlash_FSCommand(object sender, AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEvent e)
        {
            if (e.command.CompareTo("showDocument") == 0)
            {
                if (e.args.Length > 0)
                {
                    string strURL;
                    string strAccount;
                    if (e.args.IndexOf("|") != -1)
                    {
                        strURL = e.args.Substring(0, e.args.IndexOf("|"));
                        strAccount = e.args.Substring(e.args.IndexOf("|") + 1);

                        if (CyvebexControl.ForgotPassword(strURL))
                        {
                            m_cyvebexControl.WebNavigation.NavigateForgotPassword(strURL, strAccount);
                        }
                        else
                        {
                            m_cyvebexControl.ShowDocument(strURL);
                        }
                    }
                    else
                    {
                        m_cyvebexControl.ShowDocument(e.args);
                    }
                }
            }
            else if (e.command.CompareTo("memFree") == 0)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        #endregion

        #region Flash communication

        void OnMessageReceived(string strMessage)
        {
            QueueMessage(strMessage);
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

        #endregion

        public void FadeOut()
        {
            if (m_cyvebexControl.m_gDetailsForm == this)
            {
                m_cyvebexControl.m_gDetailsForm = null;
            }

            if (_ipcListener != null)
            {
                _ipcListener.DestroyIPCConnection();
                _ipcListener = null;
            }

            timerShow2.Stop();
            timerShow2.Enabled = false;

            nWindowsPosX = 1;
            timerHide.Start();
        }

        #region Cyvebex Control

        void processDataControl(string strXMLMessage)
        {
            XmlTextReader reader = new XmlTextReader(strXMLMessage, XmlNodeType.Element, null);
            reader.XmlResolver = null;
            try
            {
                while (reader.Read())
                {
                    reader.MoveToContent();
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name.CompareTo("Cyvebex") == 0)
                    {
                        break;
                    }

                    if (reader.Name.CompareTo("Command") == 0)
                    {
                        switch (string.IsInterned(reader.ReadString()))
                        {
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception exMain)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public IntPtr GetParentSafe(IntPtr handle)
        {
            IntPtr parenthandle = NativeMethods.GetParent(handle);
            if (parenthandle == (IntPtr)0)
            {
                return m_parentHandle;
            }
            m_parentHandle = parenthandle;
            return parenthandle;
        }
        #endregion

        public void showWindow()
        {
            timerShow2.Start();
        }

        int nWindowsPosX = -532;

        private void timerShow2_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (nWindowsPosX < 0)
            {
                nWindowsPosX += 13;
                Location = new Point(nWindowsPosX, Location.Y);
            }
            else
            {
                timerShow2.Stop();
                return;
            }

            if (nWindowsPosX > 0)
            {
                timerShow2.Stop();

                return;
            }            

            NativeMethods.RECT rect = new NativeMethods.RECT();
                        
            if (m_shellDocHandle == (IntPtr)0)
            {
                // usa handle do frame principal da navegacao WebBrowser
                m_shellDocHandle = GetParentSafe(Handle);

                if (m_shellDocHandle != (IntPtr)0)
                {
                    if (NativeMethods.GetWindowRect(m_shellDocHandle, out rect))
                    {
                        if (rect.Bottom - rect.Top < Location.Y + this.Height)
                        {
                            Location = new Point(nWindowsPosX, rect.Bottom - rect.Top - this.Height);
                        }
                    }
                }
            }

            timerShow2.Start();
        }

        private void timerHide_Elapsed(object sender, ElapsedEventArgs e)
        {
            nWindowsPosX -= 13;
            Location = new Point(nWindowsPosX, Location.Y);
            if (nWindowsPosX < -530)
            {
                timerHide.Stop();
                Hide();
            }
        }

        public void CloseWindows()
        {
            try
            {
                nWindowsPosX -= 13;
                Location = new Point(nWindowsPosX, Location.Y);
                if (nWindowsPosX < -530)
                {
                    timerHide.Stop();
                    Hide();
                }
            }
            catch (Exception ex)
            {}
        }
    }
}
