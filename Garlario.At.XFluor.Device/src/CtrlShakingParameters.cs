/*
 * Edits the shaking settings held in a ShakingData: duration, mode (linear or orbital), amplitude
 * and frequency. InitializeData sets the duration limits and value from the linear time range and
 * selects the mode; UpdateRanges then fills the amplitude and frequency lists for that mode from
 * stored integer ranges. The two lists are paired by position: choosing an amplitude selects the
 * frequency at the same index. The selection handlers write each parsed value straight back into
 * the ShakingData.
 */
using System;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// Summary description for CtrlShakingParameters.
	/// </summary>
	public class CtrlShakingParameters : BaseCtrlParameters
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region GUI variables
		private Garlario.At.Common.Controls.GarlarioGroupBox groupBox1;
		private Garlario.At.Common.Controls.GarlarioComboBox comboBoxAmplitude;
		private Garlario.At.Common.Controls.GarlarioNumericUpDown numericUpDownDuration;
		private Garlario.At.Common.Controls.GarlarioLabel labelDuration;
		private Garlario.At.Common.Controls.GarlarioLabel labelSec;
		private Garlario.At.Common.Controls.GarlarioLabel labelMode;
		private Garlario.At.Common.Controls.GarlarioLabel labelmm;
		/// <summary>
		/// Holds one entry per amplitude entry; its selection is driven by comboBoxAmplitude.
		/// </summary>
		private Garlario.At.Common.Controls.GarlarioComboBox comboBoxFrequency;
		private Garlario.At.Common.Controls.GarlarioComboBox comboBoxMode;
		private Garlario.At.Common.Controls.GarlarioLabel labelFrequency;
		private Garlario.At.Common.Controls.GarlarioLabel labelRpm;
		private Garlario.At.Common.Controls.GarlarioLabel labelAmplitude;
		#endregion GUI variables

		#region UI-Interface

		#region properties
		#endregion properties

		#region constructors
		/// <summary>
		/// InitializeComponent attaches the change handlers, so every later change of these
		/// controls writes into Data.
		/// </summary>
		public CtrlShakingParameters()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion constructors

		/// <summary>
		/// The UI will be refreshed
		/// </summary>
		public override void InitializeData()
		{
			ShakingData dataShaking = (ShakingData) this.Data;

			
			// Without a linear time range nothing is set up here, neither the mode nor the
			// amplitude list.
			if ( dataShaking.TimeRangeLinear != null)
			{
				numericUpDownDuration.MinValue = dataShaking.TimeRangeLinear.Min;
				numericUpDownDuration.MaxValue = dataShaking.TimeRangeLinear.Max;
				numericUpDownDuration.Increment = dataShaking.TimeRangeLinear.Step;

				// Range errors of the duration field are shown through errorProviderCtrl next to
				// labelSec.
				numericUpDownDuration.ErrReference = labelSec;
				numericUpDownDuration.ErrProvider = this.errorProviderCtrl;

				
				numericUpDownDuration.Value = dataShaking.Duration;
				
				if ( dataShaking.ShakingMode == ShakingMode.linear )
				{
					// Index 0 is linear and 1 orbital, as in comboBoxMode_SelectedIndexChanged;
					// any other mode value shows orbital.
					comboBoxMode.SelectedIndex = 0;
				}
				else
				{
					comboBoxMode.SelectedIndex = 1;
				}

				// Called directly so the lists are filled even when setting the mode index raised
				// no change event.
				UpdateRanges();
			}
		}

		/// <summary>
		/// Disable or Enable the shaking parameters.
		/// The controls are enabled when a linear amplitude range is available.
		/// The frequency selection is always disabled.
		/// </summary>
		public override void UpdateControlState()
		{
			ShakingData dataShaking = (ShakingData) this.Data;

			if (dataShaking != null)
			{
				// Enabling depends only on the linear amplitude range, whatever the current mode.
				bool bMode = dataShaking.AmplitudeRangeLinear != null;

				this.labelDuration.Enabled = bMode;
				this.numericUpDownDuration.Enabled = bMode;
				this.labelSec.Enabled = bMode;
				this.labelAmplitude.Enabled = bMode;
				this.comboBoxAmplitude.Enabled = bMode;
				this.labelmm.Enabled = bMode;
				this.labelMode.Enabled = bMode;
				this.comboBoxMode.Enabled = bMode;
				this.labelFrequency.Enabled = bMode;
				// The frequency follows the amplitude selection, so this list stays disabled.
				this.comboBoxFrequency.Enabled = false;
				this.labelRpm.Enabled = bMode;
			}

		}
		#endregion

		#region private members

		private void UpdateRanges()
		{
			ShakingData dataShaking = (ShakingData) this.Data;
			comboBoxAmplitude.Items.Clear();
			comboBoxFrequency.Items.Clear();

			// A mode that is neither linear nor orbital leaves both lists empty.
			if (dataShaking.ShakingMode == ShakingMode.linear)
			{
				// Amplitude integers are divided by 1000 for display and frequency integers by
				// 100000; for example, 2500 shows as "2.5" and 1200000 as "12".
				comboBoxAmplitude.Items.AddRange(ConvertToStringArray(dataShaking.AmplitudeRangeLinear, 1000f));
				comboBoxFrequency.Items.AddRange(ConvertToStringArray(dataShaking.FrequencyRangeLinear, 100000.0f));
			}
			else if (dataShaking.ShakingMode == ShakingMode.orbital)
			{
				comboBoxAmplitude.Items.AddRange(ConvertToStringArray(dataShaking.AmplitudeRangeOrbital, 1000f));
				comboBoxFrequency.Items.AddRange(ConvertToStringArray(dataShaking.FrequencyRangeOrbital, 100000.0f));
			}
			
			// The current amplitude is formatted like the list items so an exact text match is
			// possible. Without a match the first item is chosen, and with an empty list nothing
			// is. Selecting raises the amplitude handler, which sets Amplitude and the paired
			// frequency.
			int iIndex = comboBoxAmplitude.FindStringExact(dataShaking.Amplitude.ToString("0.#", System.Globalization.NumberFormatInfo.InvariantInfo));
			if (iIndex >=0)
			{
				comboBoxAmplitude.SelectedIndex = iIndex;
			}
			else if (comboBoxAmplitude.Items.Count > 0)
			{
				comboBoxAmplitude.SelectedIndex = 0;
			}
		}
		private string[] ConvertToStringArray(NumRange oNumRange, float fFaktor)
		{
			// A missing range yields an empty array, so AddRange adds nothing.
			if (oNumRange == null)
			{
				return new string[0];
			}

			int [] intAll = oNumRange.ToArray();

			string [] returnstring = new string[intAll.Length];

			for (int i = 0; i < intAll.Length; i++)
			{
				float fAmplitude = intAll[i] / fFaktor;
				// "0.#" with invariant format shows at most one decimal, with a dot separator, and
				// drops a zero fraction: 3000 / 1000 shows "3".
				returnstring[i] = fAmplitude.ToString("0.#", System.Globalization.NumberFormatInfo.InvariantInfo); 
			}

			return returnstring;
		}
		#endregion private members

		#region GUI events
		/// <summary>
		/// Duration changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void numericUpDownDuration_TextChanged(object sender, System.EventArgs e)
		{
			ShakingData dataShaking = (ShakingData) this.Data;
			// Every text change of the duration field copies its current TValue into Duration.
			dataShaking.Duration = numericUpDownDuration.TValue;
		}

		/// <summary>
		/// The mode has changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ShakingData dataShaking = (ShakingData) this.Data;

			// -1 (no selection) and any other index fall back to linear.
			switch(comboBoxMode.SelectedIndex)
			{
				case 0:
					dataShaking.ShakingMode = ShakingMode.linear;
					break;
				case 1:
					dataShaking.ShakingMode = ShakingMode.orbital;
					break;
				default:
					dataShaking.ShakingMode = ShakingMode.linear;
					break;
			}
			
			// A mode change replaces both lists and reselects an amplitude.
			UpdateRanges();
		}

		/// <summary>
		/// The amplitude has changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxAmplitude_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ShakingData dataShaking = (ShakingData) this.Data;
			int iIndex = comboBoxAmplitude.SelectedIndex;

			string fValue = comboBoxAmplitude.SelectedItem.ToString();

			// Amplitude takes the parsed list text, so it holds the one-decimal display value, not
			// the stored integer.
			dataShaking.Amplitude = float.Parse(fValue, System.Globalization.NumberFormatInfo.InvariantInfo);
			// The frequency at the same position is selected only when that list has that many
			// entries.
			if ((iIndex >= 0) && (iIndex < comboBoxFrequency.Items.Count) )
			{
				comboBoxFrequency.SelectedIndex = iIndex;
			}
		}

		/// <summary>
		/// The frequency has changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxFrequency_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ShakingData dataShaking = (ShakingData) this.Data;
			int iIndex = comboBoxFrequency.SelectedIndex;
			string fValue = comboBoxFrequency.SelectedItem.ToString();

			// Frequency is set in the scaled display units shown in the list.
			dataShaking.Frequency = float.Parse(fValue, System.Globalization.NumberFormatInfo.InvariantInfo);
		}
		#endregion GUI events

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlShakingParameters));
			Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
			this.groupBox1 = new Garlario.At.Common.Controls.GarlarioGroupBox();
			this.comboBoxAmplitude = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.numericUpDownDuration = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
			this.labelDuration = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelSec = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelMode = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelmm = new Garlario.At.Common.Controls.GarlarioLabel();
			this.comboBoxFrequency = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.comboBoxMode = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.labelFrequency = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelRpm = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelAmplitude = new Garlario.At.Common.Controls.GarlarioLabel();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDuration)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.Transparent;
			this.groupBox1.Controls.Add(this.comboBoxAmplitude);
			this.groupBox1.Controls.Add(this.numericUpDownDuration);
			this.groupBox1.Controls.Add(this.labelDuration);
			this.groupBox1.Controls.Add(this.labelSec);
			this.groupBox1.Controls.Add(this.labelMode);
			this.groupBox1.Controls.Add(this.labelmm);
			this.groupBox1.Controls.Add(this.comboBoxFrequency);
			this.groupBox1.Controls.Add(this.comboBoxMode);
			this.groupBox1.Controls.Add(this.labelFrequency);
			this.groupBox1.Controls.Add(this.labelRpm);
			this.groupBox1.Controls.Add(this.labelAmplitude);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxAmplitude
			// 
			this.comboBoxAmplitude.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAmplitude.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxAmplitude, "comboBoxAmplitude");
			this.comboBoxAmplitude.Name = "comboBoxAmplitude";
			this.comboBoxAmplitude.SelectedIndexChanged += new System.EventHandler(this.comboBoxAmplitude_SelectedIndexChanged);
			// 
			// numericUpDownDuration
			// 
			resources.ApplyResources(this.numericUpDownDuration, "numericUpDownDuration");
			this.numericUpDownDuration.MaxChars = 5;
			this.numericUpDownDuration.MaxValue = new decimal(new int[] {100,
                                                     0,
                                                     0,
                                                     0});
			this.numericUpDownDuration.MinValue = new decimal(new int[] {1,
                                                     0,
                                                     0,
                                                     0});
			this.numericUpDownDuration.Name = "numericUpDownDuration";
			this.numericUpDownDuration.GarlarioIntValue = 0;
			garlarioDecimal1.DoubleValue = 0;
			garlarioDecimal1.IntValue = 0;
			garlarioDecimal1.IsValid = true;
			garlarioDecimal1.Value = new decimal(new int[] {0,
                                            0,
                                            0,
                                            0});
			this.numericUpDownDuration.TValue = garlarioDecimal1;
			this.numericUpDownDuration.GarlarioTextChanged += new System.EventHandler(this.numericUpDownDuration_TextChanged);
			// 
			// labelDuration
			// 
			resources.ApplyResources(this.labelDuration, "labelDuration");
			this.labelDuration.BackColor = System.Drawing.Color.Transparent;
			this.labelDuration.Name = "labelDuration";
			// 
			// labelSec
			// 
			resources.ApplyResources(this.labelSec, "labelSec");
			this.labelSec.BackColor = System.Drawing.Color.Transparent;
			this.labelSec.Name = "labelSec";
			// 
			// labelMode
			// 
			resources.ApplyResources(this.labelMode, "labelMode");
			this.labelMode.BackColor = System.Drawing.Color.Transparent;
			this.labelMode.Name = "labelMode";
			// 
			// labelmm
			// 
			resources.ApplyResources(this.labelmm, "labelmm");
			this.labelmm.BackColor = System.Drawing.Color.Transparent;
			this.labelmm.Name = "labelmm";
			// 
			// comboBoxFrequency
			// 
			this.comboBoxFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxFrequency, "comboBoxFrequency");
			this.comboBoxFrequency.FormattingEnabled = true;
			this.comboBoxFrequency.Name = "comboBoxFrequency";
			this.comboBoxFrequency.SelectedIndexChanged += new System.EventHandler(this.comboBoxFrequency_SelectedIndexChanged);
			// 
			// comboBoxMode
			// 
			this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMode.FormattingEnabled = true;
			this.comboBoxMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxMode.Items"),
            resources.GetString("comboBoxMode.Items1")});
			resources.ApplyResources(this.comboBoxMode, "comboBoxMode");
			this.comboBoxMode.Name = "comboBoxMode";
			this.comboBoxMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxMode_SelectedIndexChanged);
			// 
			// labelFrequency
			// 
			resources.ApplyResources(this.labelFrequency, "labelFrequency");
			this.labelFrequency.BackColor = System.Drawing.Color.Transparent;
			this.labelFrequency.Name = "labelFrequency";
			// 
			// labelRpm
			// 
			resources.ApplyResources(this.labelRpm, "labelRpm");
			this.labelRpm.BackColor = System.Drawing.Color.Transparent;
			this.labelRpm.Name = "labelRpm";
			// 
			// labelAmplitude
			// 
			resources.ApplyResources(this.labelAmplitude, "labelAmplitude");
			this.labelAmplitude.BackColor = System.Drawing.Color.Transparent;
			this.labelAmplitude.Name = "labelAmplitude";
			// 
			// CtrlShakingParameters
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "CtrlShakingParameters";
			((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDuration)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
