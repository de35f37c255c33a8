/*
 * Binds a TemperatureData item to a stripe holding on/off radio buttons and a temperature input.
 * InitializeData copies the plate range, the temperature and the on/off state into the controls;
 * the control event handlers write user edits back into the same data object. UpdateControlState
 * shows the temperature input only while heating is on and a plate range exists.
 * UpdateParameterString builds the summary text from the data.
 */
using System;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;


namespace Garlario.At.XFluor.Device
{


    /// <summary>
    /// Stripe for setting the plate temperature.
    /// </summary>
    public partial class TemperatureStripe : StripesBar
    {

        #region Constructor

        /// <summary> 
        /// Initializes a new instance of the <see cref="TemperatureStripe"/> class.
        /// </summary>
        public TemperatureStripe()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        #endregion

        #region initializing
        /// <summary>
        /// Initialize the stripe.
        /// </summary>
        protected override void InitializeValues()
        {
        }


        /// <summary>
        /// Initialize controls.
        /// </summary>
        public override void InitializeData()
        {
            TemperatureData objData = (TemperatureData)this.Data;
            // Without a plate range there are no limits to set, so the controls are left as they
            // are.
            if ((objData != null) && (objData.TempRangePlate != null))
            {
                // Range values are divided by 10 for the one-decimal input; for example, a Min of
                // 250 becomes 25.0.
                numericUpDownTemperature.MinValue = (decimal)objData.TempRangePlate.Min / 10;
                numericUpDownTemperature.MaxValue = (decimal)objData.TempRangePlate.Max / 10;
                numericUpDownTemperature.Increment = (decimal)objData.TempRangePlate.Step / 10;
                // Input errors are reported through the stripe's error provider, placed next to
                // the unit label.
                numericUpDownTemperature.ErrReference = this.labelTemperatureUnit;
                numericUpDownTemperature.ErrProvider = this.ErrorProviderStripe;
                this.numericUpDownTemperature.Value = (decimal)objData.Temperature;
                // Only the matching radio button is checked. Its CheckedChanged handler then
                // writes TempOn back and refreshes the control state.
                if (objData.TempOn)
                {
                    this.radioButtonTempOn.Checked = true;
                }
                else
                {
                    this.radioButtonTempOff.Checked = true;
                }
                this.SetControlColon(this.radioButtonTempOn, objData.TempOn);
            }
        }
        #endregion

        #region UpdateUiFunctions
        /// <summary>
        /// Enable / Disable controls.
        /// </summary>
        public override void UpdateControlState()
        {
            TemperatureData objData = (TemperatureData)this.Data;
            if (objData != null)
            {
                // A missing TempRangePlate means temperature is not supported. The on/off choice
                // is then disabled and the input is hidden.
                bool bIsSupported = (objData.TempRangePlate != null);
                // The label, input and unit are visible together, and only while the range exists
                // and TempOn is true.
                this.labelTemperatureText.Visible = bIsSupported && objData.TempOn;
                this.numericUpDownTemperature.Visible = bIsSupported && objData.TempOn;
                this.labelTemperatureUnit.Visible = bIsSupported && objData.TempOn;
                this.radioButtonTempOff.Enabled = bIsSupported;
                this.radioButtonTempOn.Enabled = bIsSupported;
            }
        }
        #endregion

        #region UpdateUiFunctions
        /// <summary>
        /// Update parameter sting.
        /// </summary>
        public override void UpdateParameterString()
        {
            TemperatureData objData = (TemperatureData)this.Data;
            if (objData != null)
            {
                // When heating is on, the temperature is inserted into the resource text with at
                // least one integer digit and one decimal; for example, 5 becomes "5.0".
                if (objData.TempOn)
                {
                    decimal dTemp = (decimal)objData.Temperature.DoubleValue;
					Parameter = String.Format(ResourceStrParameters.ParameterTemperatureOn, dTemp.ToString("#0.0"));
				}
                else
                {
                    Parameter = ResourceStrParameters.ParameterTemperatureOff;
                }
            }
        }
        #endregion

        #region ClickedEvents
        /// <summary>
        /// Link label is clicked.
        /// </summary>
        private void linkLabelAddWait_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A new stripe is requested by the key "idWaitTemperature", passing this stripe as the
            // second argument.
            base.CreateStripeFromKey("idWaitTemperature", this);
        }
        #endregion

        #region TextChangedEvents
        /// <summary>
        /// Temperature TextChanged.
        /// </summary>
        private void numericUpDownTemperature_GarlarioTextChanged(object sender, EventArgs e)
        {
            TemperatureData objData = (TemperatureData)this.Data;
            // Edits made while base.InitData is true are not written back to the data.
            if ((objData != null) && (!base.InitData))
            {
                // The whole TValue object is stored, not only its numeric value.
                objData.Temperature = this.numericUpDownTemperature.TValue;
            }
        }
        #endregion

        #region CheckedChangedEvents
        /// <summary>
        /// Temperature on is changed.
        /// </summary>
        private void radioButtonTempOn_CheckedChanged(object sender, EventArgs e)
        {
            TemperatureData objData = (TemperatureData)this.Data;
            if (objData != null)
            {
                // The data is changed before UpdateControlState runs, because that method reads
                // TempOn to decide visibility.
                objData.TempOn = true;
                this.UpdateControlState();
                this.SetControlColon(this.radioButtonTempOn, true);
            }
        }

        /// <summary>
        /// Temperature off is changed.
        /// </summary>
        private void radioButtonTempOff_CheckedChanged(object sender, EventArgs e)
        {
            TemperatureData objData = (TemperatureData)this.Data;
            if (objData != null)
            {
                // Sets TempOn to false before the refresh, so the temperature input is hidden.
                objData.TempOn = false;
                this.UpdateControlState();
                this.SetControlColon(this.radioButtonTempOn, false);
            }            
        }
        #endregion
    }
}
