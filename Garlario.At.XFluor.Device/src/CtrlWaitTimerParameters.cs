using System;

using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;



namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// User control for entering wait timer parameters.
	/// </summary>
    public partial class CtrlWaitTimerParameters : BaseCtrlParameters
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CtrlWaitTimerParameters()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Enables and disables GUI elements according to the checked state of the radio buttons.
        /// </summary>
        public override void UpdateControlState()
        {
            // update default values in the dialog
            WaitTimerData objData = (WaitTimerData)this.Data;
            if (objData != null)
            {
                if (objData.HasInjectionStripe || (objData.HasKineticStripe))
                {
                    // this is not a stripe wait option, show all available options
                    groupBoxOptions.Visible = true;
                }
                else
                {
                    groupBoxOptions.Visible = false;
                }
                if (objData.HasInjectionStripe)
                {
                    checkBoxInjectionRef.Enabled = true;
                    // Setting Checked raises CheckedChanged, which copies the state back into
                    // InjectionReference.
                    checkBoxInjectionRef.Checked = objData.InjectionReference;
                }
                else
                {
                    checkBoxInjectionRef.Enabled = false;
                    // Clearing the disabled box also sets InjectionReference to false through the
                    // CheckedChanged handler.
                    checkBoxInjectionRef.Checked = false;
                }
                // check if there's a parent kinetic loop
                StripeData nextParentLoop = this.Data.List.GetNextStripeInParent(this.Data);
                // Skipping the wait after the last cycle is offered only inside a kinetic stripe
                // when no further stripe follows in the parent.
                if (objData.HasKineticStripe && nextParentLoop == null)
                {
                    garlarioCheckIgnorWaitForLastCycle.Enabled = true;
                    garlarioCheckIgnorWaitForLastCycle.Checked = objData.IgnorWaitForLastKineticCycle;
                }
                else
                {
                    garlarioCheckIgnorWaitForLastCycle.Enabled = false;
                    // Clearing the box also resets IgnorWaitForLastKineticCycle in the data
                    // through its CheckedChanged handler.
                    garlarioCheckIgnorWaitForLastCycle.Checked = false;
                }
            }
        }

        /// <summary>
        /// Disables dialog elements that are listed in the parameter.
        /// </summary>
        public override void DisableDialogElements(string sDisableElements)
        {
            if (!string.IsNullOrEmpty(sDisableElements))
            {
                // Element names are separated by '|' and matched exactly and case-sensitively.
                string[] sElements = sDisableElements.Split('|');
                if (sElements.Length > 0)
                {
                    foreach (string sElement in sElements)
                    {

                        //	all dialog elements that should be disabled (this saves an interface member to control the elements from the robot control )
                        if (sElement.Equals("groupBoxOptions"))
                        {
                            // Only "groupBoxOptions" is recognised; any other name is ignored.
                            this.groupBoxOptions.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes settings in the dialog window.
        /// </summary>
        public override void InitializeData()
        {
            // A Data object of another type throws on the cast; only null skips the update.
            WaitTimerData objData = (WaitTimerData)this.Data;
            if( objData != null )
            {			
                this.UpdateDialogElements(objData);
            }
        }

        /// <summary>
        /// Updates dialog elements.
        /// </summary>
        /// <param name="objData"></param>
        private void UpdateDialogElements(WaitTimerData objData)
        {
            if (objData != null)
            {
                // get wait time
                DateTime dtMinDate = this.dateTimePickerWait.MinDate;
                // The picker shows the wait as an offset from its MinDate, so the stored duration
                // is added to MinDate. For example, a 90 s wait is shown as MinDate plus 90 s,
                // which reads 00:01:30 in the time display.
                TimeSpan ts = new TimeSpan((dtMinDate.Ticks + objData.WaitTime.Ticks));
                // Setting Value raises ValueChanged, which writes the same duration back into
                // WaitTime.
                this.dateTimePickerWait.Value = new System.DateTime(ts.Ticks);
                // Unlike UpdateControlState, this shows the stored flag even when the box ends up
                // disabled.
                this.checkBoxInjectionRef.Checked = objData.InjectionReference;
                if (objData.HasInjectionStripe)
                {
                    checkBoxInjectionRef.Enabled = true;
                }
                else
                {
                    checkBoxInjectionRef.Enabled = false;
                }
                this.garlarioCheckIgnorWaitForLastCycle.Checked = objData.IgnorWaitForLastKineticCycle;
                if (objData.HasKineticStripe)
                {
                    garlarioCheckIgnorWaitForLastCycle.Enabled = true;
                }
                else
                {
                    garlarioCheckIgnorWaitForLastCycle.Enabled = false;
                }
            }
        }
        #endregion

        #region Event methods
        /// <summary>
        /// Updates data when the value of the date/time picker is changed.
        /// </summary>
        private void dateTimePickerWait_ValueChanged(object sender, EventArgs e)
        {
            WaitTimerData objData = (WaitTimerData)this.Data;
            if (objData != null)
            {
                // This is the inverse of UpdateDialogElements: WaitTime is the picker value minus
                // MinDate, so it never includes the MinDate base.
                DateTime objTimeSelected = this.dateTimePickerWait.Value;
                // set wait timer time
                objData.WaitTime = new TimeSpan(objTimeSelected.Ticks - this.dateTimePickerWait.MinDate.Ticks);
            }
        }

        /// <summary>
        /// Updates data when the injectionReference checkbox value is changed.
        /// </summary>
        private void checkBoxInjectionRef_CheckedChanged(object sender, EventArgs e)
        {
            WaitTimerData objData = (WaitTimerData)this.Data;
            if (objData != null)
            {
                objData.InjectionReference = this.checkBoxInjectionRef.Checked;
            }
        }
        #endregion

        /// <summary>
        /// Updates data when the value of the ignor last kinetic cycle checkbox value is changed.
        /// </summary>
        private void garlarioCheckIgnorWaitForLastCycle_CheckedChanged(object sender, EventArgs e)
        {
            WaitTimerData objData = (WaitTimerData)this.Data;
            if (objData != null)
            {
                objData.IgnorWaitForLastKineticCycle = this.garlarioCheckIgnorWaitForLastCycle.Checked;
            }
        }
	}
}
