namespace Garlario.At.XFluor.Device
{
    partial class WaitTemperatureStripe
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitTemperatureStripe));
            Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
            Garlario.At.Common.GarlarioDecimal garlarioDecimal2 = new Garlario.At.Common.GarlarioDecimal();
            this.groupBoxOptions = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.labelMaxTempUnit = new Garlario.At.Common.Controls.GarlarioLabel();
            this.numericUpDownMaxTemp = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.labelMaxTempText = new Garlario.At.Common.Controls.GarlarioLabel();
            this.labelMinTempUnit = new Garlario.At.Common.Controls.GarlarioLabel();
            this.numericUpDownMinTemp = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
            this.labelMinTempText = new Garlario.At.Common.Controls.GarlarioLabel();
            this.groupBoxTimer = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.checkBoxWaitTime = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.dateTimePickerWait = new Garlario.At.Common.Controls.GarlarioDateTimePicker();
            this.labelWaitTime = new Garlario.At.Common.Controls.GarlarioLabel();
            this.groupBoxOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxTemp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinTemp)).BeginInit();
            this.groupBoxTimer.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxOptions.Controls.Add(this.labelMaxTempUnit);
            this.groupBoxOptions.Controls.Add(this.numericUpDownMaxTemp);
            this.groupBoxOptions.Controls.Add(this.labelMaxTempText);
            this.groupBoxOptions.Controls.Add(this.labelMinTempUnit);
            this.groupBoxOptions.Controls.Add(this.numericUpDownMinTemp);
            this.groupBoxOptions.Controls.Add(this.labelMinTempText);
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.TabStop = false;
            // 
            // labelMaxTempUnit
            // 
            resources.ApplyResources(this.labelMaxTempUnit, "labelMaxTempUnit");
            this.labelMaxTempUnit.Name = "labelMaxTempUnit";
            // 
            // numericUpDownMaxTemp
            // 
            this.numericUpDownMaxTemp.DecimalPlaces = 1;
            this.numericUpDownMaxTemp.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.numericUpDownMaxTemp, "numericUpDownMaxTemp");
            this.numericUpDownMaxTemp.MaxChars = 7;
            this.numericUpDownMaxTemp.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownMaxTemp.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMaxTemp.Name = "numericUpDownMaxTemp";
            this.numericUpDownMaxTemp.GarlarioIntValue = 0;
            garlarioDecimal1.DoubleValue = 0D;
            garlarioDecimal1.IntValue = 0;
            garlarioDecimal1.IsValid = true;
            garlarioDecimal1.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.numericUpDownMaxTemp.TValue = garlarioDecimal1;
            this.numericUpDownMaxTemp.GarlarioTextChanged += new System.EventHandler(this.numericUpDownMaxTemp_GarlarioTextChanged);
            // 
            // labelMaxTempText
            // 
            resources.ApplyResources(this.labelMaxTempText, "labelMaxTempText");
            this.labelMaxTempText.Name = "labelMaxTempText";
            // 
            // labelMinTempUnit
            // 
            resources.ApplyResources(this.labelMinTempUnit, "labelMinTempUnit");
            this.labelMinTempUnit.Name = "labelMinTempUnit";
            // 
            // numericUpDownMinTemp
            // 
            this.numericUpDownMinTemp.DecimalPlaces = 1;
            this.numericUpDownMinTemp.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.numericUpDownMinTemp, "numericUpDownMinTemp");
            this.numericUpDownMinTemp.MaxChars = 7;
            this.numericUpDownMinTemp.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownMinTemp.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownMinTemp.Name = "numericUpDownMinTemp";
            this.numericUpDownMinTemp.GarlarioIntValue = 0;
            garlarioDecimal2.DoubleValue = 0D;
            garlarioDecimal2.IntValue = 0;
            garlarioDecimal2.IsValid = true;
            garlarioDecimal2.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.numericUpDownMinTemp.TValue = garlarioDecimal2;
            this.numericUpDownMinTemp.GarlarioTextChanged += new System.EventHandler(this.numericUpDownMinTemp_GarlarioTextChanged);
            // 
            // labelMinTempText
            // 
            resources.ApplyResources(this.labelMinTempText, "labelMinTempText");
            this.labelMinTempText.Name = "labelMinTempText";
            // 
            // groupBoxTimer
            // 
            this.groupBoxTimer.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxTimer.Controls.Add(this.checkBoxWaitTime);
            this.groupBoxTimer.Controls.Add(this.dateTimePickerWait);
            this.groupBoxTimer.Controls.Add(this.labelWaitTime);
            resources.ApplyResources(this.groupBoxTimer, "groupBoxTimer");
            this.groupBoxTimer.Name = "groupBoxTimer";
            this.groupBoxTimer.TabStop = false;

            // 
            // checkBoxWaitTime
            // 
            resources.ApplyResources(this.checkBoxWaitTime, "checkBoxWaitTime");
            this.checkBoxWaitTime.Name = "checkBoxWaitTime";
            this.checkBoxWaitTime.CheckedChanged += new System.EventHandler(this.checkBoxWaitTime_CheckedChanged);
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
            this.dateTimePickerWait.GarlarioValue = new System.DateTime(2009, 2, 5, 10, 12, 0, 41);
            this.dateTimePickerWait.Value = new System.DateTime(2009, 2, 5, 10, 12, 0, 41);
            this.dateTimePickerWait.ValueChanged += new System.EventHandler(this.dateTimePickerWait_ValueChanged);
            // 
            // labelWaitTime
            // 
            resources.ApplyResources(this.labelWaitTime, "labelWaitTime");
            this.labelWaitTime.Name = "labelWaitTime";
            // 
            // WaitTemperatureStripe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxTimer);
            this.Controls.Add(this.groupBoxOptions);
            this.Name = "WaitTemperatureStripe";
            this.Controls.SetChildIndex(this.groupBoxOptions, 0);
            this.Controls.SetChildIndex(this.groupBoxTimer, 0);
            this.groupBoxOptions.ResumeLayout(false);
            this.groupBoxOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxTemp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinTemp)).EndInit();
            this.groupBoxTimer.ResumeLayout(false);
            this.groupBoxTimer.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private Garlario.At.Common.Controls.GarlarioGroupBox groupBoxOptions;
        private Garlario.At.Common.Controls.GarlarioLabel labelMinTempUnit;
        private Garlario.At.Common.Controls.GarlarioNumericUpDown numericUpDownMinTemp;
        private Garlario.At.Common.Controls.GarlarioLabel labelMinTempText;
        private Garlario.At.Common.Controls.GarlarioLabel labelMaxTempUnit;
        private Garlario.At.Common.Controls.GarlarioNumericUpDown numericUpDownMaxTemp;
        private Garlario.At.Common.Controls.GarlarioLabel labelMaxTempText;
        private Garlario.At.Common.Controls.GarlarioGroupBox groupBoxTimer;
        private Garlario.At.Common.Controls.GarlarioCheckBox checkBoxWaitTime;
        private Garlario.At.Common.Controls.GarlarioDateTimePicker dateTimePickerWait;
        private Garlario.At.Common.Controls.GarlarioLabel labelWaitTime;
    }
}
