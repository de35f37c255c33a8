/*
 * A stripe that edits a KineticCycleData object. The kinetic run is set either as a number of
 * cycles or as a total duration. An optional wait time can be entered as milliseconds in a numeric
 * box or as a time in a date-time picker. InitializeData sets the limits from XFluorSettings and
 * then calls UpdateData, which copies the data into the controls; the event handlers then write
 * user edits back into the same data object. Time spans are shown in a picker as the picker's
 * MinDate plus the span's ticks, and are read back by subtracting MinDate ticks again. The
 * m_nFormat field selects which wait-time input is enabled, and two flags keep the mirrored
 * wait-time controls from re-entering each other's handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// Kinetic behavior for Infinite.
    /// </summary>
    public class KineticCycleStripe : StripesBar
    {
        #region Controls

        private GarlarioNumericUpDown numericUpDownCycles;
        private GarlarioGroupBox groupBoxTimer;
        private GarlarioDateTimePicker dateTimePickerWait;
        private GarlarioLabel labelWaitTime;
        private GarlarioGroupBox groupBox1;
        private GarlarioRadioButton radioButtonTimeSimple;
        private GarlarioRadioButton radioButtonTimeFormat;
        private GarlarioLabel labelTimeSimple;
        private GarlarioNumericUpDown numericUpDownSimple;
        private GarlarioCheckBox checkBoxUseTime;
        private IContainer components;
        /// <summary>
        /// Which wait-time input is active. It is set by UpdateData and by the two format radio
        /// handlers, and read by UpdateControlState to enable either the picker or the millisecond
        /// box.
        /// </summary>
        private KineticTimeFormat m_nFormat;
        /// <summary>
        /// Raised while dateTimePicker1_ValueChanged or garlarioDateTimePickerDuration_ValueChanged
        /// is writing to the data. A picker value change caused during that time is then not
        /// written again. Both handlers share this one flag.
        /// </summary>
        private Boolean m_bUpdateFormat;
        private GarlarioRadioButton garlarioRadioButtonDuration;
        private GarlarioDateTimePicker garlarioDateTimePickerDuration;
        private GarlarioLabel garlarioLabelKineticDurationUnit;
        private GarlarioRadioButton garlarioRadioButtonNrOfCycles;
        /// <summary>
        /// Raised while numericUpDownSimple_GarlarioTextChanged sets the picker, so that handler is
        /// not re-entered through the mirrored controls.
        /// </summary>
        private bool m_bUpdateSimple;

        #endregion
        #region Public interface

        /// <summary>
        /// Constructor.
        /// </summary>
        public KineticCycleStripe()
            : base()
        {
            // The limits and start values set in InitializeComponent are replaced by
            // InitializeData and UpdateData once data is attached.
            InitializeComponent();
        }

        /// <summary>
        /// Clean ressources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(Boolean disposing)
        {
            // components is disposed only on an explicit Dispose call, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Control implementation

        /// <summary>
        /// Layout and texts come from the resource file; the handlers are wired here. Both pickers
        /// use a custom format with up/down buttons, so they edit a time of day rather than a
        /// calendar date.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KineticCycleStripe));
            Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal2 = new Garlario.At.Common.GarlarioDecimal();
            this.numericUpDownCycles = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.groupBoxTimer = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.checkBoxUseTime = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.labelTimeSimple = new Garlario.At.Common.Controls.GarlarioLabel();
            this.numericUpDownSimple = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.radioButtonTimeSimple = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.radioButtonTimeFormat = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.dateTimePickerWait = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.labelWaitTime = new Garlario.At.Common.Controls.GarlarioLabel();
            this.groupBox1 = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.garlarioRadioButtonNrOfCycles = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.garlarioRadioButtonDuration = new Garlario.At.Common.Controls.GarlarioRadioButton();
            this.garlarioDateTimePickerDuration = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.garlarioLabelKineticDurationUnit = new Garlario.At.Common.Controls.GarlarioLabel();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).BeginInit();
            this.groupBoxTimer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSimple)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // numericUpDownCycles
            // 
            resources.ApplyResources(this.numericUpDownCycles, "numericUpDownCycles");
            this.numericUpDownCycles.MaxChars = 5;
            this.numericUpDownCycles.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.numericUpDownCycles.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownCycles.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.Name = "numericUpDownCycles";
            garlarioDecimal1.DoubleValue = 1;
            garlarioDecimal1.IntValue = 1;
            garlarioDecimal1.IsValid = true;
            garlarioDecimal1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.TValue = garlarioDecimal1;
            this.numericUpDownCycles.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCycles.GarlarioTextChanged += new System.EventHandler(this.numericUpDownCycles_GarlarioTextChanged);
            // 
            // groupBoxTimer
            // 
            this.groupBoxTimer.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTimer.Controls.Add(this.checkBoxUseTime);
            this.groupBoxTimer.Controls.Add(this.labelTimeSimple);
            this.groupBoxTimer.Controls.Add(this.numericUpDownSimple);
            this.groupBoxTimer.Controls.Add(this.radioButtonTimeSimple);
            this.groupBoxTimer.Controls.Add(this.radioButtonTimeFormat);
            this.groupBoxTimer.Controls.Add(this.dateTimePickerWait);
            this.groupBoxTimer.Controls.Add(this.labelWaitTime);
            resources.ApplyResources(this.groupBoxTimer, "groupBoxTimer");
            this.groupBoxTimer.Name = "groupBoxTimer";
            this.groupBoxTimer.TabStop = false;
            // 
            // checkBoxUseTime
            // 
            resources.ApplyResources(this.checkBoxUseTime, "checkBoxUseTime");
            this.checkBoxUseTime.Name = "checkBoxUseTime";
            this.checkBoxUseTime.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            this.checkBoxUseTime.CheckedChanged += new System.EventHandler(this.checkBoxUseTime_CheckedChanged);
            // 
            // labelTimeSimple
            // 
            resources.ApplyResources(this.labelTimeSimple, "labelTimeSimple");
            this.labelTimeSimple.Name = "labelTimeSimple";
            // 
            // numericUpDownSimple
            // 
            resources.ApplyResources(this.numericUpDownSimple, "numericUpDownSimple");
            this.numericUpDownSimple.MaxChars = 5;
            this.numericUpDownSimple.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownSimple.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownSimple.Name = "numericUpDownSimple";
            this.numericUpDownSimple.GarlarioIntValue = 0;
            garlarioDecimal2.DoubleValue = 0;
            garlarioDecimal2.IntValue = 0;
            garlarioDecimal2.IsValid = true;
            garlarioDecimal2.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numericUpDownSimple.TValue = garlarioDecimal2;
            this.numericUpDownSimple.GarlarioTextChanged += new System.EventHandler(this.numericUpDownSimple_GarlarioTextChanged);
            this.numericUpDownSimple.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            // 
            // radioButtonTimeSimple
            // 
            resources.ApplyResources(this.radioButtonTimeSimple, "radioButtonTimeSimple");
            this.radioButtonTimeSimple.Name = "radioButtonTimeSimple";
            this.radioButtonTimeSimple.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            this.radioButtonTimeSimple.CheckedChanged += new System.EventHandler(this.radioButtonTimeSimple_CheckedChanged);
            // 
            // radioButtonTimeFormat
            // 
            resources.ApplyResources(this.radioButtonTimeFormat, "radioButtonTimeFormat");
            this.radioButtonTimeFormat.Name = "radioButtonTimeFormat";
            this.radioButtonTimeFormat.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            this.radioButtonTimeFormat.CheckedChanged += new System.EventHandler(this.radioButtonTimeFormat_CheckedChanged);
            // 
            // dateTimePickerWait
            // 
            resources.ApplyResources(this.dateTimePickerWait, "dateTimePickerWait");
            this.dateTimePickerWait.ErrProvider = null;
            this.dateTimePickerWait.ErrReference = null;
            this.dateTimePickerWait.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerWait.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dateTimePickerWait.MinValue = new System.DateTime(1, 1, 1, 0, 0, 0, 0);
            this.dateTimePickerWait.Name = "dateTimePickerWait";
            this.dateTimePickerWait.ShowUpDown = true;
            this.dateTimePickerWait.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 21, 23, 242);
            this.dateTimePickerWait.Value = new System.DateTime(2009, 2, 5, 9, 21, 23, 242);
            this.dateTimePickerWait.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            this.dateTimePickerWait.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            // 
            // labelWaitTime
            // 
            resources.ApplyResources(this.labelWaitTime, "labelWaitTime");
            this.labelWaitTime.Name = "labelWaitTime";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.garlarioRadioButtonNrOfCycles);
            this.groupBox1.Controls.Add(this.garlarioRadioButtonDuration);
            this.groupBox1.Controls.Add(this.garlarioDateTimePickerDuration);
            this.groupBox1.Controls.Add(this.garlarioLabelKineticDurationUnit);
            this.groupBox1.Controls.Add(this.numericUpDownCycles);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // garlarioRadioButtonNrOfCycles
            // 
            resources.ApplyResources(this.garlarioRadioButtonNrOfCycles, "garlarioRadioButtonNrOfCycles");
            this.garlarioRadioButtonNrOfCycles.Name = "garlarioRadioButtonNrOfCycles";
            this.garlarioRadioButtonNrOfCycles.CheckedChanged += new System.EventHandler(this.garlarioRadioButtonKineticMode_CheckedChanged);
            // 
            // garlarioRadioButtonDuration
            // 
            resources.ApplyResources(this.garlarioRadioButtonDuration, "garlarioRadioButtonDuration");
            this.garlarioRadioButtonDuration.Name = "garlarioRadioButtonDuration";
            this.garlarioRadioButtonDuration.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            this.garlarioRadioButtonDuration.CheckedChanged += new System.EventHandler(this.garlarioRadioButtonKineticMode_CheckedChanged);
            // 
            // garlarioDateTimePickerDuration
            // 
            resources.ApplyResources(this.garlarioDateTimePickerDuration, "garlarioDateTimePickerDuration");
            this.garlarioDateTimePickerDuration.ErrProvider = null;
            this.garlarioDateTimePickerDuration.ErrReference = null;
            this.garlarioDateTimePickerDuration.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.garlarioDateTimePickerDuration.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.garlarioDateTimePickerDuration.MinValue = new System.DateTime(1, 1, 1, 0, 0, 0, 0);
            this.garlarioDateTimePickerDuration.Name = "garlarioDateTimePickerDuration";
            this.garlarioDateTimePickerDuration.ShowUpDown = true;
            this.garlarioDateTimePickerDuration.GarlarioValue = new System.DateTime(2009, 2, 5, 9, 21, 23, 226);
            this.garlarioDateTimePickerDuration.Value = new System.DateTime(2009, 2, 5, 9, 21, 23, 226);
            this.garlarioDateTimePickerDuration.ValueChanged += new System.EventHandler(this.garlarioDateTimePickerDuration_ValueChanged);
            this.garlarioDateTimePickerDuration.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateDurations);
            // 
            // garlarioLabelKineticDurationUnit
            // 
            resources.ApplyResources(this.garlarioLabelKineticDurationUnit, "garlarioLabelKineticDurationUnit");
            this.garlarioLabelKineticDurationUnit.Name = "garlarioLabelKineticDurationUnit";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxTimer);
            this.Name = "KineticCycleStripe";
            this.Controls.SetChildIndex(this.groupBoxTimer, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCycles)).EndInit();
            this.groupBoxTimer.ResumeLayout(false);
            this.groupBoxTimer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSimple)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Initialize values.
        /// </summary>
        protected override void InitializeValues()
        {
        }

        /// <summary>
        /// Initialize data.
        /// </summary>
        public override void InitializeData()
        {
            // A Data object of another type makes this cast throw. A null Data leaves every
            // control untouched.
            KineticCycleData clsData = (KineticCycleData)Data;
            
            if (clsData != null)
            {
                this.numericUpDownCycles.MinValue = XFluorSettings.MinKineticCycles;
                this.numericUpDownCycles.MaxValue = XFluorSettings.MaxKineticCycles;
                this.numericUpDownCycles.Increment = 1;
                this.numericUpDownCycles.ErrProvider = ErrorProviderStripe;

                // The millisecond box is stepped in 100 ms units. Its limits start with the plate
                // interval, and UpdateData switches them to the well interval when needed.
                this.numericUpDownSimple.MinValue = (Decimal)XFluorSettings.MinKineticIntervalPlate.TotalMilliseconds;
                this.numericUpDownSimple.MaxValue = (Decimal)XFluorSettings.MaxKineticIntervalPlate.TotalMilliseconds;
                this.numericUpDownSimple.Increment = 100;
                this.numericUpDownSimple.ErrReference = labelTimeSimple;
                this.numericUpDownSimple.ErrProvider = ErrorProviderStripe;
                
                // A picker cannot hold a TimeSpan, so each limit is stored as MinDate plus the
                // span. For example, a 2 s minimum becomes MinDate + 00:00:02.
                this.dateTimePickerWait.MinValue = new DateTime(XFluorSettings.MinKineticIntervalPlate.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                this.dateTimePickerWait.MaxValue = new DateTime(XFluorSettings.MaxKineticIntervalPlate.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                this.dateTimePickerWait.ErrReference = labelWaitTime;
                this.dateTimePickerWait.ErrProvider = ErrorProviderStripe;

                // The duration picker is mapped the same way, using the kinetic duration limits.
                this.garlarioDateTimePickerDuration.MinValue = new DateTime(XFluorSettings.MinKineticDuration.Ticks + this.garlarioDateTimePickerDuration.MinDate.Ticks);
                this.garlarioDateTimePickerDuration.MaxValue = new DateTime(XFluorSettings.MaxKineticDuration.Ticks + this.garlarioDateTimePickerDuration.MinDate.Ticks);
                this.garlarioDateTimePickerDuration.ErrReference = garlarioLabelKineticDurationUnit;
                this.garlarioDateTimePickerDuration.ErrProvider = ErrorProviderStripe;

                // Limits must be in place before UpdateData loads the values, so the values are
                // checked against the right range.
                UpdateData();
            }
        }

        /// <summary>
        /// Update data.
        /// </summary>
        public override void UpdateData()
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if (clsData != null)
            {
                //depending on whether the measurement is a kinetic well or a kinetic plate the minimum/maximum 
                //value of the wait time has to be adapted:
                if (clsData.InWell)
                {
                    // In-well kinetics use their own interval range. Both wait-time inputs get
                    // matching limits, in ticks for the picker and in milliseconds for the box.
                    this.dateTimePickerWait.MinValue = new DateTime(XFluorSettings.MinKineticIntervalWell.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                    this.dateTimePickerWait.MaxValue = new DateTime(XFluorSettings.MaxKineticIntervalWell.Ticks + this.dateTimePickerWait.MinDate.Ticks);

                    this.numericUpDownSimple.MinValue = (Decimal)XFluorSettings.MinKineticIntervalWell.TotalMilliseconds;
                    this.numericUpDownSimple.MaxValue = (Decimal)XFluorSettings.MaxKineticIntervalWell.TotalMilliseconds;
                }
                else
                {
                    this.dateTimePickerWait.MinValue = new DateTime(XFluorSettings.MinKineticIntervalPlate.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                    this.dateTimePickerWait.MaxValue = new DateTime(XFluorSettings.MaxKineticIntervalPlate.Ticks + this.dateTimePickerWait.MinDate.Ticks);

                    this.numericUpDownSimple.MinValue = (Decimal)XFluorSettings.MinKineticIntervalPlate.TotalMilliseconds;
                    this.numericUpDownSimple.MaxValue = (Decimal)XFluorSettings.MaxKineticIntervalPlate.TotalMilliseconds;
                }

                this.numericUpDownCycles.Value = (Decimal)clsData.Cycles;

                // The stored duration is displayed as MinDate plus Duration.
                // garlarioDateTimePickerDuration_ValueChanged reverses this mapping.
                this.garlarioDateTimePickerDuration.GarlarioValue = new DateTime(clsData.Duration.Ticks + this.garlarioDateTimePickerDuration.MinDate.Ticks);

                this.garlarioRadioButtonNrOfCycles.Checked = !clsData.UseDuration;

                this.numericUpDownSimple.Value = (Decimal)clsData.WaitTime.TotalMilliseconds;
                this.dateTimePickerWait.GarlarioValue = new DateTime(clsData.WaitTime.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                // Setting Checked raises checkBoxUseTime_CheckedChanged only if the value actually
                // changes. That handler writes the same value back and refreshes the control
                // states.
                this.checkBoxUseTime.Checked = clsData.UseWaitTime;
                this.garlarioRadioButtonDuration.Checked = clsData.UseDuration;
                this.garlarioRadioButtonNrOfCycles.Checked = !this.garlarioRadioButtonDuration.Checked;

                // Milliseconds is the millisecond component of the span, not its total. A wait of
                // 1.5 s (component 500) opens in the millisecond box, while 2 s or 1000 ms
                // (component 0) opens in the time picker.
                if (clsData.WaitTime.Milliseconds != 0)
                {
                    this.m_nFormat = KineticTimeFormat.Simple;
                    this.radioButtonTimeSimple.Checked = true;
                }
                else
                {
                    this.m_nFormat = KineticTimeFormat.Format;
                    this.radioButtonTimeFormat.Checked = true;
                }

                // The colon marks and the visibility of the kinetic mode controls are refreshed
                // last, after all check states are set.
                UpdateDurationRadioButtons();
                UpdateKineticMode();
            }
        }

        /// <summary>
        /// Update control state.
        /// </summary>
        public override void UpdateControlState()
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if (clsData != null)
            {
                Boolean bUse = clsData.UseWaitTime;
                Boolean bTimeFormat = m_nFormat == KineticTimeFormat.Format ? true : false;
                Boolean bSimpleFormat = m_nFormat == KineticTimeFormat.Simple ? true : false;

                // When no wait time is used, every wait-time control is hidden. Otherwise both
                // inputs are shown, but only the one matching m_nFormat is enabled.
                radioButtonTimeFormat.Visible = bUse;
                dateTimePickerWait.Visible = bUse;
                labelWaitTime.Visible = bUse;
                dateTimePickerWait.Enabled = bUse && bTimeFormat;
                labelWaitTime.Enabled = bUse && bTimeFormat;

                radioButtonTimeSimple.Visible = bUse;
                numericUpDownSimple.Visible = bUse;
                labelTimeSimple.Visible = bUse;
                numericUpDownSimple.Enabled = bUse && bSimpleFormat;
                labelTimeSimple.Enabled = bUse && bSimpleFormat;
            }
        }

        /// <summary>
        /// Update duration radiobuttons.
        /// </summary>
        protected void UpdateDurationRadioButtons()
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if (clsData != null)
            {
                // Each option is passed a flag telling whether it is the active choice in the
                // data.
                SetControlColon(this.garlarioRadioButtonDuration, clsData.UseDuration);
                SetControlColon(this.garlarioRadioButtonNrOfCycles, !clsData.UseDuration);
                SetControlColon(this.checkBoxUseTime, clsData.UseWaitTime);
            }
        }

        /// <summary>
        /// Updates the parameter string that is shown to the user
        /// </summary>
        public override void UpdateParameterString()
        {
            // The summary shows either the duration or the cycle count, and appends the wait time
            // only when it is in use. Unlike the other methods here, this one has no null check on
            // the data.
            KineticCycleData clsData = (KineticCycleData)Data;
            if (clsData.UseDuration)
            {
                Parameter = String.Format(Resources.MaskKineticDuration, clsData.Duration.ToString());
            }
            else
            {
                // Exactly one cycle uses the singular mask; every other count uses the plural
                // mask.
                if (clsData.Cycles == 1) 
                {
                    Parameter = String.Format(Resources.MaskCycle, clsData.Cycles.ToString());
                }
                else
                {
                    Parameter = String.Format(Resources.MaskCycles, clsData.Cycles.ToString());
                }
            }

            if (clsData.UseWaitTime)
            {
                // The separator is added only before the timer part, so a summary without a wait
                // time has no trailing separator.
                Parameter += ResourceStrParameters.ParameterSeperator;
                Parameter += String.Format(ResourceStrParameters.ParameterTimer, clsData.WaitTime.ToString());
            }
        }

        #endregion
        #region Event handlers

        private void linkLabelKineticCondition_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            CreateStripeFromKey("idKineticCondition", this);
        }

        private void numericUpDownCycles_GarlarioTextChanged(Object sender, EventArgs e)
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            // Nothing is written while InitData is set, so values loaded into the control during
            // initialization are not fed back into the data.
            if ((clsData != null) && !InitData)
            {
                clsData.Cycles = this.numericUpDownCycles.TValue;
            }
        }

        /// <summary>
        /// Handle value change and update data.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if ((clsData != null) && !m_bUpdateFormat)
            {
                m_bUpdateFormat = true;

                // The span is the picker value minus MinDate. For example, MinDate + 00:00:05
                // gives 5 s, and the box below then shows 5000.
                clsData.WaitTime = new TimeSpan(dateTimePickerWait.Value.Ticks - dateTimePickerWait.MinDate.Ticks);
                this.numericUpDownSimple.Value = (Decimal)clsData.WaitTime.TotalMilliseconds;
                
                m_bUpdateFormat = false;
            }
        }

        /// <summary>
        /// Converts the millisecond entry into WaitTime and mirrors it into the picker, so both
        /// inputs always hold the same wait time.
        /// </summary>
        private void numericUpDownSimple_GarlarioTextChanged(object sender, EventArgs e)
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if ((clsData != null) && !m_bUpdateSimple)
            {
                m_bUpdateSimple = true;

                // The double value is read as milliseconds. For example, 250 gives a span of 0.25
                // s.
                clsData.WaitTime = TimeSpan.FromMilliseconds((Double)numericUpDownSimple.TValue.DoubleValue);

                // A negative span would place the picker below MinDate. In that case the picker
                // shows MinDate (zero time), while the data keeps the entered value.
                if (clsData.WaitTime.Ticks >= 0)
                {
                    dateTimePickerWait.Value = new DateTime(clsData.WaitTime.Ticks + this.dateTimePickerWait.MinDate.Ticks);
                }
                else { dateTimePickerWait.Value = new DateTime(this.dateTimePickerWait.MinDate.Ticks); }

                m_bUpdateSimple = false;
            }
        }

        private void checkBoxUseTime_CheckedChanged(object sender, System.EventArgs e)
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if (clsData != null)
            {
                // The data is updated first, because UpdateControlState and
                // UpdateDurationRadioButtons both read UseWaitTime from it.
                clsData.UseWaitTime = checkBoxUseTime.Checked;

                UpdateControlState();
                UpdateDurationRadioButtons();
            }
        }

        /// <summary>
        /// The handler does not read Checked, so it also runs when this button is being unchecked.
        /// m_nFormat is taken from whichever format handler runs last.
        /// </summary>
        private void radioButtonTimeFormat_CheckedChanged(object sender, System.EventArgs e)
        {
            this.m_nFormat = KineticTimeFormat.Format;
            UpdateControlState();
        }

        private void radioButtonTimeSimple_CheckedChanged(object sender, System.EventArgs e)
        {
            this.m_nFormat = KineticTimeFormat.Simple;
            UpdateControlState();
        }

        /// <summary>
        /// On kinetic mode changed; enable/disable additional panels.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void garlarioRadioButtonKineticMode_CheckedChanged(object sender, EventArgs e)
        {
            // Both kinetic mode radio buttons share this handler.
            UpdateKineticMode();
        }

        /// <summary>
        /// Call if kinetic mode has changed
        /// </summary>
        private void UpdateKineticMode()
        {
            // Only the input for the chosen mode is visible: the cycle count in cycle mode, or the
            // duration picker and its unit label in duration mode.
            this.numericUpDownCycles.Visible = garlarioRadioButtonNrOfCycles.Checked;
            this.garlarioDateTimePickerDuration.Visible = this.garlarioRadioButtonDuration.Checked;
            this.garlarioLabelKineticDurationUnit.Visible = this.garlarioRadioButtonDuration.Checked;

            this.garlarioDateTimePickerDuration.Enabled = this.garlarioRadioButtonDuration.Checked;
            this.garlarioLabelKineticDurationUnit.Enabled = this.garlarioRadioButtonDuration.Checked;


            KineticCycleData clsData = (KineticCycleData)Data;
            if (clsData != null)
            {
                // UseDuration follows the duration button, so unchecking both buttons would mean
                // cycle mode.
                clsData.UseDuration = this.garlarioRadioButtonDuration.Checked;
                UpdateControlState();
            }

            // This runs even without data; UpdateDurationRadioButtons checks for null itself.
            UpdateDurationRadioButtons();
        }

        /// <summary>
        /// Duration value has changed
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        private void garlarioDateTimePickerDuration_ValueChanged(object sender, EventArgs e)
        {
            KineticCycleData clsData = (KineticCycleData)Data;

            if (clsData != null)
            {
                if (!this.m_bUpdateFormat)
                {
                    this.m_bUpdateFormat = true;
                    // The duration is the picker value minus MinDate. For example, MinDate +
                    // 01:30:00 gives a duration of 1.5 h.
                    clsData.Duration = new TimeSpan(this.garlarioDateTimePickerDuration.Value.Ticks - this.garlarioDateTimePickerDuration.MinDate.Ticks);
                    this.m_bUpdateFormat = false;
                }



                // Control states are refreshed even when the write was skipped because the shared
                // flag was raised.
                UpdateControlState();
            }
        }

        /// <summary>
        /// Validates durations.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">CancelEventArgs.</param>
        private void OnValidateDurations(object sender, CancelEventArgs e)
        {
            // In cycle mode there is no total time, so a wait time cannot exceed it. The check
            // runs only in duration mode with the wait time enabled.
            if(this.garlarioRadioButtonDuration.Checked && this.checkBoxUseTime.Checked) //is garlarioRadioButtonDuration checked? if not, the interval couldn't be greater than the duration
            {
                String strError    = null;
                ErrorProvider clsErrProv = null;
                Control clsErrRef    = null;
                
                //check for reasonably given parameters
                if (this.garlarioDateTimePickerDuration.Value < this.dateTimePickerWait.Value) //is interval > duration?
                {
                    // When no error is found, strError stays null, and SetError with a null
                    // message clears any icon shown earlier.
                    strError = Resources.ERR_INTERVAL_GREATER_THAN_DURATION;
                }
                

                //set errorprovider
                if (this.dateTimePickerWait.ErrProvider != null && this.radioButtonTimeFormat.Checked)
                {
                    clsErrProv = this.dateTimePickerWait.ErrProvider;
                    clsErrRef = this.dateTimePickerWait.ErrReference != null ? this.dateTimePickerWait.ErrReference : this;
                }
                else if (this.numericUpDownSimple.ErrProvider != null && this.radioButtonTimeSimple.Checked)
                {
                    clsErrProv = this.numericUpDownSimple.ErrProvider;
                    clsErrRef = this.numericUpDownSimple.ErrReference != null ? this.numericUpDownSimple.ErrReference : this;
                }

                clsErrProv.SetError(clsErrRef,strError);
            }
        }

        #endregion
    }
}
