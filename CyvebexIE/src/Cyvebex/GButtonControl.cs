using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.ComponentModel;

using SHDocVw;
using GIEBandObjectLib;

namespace Cyvebex
{
	public class GButtonControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Timer timerCheckPos;
		private System.ComponentModel.IContainer components;

		private CyvebexBHO m_cyvebexBHO;

		private int m_nLastWidth = 0;
		private int m_nLastHeight = 0;
		
		public GButtonControl(CyvebexBHO cyvebexBHO)
		{
			m_cyvebexBHO = cyvebexBHO;

			m_nLastWidth = m_cyvebexBHO._webbrowser.Width;
			m_nLastHeight = m_cyvebexBHO._webbrowser.Height;

			InitializeComponent();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GButtonControl));
			this.timerCheckPos = new System.Windows.Forms.Timer(this.components);
			// 
			// timerCheckPos
			// 
			this.timerCheckPos.Enabled = true;
			this.timerCheckPos.Tick += new System.EventHandler(this.timerCheckPos_Tick);
			// 
			// GButtonControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Name = "GButtonControl";
			this.Size = new System.Drawing.Size(16, 16);
			this.Click += new System.EventHandler(this.GButtonControl_Click);
		}

		#endregion

		private void GButtonControl_Click(object sender, System.EventArgs e)
		{
			m_cyvebexBHO.showShareControl();
		}

		private void timerCheckPos_Tick(object sender, System.EventArgs e)
		{
			if(m_nLastWidth != m_cyvebexBHO._webbrowser.Width)
			{
				m_nLastWidth = m_cyvebexBHO._webbrowser.Width;
				m_nLastHeight = m_cyvebexBHO._webbrowser.Height;

				this.Location = new Point(m_nLastWidth - 182,4);
				this.BringToFront();
			}
		}
	}
}
