/*
 * Hosts the parameter control for the remaining-wait-timer command inside a stripe and fills the
 * stripe's parameter summary from the command data. InitializeData passes the stripe and its data
 * to the hosted control before asking that control to initialize. UpdateParameterString formats
 * the stored wait time into a resource string, and does nothing while Data is null.
 */
using System.Windows.Forms;
using System.Resources;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;


namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// This class contains the parameter stripe for the remaining wait timer command device.
    /// </summary>
    
    public class RemainingWaitTimerStripe : StripesBar
    {
        /// <summary>
        /// The hosted parameter control. The designer leaves its Data and ParentStripe null, and
        /// InitializeData fills them in.
        /// </summary>
        private CtrlRemainingWaitTimerParameters oCtrlRemainingWaitTimerParameters;
        private System.ComponentModel.IContainer components;

        #region Initializing
        /// <summary>
        /// Initializes a new instance of the <see cref="RemainingWaitTimerStripe"/> class.
        /// </summary>
        public RemainingWaitTimerStripe()
        {
            InitializeComponent();
        }
        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Indicates whether C# destructor is dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemainingWaitTimerStripe));
            this.oCtrlRemainingWaitTimerParameters = new Garlario.At.XFluor.Device.CtrlRemainingWaitTimerParameters();
            this.SuspendLayout();
            // 
            // oCtrlRemainingWaitTimerParameters
            // 
            this.oCtrlRemainingWaitTimerParameters.Data = null;
            resources.ApplyResources(this.oCtrlRemainingWaitTimerParameters, "oCtrlRemainingWaitTimerParameters");
            this.oCtrlRemainingWaitTimerParameters.Name = "oCtrlRemainingWaitTimerParameters";
            this.oCtrlRemainingWaitTimerParameters.ParentStripe = null;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.oCtrlRemainingWaitTimerParameters);
            this.Name = "RemainingWaitTimerStripe";
            this.Controls.SetChildIndex(this.oCtrlRemainingWaitTimerParameters, 0);
            this.ResumeLayout(false);

        }
        #endregion


        #region Initialize values
        /// <summary>
        /// Initialize the property values
        /// </summary>
        protected override void InitializeValues()
        {
        }

        #endregion

        #region Initialize Data
        /// <summary>
        /// Initialize controls with the command data, only.
        /// </summary>
        override public void InitializeData()
        {
            // The cast throws InvalidCastException if Data holds another command type. A null Data
            // passes the cast and reaches the hosted control as null.
            RemainingWaitTimerData oData = (RemainingWaitTimerData)Data;
            oCtrlRemainingWaitTimerParameters.ParentStripe = this;
            oCtrlRemainingWaitTimerParameters.Data = oData;
            // This call comes after ParentStripe and Data are assigned, so the control initializes
            // against this stripe and its current data.
            oCtrlRemainingWaitTimerParameters.InitializeData();
        }

        #endregion
        #region UpdateData
        /// <summary>
        /// Update the parameter string from the command data.
        /// </summary>
        override public void UpdateParameterString()
        {
            if (Data != null)
            {
                RemainingWaitTimerData oData = (RemainingWaitTimerData)Data;

                // The wait time is converted with its own ToString and inserted into the
                // ParameterTimer format string, which becomes the stripe's summary text.
                this.Parameter = string.Format(ResourceStrParameters.ParameterTimer, oData.WaitTime.ToString());
            }
        }
        #endregion
    }
}
