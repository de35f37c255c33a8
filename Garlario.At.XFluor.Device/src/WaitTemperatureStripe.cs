/*
 * Edits a wait-for-temperature step: a lower and an upper temperature bound plus an optional wait
 * time, all read from and written back to the stripe's WaitTemperatureData. InitializeData loads
 * the controls from the data and then narrows their limits through UpdateMinMaxValues. The change
 * handlers copy edits back into the data. UpdateControlState enables the inputs only when the
 * plate has a temperature range. UpdateParameterString turns the two bounds into the summary text.
 */
using System;
using Garlario.At.Common.Controls;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Connect;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Device.Properties;


namespace Garlario.At.XFluor.Device
{
#pragma warning disable 1591
    public partial class WaitTemperatureStripe : StripesBar
    {
        public WaitTemperatureStripe()
        {
            this.InitializeComponent();
        }

        #region public member functions
        /// <summary>
        /// set minimum and maximum value dependent on max temp. on the plate/machine and the value of stripe T.
        /// </summary>
        public void UpdateMinMaxValues()
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            if ((data != null) && (data.TempRangePlate != null))
            {
                // The plate range is divided by 10 to match the one-decimal controls, so a stored
                // 370 becomes 37.0.
                decimal plateMin = (decimal)data.TempRangePlate.Min / 10;
                decimal plateMax = (decimal)data.TempRangePlate.Max / 10;
                decimal min = (decimal)data.TempRangePlate.Min / 10;
                decimal max = (decimal)data.TempRangePlate.Max / 10;

                // if stripe T is on, use value 'T' as min. and max. value for Tmin and Tmax respective
                TemperatureData stripeT = data.TemperatureStripe;
                if ((stripeT != null) && stripeT.TempOn)
                {
                    // With stripe T on, Tmin must stay below T and Tmax above it: for T = 37 and a
                    // tolerance of 1, Tmin is capped at 36 and Tmax starts at 38, unless the plate
                    // range is already tighter.
                    max = Math.Min(max, ((decimal)stripeT.Temperature - XFluorSettings.TempTolerance));
                    min = Math.Max(min, ((decimal)stripeT.Temperature + XFluorSettings.TempTolerance));
                }
                
                // Only the inner limits are narrowed. Tmin keeps the plate minimum as its floor,
                // and Tmax keeps the plate maximum as its ceiling.
                numericUpDownMinTemp.MinValue = plateMin;
                numericUpDownMinTemp.MaxValue = max;
                numericUpDownMaxTemp.MinValue = min;
                numericUpDownMaxTemp.MaxValue = plateMax;
            }
        }
    
        #endregion

        #region public override functions

        /// <summary>
        /// update the 'read only'ness of the control depending on the corresponding data
        /// and/or the usage level
        /// </summary>
        public override void UpdateControlState()
        {
            // The timer group is hidden on every call. The enable state of its controls is still
            // kept current below.
            groupBoxTimer.Visible = false;

            WaitTemperatureData data = Data as WaitTemperatureData;
            if (data != null)
            {
                bool tMinMaxEnabled = (data.TempRangePlate != null);        // disable control if there are no min./max. temperature values for the current plate
                bool useTimer = data.UseWaitTime;
                labelMinTempText.Enabled = tMinMaxEnabled;
                numericUpDownMinTemp.Enabled = tMinMaxEnabled;
                labelMinTempUnit.Enabled = tMinMaxEnabled;
                labelMaxTempText.Enabled = tMinMaxEnabled;
                numericUpDownMaxTemp.Enabled = tMinMaxEnabled;
                labelMaxTempUnit.Enabled = tMinMaxEnabled;
                checkBoxWaitTime.Enabled = tMinMaxEnabled;
                // The wait time picker and its label need both a plate range and a ticked wait
                // time checkbox.
                dateTimePickerWait.Enabled = tMinMaxEnabled && useTimer;
                labelWaitTime.Enabled = tMinMaxEnabled && useTimer;
            }
        }

