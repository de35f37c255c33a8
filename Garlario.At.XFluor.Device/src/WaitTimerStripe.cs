using System;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// Stripe that edits one WaitTimerData through an embedded CtrlWaitTimerParameters and
    /// summarises it as its Parameter string.
    /// </summary>
    public class WaitTimerStripe : StripesBar
    {
        private CtrlWaitTimerParameters oCtrlWaitTimerParameters;
        private IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitTimerStripe"/> class.
        /// </summary>
        public WaitTimerStripe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitTimerStripe));
            this.oCtrlWaitTimerParameters = new Garlario.At.XFluor.Device.CtrlWaitTimerParameters();
            this.SuspendLayout();
            // 
            // oCtrlWaitTimerParameters
            // 
            this.oCtrlWaitTimerParameters.Data = null;
            resources.ApplyResources(this.oCtrlWaitTimerParameters, "oCtrlWaitTimerParameters");
            this.oCtrlWaitTimerParameters.Name = "oCtrlWaitTimerParameters";
            this.oCtrlWaitTimerParameters.ParentStripe = null;
            // 
            // WaitTimerStripe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.oCtrlWaitTimerParameters);
            this.Name = "WaitTimerStripe";
            this.Controls.SetChildIndex(this.oCtrlWaitTimerParameters, 0);
            this.ResumeLayout(false);

        }

        #endregion

        ///<summary>
        ///InitializeValues.
        ///</summary>
        protected override void InitializeValues()
        {
        }

        ///<summary>
        ///InitializeData.
        ///</summary>
        public override void InitializeData()
        {
            // Data of another type throws InvalidCastException; null is passed on to the editor
            // unchanged.
            WaitTimerData objData = (WaitTimerData) Data;
            
            oCtrlWaitTimerParameters.ParentStripe = this;
            oCtrlWaitTimerParameters.Data = objData;
            oCtrlWaitTimerParameters.InitializeData();
        }

        /// <summary>
        ///Create parameter string according to stripe settings.
        ///<see cref="Garlario.At.XFluor.Core.StripesBar.Parameter"/> 
        ///</summary>
        public override void UpdateParameterString()
        {
            WaitTimerData objData = (WaitTimerData) Data;
            if (objData != null)
            {
                // With null Data, Parameter keeps its previous value.
                Parameter = String.Format(ResourceStrParameters.ParameterTimer, objData.WaitTime.ToString());
            }
        }

        /// <summary>
        /// Updates the state of the control.
        /// </summary>
        public override void UpdateControlState()
        {
            if (oCtrlWaitTimerParameters != null)
            {
                oCtrlWaitTimerParameters.UpdateControlState();
            }
        }
    }
}
