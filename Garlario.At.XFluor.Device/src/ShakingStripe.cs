/*
 * A stripe for shaking settings that hands its ShakingData to an embedded CtrlShakingParameters
 * control. InitializeData gives that control this stripe and the data, then lets the control
 * initialize itself. The link label creates a wait-timer stripe keyed "idWaitTimer" relative to
 * this stripe. UpdateParameterString builds the summary text from the shaking mode and duration.
 */
namespace Garlario.At.XFluor.Device {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Garlario.At.Common;
    using Garlario.At.Common.Controls;
    using Garlario.At.XFluor.Core;

    public class ShakingStripe : StripesBar {
        private GarlarioLinkLabel linkLabelWait;
        private CtrlShakingParameters oCtrlShakingParameters;
        private IContainer components;

        public ShakingStripe() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShakingStripe));
            this.oCtrlShakingParameters = new CtrlShakingParameters();
            this.linkLabelWait = new GarlarioLinkLabel();
            base.SuspendLayout();
            this.oCtrlShakingParameters.Data = null;
            resources.ApplyResources(this.oCtrlShakingParameters, "oCtrlShakingParameters");
            this.oCtrlShakingParameters.Name = "oCtrlShakingParameters";
            this.oCtrlShakingParameters.ParentStripe = null;
            resources.ApplyResources(this.linkLabelWait, "linkLabelWait");
            this.linkLabelWait.Name = "linkLabelWait";
            this.linkLabelWait.TabStop = true;
            this.linkLabelWait.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelWait_LinkClicked);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.linkLabelWait);
            base.Controls.Add(this.oCtrlShakingParameters);
            base.Name = "ShakingStripe";
            base.Controls.SetChildIndex(this.oCtrlShakingParameters, 0);
            base.Controls.SetChildIndex(this.linkLabelWait, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void linkLabelWait_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            base.CreateStripeFromKey("idWaitTimer", this);
        }

        public override void InitializeData() {
            // Unlike UpdateParameterString, this method does not check for null, so a null Data is
            // passed on to the control as is.
            ShakingData data = (ShakingData) base.Data;
            // Both properties are set before the control's InitializeData runs, replacing the null
            // values assigned in InitializeComponent.
            this.oCtrlShakingParameters.ParentStripe = this;
            this.oCtrlShakingParameters.Data = data;
            this.oCtrlShakingParameters.InitializeData();
        }

        protected override void InitializeValues() {
        }

        public override void UpdateParameterString() {
            ShakingData data = (ShakingData) base.Data;
            if (data != null) {
                // The mode and the duration are passed as the first and second format arguments,
                // each already converted with ToString.
                base.Parameter = string.Format(Garlario.At.XFluor.Device.Properties.Resources.MaskShakingInfo, data.ShakingMode.ToString(), data.Duration.ToString());
            }
        }
    }
}
