/*
 * Hosts a Flash movie in a borderless form that shows sharing details for the current browser page
 * and passes messages between the movie and a named-pipe IPC channel. Messages from the pipe and
 * the page summary built by startCoolShow go into a locked queue, which the movie polls through
 * the hasDataReady and getData ExternalInterface calls. startCoolShow grows the form in 20-pixel
 * steps on one timer and then starts a second timer that recenters the form whenever the browser's
 * document view changes size. The movie's close call hides the form through FadeOut and clears the
 * owning share form's m_bShowingDetails flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO; 
using System.Runtime.InteropServices;
using System.Threading; 

using Microsoft.Win32;
using SHDocVw;
using mshtml;
using AxShockwaveFlashObjects;

namespace Cyvebex
{
	public class GShareDetailsForm : System.Windows.Forms.Form
	{
		public CyvebexBHO m_cyvebexBHO = null; 
		/// <summary>
		/// FadeOut sets m_bShowingDetails on this form to false when the details form is hidden.
		/// </summary>
		public GShareForm m_gShareForm = null; 

		/// <summary>
		/// Guards queueData, which QueueMessage fills and the getData and hasDataReady calls drain
		/// or inspect.
		/// </summary>
		private object lockData = new object(); 
		private Queue queueData = new Queue(); 
		
		private System.Windows.Forms.Timer timerCoolShow;
		private System.Windows.Forms.Timer timerMoved;

		private CyvebexFlashPlayer axShockwaveFlash; 

		private System.ComponentModel.IContainer components;

		private NamedPipeListener _ipcListener = null;

		public delegate void FadeOutDelegate();

		/// <summary>
		/// Holds the last non-zero parent found by GetParentSafe and is returned when GetParent
		/// yields zero.
		/// </summary>
		public IntPtr m_parentHandle = IntPtr.Zero;
		/// <summary>
		/// Handle of the "Shell DocObject View" child window, looked up on first use and then
		/// reused.
		/// </summary>
		public IntPtr m_shellDocHandle = IntPtr.Zero;

		/// <summary>
		/// Size of the reference window at the last reposition, compared by timerMoved_Tick to
		/// decide whether to recenter.
		/// </summary>
		private int m_nLastWidth = 0;
		private int m_nLastHeight = 0;

		public GShareDetailsForm(CyvebexBHO cyvebexBHO,GShareForm gShareForm)
		{
			//
			// Required for Windows Form Designer support
			//
			m_cyvebexBHO = cyvebexBHO;
			m_gShareForm = gShareForm; 

			InitializeComponent();
			
			SetStyle(ControlStyles.AllPaintingInWmPaint
				| ControlStyles.UserPaint
				| ControlStyles.DoubleBuffer, true);
		
			// When the pipe connection cannot be created, the constructor closes the form and
			// returns before the movie is loaded.
			_ipcListener = new NamedPipeListener();
			_ipcListener.MessageReceived += new NamedPipeListener.MessageReceivedHandler(OnMessageReceived);
			
			if (false == _ipcListener.CreateIPCConnection())
			{
				this.Close(); 
				return; 
			}

			axShockwaveFlash.Init( "\\Flex\\CyvebexShare.swf" );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				axShockwaveFlash.Term();

				if ( _ipcListener != null )
				{
					_ipcListener.DestroyIPCConnection(); 
				}
					
				// Clearing the field makes a later Dispose skip DestroyIPCConnection.
				_ipcListener = null; 

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GShareDetailsForm));
			this.axShockwaveFlash = new Cyvebex.CyvebexFlashPlayer();
			this.timerCoolShow = new System.Windows.Forms.Timer(this.components);
			this.timerMoved = new System.Windows.Forms.Timer(this.components);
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
			this.axShockwaveFlash.Size = new System.Drawing.Size(650, 500);
			this.axShockwaveFlash.TabIndex = 6;
			this.axShockwaveFlash.FSCommand += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FSCommandEventHandler(this.axShockwaveFlash_FSCommand);
			this.axShockwaveFlash.FlashCall += new AxShockwaveFlashObjects._IShockwaveFlashEvents_FlashCallEventHandler(this.axShockwaveFlash_FlashCall);
			// 
			// timerCoolShow
			// 
			this.timerCoolShow.Interval = 25;
			this.timerCoolShow.Tick += new System.EventHandler(this.timerCoolShow_Tick);
			// 
			// timerMoved
			// 
			this.timerMoved.Interval = 20;
			this.timerMoved.Tick += new System.EventHandler(this.timerMoved_Tick);
			// 
			// GShareDetailsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(650, 500);
			this.ControlBox = false;
			this.Controls.Add(this.axShockwaveFlash);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GShareDetailsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ShareForm";
			this.Load += new System.EventHandler(this.GShareDetailsForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axShockwaveFlash)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the parent of handle and remembers it, so a zero result falls back to the last
		/// known parent; this is still IntPtr.Zero if no parent was ever found.
		/// </summary>
		public IntPtr GetParentSafe(IntPtr handle)
		{
			IntPtr result = NativeMethods.GetParent(handle); 

			if ( result == IntPtr.Zero )
				return m_parentHandle; 

			m_parentHandle = result; 

			return result; 
		}

		/// <summary>
		/// Centers the form over the document view, shifted right by the width the parent has
		/// beyond that view. Example: parent 1000 wide, view 800x600, form 650x500 gives a sidebar
		/// of 200 and a location of (200 + 75, 50) = (275, 50).
		/// </summary>
		public void resetPosition()
		{
			RECT shellDocRect = new RECT();
			RECT parentRect = new RECT(); 
			
			if ( m_shellDocHandle == IntPtr.Zero )
				m_shellDocHandle = NativeMethods.FindWindowEx(GetParentSafe(this.Handle), IntPtr.Zero, "Shell DocObject View", ""); 

			if ( m_shellDocHandle != IntPtr.Zero )
			{
				if (NativeMethods.GetWindowRect(m_shellDocHandle	, ref shellDocRect) &&
					NativeMethods.GetWindowRect(GetParentSafe(this.Handle)			, ref parentRect))
				{ 
					// Recording the size lets timerMoved_Tick recenter only when the size changes.
					m_nLastWidth = shellDocRect.Right - shellDocRect.Left; 
					m_nLastHeight = shellDocRect.Bottom - shellDocRect.Top; 

					int iSidebarWidth = (parentRect.Right - parentRect.Left) - (shellDocRect.Right - shellDocRect.Left);

					this.Location = new Point( iSidebarWidth + (((shellDocRect.Right - shellDocRect.Left ) - this.Width ) / 2 ), ((shellDocRect.Bottom - shellDocRect.Top ) - this.Height) / 2 );
				}
			}
			else
			{
				// With no document view found, the form is centered over the whole parent window
				// instead.
				if (NativeMethods.GetWindowRect(GetParentSafe(this.Handle), ref shellDocRect))
				{ 
					m_nLastWidth = shellDocRect.Right - shellDocRect.Left; 
					m_nLastHeight = shellDocRect.Bottom - shellDocRect.Top; 

					this.Location = new Point( ((shellDocRect.Right - shellDocRect.Left ) - this.Width ) / 2 , ((shellDocRect.Bottom - shellDocRect.Top ) - this.Height) / 2 );
				}
			}
		}

		/// <summary>
		/// Formats the GUID in "B" style, with braces, before passing it by reference. A malformed
		/// strGUID makes the Guid constructor throw.
		/// </summary>
		public void ShowBrowserBar(string strGUID, bool bShow)
		{
			object guid = new Guid(strGUID).ToString("B");
			object show = bShow;
			object unusedArg = null;
			m_cyvebexBHO._webbrowser.ShowBrowserBar(ref guid, ref show, ref unusedArg);
		}

		/// <summary>
		/// Dispatches movie calls by function name and returns results through SetReturnValue.
		/// Unknown names and any exception set no return value.
		/// </summary>
		private void axShockwaveFlash_FlashCall(object sender, _IShockwaveFlashEvents_FlashCallEvent e)
		{
			try
			{
				ExternalInterfaceCall eic = ExternalInterfaceSerializer.DecodeInvoke(e.request);

				ExternalInterfaceCallEventArgs ee = new ExternalInterfaceCallEventArgs(eic);

				if (ee.FunctionCall.FunctionName.CompareTo("hasDataReady") == 0)
				{
					lock (lockData)
					{
						// bool.ToString sends "True" or "False" as text.
						axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult((queueData.Count > 0).ToString()));
					}
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("getData") == 0)
				{
					lock (lockData)
					{
						// An empty queue yields an empty string, which QueueMessage never
						// enqueues, so it cannot be confused with a real message.
						if ( queueData.Count > 0)
							axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult((string)queueData.Dequeue()));
						else
							axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(""));
					}
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("getGUID") == 0)
				{
					axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.GuidIPC));
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("IsLoggedIn") == 0)
				{
					// The reply from SendReceiveIPCMessage is returned to the movie within the
					// same call.
					axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.SendReceiveIPCMessage("IsLoggedIn")));
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("showCyvebexSiderbar") == 0)
				{
					ShowBrowserBar("AE07101B-6902-0272-AF68-0333EA26E113",true);
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("GetCyvebexPlaces") == 0)
				{
					axShockwaveFlash.SetReturnValue(ExternalInterfaceSerializer.EncodeResult(_ipcListener.SendReceiveIPCMessage("GetCyvebexPlaces")));
				}
				else if ( ee.FunctionCall.FunctionName.CompareTo("processDataControl") == 0)
				{
					processDataControl((string)ee.FunctionCall.Arguments[0]); 
				}
				else if (ee.FunctionCall.FunctionName.CompareTo("saveSharePlaces") == 0)
				{
					string sharePlaces = (string)ee.FunctionCall.Arguments[0]; 
					
					// Opens the key for writing and creates it if missing. startCoolShow later
					// reads the stored SharePlaces value back.
					RegistryKey newkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Cyvebex", true); 

					if (null == newkey) 
						newkey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Cyvebex");
				
					if ( null != newkey ) 
					{
						newkey.SetValue("SharePlaces",sharePlaces); 
						newkey.Close(); 
					}
				}
				else if ( ee.FunctionCall.FunctionName.CompareTo("processDataExe") == 0)
				{
					// Runs on a thread-pool thread so the movie's call returns without waiting,
					// with Arguments[0] passed as the state object.
					ThreadPool.QueueUserWorkItem(_ipcListener.SendIPCMessage,ee.FunctionCall.Arguments[0]); 
				}
				else if ( ee.FunctionCall.FunctionName.CompareTo("close") == 0)
				{
					// BeginInvoke posts FadeOut to the form's message loop, so it runs after this
					// handler returns.
					this.BeginInvoke(new FadeOutDelegate(FadeOut));
				}
			}
			catch (Exception)
			{
			}
		}

		private void axShockwaveFlash_FSCommand(object sender, _IShockwaveFlashEvents_FSCommandEvent e)
		{
		}

		public void FadeOut()
		{
			// Stopping both timers keeps the hidden form from growing or being repositioned.
			timerMoved.Stop(); 
			this.timerCoolShow.Stop();
			this.Hide(); 
			m_gShareForm.m_bShowingDetails = false; 
		}
		private void GShareDetailsForm_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Builds the page summary, queues it for the movie, and starts the grow animation.
		/// </summary>
		public void startCoolShow()
		{
			string fullURL = m_cyvebexBHO._webbrowser.LocationURL; 
			string tinyURL = m_cyvebexBHO._webbrowser.LocationURL; 
			string title = m_cyvebexBHO._webbrowser.LocationName; 
			string articleText = m_cyvebexBHO.getDocumentText200();
			string sharePlaces = ""; 
		
			// Uses the document's own title when LocationName is empty, contains "http" in any
			// case, or equals the URL.
			if ( title == null || title == "" || title.ToLower().IndexOf("http") != -1 || fullURL == title )
			{
				IHTMLDocument2 HTMLDoc = (IHTMLDocument2) m_cyvebexBHO._webbrowser.Document;

				title = HTMLDoc.title; 
			}
				
			try
			{
				// If conversion throws, tinyURL keeps the full URL.
				TinyUrlHelper MyTinyURLHelper = new TinyUrlHelper();

				tinyURL = MyTinyURLHelper.ConvertUrlsToTinyUrls(tinyURL);
			}
			catch(Exception )
			{
			}

			RegistryKey newKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Cyvebex"); 
					
			if ( null != newKey )
			{
				sharePlaces = (string)newKey.GetValue("SharePlaces",""); 
				newKey.Close(); 
			}

			// Every field is URL-encoded inside a single Cyvebex element. SharePlaces stays empty
			// when the key or value is missing.
			StringWriter sw = new StringWriter();
			XmlTextWriter xtw = new XmlTextWriter(sw);
			xtw.Formatting = Formatting.None; 
			xtw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			xtw.WriteStartElement("Cyvebex");
			xtw.WriteElementString("Command",	"SnizzleDizzle"	);	
			xtw.WriteElementString("FullURL",	System.Web.HttpUtility.UrlEncode(fullURL)); 
			xtw.WriteElementString("TinyURL",	System.Web.HttpUtility.UrlEncode(tinyURL)); 
			xtw.WriteElementString("Title",		System.Web.HttpUtility.UrlEncode(title)); 
			xtw.WriteElementString("ArticleText",System.Web.HttpUtility.UrlEncode(articleText)); 
			xtw.WriteElementString("SharePlaces",System.Web.HttpUtility.UrlEncode(sharePlaces)); 
			xtw.WriteEndElement();
			xtw.Flush();
			xtw.Close(); 

			QueueMessage(sw.ToString());
			// Starting from height 20, each 25 ms tick adds 20, so height 500 is reached after 24
			// ticks and the next tick hands off to timerMoved.
			this.Height = 20; 
			this.timerCoolShow.Start(); 
			this.Show();
		}

		private void timerCoolShow_Tick(object sender, System.EventArgs e)
		{
			if ( this.Height < 500 )
			{
				this.Height += 20; 
			}
			else
			{
				timerMoved.Start();
				this.timerCoolShow.Stop(); 
			}
		}

		private void OnMessageReceived(string strMessage)
		{
			QueueMessage(strMessage);
		}
		
		/// <summary>
		/// Null or empty messages are dropped, and the lock is shared with the readers in the
		/// FlashCall handler.
		/// </summary>
		public void QueueMessage(string strMessage)
		{
			if ( strMessage != null && strMessage.Length > 0 )
			{
				lock (lockData)
				{
					queueData.Enqueue(strMessage);
				}
			}
		}

		/// <summary>
		/// Reads the message as an XML fragment with DTDs prohibited and no resolver, so no
		/// external entities are fetched. It stops at the closing Cyvebex element, and parse errors
		/// are swallowed.
		/// </summary>
		private void processDataControl(string strXMLMessage)
		{
			XmlTextReader rdrMessage = new XmlTextReader(strXMLMessage, XmlNodeType.Element, null);
			rdrMessage.DtdProcessing = DtdProcessing.Prohibit;
			rdrMessage.XmlResolver = null;
	
			try 
			{
				while (rdrMessage.Read())
				{
					rdrMessage.MoveToContent();

					if ( (rdrMessage.NodeType == XmlNodeType.EndElement) && rdrMessage.Name.CompareTo("Cyvebex") == 0 )
						break; 

					if ( rdrMessage.Name.CompareTo("Command") == 0 )
					{
						string strCommand = rdrMessage.ReadString();
					}
				}
			}
			catch (Exception )
			{
			}
			finally
			{
				// The reader is closed even when parsing fails.
				if ( rdrMessage != null )
					rdrMessage.Close(); 
			}
		}

		/// <summary>
		/// Every 20 ms, compares the reference window's size with the recorded one and calls
		/// resetPosition only on a change. It uses the same fallback to the parent window as
		/// resetPosition.
		/// </summary>
		private void timerMoved_Tick(object sender, System.EventArgs e)
		{
			RECT shellDocRect = new RECT();

			if ( m_shellDocHandle == IntPtr.Zero )
				m_shellDocHandle = NativeMethods.FindWindowEx(GetParentSafe(this.Handle), IntPtr.Zero, "Shell DocObject View", ""); 

			if ( m_shellDocHandle != IntPtr.Zero )
			{
				if (NativeMethods.GetWindowRect(m_shellDocHandle, ref shellDocRect))
				{ 
					if ( ( shellDocRect.Right - shellDocRect.Left ) != m_nLastWidth || ( shellDocRect.Bottom - shellDocRect.Top ) != m_nLastHeight )
						resetPosition();
				}
			}
			else
			{
				if (NativeMethods.GetWindowRect(GetParentSafe(this.Handle), ref shellDocRect))
				{ 
					if ( ( shellDocRect.Right - shellDocRect.Left ) != m_nLastWidth || ( shellDocRect.Bottom - shellDocRect.Top ) != m_nLastHeight )
						resetPosition(); 
				}
			}
		}
	}
}
