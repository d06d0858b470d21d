using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using System.Text;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Net;
using System.Collections.Generic;
using AxShockwaveFlashObjects;
using GIEBandObjectLib;

namespace Cyvebex
{
	public class PlacesForm : System.Windows.Forms.Form
	{
		private CyvebexControl m_cyvebexControl = null;

		private System.Object lockData = new System.Object();
		private Queue queueData = new Queue();

		private CyvebexFlashPlayer axShockwaveFlash;
		public System.Windows.Forms.Timer timerCheckForeground;
		public System.Windows.Forms.Timer timerCheckHide;
		public event PlacesForm.SetDatesPlaceDelegate SetDates;

		private int _widthFlex = 0;
		public int WidthFlex
		{
			get { return _widthFlex;}
			set { _widthFlex = value; }
		}
		
		private int _heightFlex = 0;
		public int HeightFlex
		{
			get { return _heightFlex;}
			set { _heightFlex = value; }
		}

		private System.ComponentModel.IContainer components;

		public PlacesForm(CyvebexControl cyvebexControl)
		{
			m_cyvebexControl = cyvebexControl;

			InitializeComponent();
			axShockwaveFlash.Init(@"\Flex\CyvebexPlaces.swf");
			timerCheckHide.Start();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				axShockwaveFlash.Term();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PlacesForm));
			this.axShockwaveFlash = new Cyvebex.CyvebexFlashPlayer();
			this.timerCheckForeground = new System.Windows.Forms.Timer(this.components);
			this.timerCheckHide = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).BeginInit();
			this.SuspendLayout();
			// 
			// axShockwaveFlash
			// 
			this.axShockwaveFlash.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axShockwaveFlash.Enabled = true;
			this.axShockwaveFlash.Location = new System.Drawing.Point(1, 1);
			this.axShockwaveFlash.Name = "axShockwaveFlash";
			this.axShockwaveFlash.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axShockwaveFlash.OcxState")));
			this.axShockwaveFlash.Size = new System.Drawing.Size(298, 178);
			this.axShockwaveFlash.TabIndex = 5;
			this.axShockwaveFlash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.axShockwaveFlash_FSCommand);
			this.axShockwaveFlash.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(this.axShockwaveFlash_FlashCall);
			// 
			// timerCheckForeground
			// 
			this.timerCheckForeground.Enabled = true;
			this.timerCheckForeground.Interval = 10;
			this.timerCheckForeground.Tick += new System.EventHandler(this.timerCheckForeground_Tick);
			// 
			// timerCheckHide
			// 
			this.timerCheckHide.Interval = 10;
			this.timerCheckHide.Tick += new System.EventHandler(this.timerCheckHide_Tick);
			// 
			// PlacesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(300, 180);
			this.Controls.Add(this.axShockwaveFlash);
			this.DockPadding.All = 1;
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PlacesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Cyvebex";
			this.TopMost = true;
			this.TransparencyKey = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(254)), ((System.Byte)(255)));
			((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Flash Commands

		private void axShockwaveFlash_FlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
		{
			try
			{
				ExternalInterfaceCall oCall = ExternalInterfaceSerializer.DecodeInvoke(e.request);
				ExternalInterfaceCallEventArgs args = new ExternalInterfaceCallEventArgs(oCall);

				if(args.FunctionCall.FunctionName.CompareTo("hasDataReady") == 0)
				{
					lock(lockData)
					{
						axShockwaveFlash.SetReturnValue( ExternalInterfaceSerializer.EncodeResult( (queueData.Count > 0).ToString() ) );
					}
				}
				else if(args.FunctionCall.FunctionName.CompareTo("getData") == 0)
				{
					lock(lockData)
					{
						if(queueData.Count > 0)
						{
							axShockwaveFlash.SetReturnValue( ExternalInterfaceSerializer.EncodeResult( (String)queueData.Dequeue() ) );
						}
						else
						{
							axShockwaveFlash.SetReturnValue( ExternalInterfaceSerializer.EncodeResult("") );
						}
					}
				}
				else if(args.FunctionCall.FunctionName.CompareTo("processDataExe") == 0)
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(m_cyvebexControl.NamedPipeListener.SendIPCMessage), args.FunctionCall.Arguments[0]);
				}
				else if(args.FunctionCall.FunctionName.CompareTo("processDataMain") == 0)
				{
					m_cyvebexControl.QueueMessage((String)args.FunctionCall.Arguments[0]);
				}
				else if(args.FunctionCall.FunctionName.CompareTo("borderClick") == 0)
				{
					this.BeginInvoke(new SetCaptionDownDelegate(this.SetCaptionDown), null);
				}
				else if(args.FunctionCall.FunctionName.CompareTo("setHeight") == 0)
				{
					this.Height = Int32.Parse(args.FunctionCall.Arguments[0].ToString()) + 10;
				}
				else if(args.FunctionCall.FunctionName.CompareTo("addHeight") == 0)
				{
					this.Height = this.Height + Int32.Parse(args.FunctionCall.Arguments[0].ToString());
				}
				else if(args.FunctionCall.FunctionName.CompareTo("subtractHeight") == 0)
				{
					this.Height = this.Height - Int32.Parse(args.FunctionCall.Arguments[0].ToString());
				}
				else if(args.FunctionCall.FunctionName.CompareTo("setAutomaticShowHide") == 0)
				{
				}
				else if(args.FunctionCall.FunctionName.CompareTo("HidePlaceForm") == 0)
				{
					this.Hide();
	
					using (StringWriter textWriterXML = new StringWriter())
					{
						XmlTextWriter xmlWriter = new XmlTextWriter(textWriterXML);
						xmlWriter.WriteStartElement("Cyvebex");
						xmlWriter.WriteElementString("Command", "HidePlaceForm");
						xmlWriter.WriteEndElement();
						xmlWriter.Flush();
						xmlWriter.Close();
	
						SetDates(textWriterXML.ToString());
					}

					this.timerCheckForeground.Stop();
					this.timerCheckHide.Stop();
				}
				else if(args.FunctionCall.FunctionName.CompareTo("resize") == 0)
				{
					String strSize = args.FunctionCall.Arguments[0].ToString();

					//handle delimiter collision
					strSize = strSize.Replace("||", "|");
					String[] arrSize = strSize.Split('|');

					if(arrSize.Length > 0)
					{
						if(arrSize.Length == 2)
						{
							if(arrSize[0].Length > 0)
							{
								this._widthFlex = Convert.ToInt32(arrSize[0]);
							}
							if(arrSize[1].Length > 0)
							{
								//padding
								this._heightFlex = Convert.ToInt32(arrSize[1]) + 15;
							}
						}
					}
				}
				else if(args.FunctionCall.FunctionName.CompareTo("openPlacesList") == 0)
				{
					m_cyvebexControl.QueueMessage("<Cyvebex><Command>openPlacesList</Command></Cyvebex>");
				}
			}
			catch(Exception ex)
			{
				return;
			}
		}
		
		private void axShockwaveFlash_FSCommand(object sender, _IShockwaveFlashEvents_FSCommandEvent e)
		{
			if(e.command.CompareTo("showDocument") == 0 && e.args.Length > 0)
			{
				m_cyvebexControl.ShowDocument("about:blank");
				
				String strUsername = e.args;
				strUsername = strUsername.Substring(0, strUsername.IndexOf("|"));

				String strSource = e.args;
				strSource = strSource.Substring(strSource.IndexOf("|") + 1);
				System.Uri copyuri = new System.Uri("http://www." + strSource.ToLower() + ".com");

				//clear cookies
				DeleteAllCookies(copyuri);

				//clear cache
				ClearCache(copyuri);
				
				//signin
				m_cyvebexControl.OptionsAccount(e.args);
			}
		}
		#endregion

		#region Clear Cache
		private void EmptyCacheFolder(DirectoryInfo folder, Uri uri)
		{
			String strFilter = uri.Host;
			if(strFilter.LastIndexOf(".") > 0)
			{
				strFilter = strFilter.Substring(0, strFilter.LastIndexOf("."));
			}
			if(strFilter.IndexOf(".") > 0)
			{
				strFilter = strFilter.Substring(strFilter.IndexOf(".") + 1);
			}
			
			//delete files
			FileInfo[] filesToDelete = folder.GetFiles("*@" + strFilter + "*");
			foreach(FileInfo file in filesToDelete)
			{
				file.Delete();
			}
			
			//recurse
			foreach(DirectoryInfo subfolder in folder.GetDirectories())
			{
				EmptyCacheFolder(subfolder, uri);
			}
		}

		public bool ClearCache(Uri uri)
		{
			try
			{
				EmptyCacheFolder(
					new DirectoryInfo(
						Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)), uri);
				
				return true;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Cookie Methods
		public static CookieContainer GetUriCookieContainer(Uri uri)
		{
			CookieContainer cookies = null;
			
			//check for local *.txt cookies
			try
			{
				string strCookieFolder = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
				
				String strFilter = uri.Host;
				if(strFilter.LastIndexOf(".") > 0)
				{
					strFilter = strFilter.Substring(0, strFilter.LastIndexOf("."));
				}
				if(strFilter.IndexOf(".") > 0)
				{
					strFilter = strFilter.Substring(strFilter.IndexOf(".") + 1);
				}
			
				//look for cookie file
				DirectoryInfo folder = new DirectoryInfo(strCookieFolder);
				FileInfo[] foundFiles = folder.GetFiles("*@" + strFilter + "[*.txt");
				if(foundFiles.Length == 1)
				{
					TextReader tr = new StreamReader(foundFiles[0].FullName);
					String strLine = "";
					String strCookie = "";
					int nLineType = 0;
				
					while((strLine = tr.ReadLine()) != null)
					{
						if(nLineType == 0)
						{
							if(strCookie.Length > 0)
							{
								strCookie += ", ";
							}
							strCookie += strLine;
						}
						if(nLineType == 1)
						{
							strCookie += "=" + strLine;
						}
						if(strLine.CompareTo("*") == 0)
						{
							nLineType = 0;
						}
						else
						{
							nLineType++;
						}
					}
					tr.Close();

					cookies = new CookieContainer();
					cookies.SetCookies(uri, strCookie);
				}
			}
			catch(Exception ex)
			{
			}

			
			if(cookies == null || cookies.Count == 0)
			{
				int nSize = 256;
				StringBuilder sb = new StringBuilder(nSize);
				string strURL =  uri.ToString();

				if(!NativeMethods.InternetGetCookie(strURL, null, sb, ref nSize))
				{
					if(nSize < 0)
					{
						return null;
					}
					sb = new StringBuilder(nSize);
					if(!NativeMethods.InternetGetCookie(strURL, null, sb, ref nSize))
					{
						return null;
					}
				}
				
				if(sb.Length > 0)
				{
					cookies = new CookieContainer();
					cookies.SetCookies(uri, sb.ToString().Replace(';', ','));
				}
			}
			return cookies;
		}

		public void DeleteAllCookies(Uri uri)
		{
			try
			{
				//find in cookies folder; then delete file
				string strCookieFolder = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
				
				String strFilter = uri.Host;
				if(strFilter.LastIndexOf(".") > 0)
				{
					strFilter = strFilter.Substring(0, strFilter.LastIndexOf("."));
				}
				if(strFilter.IndexOf(".") > 0)
				{
					strFilter = strFilter.Substring(strFilter.IndexOf(".") + 1);
				}
				
				DirectoryInfo folder = new DirectoryInfo(strCookieFolder);
				FileInfo[] foundFiles = folder.GetFiles("*@" + strFilter + "[*.txt");
				if(foundFiles.Length == 1)
				{
					File.Delete(foundFiles[0].FullName);
				}
				
				
				//www domain is treated differently sometimes
				foundFiles = folder.GetFiles("*@www." + strFilter + "[*.txt");
				if(foundFiles.Length == 1)
				{
					File.Delete(foundFiles[0].FullName);
				}
			}
			catch(Exception ex)
			{
			}
		}
		#endregion

		#region CapitonDown Methods
		private void SetCaptionDown()
		{
			try
			{
				NativeMethods.ReleaseCapture();
				NativeMethods.SendMessage(this.Handle, NativeMethods.WM_NCLBUTTONDOWN,
					NativeMethods.HTCAPTION, 0);
			}
			catch(Exception e)
			{
			}
		}
		#endregion

		#region Queue Methods
		public void QueueMessage(string strMessage)
		{
			if(strMessage != null && strMessage.Length > 0)
			{
				lock (lockData)
				{
					queueData.Enqueue(strMessage);
				}
			}
		}
		#endregion

		private void timerCheckForeground_Tick(object sender, System.EventArgs e)
		{
			this.timerCheckForeground.Stop();

			try
			{
				uint currentProcessID = NativeMethods.GetCurrentProcessId();
				uint ProcessID = 0;
				uint del = NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), out ProcessID);
				if(currentProcessID != ProcessID)
				{
					Process pc = Process.GetProcessById((int)ProcessID);
					if(Process.GetCurrentProcess().ProcessName != pc.ProcessName)
					{
						if(!_isVisible && this.Visible)
						{
							_isVisible = true;
							this.Visible = false;
						}
					}
					else
					{
						if(_isVisible)
						{
							_isVisible = false;
							this.Visible = true;
						}
					}
				}
				else
				{
					if(_isVisible)
					{
						_isVisible = false;
						this.Visible = true;
					}
				}
			}
			catch(Exception ex)
			{
			}
			
			this.timerCheckForeground.Start();
		}
		
		private bool _isVisible = false;
		private void timerCheckHide_Tick(object sender, System.EventArgs e)
		{
			this.timerCheckHide.Stop();
			if(m_cyvebexControl.WebBrowser != null)
			{
				this.Top = m_cyvebexControl.WebBrowser.GetBrowserTop();
				this.Left = m_cyvebexControl.WebBrowser.GetBrowserLeft();
				this.Height = m_cyvebexControl.WebBrowser.GetBrowserHeight();
				this.Width = m_cyvebexControl.WebBrowser.GetBrowserWidth();
			}
			else
			{
				Screen s = Screen.PrimaryScreen;
				this.Top = (s.Bounds.Height - this.HeightFlex)/2;
				this.Left = (s.Bounds.Width - this.WidthFlex)/2;
				this.Height = this.HeightFlex;
				this.Width = this.WidthFlex;
			}
			
			this.timerCheckHide.Start();
		}

		private delegate void SetCaptionDownDelegate();
		public delegate void SetDatesPlaceDelegate(String strXML);
	}
}
