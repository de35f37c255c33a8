using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;


namespace Garlario.At.XFluor.Device
{

	/// <summary>
	/// Stripe for Visualise different status.
	/// </summary>
	public partial class TemperatureStripe : StripesBar
	{
        private GarlarioLinkLabel linkLabelAddWait;
        private GarlarioGroupBox groupBoxOptions;
        private GarlarioLabel labelTemperatureUnit;
        private GarlarioNumericUpDown numericUpDownTemperature;
        private GarlarioLabel labelTemperatureText;
        private GarlarioRadioButton radioButtonTempOff;
        private GarlarioRadioButton radioButtonTempOn;

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemperatureStripe));
			Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
			this.linkLabelAddWait = new Garlario.At.Common.Controls.GarlarioLinkLabel();
			this.groupBoxOptions = new Garlario.At.Common.Controls.GarlarioGroupBox();
			this.radioButtonTempOff = new Garlario.At.Common.Controls.GarlarioRadioButton();
			this.radioButtonTempOn = new Garlario.At.Common.Controls.GarlarioRadioButton();
			this.labelTemperatureUnit = new Garlario.At.Common.Controls.GarlarioLabel();
			this.numericUpDownTemperature = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
			this.labelTemperatureText = new Garlario.At.Common.Controls.GarlarioLabel();
			this.groupBoxOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTemperature)).BeginInit();
			this.SuspendLayout();
			// 
			// linkLabelAddWait
			// 
			resources.ApplyResources(this.linkLabelAddWait, "linkLabelAddWait");
			this.linkLabelAddWait.BackColor = System.Drawing.Color.Transparent;
			this.linkLabelAddWait.Name = "linkLabelAddWait";
			this.linkLabelAddWait.TabStop = true;
			this.linkLabelAddWait.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelAddWait_LinkClicked);
			this.groupBoxOptions.BackColor = System.Drawing.Color.Transparent;
			this.groupBoxOptions.Controls.Add(this.radioButtonTempOff);
			this.groupBoxOptions.Controls.Add(this.radioButtonTempOn);
			this.groupBoxOptions.Controls.Add(this.labelTemperatureUnit);
			this.groupBoxOptions.Controls.Add(this.numericUpDownTemperature);
			this.groupBoxOptions.Controls.Add(this.labelTemperatureText);
            resources.ApplyResources(this.groupBoxOptions, "groupBoxOptions");
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.TabStop = false;
			// 
			// radioButtonTempOff
			// 
			resources.ApplyResources(this.radioButtonTempOff, "radioButtonTempOff");
			this.radioButtonTempOff.Name = "radioButtonTempOff";
			this.radioButtonTempOff.CheckedChanged += new System.EventHandler(this.radioButtonTempOff_CheckedChanged);
			// 
			// radioButtonTempOn
			// 
			resources.ApplyResources(this.radioButtonTempOn, "radioButtonTempOn");
			this.radioButtonTempOn.Name = "radioButtonTempOn";
			this.radioButtonTempOn.CheckedChanged += new System.EventHandler(this.radioButtonTempOn_CheckedChanged);
			// 
			// labelTemperatureUnit
			// 
			resources.ApplyResources(this.labelTemperatureUnit, "labelTemperatureUnit");
			this.labelTemperatureUnit.Name = "labelTemperatureUnit";
			// 
			// numericUpDownTemperature
			// 
			this.numericUpDownTemperature.DecimalPlaces = 1;
			this.numericUpDownTemperature.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.numericUpDownTemperature, "numericUpDownTemperature");
			this.numericUpDownTemperature.MaxChars = 7;
			this.numericUpDownTemperature.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDownTemperature.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownTemperature.Name = "numericUpDownTemperature";
			this.numericUpDownTemperature.GarlarioIntValue = 0;
			garlarioDecimal1.DoubleValue = 0;
			garlarioDecimal1.IntValue = 0;
			garlarioDecimal1.IsValid = true;
			garlarioDecimal1.Value = new decimal(new int[] {0, 0, 0, 65536});
			this.numericUpDownTemperature.TValue = garlarioDecimal1;
			this.numericUpDownTemperature.GarlarioTextChanged += new System.EventHandler(this.numericUpDownTemperature_GarlarioTextChanged);
			// 
			// labelTemperatureText
			// 
			resources.ApplyResources(this.labelTemperatureText, "labelTemperatureText");
			this.labelTemperatureText.Name = "labelTemperatureText";
			// 
			// TemperatureStripe
			// 
            resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxOptions);
			this.Controls.Add(this.linkLabelAddWait);
			this.Name = "TemperatureStripe";
            this.Controls.SetChildIndex(this.linkLabelAddWait, 0);
            this.Controls.SetChildIndex(this.groupBoxOptions, 0);
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBoxOptions.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTemperature)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
