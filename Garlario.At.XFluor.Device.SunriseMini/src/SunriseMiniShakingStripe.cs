/*
 * Provides a Windows Forms stripe panel for editing a SunriseMini shaking step, with a duration
 * spinner, an intensity drop-down, amplitude and frequency read-outs, and a link for adding a wait
 * timer. The panel reads and writes a SunriseMiniShakingData held in Data. InitializeData fills
 * the controls from that data, and the event handlers copy each user edit straight back into it.
 * UpdateParameterString then builds the step summary from the stored intensity and duration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.SunriseMini.Properties;

namespace Garlario.At.XFluor.Device.SunriseMini
{
	/// <summary>
	/// StripesBar for shaking.
	/// </summary>
	public class SunriseMiniShakingStripe : StripesBar
	{
		private Garlario.At.Common.Controls.GarlarioLinkLabel linkLabelWait;
		private Garlario.At.Common.Controls.GarlarioGroupBox groupBox1;
		private Garlario.At.Common.Controls.GarlarioLabel label_Duration;
		private Garlario.At.Common.Controls.GarlarioLabel label_Sec;
		private Garlario.At.Common.Controls.GarlarioNumericUpDown numericUpDown_Duration;
		private Garlario.At.Common.Controls.GarlarioComboBox comboBox_Intensity;
		private Garlario.At.Common.Controls.GarlarioLabel label_Intensity;
		private Garlario.At.Common.Controls.GarlarioLabel label2;
		private Garlario.At.Common.Controls.GarlarioLabel label1;
		private Garlario.At.Common.Controls.GarlarioLabel labelFrequency;
		private Garlario.At.Common.Controls.GarlarioLabel labelAmplitude;
		private System.ComponentModel.IContainer components;

		public SunriseMiniShakingStripe()
		{
			// This call is required by the designer.
			InitializeComponent();
		}

		#region Overridden StripesBar members

		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager( typeof( SunriseMiniShakingStripe ) );
			Garlario.At.Common.GarlarioDecimal garlarioDecimal1 = new Garlario.At.Common.GarlarioDecimal();
			this.linkLabelWait = new Garlario.At.Common.Controls.GarlarioLinkLabel();
			this.groupBox1 = new Garlario.At.Common.Controls.GarlarioGroupBox();
			this.labelFrequency = new Garlario.At.Common.Controls.GarlarioLabel();
			this.labelAmplitude = new Garlario.At.Common.Controls.GarlarioLabel();
			this.label2 = new Garlario.At.Common.Controls.GarlarioLabel();
			this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
			this.comboBox_Intensity = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.label_Intensity = new Garlario.At.Common.Controls.GarlarioLabel();
			this.label_Sec = new Garlario.At.Common.Controls.GarlarioLabel();
			this.numericUpDown_Duration = new Garlario.At.Common.Controls.GarlarioNumericUpDown();
			this.label_Duration = new Garlario.At.Common.Controls.GarlarioLabel();
			this.groupBox1.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDown_Duration ) ).BeginInit();
			this.SuspendLayout();
			// 
			// linkLabelWait
			// 
			resources.ApplyResources( this.linkLabelWait, "linkLabelWait" );
			this.linkLabelWait.Name = "linkLabelWait";
			this.linkLabelWait.TabStop = true;
			this.linkLabelWait.LinkClicked +=
				new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.linkLabelWait_LinkClicked );
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add( this.labelFrequency );
			this.groupBox1.Controls.Add( this.labelAmplitude );
			this.groupBox1.Controls.Add( this.label2 );
			this.groupBox1.Controls.Add( this.label1 );
			this.groupBox1.Controls.Add( this.comboBox_Intensity );
			this.groupBox1.Controls.Add( this.label_Intensity );
			this.groupBox1.Controls.Add( this.label_Sec );
			this.groupBox1.Controls.Add( this.numericUpDown_Duration );
			this.groupBox1.Controls.Add( this.label_Duration );
			resources.ApplyResources( this.groupBox1, "groupBox1" );
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// labelFrequency
			// 
			resources.ApplyResources( this.labelFrequency, "labelFrequency" );
			this.labelFrequency.Name = "labelFrequency";
			// 
			// labelAmplitude
			// 
			resources.ApplyResources( this.labelAmplitude, "labelAmplitude" );
			this.labelAmplitude.Name = "labelAmplitude";
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources( this.label1, "label1" );
			this.label1.Name = "label1";
			// 
			// comboBox_Intensity
			// 
			this.comboBox_Intensity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Intensity.FormattingEnabled = true;
			resources.ApplyResources( this.comboBox_Intensity, "comboBox_Intensity" );
			this.comboBox_Intensity.Name = "comboBox_Intensity";
			this.comboBox_Intensity.SelectedIndexChanged +=
				new System.EventHandler( this.comboBoxIntensity_SelectedIndexChanged );
			// 
			// label_Intensity
			// 
			resources.ApplyResources( this.label_Intensity, "label_Intensity" );
			this.label_Intensity.Name = "label_Intensity";
			// 
			// label_Sec
			// 
			resources.ApplyResources( this.label_Sec, "label_Sec" );
			this.label_Sec.Name = "label_Sec";
			// 
			// numericUpDown_Duration
			// 
			resources.ApplyResources( this.numericUpDown_Duration, "numericUpDown_Duration" );
			this.numericUpDown_Duration.MaxChars = 5;
			this.numericUpDown_Duration.MaxValue = new decimal( new int[] {
            100,
            0,
            0,
            0} );
			this.numericUpDown_Duration.MinValue = new decimal( new int[] {
            1,
            0,
            0,
            0} );
			this.numericUpDown_Duration.Name = "numericUpDown_Duration";
			this.numericUpDown_Duration.GarlarioIntValue = 0;
			garlarioDecimal1.DoubleValue = 0D;
			garlarioDecimal1.IntValue = 0;
			garlarioDecimal1.IsValid = true;
			garlarioDecimal1.Value = new decimal( new int[] {
            0,
            0,
            0,
            0} );
			this.numericUpDown_Duration.TValue = garlarioDecimal1;
			this.numericUpDown_Duration.GarlarioTextChanged +=
				new System.EventHandler( this.numericUpDownDuration_TextChanged );
			// 
			// label_Duration
			// 
			resources.ApplyResources( this.label_Duration, "label_Duration" );
			this.label_Duration.Name = "label_Duration";
			// 
			// SunriseMiniShakingStripe
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.groupBox1 );
			this.Controls.Add( this.linkLabelWait );
			this.Name = "SunriseMiniShakingStripe";
			this.Controls.SetChildIndex( this.linkLabelWait, 0 );
			this.Controls.SetChildIndex( this.groupBox1, 0 );
			this.groupBox1.ResumeLayout( false );
			this.groupBox1.PerformLayout();
			( (System.ComponentModel.ISupportInitialize)( this.numericUpDown_Duration ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion



		protected override void InitializeValues()
		{
		}

		public override void InitializeData()
		{
			SunriseMiniShakingData data = (SunriseMiniShakingData)this.Data;
			if (data != null)
			{
				if (data.TimeRangeLinear != null)
				{
					// These data limits replace the designer's 1–100 range. If TimeRangeLinear is
					// null, the designer limits stay and the spinner's value is not loaded from
					// the data.
					this.numericUpDown_Duration.MinValue = data.TimeRangeLinear.Min;
					this.numericUpDown_Duration.MaxValue = data.TimeRangeLinear.Max;
					this.numericUpDown_Duration.Increment = data.TimeRangeLinear.Step;
					// Duration validation errors are shown by the stripe's error provider,
					// anchored beside the seconds label.
					this.numericUpDown_Duration.ErrReference = this.label_Sec;
					this.numericUpDown_Duration.ErrProvider = this.ErrorProviderStripe;
					this.numericUpDown_Duration.Value = data.Duration.Value;
				}

				// Dropdown shaking intensity.
				for (int i = 0; i < data.NamesRangeLinear.Count; i++)
				{
					this.comboBox_Intensity.Items.Add( data.NamesRangeLinear[i] );
				}

				string shakingintensity = data.GetShakingIntensity();
				if (!string.IsNullOrEmpty( shakingintensity ))
				{
					// The error is cleared before SelectedItem is assigned. Assigning SelectedItem
					// raises SelectedIndexChanged when the index changes, which stores the same
					// intensity back into the data.
					this.ErrorProviderStripe.SetError( this.comboBox_Intensity, "" );
					this.comboBox_Intensity.SelectedItem = shakingintensity;
					this.labelAmplitude.Text =
						data.GetAmplitudeFromIntensity( data.GetShakingIntensity() );
					this.labelFrequency.Text =
						data.GetFrequencyFromIntensity( data.GetShakingIntensity() );
				}
				else
				{
					// With no stored intensity, the drop-down is flagged and both read-outs show
					// dashes. The flag stays until the user picks an entry and
					// comboBoxIntensity_SelectedIndexChanged clears it.
					this.ErrorProviderStripe.SetError( this.comboBox_Intensity,
					                                   Resources.ERR_Select_ShakingIntensity );
					this.labelAmplitude.Text = "---";
					this.labelFrequency.Text = "---";
				}
			}
		}

		/// <summary>
		/// Update	Shaking intensity, duration 
		/// </summary>
		public override void UpdateParameterString()
		{
			SunriseMiniShakingData data = (SunriseMiniShakingData)this.Data;
			if (data != null)
			{
				// Resources.MaskShakingInfo receives the intensity as argument 0 and the
				// duration's string form as argument 1.
				this.Parameter = string.Format( Resources.MaskShakingInfo,
				                                data.GetShakingIntensity().ToString(),
				                                data.Duration.ToString() );
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// 	User clicks link "Wait until".
		/// </summary>
		private void linkLabelWait_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			// Creates the wait-timer stripe from its key, passing this stripe as the reference.
			CreateStripeFromKey( "idWaitTimer", this );
		}

		/// <summary>
		/// Selected shaking intensity option has been changed.
		/// </summary>
		private void comboBoxIntensity_SelectedIndexChanged( object sender, EventArgs e )
		{
			SunriseMiniShakingData data = (SunriseMiniShakingData)this.Data;
			// The intensity is stored first, and both read-outs are then looked up from the stored
			// value, so the labels match the data.
			data.SetShakingIntensity( this.comboBox_Intensity.SelectedItem.ToString() );

			this.labelAmplitude.Text =
				data.GetAmplitudeFromIntensity( data.GetShakingIntensity() );
			this.labelFrequency.Text =
				data.GetFrequencyFromIntensity( data.GetShakingIntensity() );

			this.ErrorProviderStripe.SetError( this.comboBox_Intensity, "" );
		}

		/// <summary>
		/// Timer Text changed.
		/// </summary>
		private void numericUpDownDuration_TextChanged( object sender, EventArgs e )
		{
			SunriseMiniShakingData data = (SunriseMiniShakingData)this.Data;
			// Duration is copied on every text change, so the data follows the spinner as the user
			// types.
			data.Duration = numericUpDown_Duration.TValue;
		}
		#endregion
	}
}
