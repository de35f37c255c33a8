/*
 * Binds an absorbance measurement's wavelength settings to a stripe of controls, converting
 * between the data's filter values and the tenfold smaller numbers the wavelength selections show.
 * InitializeData fills both wavelength selections from the data's filter list, UpdateData pushes
 * stored values into the controls, and UpdateControlState sets enabled states, the title and the
 * reference error. Control events write user changes back into the same data object, and the
 * wavelength and checkbox handlers skip that write while InitData is set. CheckFilterErrors
 * recomputes the error marks after stored wavelengths or the reference flag change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.SunriseMini.Properties;

namespace Garlario.At.XFluor.Device.SunriseMini
{
    /// <summary>
    /// Stripe for configuration of absorbance measurement
    /// </summary>
    public class SunriseMiniAbsorbanceSingleStripe : StripesBar
    {
        #region Members

        private GarlarioGroupBox groupBoxParameter;
        private GarlarioGroupBox groupBoxLabel;
        private GarlarioComboBox comboBoxLabel;
        private GarlarioLabel labelOutputLabel;
        private GarlarioLabel labelMeasurementWavelength;
        /// <summary>
        /// Both selections are filled from the same filter list, so any filter can be chosen as
        /// measurement or reference wavelength.
        /// </summary>
        private WaveLengthSelection comboBoxMeasurementWavelength;
        private WaveLengthSelection comboBoxReferenceWavelength;
        private GarlarioCheckBox checkBoxReference;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public SunriseMiniAbsorbanceSingleStripe()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not when called
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// This function is required for Designer-Support!
        /// You are not allowed to modify its content!
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SunriseMiniAbsorbanceSingleStripe));
            this.groupBoxParameter = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.checkBoxReference = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.comboBoxReferenceWavelength = new Garlario.At.XFluor.Core.WaveLengthSelection();
            this.comboBoxMeasurementWavelength = new Garlario.At.XFluor.Core.WaveLengthSelection();
            this.labelMeasurementWavelength = new Garlario.At.Common.Controls.GarlarioLabel();
            this.groupBoxLabel = new Garlario.At.Common.Controls.GarlarioGroupBox();
            this.comboBoxLabel = new Garlario.At.Common.Controls.GarlarioComboBox();
            this.labelOutputLabel = new Garlario.At.Common.Controls.GarlarioLabel();
            this.groupBoxParameter.SuspendLayout();
            this.groupBoxLabel.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxParameter
            // 
            this.groupBoxParameter.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxParameter.Controls.Add(this.checkBoxReference);
            this.groupBoxParameter.Controls.Add(this.comboBoxReferenceWavelength);
            this.groupBoxParameter.Controls.Add(this.comboBoxMeasurementWavelength);
            this.groupBoxParameter.Controls.Add(this.labelMeasurementWavelength);
            resources.ApplyResources(this.groupBoxParameter, "groupBoxParameter");
            this.groupBoxParameter.Name = "groupBoxParameter";
            this.groupBoxParameter.TabStop = false;
            // 
            // checkBoxReference
            // 
            resources.ApplyResources(this.checkBoxReference, "checkBoxReference");
            this.checkBoxReference.Name = "checkBoxReference";
            this.checkBoxReference.CheckedChanged += new System.EventHandler(this.checkBoxReference_CheckedChanged);
            // 
            // comboBoxReferenceWavelength
            // 
            this.comboBoxReferenceWavelength.BDividBWforOutputThrough10 = false;
            resources.ApplyResources(this.comboBoxReferenceWavelength, "comboBoxReferenceWavelength");
            this.comboBoxReferenceWavelength.MaximumSize = new System.Drawing.Size(0, 21);
            this.comboBoxReferenceWavelength.MinimumSize = new System.Drawing.Size(140, 21);
            this.comboBoxReferenceWavelength.Name = "comboBoxReferenceWavelength";
            this.comboBoxReferenceWavelength.SelectedIndex = 0;
            this.comboBoxReferenceWavelength.GarlarioTextChanged+= new System.EventHandler(this.comboBoxReferenceWavelength_GarlarioTextChanged);
            this.comboBoxReferenceWavelength.ValueChanged += new System.EventHandler(this.comboBoxReference_ValueChanged);
            // 
            // comboBoxMeasurementWavelength
            // 
            this.comboBoxMeasurementWavelength.BDividBWforOutputThrough10 = false;
            resources.ApplyResources(this.comboBoxMeasurementWavelength, "comboBoxMeasurementWavelength");
            this.comboBoxMeasurementWavelength.MaximumSize = new System.Drawing.Size(0, 21);
            this.comboBoxMeasurementWavelength.MinimumSize = new System.Drawing.Size(140, 21);
            this.comboBoxMeasurementWavelength.Name = "comboBoxMeasurementWavelength";
            this.comboBoxMeasurementWavelength.SelectedIndex = 0;
            this.comboBoxMeasurementWavelength.GarlarioTextChanged+= new System.EventHandler(this.comboBoxMeasurementWavelength_GarlarioTextChanged);
            this.comboBoxMeasurementWavelength.ValueChanged += new System.EventHandler(this.comboBoxMeasurement_ValueChanged);
            // 
            // labelMeasurementWavelength
            // 
            resources.ApplyResources(this.labelMeasurementWavelength, "labelMeasurementWavelength");
            this.labelMeasurementWavelength.Name = "labelMeasurementWavelength";
            // 
            // groupBoxLabel
            // 
            this.groupBoxLabel.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxLabel.Controls.Add(this.comboBoxLabel);
            this.groupBoxLabel.Controls.Add(this.labelOutputLabel);
            resources.ApplyResources(this.groupBoxLabel, "groupBoxLabel");
            this.groupBoxLabel.Name = "groupBoxLabel";
            this.groupBoxLabel.TabStop = false;
            // 
            // comboBoxLabel
            // 
            this.comboBoxLabel.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLabel, "comboBoxLabel");
            this.comboBoxLabel.Name = "comboBoxLabel";
            this.comboBoxLabel.SelectedIndexChanged += new System.EventHandler(this.comboBoxLabel_SelectedIndexChanged);
            this.comboBoxLabel.TextUpdate += new System.EventHandler(this.comboBoxLabel_TextUpdate);
            this.comboBoxLabel.DropDown += new System.EventHandler(this.comboBoxLabel_DropDown);
            // 
            // labelOutputLabel
            // 
            resources.ApplyResources(this.labelOutputLabel, "labelOutputLabel");
            this.labelOutputLabel.Name = "labelOutputLabel";
            // 
            // SunriseMiniAbsorbanceSingleStripe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.groupBoxParameter);
            this.Controls.Add(this.groupBoxLabel);
            this.Name = "SunriseMiniAbsorbanceSingleStripe";
            this.Controls.SetChildIndex(this.groupBoxLabel, 0);
            this.Controls.SetChildIndex(this.groupBoxParameter, 0);
            this.groupBoxParameter.ResumeLayout(false);
            this.groupBoxParameter.PerformLayout();
            this.groupBoxLabel.ResumeLayout(false);
            this.groupBoxLabel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Overrides

        /// <summary>
        /// Reading of Persistent values
        /// </summary>
        protected override void InitializeValues()
        {

        }

        /// <summary>
        /// Initialize data of component
        /// </summary>
        public override void InitializeData()
        {
            // Each method casts Data this way, and when Data is not this stripe's data type the
            // method does nothing.
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                comboBoxMeasurementWavelength.Clear();
                comboBoxReferenceWavelength.Clear();

                // Filter values are stored ten times larger than shown, and integer division drops
                // the remainder, so a filter at 4505 with bandwidth 95 is listed as 450 and 9.
                foreach (XFluorFilterEntry filter in data.Filters.Items)
                {
                    comboBoxMeasurementWavelength.AddValue(filter.Wavelength / 10, filter.Bandwidth / 10, filter.Attenuation);
                    comboBoxReferenceWavelength.AddValue(filter.Wavelength / 10, filter.Bandwidth / 10, filter.Attenuation);
                }

                comboBoxMeasurementWavelength.UseCombobox = true;
                comboBoxReferenceWavelength.UseCombobox = true;

                // With no filters there is nothing to select, so the stored selection is not
                // applied and the selections keep only their cleared state.
                if (data.Filters.Items.Count > 0)
                {
                    comboBoxMeasurementWavelength.SetSelection(data.MeasurementWavelength.Wavelength / 10,
                                                               data.MeasurementWavelength.Bandwidth / 10);
                    comboBoxReferenceWavelength.SetSelection(data.ReferenceWavelength.Wavelength / 10,
                                                             data.ReferenceWavelength.Bandwidth / 10);
                }

                // Assigning the stripe's error provider lets the selections report their own input
                // errors in the same place as the stripe's checks.
                comboBoxMeasurementWavelength.ErrProvider = ErrorProviderStripe;
                comboBoxReferenceWavelength.ErrProvider = ErrorProviderStripe;
            }        
        }

        /// <summary>
        /// Update enable/disable state
        /// </summary>
        public override void UpdateControlState()
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                // A stripe with an empty filter list has its wavelength and label controls
                // disabled.
                bool activateFilters = (data.Filters.Items.Count > 0);
                bool masterControl = (data.WithinWell == false);
                bool isStandardOrRatio = (data.StripeAppearance == 1);

                labelMeasurementWavelength.Enabled = activateFilters;
                comboBoxMeasurementWavelength.Enabled = activateFilters;

                // The reference wavelength is editable only when filters exist, the stripe is not
                // within-well, StripeAppearance is 1 and the reference is switched on; the
                // checkbox itself needs all of these except the last.
                comboBoxReferenceWavelength.Enabled = activateFilters && masterControl && isStandardOrRatio && data.UseReference;
                checkBoxReference.Enabled = activateFilters && masterControl && isStandardOrRatio;

                labelOutputLabel.Enabled = activateFilters;
                comboBoxLabel.Enabled = activateFilters;

                // A within-well stripe gets the ratio marker appended to its title, separated by a
                // space.
                if (masterControl)
                    StripeTitle= data.StripeTitle;
                else
                    StripeTitle=data.StripeTitle + " " + Resources.MarkerRatio;

                // When the checkbox is disabled it is also shown unchecked, even if
                // data.UseReference is true.
                if (activateFilters && masterControl != false && isStandardOrRatio != false)
                {
                    checkBoxReference.Checked = data.UseReference;
                }
                else
                {
                    checkBoxReference.Checked = false;
                }

                // The reference is flagged when CheckAbsDWInMultilabel returns false, and an empty
                // message removes any earlier mark from the checkbox.
                if(data.UseReference && (!data.CheckAbsDWInMultilabel()))
                {
                    ErrorProviderStripe.SetError(checkBoxReference, Resources.ERR_AbsDW_NotAllowedInMultilabel);
                }
                else
                {
                    ErrorProviderStripe.SetError(checkBoxReference, "");
                }
            }
        }

        /// <summary>
        /// Update data of component
        /// </summary>
        public override void UpdateData()
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                if (data.Filters.Items.Count > 0)
                {
                    // Both selections are refreshed even when the reference is switched off, so
                    // the reference selection shows its stored value when it is re-enabled.
                    comboBoxMeasurementWavelength.SetSelection(data.MeasurementWavelength.Wavelength / 10, data.MeasurementWavelength.Bandwidth / 10);
                    comboBoxReferenceWavelength.SetSelection(data.ReferenceWavelength.Wavelength / 10, data.ReferenceWavelength.Bandwidth / 10);
                }
                comboBoxLabel.Text = data.Label;
                checkBoxReference.Checked = data.UseReference;

                // The error check runs last so its marks match the values just pushed into the
                // controls.
                CheckFilterErrors();
            }
        }

        /// <summary>
        /// Checks if filters are available and change error message
        /// </summary>
        public void CheckFilterErrors()
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                string measurementError = null;
                string referenceError = null;

                // A missing measurement filter is reported only when the list has entries, while a
                // missing reference filter below is reported whenever the reference is used, even
                // with an empty list.
                if (!data.Filters.HasFilter(data.MeasurementWavelength) && (data.Filters.Items.Count > 0))
                {
                    // The Monochromator flag only chooses the message text: out of range for a
                    // monochromator, not part of the slide otherwise; both get wavelength and
                    // bandwidth divided by ten.
                    if (data.Monochromator)
                    {
                        measurementError = string.Format(Resources.ERR_MeasFilterOutOfRange, data.MeasurementWavelength.Wavelength / 10, data.MeasurementWavelength.Bandwidth / 10);
                    } else
                    {
                        measurementError = string.Format(Resources.ERR_MeasFilterNotPartOfSlide, data.MeasurementWavelength.Wavelength / 10, data.MeasurementWavelength.Bandwidth / 10);
                    }
                }

                if (data.UseReference && !data.Filters.HasFilter(data.ReferenceWavelength))
                {
                    if (data.Monochromator)
                    {
                        referenceError = string.Format(Resources.ERR_RefFilterOutOfRange, data.ReferenceWavelength.Wavelength / 10, data.ReferenceWavelength.Bandwidth / 10);
                    }
                    else
                    {
                        referenceError = string.Format(Resources.ERR_RefFilterNotPartOfSlide, data.ReferenceWavelength.Wavelength / 10, data.ReferenceWavelength.Bandwidth / 10);
                    }
                }

                // Both marks are set every time, so a message from an earlier check is replaced by
                // the current result, which is null when no problem was found.
                ErrorProviderStripe.SetError(comboBoxMeasurementWavelength, measurementError);
                ErrorProviderStripe.SetError(comboBoxReferenceWavelength, referenceError);
            }
        }

        /// <summary>
        /// Updated parameter string
        /// </summary>
        public override void UpdateParameterString()
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                // For a stored measurement wavelength of 4050 the summary is built from 405, and
                // with the reference on a stored 6200 adds ", " and the reference text built from
                // 620.
                int measWl = data.MeasurementWavelength.Wavelength / 10;
                Parameter = string.Format(Resources.MaskMeasurementWavelength, measWl.ToString());

                // Check if Reference-Wavelength necessary
                if (data.UseReference)
                {
                    int refWl = data.ReferenceWavelength.Wavelength / 10;

                    Parameter += ", ";
                    Parameter += string.Format(Resources.MaskReferenceWavelength, refWl.ToString());
                }
            }
        }

        /// <summary>
        /// Sets the data-property from the text entry.
        /// Primary called to manage text and button events, but sometimes also
        /// changes based on the combobox list entry
        /// </summary>
        private void UpdateLabel()
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if (data != null)
            {
                // The label is taken straight from the combobox text, so both typed text and a
                // picked list entry end up in the data.
                data.Label = comboBoxLabel.Text;
            }
        }

        /// <summary>
        /// When the text of the label box changes, the label is stored in the data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxLabel_TextUpdate(object sender, EventArgs e)
        {
            // TextUpdate covers typing, while SelectedIndexChanged below covers choosing an entry
            // from the list.
            UpdateLabel();
        }

        private void comboBoxLabel_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLabel();
        }

        private void comboBoxLabel_DropDown(object sender, EventArgs e)
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;

            // The list is rebuilt from data.LabelSet each time it opens, so it reflects the labels
            // available at that moment.
            comboBoxLabel.Items.Clear();
            comboBoxLabel.Items.AddRange(data.LabelSet);
        }

        private void comboBoxMeasurement_ValueChanged(object sender, EventArgs e)
        {
        }

        private void comboBoxReference_ValueChanged(object sender, EventArgs e)
        {
        }

        private void comboBoxMeasurementWavelength_GarlarioTextChanged(object sender, EventArgs e)
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            // The InitData check keeps selections made while controls are being filled from being
            // written back as user changes; the error check still runs either way.
            if ((data != null) && (!InitData))
            {
                // Shown values are multiplied by ten to return to stored units, so a selection of
                // 450 with bandwidth 9 is stored as 4500 and 90.
                data.MeasurementWavelength = new XFluorFilterEntry("", "ABS", comboBoxMeasurementWavelength.Wavelength * 10, comboBoxMeasurementWavelength.Bandwidth * 10, comboBoxMeasurementWavelength.Attenuation);
            }
            CheckFilterErrors();
        }

        private void comboBoxReferenceWavelength_GarlarioTextChanged(object sender, EventArgs e)
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if ((data != null) && (!InitData))
            {
                // The reference entry is built the same way as the measurement entry, with the
                // same empty first argument and "ABS" second argument.
                data.ReferenceWavelength = new XFluorFilterEntry("", "ABS", comboBoxReferenceWavelength.Wavelength * 10, comboBoxReferenceWavelength.Bandwidth * 10, comboBoxReferenceWavelength.Attenuation);
            }
            CheckFilterErrors();
        }

        #endregion

        private void checkBoxReference_CheckedChanged(object sender, EventArgs e)
        {
            SunriseMiniAbsorbanceSingleData data = Data as SunriseMiniAbsorbanceSingleData;
            if ((data != null) && (!InitData))
            {
                // After storing the flag, UpdateControlState enables or disables the reference
                // selection to match it, and CheckFilterErrors then adds or removes the reference
                // filter error, which depends on UseReference.
                data.UseReference = checkBoxReference.Checked;
                UpdateControlState();
                CheckFilterErrors();
            }
        }
    }
}
