/*
 * Edits a remaining-wait-timer stripe's RemainingWaitTimerData through a time picker and two
 * reference check boxes. InitializeData copies the wait time and both flags into the controls, and
 * each control's change handler writes its new value straight back into the same data object, so
 * the data stays current without waiting for UpdateData. UpdateControlState decides which
 * reference options are available from the stripes around this one, and options that are not
 * allowed are unchecked as well as disabled. The wait time is a TimeSpan held in the picker as an
 * offset from the picker's MinDate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.XFluor.Core;


namespace Garlario.At.XFluor.Device
{
/// <summary>
/// Implements the user control for a Remaining-Wait-Timer.
/// </summary>
    public class CtrlRemainingWaitTimerParameters : BaseCtrlParameters
    {
        private System.ComponentModel.IContainer components;
        private Garlario.At.Common.Controls.GarlarioGroupBox groupBoxReference;
        private Garlario.At.Common.Controls.GarlarioCheckBox garlarioCheckIgnorWaitForLastCycle;
        private Garlario.At.Common.Controls.GarlarioCheckBox checkBoxInjectionRef;
        private Garlario.At.Common.Controls.GarlarioGroupBox groupBoxTimer;
        private Garlario.At.Common.Controls.GarlarioDateTimePicker dateTimePickerWait;
        private Garlario.At.Common.Controls.GarlarioLabel label1;
        private Garlario.At.Common.Controls.GarlarioLabel labelWaitTime;

        /// <summary>
        /// Initializes a new instance of the CtrlRemainingWaitTimerParameters class.
        /// </summary>
        public CtrlRemainingWaitTimerParameters()
        {
            // Dieser Aufruf ist für den Komponenten-Designer erforderlich.
            InitializeComponent();

        }




        #region public methods
        /// <summary>
        /// Sets the state(disabled/enabled) of UI elements
        /// </summary>
        public override void UpdateControlState()
        {
            // A null Data skips every update, while a Data of another stripe type makes the cast
            // throw.
            RemainingWaitTimerData objRWTData = (RemainingWaitTimerData)this.Data;
            if (objRWTData != null)
            {
                if ((objRWTData.HasInjectionStripe) || (objRWTData.HasKineticStripe))
                {
                    this.groupBoxReference.Enabled = true;
                }
                else
                {
                    this.groupBoxReference.Enabled = false;
                }
                if (objRWTData.HasInjectionStripe)
                {
                    this.checkBoxInjectionRef.Enabled = true;
                    this.checkBoxInjectionRef.Checked = objRWTData.InjectionReference;
                }
                else
                {
                    // Unchecking a checked box raises CheckedChanged, whose handler writes false
                    // into InjectionReference, so losing the injection stripe also clears the
                    // stored flag.
                    this.checkBoxInjectionRef.Enabled = false;
                    this.checkBoxInjectionRef.Checked = false;
                }
                // A null next stripe means this stripe is the last one in its parent, the only
                // position where ignoring the wait for the last kinetic cycle is offered.
                StripeData nextStripe = this.Data.List.GetNextStripeInParent(this.Data);
                if ((objRWTData.HasKineticStripe) && (nextStripe == null))
                {
                    this.garlarioCheckIgnorWaitForLastCycle.Enabled = true;
                    this.garlarioCheckIgnorWaitForLastCycle.Checked = objRWTData.IgnorWaitForLastKineticCycle ;
                }
                else
                {
                    this.garlarioCheckIgnorWaitForLastCycle.Enabled = false;
                    // As with the injection box, unchecking writes false back into
                    // IgnorWaitForLastKineticCycle through the change handler.
                    this.garlarioCheckIgnorWaitForLastCycle.Checked = false;
                }

            }
        }


        /// <summary>
        /// Initializes the UI elements
        /// </summary>
        public override void InitializeData()
        {
            RemainingWaitTimerData objRWTData = (RemainingWaitTimerData)this.Data;
            if (objRWTData != null)
            {
                // Maps the TimeSpan onto the picker as MinDate plus the wait: with MinDate at
                // midnight and a WaitTime of 01:30:00, Value becomes the MinDate day at 01:30.
                // Setting Value and Checked here raises the change handlers, which write the same
                // values back.
                this.dateTimePickerWait.Value = new DateTime(objRWTData.WaitTime.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                this.checkBoxInjectionRef.Checked = objRWTData.InjectionReference;
                this.garlarioCheckIgnorWaitForLastCycle.Checked = objRWTData.IgnorWaitForLastKineticCycle;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Is called when the value of the data time picker is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dateTimePickerWait_ValueChanged(object sender, EventArgs e)
        {
            // Data is null until it is assigned, so picker changes made before then are not
            // stored.
            RemainingWaitTimerData objRWTData = (RemainingWaitTimerData)this.Data;
            if (objRWTData != null)
            {
                // Inverse of the mapping in InitializeData: a Value of MinDate plus 2 minutes 5
                // seconds gives a WaitTime of 00:02:05.
                objRWTData.WaitTime = new TimeSpan(this.dateTimePickerWait.Value.Ticks - this.dateTimePickerWait.MinDate.Ticks);
            }
        }

        /// <summary>
        /// Is called when the status of the injection reference is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxInjectionRef_CheckedChanged(object sender, EventArgs e)
        {
            RemainingWaitTimerData objRWTData = (RemainingWaitTimerData)this.Data;
            if (objRWTData != null)
            {
                // Stored immediately on every toggle, including toggles made in code by
                // InitializeData and UpdateControlState.
                objRWTData.InjectionReference = this.checkBoxInjectionRef.Checked;
            }
        }

        /// <summary>
        /// Is called when the status of the checkbox is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void garlarioCheckIgnorWaitForLastCycle_CheckedChanged(object sender, EventArgs e)
        {
            RemainingWaitTimerData objRWTData = (RemainingWaitTimerData)this.Data;
            if (objRWTData != null)
            {
                // Same immediate write-back as the injection reference check box.
                objRWTData.IgnorWaitForLastKineticCycle = this.garlarioCheckIgnorWaitForLastCycle.Checked;
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Releases all resources used by this component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlRemainingWaitTimerParameters));
            this.groupBoxReference = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.garlarioCheckIgnorWaitForLastCycle = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.checkBoxInjectionRef = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.groupBoxTimer = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.dateTimePickerWait = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
            this.labelWaitTime = new Garlario.At.Common.Controls.GarlarioLabel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).BeginInit();
            this.groupBoxReference.SuspendLayout();
            this.groupBoxTimer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxReference
            // 
            this.groupBoxReference.Controls.Add(this.garlarioCheckIgnorWaitForLastCycle);
            this.groupBoxReference.Controls.Add(this.checkBoxInjectionRef);
            resources.ApplyResources(this.groupBoxReference, "groupBoxReference");
            this.groupBoxReference.Name = "groupBoxReference";
            this.groupBoxReference.TabStop = false;
            // 
            // garlarioCheckIgnorWaitForLastCycle
            // 
            resources.ApplyResources(this.garlarioCheckIgnorWaitForLastCycle, "garlarioCheckIgnorWaitForLastCycle");
            this.garlarioCheckIgnorWaitForLastCycle.Name = "garlarioCheckIgnorWaitForLastCycle";
            this.garlarioCheckIgnorWaitForLastCycle.CheckedChanged += new System.EventHandler(this.garlarioCheckIgnorWaitForLastCycle_CheckedChanged);
            // 
            // checkBoxInjectionRef
            // 
            resources.ApplyResources(this.checkBoxInjectionRef, "checkBoxInjectionRef");
            this.checkBoxInjectionRef.Name = "checkBoxInjectionRef";
            this.checkBoxInjectionRef.CheckedChanged += new System.EventHandler(this.checkBoxInjectionRef_CheckedChanged);
            // 
            // groupBoxTimer
            // 
            this.groupBoxTimer.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTimer.Controls.Add(this.dateTimePickerWait);
            this.groupBoxTimer.Controls.Add(this.label1);
            this.groupBoxTimer.Controls.Add(this.labelWaitTime);
            resources.ApplyResources(this.groupBoxTimer, "groupBoxTimer");
            this.groupBoxTimer.Name = "groupBoxTimer";
            this.groupBoxTimer.TabStop = false;
            // 
            // dateTimePickerWait
            // 
            resources.ApplyResources(this.dateTimePickerWait, "dateTimePickerWait");
            this.dateTimePickerWait.ErrProvider = null;
            this.dateTimePickerWait.ErrReference = null;
            this.dateTimePickerWait.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerWait.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dateTimePickerWait.MinValue = new System.DateTime(((long)(0)));
            this.dateTimePickerWait.Name = "dateTimePickerWait";
            this.dateTimePickerWait.ShowUpDown = true;
            this.dateTimePickerWait.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 6, 11, 98);
            this.dateTimePickerWait.Value = new System.DateTime(2009, 2, 5, 9, 6, 11, 98);
            this.dateTimePickerWait.ValueChanged += new System.EventHandler(this.dateTimePickerWait_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelWaitTime
            // 
            resources.ApplyResources(this.labelWaitTime, "labelWaitTime");
            this.labelWaitTime.Name = "labelWaitTime";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxReference);
            this.Controls.Add(this.groupBoxTimer);
            this.Name = "CtrlRemainingWaitTimerParameters";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).EndInit();
            this.groupBoxReference.ResumeLayout(false);
            this.groupBoxReference.PerformLayout();
            this.groupBoxTimer.ResumeLayout(false);
            this.groupBoxTimer.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
