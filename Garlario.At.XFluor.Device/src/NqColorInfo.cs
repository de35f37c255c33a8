/*
 * Displays a small always-on-top legend window that explains the well colours, and pops it up
 * beside a parent container when the mouse rests there. Entering the parent starts a 1200 ms
 * timer. When the timer elapses, the form is positioned in screen coordinates and shown on the
 * parent's UI thread. Leaving the parent cancels that timer and hides the form. SetState
 * highlights the captions and swatches that fit the current phase, and the colour properties
 * expose the swatch colours themselves.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;

using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.Device
{
	public class NqColorInfo : System.Windows.Forms.Form
	{
		/// <summary>
		/// Delay in milliseconds between the mouse entering the parent and the legend appearing.
		/// </summary>
		const int m_iDelay = 1200;

		private System.Windows.Forms.PictureBox pictureBoxBadWellsS;
		private System.Windows.Forms.PictureBox pictureBoxUnselectedWells;
		private System.Windows.Forms.PictureBox pictureBoxSelectedWells;
		private System.Windows.Forms.PictureBox pictureBoxBlankWells;
		private System.Windows.Forms.PictureBox pictureBoxBadWellU;
		private System.Windows.Forms.Label labelMeasCapt;
		private System.Windows.Forms.Label labelBlankCapt;
		private System.Windows.Forms.Label labelBadWellsCapt;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBoxBlankU;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each colour is read live from its swatch's BackColor, so the colours set in
		/// InitializeComponent are the single place these values come from.
		/// </summary>
		public System.Drawing.Color ColorBlankSelected { get { return this.pictureBoxBlankWells.BackColor;} }
		public System.Drawing.Color ColorBlankUnselected { get { return this.pictureBoxBlankU.BackColor;} }
		public System.Drawing.Color ColorBadWellSelected { get { return this.pictureBoxBadWellsS.BackColor;} }
		public System.Drawing.Color ColorBadWellUnselected { get { return this.pictureBoxBadWellU.BackColor;} }
		public System.Drawing.Color ColorWellSelected { get { return this.pictureBoxSelectedWells.BackColor;} }
		public System.Drawing.Color ColorWellUnselected { get { return this.pictureBoxUnselectedWells.BackColor;} }

		private ContainerControl m_oParent;
		private System.Timers.Timer mouseTimer;
		private System.Drawing.Point m_oFirstLocation;

		/// <summary>
		/// The parent must be non-null, because its mouse events are subscribed here and its size,
		/// ParentForm and parent chain are used later to place the legend.
		/// </summary>
		public NqColorInfo(ContainerControl parent)
		{
			m_oParent =parent;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// initial saver of Location
			this.m_oFirstLocation =this.Location;
			
			this.m_oParent.MouseEnter += new EventHandler(MyMouseEnter);
			this.m_oParent.MouseLeave += new EventHandler(MyMouseLeave);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NqColorInfo));
			this.pictureBoxBadWellsS = new System.Windows.Forms.PictureBox();
			this.pictureBoxUnselectedWells = new System.Windows.Forms.PictureBox();
			this.pictureBoxSelectedWells = new System.Windows.Forms.PictureBox();
			this.pictureBoxBlankWells = new System.Windows.Forms.PictureBox();
			this.pictureBoxBadWellU = new System.Windows.Forms.PictureBox();
			this.labelMeasCapt = new System.Windows.Forms.Label();
			this.labelBlankCapt = new System.Windows.Forms.Label();
			this.labelBadWellsCapt = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBoxBlankU = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBadWellsS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnselectedWells)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSelectedWells)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankWells)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBadWellU)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankU)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxBadWellsS
			// 
			this.pictureBoxBadWellsS.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(217)), ((System.Byte)(141)), ((System.Byte)(141)));
			resources.ApplyResources(this.pictureBoxBadWellsS, "pictureBoxBadWellsS");
			this.pictureBoxBadWellsS.Name = "pictureBoxBadWellsS";
			this.pictureBoxBadWellsS.TabStop = false;
			// 
			// pictureBoxUnselectedWells
			// 
			this.pictureBoxUnselectedWells.BackColor = System.Drawing.Color.SteelBlue;
			resources.ApplyResources(this.pictureBoxUnselectedWells, "pictureBoxUnselectedWells");
			this.pictureBoxUnselectedWells.Name = "pictureBoxUnselectedWells";
			this.pictureBoxUnselectedWells.TabStop = false;
			// 
			// pictureBoxSelectedWells
			// 
			this.pictureBoxSelectedWells.BackColor = System.Drawing.Color.Gold;
			resources.ApplyResources(this.pictureBoxSelectedWells, "pictureBoxSelectedWells");
			this.pictureBoxSelectedWells.Name = "pictureBoxSelectedWells";
			this.pictureBoxSelectedWells.TabStop = false;
			// 
			// pictureBoxBlankWells
			// 
			this.pictureBoxBlankWells.BackColor = System.Drawing.Color.LightYellow;
			this.pictureBoxBlankWells.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pictureBoxBlankWells, "pictureBoxBlankWells");
			this.pictureBoxBlankWells.Name = "pictureBoxBlankWells";
			this.pictureBoxBlankWells.TabStop = false;
			// 
			// pictureBoxBadWellU
			// 
			this.pictureBoxBadWellU.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(133)), ((System.Byte)(35)), ((System.Byte)(139)));
			resources.ApplyResources(this.pictureBoxBadWellU, "pictureBoxBadWellU");
			this.pictureBoxBadWellU.Name = "pictureBoxBadWellU";
			this.pictureBoxBadWellU.TabStop = false;
			// 
			// labelMeasCapt
			// 
			resources.ApplyResources(this.labelMeasCapt, "labelMeasCapt");
			this.labelMeasCapt.Name = "labelMeasCapt";
			// 
			// labelBlankCapt
			// 
			resources.ApplyResources(this.labelBlankCapt, "labelBlankCapt");
			this.labelBlankCapt.Name = "labelBlankCapt";
			// 
			// labelBadWellsCapt
			// 
			resources.ApplyResources(this.labelBadWellsCapt, "labelBadWellsCapt");
			this.labelBadWellsCapt.Name = "labelBadWellsCapt";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// pictureBoxBlankU
			// 
			this.pictureBoxBlankU.BackColor = System.Drawing.Color.SteelBlue;
			this.pictureBoxBlankU.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pictureBoxBlankU, "pictureBoxBlankU");
			this.pictureBoxBlankU.Name = "pictureBoxBlankU";
			this.pictureBoxBlankU.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// NqColorInfo
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Info;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBoxBadWellsS);
			this.Controls.Add(this.pictureBoxBlankU);
			this.Controls.Add(this.pictureBoxUnselectedWells);
			this.Controls.Add(this.pictureBoxSelectedWells);
			this.Controls.Add(this.pictureBoxBlankWells);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pictureBoxBadWellU);
			this.Controls.Add(this.labelMeasCapt);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.labelBlankCapt);
			this.Controls.Add(this.labelBadWellsCapt);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "NqColorInfo";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBadWellsS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnselectedWells)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSelectedWells)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankWells)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBadWellU)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankU)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The swatches and caption for the given phase are enabled and framed with a single
		/// border, while all others are disabled and borderless. Blanking shows only the blank
		/// pair; blankingWithBadWells adds the bad-well pair; measuring shows only the ordinary
		/// well pair. An unlisted value returns with nothing changed.
		/// </summary>
		public void SetState(state theState)
		{
			switch (theState)
			{
				case state.blanking:
				{
				    this.labelBlankCapt.Enabled         =true;
				    this.labelBadWellsCapt.Enabled      =false;
				    this.labelMeasCapt.Enabled          =false;

                    this.pictureBoxBlankWells.Enabled   =true;
					this.pictureBoxBlankU.Enabled       =true;
					this.pictureBoxBlankWells.BorderStyle   =BorderStyle.FixedSingle;
					this.pictureBoxBlankU.BorderStyle       =BorderStyle.FixedSingle;
					
					this.pictureBoxBadWellsS.Enabled    =false;
					this.pictureBoxBadWellU.Enabled     =false;
					this.pictureBoxSelectedWells.Enabled=false;
					this.pictureBoxUnselectedWells.Enabled=false;
					this.pictureBoxBadWellsS.BorderStyle   =BorderStyle.None;
					this.pictureBoxBadWellU.BorderStyle    =BorderStyle.None;
					this.pictureBoxSelectedWells.BorderStyle=BorderStyle.None;
					this.pictureBoxUnselectedWells.BorderStyle=BorderStyle.None;
				}break;
				case state.blankingWithBadWells:
				{
				    this.labelBlankCapt.Enabled         =true;
				    this.labelBadWellsCapt.Enabled      =true;
				    this.labelMeasCapt.Enabled          =false;
				    
                    this.pictureBoxBlankWells.Enabled   =true;
					this.pictureBoxBlankU.Enabled       =true;
	                this.pictureBoxBadWellsS.Enabled    =true;
					this.pictureBoxBadWellU.Enabled     =true;
					this.pictureBoxBlankWells.BorderStyle   =BorderStyle.FixedSingle;
					this.pictureBoxBlankU.BorderStyle       =BorderStyle.FixedSingle;
					this.pictureBoxBadWellsS.BorderStyle    =BorderStyle.FixedSingle;
					this.pictureBoxBadWellU.BorderStyle     =BorderStyle.FixedSingle;
					
					this.pictureBoxSelectedWells.Enabled=false;
					this.pictureBoxUnselectedWells.Enabled=false;
					this.pictureBoxSelectedWells.BorderStyle=BorderStyle.None;
					this.pictureBoxUnselectedWells.BorderStyle=BorderStyle.None;
				}break;
				case state.measuring:
				{
				    this.labelBlankCapt.Enabled         =false;
				    this.labelBadWellsCapt.Enabled      =false;
				    this.labelMeasCapt.Enabled          =true;
				    
                    this.pictureBoxBlankWells.Enabled   =false;
					this.pictureBoxBlankU.Enabled       =false;
					this.pictureBoxBadWellsS.Enabled    =false;
					this.pictureBoxBadWellU.Enabled     =false;
					this.pictureBoxBlankWells.BorderStyle   =BorderStyle.None;
					this.pictureBoxBlankU.BorderStyle       =BorderStyle.None;
					this.pictureBoxBadWellsS.BorderStyle    =BorderStyle.None;
					this.pictureBoxBadWellU.BorderStyle     =BorderStyle.None;
					
					this.pictureBoxSelectedWells.Enabled=true;
					this.pictureBoxUnselectedWells.Enabled=true;
					this.pictureBoxSelectedWells.BorderStyle=BorderStyle.FixedSingle;
					this.pictureBoxUnselectedWells.BorderStyle=BorderStyle.FixedSingle;
				}break;
				default: return;
			}
		}
				
		/// <summary>
		/// Converts the base location into screen coordinates beside the parent's right edge. For
		/// example, with a base of (0,0), a parent 300 wide, the form at (100,50) and one panel at
		/// (10,20) between parent and form, the result is (410,70).
		/// </summary>
		private void Locate()
		{
			// first location of this
			this.Location =this.m_oFirstLocation;
			// move to the microplate (Parent)
			this.Location =this.Location+new System.Drawing.Size(this.m_oParent.Size.Width ,0);
			// move from the ParentForm to Screen
			this.Location +=(System.Drawing.Size)this.m_oParent.ParentForm.Location;
			
			// move parents
			System.Windows.Forms.Control theParent =this.m_oParent.Parent;
			// Walks up from the parent's container, adding each intermediate container's offset
			// until the owning form is reached. If the parent sits directly on the form, nothing
			// is added.
			while (theParent != this.m_oParent.ParentForm)
			{
				Location = Location + (System.Drawing.Size)(theParent.Location);
				theParent =theParent.Parent;
			}
			
			
		}
		
		private void MyMouseLeave(object sender, EventArgs e)
		{
			// destroy timer
			if (mouseTimer != null)
			{	
				// Closing the timer here stops a pending popup from appearing after the mouse has
				// already left.
				mouseTimer.Close();
			}
			if (this.Visible)
				this.Hide();
		}

		private void MyMouseEnter(object sender, EventArgs e)
		{

			// A fresh timer is created on each entry. Its Elapsed event is raised on a thread-pool
			// thread, not the UI thread.
			mouseTimer = new System.Timers.Timer();
			mouseTimer.Elapsed += new System.Timers.ElapsedEventHandler(mouseTimer_Elapsed);
			this.mouseTimer.Interval = m_iDelay; // 1200 ms wait 
			this.mouseTimer.Enabled = true;

		}

		private void mouseTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Closed on the first tick so the default auto-reset cannot show the form repeatedly.
			this.mouseTimer.Close();
			
			// Invoke runs MyShow on the parent's UI thread, because Locate and Show must not be
			// called from the timer thread.
			m_oParent.Invoke(new MethodInvoker(this.MyShow));
		}
		
		private void MyShow()
		{			
			this.Locate();
			this.Show();
		}

		#region NESTED

		public enum state
		{
			blanking					,
			blankingWithBadWells        ,
			measuring
		}
		#endregion
	}
}
