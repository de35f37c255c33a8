/*
 * Implements a collapsible details panel made of a caption label and a clickable image button that
 * toggles between expanded and collapsed states. Toggling through the Expanded property swaps the
 * button image and caption, then resizes the panel. When collapsed it shrinks to the button's
 * height plus vertical padding, and when expanded it restores a remembered height. After each
 * resize, a parent that is a StripesBar is asked to recompute its stripe heights. While expanded,
 * painting adds a divider line after the caption.
 */
#region Using

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core.Properties;

#endregion
	
namespace Garlario.At.XFluor.Core
{
	public class ViewDetailsControl : Panel
	{
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelText;
        private GarlarioLabel buttonDetails;

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewDetailsControl));
            this.labelText = new System.Windows.Forms.Label();
            this.buttonDetails = new Garlario.At.Common.Controls.GarlarioLabel();
            this.SuspendLayout();
            // 
            // labelText
            // 
            resources.ApplyResources(this.labelText, "labelText");
            this.labelText.Name = "labelText";
            // 
            // buttonDetails
            // 
            resources.ApplyResources(this.buttonDetails, "buttonDetails");
            this.buttonDetails.Image = global::Garlario.At.XFluor.Core.Properties.Resources.imageExpandClose;
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.MouseLeave += new System.EventHandler(this.buttonDetails_MouseLeave);
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            this.buttonDetails.MouseEnter += new System.EventHandler(this.buttonDetails_MouseEnter);
            // 
            // ViewDetailsControl
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.buttonDetails);
            this.Controls.Add(this.labelText);
            resources.ApplyResources(this, "$this");
            this.ParentChanged += new System.EventHandler(this.ViewDetailsControl_ParentChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ViewDetailsControl_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();
		}

        #endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// A null or empty alternative text makes UpdateButtons fall back to the localized show and
        /// hide captions.
        /// </summary>
        private string m_sAlternativeExpandedText = "";
        private string m_sAlternativeCollapsedText = "";
		private bool m_bExpanded = false;
		/// <summary>
		/// Height restored on expand; it stays zero until the first parent change, so expanding
		/// before then leaves the height unchanged.
		/// </summary>
		private int m_nOrgHeight = 0;

        public ViewDetailsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshes appearance, then size, so both reflect the current expanded flag.
        /// </summary>
        protected void UpdateControlState()
        {
            this.UpdateButtons();
            this.RecalcControlHeight();
        }

        protected void UpdateButtons()
        {
            if (m_bExpanded)
            {
                buttonDetails.Image = Resources.imageExpandClose;
                if (String.IsNullOrEmpty(m_sAlternativeExpandedText) == false)
                {
                    labelText.Text = m_sAlternativeExpandedText;
                }
                else
                {
                    labelText.Text = XFluorCoreLocalization.Caption_StripeDetails_Hide;
                }
            }
            else
            {
                buttonDetails.Image = Resources.imageExpandOpen;
                if (String.IsNullOrEmpty(m_sAlternativeCollapsedText) == false)
                {
                    labelText.Text = m_sAlternativeCollapsedText;
                }
                else
                {
                    labelText.Text = XFluorCoreLocalization.Caption_StripeDetails_Show;
                }
            }
        }

		protected void RecalcControlHeight()
		{
			if (m_bExpanded)
			{
				if (m_nOrgHeight > 0) this.Height = m_nOrgHeight;
			}
			else
			{
				// For example, a button 20 pixels high with top and bottom padding of 3 gives a
				// collapsed height of 26.
				this.Height = buttonDetails.Height + this.Padding.Top + this.Padding.Bottom;
			}
			// Any other parent type, or no parent at all, is not notified.
			StripesBar bar = this.Parent as StripesBar;
			if (bar != null) bar.CalcStripeHeight();
		}

		public bool Expanded
		{
			get
			{
				return m_bExpanded;
			}
			set
			{
                // Assigning the current value still refreshes the image, caption and height.
                m_bExpanded = value;
                UpdateControlState();
            }
		}

        #region Properties

        /// <summary>Gets or sets the text associated with this control.</summary>
        /// <returns>The text associated with this control.</returns>
        [Browsable(true), Bindable(true), Localizable(true), Category("Label Options"), Description("Text of the details label")]
        public string TextDetailsLabel
        {
            get
            {
                return this.labelText.Text;
            }
            set
            {
                // Text set here is overwritten by the next UpdateButtons call, such as on a toggle
                // or an alternative-text change.
                this.labelText.Text = value;
            }
        }

        public string AlternativeExpandedText
        {
            get
            {
                return m_sAlternativeExpandedText;
            }
            set
            {
                m_sAlternativeExpandedText = value;
                UpdateButtons();
            }
        }

        public string AlternativeCollapsedText
        {
            get
            {
                return m_sAlternativeCollapsedText;
            }
            set
            {
                m_sAlternativeCollapsedText = value;
                UpdateButtons();
            }
        }

        #endregion

        #region Event handlers

        void buttonDetails_Click(object sender, EventArgs e)
        {
            // Flips the state through the property so the full refresh runs.
            Expanded = !Expanded;
        }

        void buttonDetails_MouseEnter(object sender, System.EventArgs e)
        {
            // Highlights the button while hovered; MouseLeave resets it to transparent.
            buttonDetails.BackColor = XFluorColors.Rollover;
        }

        void buttonDetails_MouseLeave(object sender, System.EventArgs e)
        {
            buttonDetails.BackColor = System.Drawing.Color.Transparent;
        }

        private void ViewDetailsControl_Paint(object sender, PaintEventArgs e)
        {
            if (m_bExpanded)
            {
                // The line sits at the caption's vertical middle using integer division, so a
                // label at Top 4 with Height 13 gives Y 10.
                int YLine = labelText.Top + labelText.Height / 2;
                int XStart = labelText.Right;
                int XEnd = Width;
                Pen pen = new Pen(SystemColors.ControlDark, 1.0f);
                e.Graphics.DrawLine(pen, XStart, YLine, XEnd, YLine);
            }
        }

        private void ViewDetailsControl_ParentChanged(object sender, EventArgs e)
        {
            // Records the current height as the expanded height on every parent change, then
            // applies the current state, which collapses the panel when not expanded.
            m_nOrgHeight = this.Height;
            this.UpdateControlState();
        }

        #endregion
    }
}
