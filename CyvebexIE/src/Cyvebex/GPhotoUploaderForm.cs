using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Web;
using System.Text;

namespace Cyvebex
{
    /// <summary>
    /// Form for selecting and uploading photos
    /// </summary>
    public class GPhotoUploaderForm : System.Windows.Forms.Form
    {
        public delegate void FadeOutDelegate();

        public delegate void OpenFileDialogDelegate();

        public delegate void SetCaptionDownDelegate();

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.Style = 0x020A0000;

                param.ClassStyle = 0x8;
                return param;
            }
        }

        #region Flash communication

        private delegate void ShowWindowDelegate(int status);

        CyvebexControl m_cyvebexControl = null;

        object lockData = new object();
        private Queue queueData = new Queue();

        private System.Windows.Forms.Timer timerFade;

        int m_nFadeCount = 0;
        bool m_bFading = false;

        NamedPipeListener _ipcListener = null;
        
        private int _placeId = 0;

        public int PlaceId
        {
            get { return _placeId; }
            set { _placeId = value; }
        }
        #endregion
                
        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GPhotoUploaderForm));
            this.axShockwaveFlash = new CyvebexFlashPlayer();
            this.timerFade = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).BeginInit();
            this.SuspendLayout();
            // 
            // axShockwaveFlash
            // 
            this.axShockwaveFlash.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axShockwaveFlash.Enabled = true;
            this.axShockwaveFlash.Location = new System.Drawing.Point(0, 0);
            this.axShockwaveFlash.Name = "axShockwaveFlash";
            this.axShockwaveFlash.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axShockwaveFlash.OcxState")));
            this.axShockwaveFlash.Size = new System.Drawing.Size(784, 564);
            this.axShockwaveFlash.TabIndex = 4;
            this.axShockwaveFlash.FlashCall+=new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(axShockwaveFlash_FlashCall);
            // 
            // timerFade
            // 
            this.timerFade.Interval = 50;
            this.timerFade.Tick += new System.EventHandler(this.timerFade_Tick);
            // 
            // GPhotoUploaderForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(254)), ((System.Byte)(255)));
            this.ClientSize = new System.Drawing.Size(784, 564);
            this.Controls.Add(this.axShockwaveFlash);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GPhotoUploaderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cyvebex Photo Uploader";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(254)), ((System.Byte)(255)));
            this.Load += new System.EventHandler(this.GPhotoUploaderForm_Load);
            this.Closed += new System.EventHandler(this.GPhotoUploaderForm_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).EndInit();
            this.ResumeLayout(false);
        }

        private CyvebexFlashPlayer axShockwaveFlash;
        #endregion

        #region Constructor and Destructor

        public GPhotoUploaderForm(CyvebexControl cyvebexControl)
        {
            this.m_cyvebexControl = cyvebexControl;
            
            InitializeComponent();
            
            axShockwaveFlash.Init("\\Flex\\PhotoUploader.swf");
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


        private void GPhotoUploaderForm_Load(object sender, System.EventArgs e)
        {
            _ipcListener = new NamedPipeListener();
            _ipcListener.MessageReceived += new NamedPipeListener.MessageReceivedHandler(OnMessageReceived);
            if (!_ipcListener.CreateIPCConnection())
            {
                Close();
            }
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
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("borderClick") == 0)
                {
                    BeginInvoke(new SetCaptionDownDelegate(SetCaptionDown));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("close") == 0)
                {
                    BeginInvoke(new FadeOutDelegate(FadeOut));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("getGUID") == 0)
                {
                    axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.GuidIPC));
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("getSelectedPlace") == 0)
                {
                    GetSelectedPlace();
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("processDataControl") == 0)
                {
                    processDataControl((string)externalCallEventArgs.FunctionCall.Arguments[0]);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("processDataExe") == 0)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(_ipcListener.SendIPCMessage), externalCallEventArgs.FunctionCall.Arguments[0]);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("minimizewindow") == 0)
                {
                    ChangeWindowStatus(1);
                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("maximizewindow") == 0)
                {
                    ChangeWindowStatus(2);

                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("normalwindow") == 0)
                {

                    ChangeWindowStatus(3);

                }
                else if (externalCallEventArgs.FunctionCall.FunctionName.CompareTo("resize") == 0)
                {
                    if ((int.Parse(externalCallEventArgs.FunctionCall.Arguments[0].ToString()) > 200) && (int.Parse(externalCallEventArgs.FunctionCall.Arguments[1].ToString()) > 200))
                    {
                        NativeMethods.SetWindowPos(this.Handle, -1, this.Location.X, this.Location.Y, int.Parse(externalCallEventArgs.FunctionCall.Arguments[0].ToString()), int.Parse(externalCallEventArgs.FunctionCall.Arguments[1].ToString()), 0x0010);
                    }

                }
                
            }
            catch (Exception ex)
            {
            }
        }

        private void ChangeShowWindow(int status)
        {
            if (status == 1)
            {
                NativeMethods.ShowWindow(this.Handle, 6);
            }
            else if (status == 2)
            {
                NativeMethods.ShowWindow(this.Handle, 3);
            }
            else if (status == 3)
            {

                NativeMethods.ShowWindow(this.Handle, 1);

            }
        }

        private void ChangeWindowStatus(int status)
        {
            ShowWindowDelegate sw = new ShowWindowDelegate(ChangeShowWindow);
            BeginInvoke(sw, new object[]{status});
        }

        private void SetCaptionDown()
        {
            try
            {
                NativeMethods.ReleaseCapture();
                NativeMethods.SendMessage(Handle, NativeMethods.WM_NCLBUTTONDOWN, NativeMethods.HTCAPTION, 0);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///  Efeito de fadeout para fechar a janela 
        /// </summary>
        private void FadeOut()
        {
            m_bFading = true;
            m_nFadeCount = 0;
            timerFade.Start();
        }

        private void timerFade_Tick(object sender, System.EventArgs e)
        {
            m_nFadeCount++;
            try
            {
                if (m_bFading)
                {
                    Opacity -= 0.4;

                    if (m_nFadeCount == 10)
                    {
                        timerFade.Stop();
                        Close();
                    }
                }
                else
                {
                    Opacity += 0.4;

                    if (m_nFadeCount == 23)
                    {
                        Opacity = 0.97;
                        timerFade.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                timerFade.Stop();
            }
        }
        #endregion

        #region Flash communication

        void OnMessageReceived(string strMessage)
        {
            if (strMessage.Length > 5 && strMessage.IndexOf("<Command>SearchMyPlaces") == -1)
            {
                QueueMessage(strMessage);
            }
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

        #region Cyvebex Control

        /// <summary>
        ///  Processa a mensagem do Cyvebex (xml) 
        /// </summary>
        /// <param name="strXMLMessage"></param>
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
                            case "OpenFileDialog":
                                OpenFileDialogHandler(ref reader);
                                break;
                            case "GetAlbum":
                                m_cyvebexControl.GetAlbumPhotoUploader(strXMLMessage);
                                break;
                            case "GetContactPhoto":
                                m_cyvebexControl.GetAlbumPhotoUploaderHi5(strXMLMessage);
                                break;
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
                
        /// <summary>
        ///  Abre a Janela para escolher Imagem 
        /// </summary>
        /// <param name="reader"></param>
        private void OpenFileDialogHandler(ref XmlTextReader reader)
        {
            BeginInvoke(new OpenFileDialogDelegate(OpenFileDialog));
        }

        /// <summary>
        ///  Abre a Janela para escolher Imagem 
        /// </summary>
        private void OpenFileDialog()
        {
            string strResult = "";
            OpenFileDialog op = new OpenFileDialog();
            op.Title = "Select image files";
            op.Filter =
                "Image Files|*.png;*.jpg;*.jpeg;*.gif" +
                "|All Files (*.*)|*.*";

            op.Multiselect = true;

            op.ShowDialog();

            if (op.FileNames.Length > 0)
            {
                using (System.IO.StringWriter writer = new System.IO.StringWriter())
                {
                    XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                    xmlWriter.WriteStartElement("Cyvebex");
                    xmlWriter.WriteElementString("Command", "ImageFiles");                    

                    foreach (string strFile in op.FileNames)
                    {
                        xmlWriter.WriteStartElement("Files");

                        string strFile2 = CopyImageCyvebex(strFile);

                        xmlWriter.WriteElementString("File", HttpUtility.UrlEncode(strFile2));

                        try
                        {
                            string namefile = strFile.Remove(0, strFile.LastIndexOf(@"\") + 1);
                            namefile = namefile.Substring(0, namefile.IndexOf("."));

                            xmlWriter.WriteElementString("FileName", HexFilter(namefile));
                        }
                        catch
                        {
                            xmlWriter.WriteElementString("FileName", HexFilter("Image"));
                        }
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.Flush();
                    xmlWriter.Close();
                    strResult = writer.ToString().Replace("+", " ");
                }
            }

            QueueMessage(strResult);
        }

        public static string HexFilter(string strText)
        {
            char[] acText = strText.ToCharArray();
            StringBuilder builder = new StringBuilder((int)(strText.Length + (strText.Length * .1)));
            int nValue;

            foreach (char cValue in acText)
            {
                // Convert a Char - Int16
                nValue = Convert.ToInt32(cValue);

                if (nValue > 127)
                {
                    if (nValue < 255)
                    {
                        builder.AppendFormat("%u00{0}", nValue.ToString("X"));
                    }

                    if (nValue >= 255 && nValue <= 4095)
                    {
                        builder.AppendFormat("%u0{0}", nValue.ToString("X"));
                    }

                    if (nValue >= 4096 && nValue <= 65535)
                    {
                        builder.AppendFormat("%u{0}", nValue.ToString("X"));
                    }
                }
                else
                {
                    builder.Append(cValue);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        ///  Copy the image to the cyvebex folder 
        /// </summary>
        /// <param name="strNamePhoto">Source Path</param>
        /// <returns>Destination Path</returns>
        private string CopyImageCyvebex(string strNamePhoto)
        {
            string namePhoto = "";
            string Path = "";
            bool verify = true;
            int cont = 0;
            if (strNamePhoto.IndexOf(".") != -1)
            {
                try
                {
                    namePhoto = strNamePhoto.Remove(0, strNamePhoto.LastIndexOf("."));
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Cyvebex\\Photo"))
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Cyvebex\\Photo");
                    }

                    while (verify)
                    {
                        cont = cont + 1;
                        Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Cyvebex\\Photo\\XXX" + cont.ToString() + namePhoto;
                        if (!File.Exists(Path))
                        {
                            verify = false;
                            File.Copy(strNamePhoto, Path);
                        }
                    }

                }
                catch
                {
                }
                return Path;
            }

            return strNamePhoto;
        }

        private void GetSelectedPlace()
        {
            using (System.IO.StringWriter writer = new System.IO.StringWriter())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                xmlWriter.WriteStartElement("Cyvebex");
                xmlWriter.WriteElementString("Command", "GetSelectedPlace");                
                xmlWriter.WriteElementString("GUID", _ipcListener.GuidIPC);      
                xmlWriter.WriteElementString("PlaceID", _placeId.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                xmlWriter.Close();
                _ipcListener.SendIPCMessage(writer.ToString(), true);
            }
        }
        #endregion

        private void GPhotoUploaderForm_Closed(object sender, EventArgs e)
        {
            m_cyvebexControl.m_gPhotoUploaderForm = null;
        }
    }
}