        protected override void InitializeValues()
        {
        }

        public override void InitializeData()
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            if (data != null)
            {
                if (data.TempRangePlate != null)
                {
                    // The limits are set before the value, so the loaded value is checked against
                    // the plate range rather than the designer defaults.
                    numericUpDownMinTemp.MinValue = (decimal)data.TempRangePlate.Min / 10;
                    numericUpDownMinTemp.MaxValue = (decimal)data.TempRangePlate.Max / 10;
                    numericUpDownMinTemp.Increment = (decimal)data.TempRangePlate.Step / 10;
                    // Range errors are shown next to the unit label through the stripe's shared
                    // error provider.
                    numericUpDownMinTemp.ErrReference = labelMinTempUnit;
                    numericUpDownMinTemp.ErrProvider = ErrorProviderStripe;
                    numericUpDownMinTemp.Value = (decimal)data.MinTemp;
            
                    numericUpDownMaxTemp.MinValue = (decimal)data.TempRangePlate.Min/10;
                    numericUpDownMaxTemp.MaxValue = (decimal)data.TempRangePlate.Max/10;
                    numericUpDownMaxTemp.Increment = (decimal)data.TempRangePlate.Step/10;
                    numericUpDownMaxTemp.ErrReference = labelMaxTempUnit;
                    numericUpDownMaxTemp.ErrProvider = ErrorProviderStripe;
                    numericUpDownMaxTemp.Value = (decimal)data.MaxTemp;
                }
                // Setting Checked raises CheckedChanged when the value differs. That writes the
                // flag back into the data and refreshes the enable state.
                checkBoxWaitTime.Checked = data.UseWaitTime;
                // The wait TimeSpan is shown as an offset from the picker's MinDate, so 90 minutes
                // appears as MinDate plus 1:30. The ValueChanged handler reverses this.
                dateTimePickerWait.Value = new DateTime(data.WaitTime.Ticks + dateTimePickerWait.MinDate.Ticks);

                // This runs last so that the stripe T limits replace the full plate range set
                // above. It does nothing when the plate has no range.
                UpdateMinMaxValues();
            }
        }


        public override void UpdateParameterString()
        {
            Parameter = "";
            WaitTemperatureData data = Data as WaitTemperatureData;
            if (data != null)
            {
                decimal min = (decimal)(double)data.MinTemp.DoubleValue;
                decimal max = (decimal)(double)data.MaxTemp.DoubleValue;
                // Both bounds use the "#0.0" format, so 37 becomes "37.0" and 0.5 becomes "0.5".
                Parameter = String.Format(ResourceStrParameters.ParameterTemperatureRange, min.ToString("#0.0"), max.ToString("#0.0"));
            }
        }
        #endregion

        #region event handler
        private void numericUpDownMinTemp_GarlarioTextChanged(object sender, EventArgs e)
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            // Skipped while InitData is set, so values pushed into the control during loading are
            // not written back into the data.
            if ((data != null) && (!InitData))
            {
                data.MinTemp = numericUpDownMinTemp.TValue;
            }
        }

        private void numericUpDownMaxTemp_GarlarioTextChanged(object sender, EventArgs e)
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            if ((data != null) && (!InitData))
            {
                data.MaxTemp = numericUpDownMaxTemp.TValue;
            }
        }

        private void checkBoxWaitTime_CheckedChanged(object sender, EventArgs e)
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            data.UseWaitTime = checkBoxWaitTime.Checked;
            // Refreshes the enable state so the wait time picker follows the checkbox at once.
            UpdateControlState();
        }

        private void dateTimePickerWait_ValueChanged(object sender, EventArgs e)
        {
            WaitTemperatureData data = Data as WaitTemperatureData;
            // Subtracting MinDate's ticks turns the picker's date back into the stored duration.
            data.WaitTime = new TimeSpan(dateTimePickerWait.Value.Ticks - dateTimePickerWait.MinDate.Ticks);
        }

        #endregion


    }
#pragma warning restore 1591
}
