/*
 * Provides the settings panel for a polarization control function: the user either enters a
 * G-factor by hand or calibrates it from a reference value, and picks blank and reference wells on
 * two plate views. GetValues writes the settings as a "key:value;" string, and SetValues reads
 * them back from a dictionary under the same key names, so the two must stay aligned. Every edit
 * to the text boxes, radio buttons or plate ranges is routed to the inherited ControlChanged
 * handler. UpdateData reshapes both plate views from the current Data, and InitializeData clears
 * their selections before the base class runs.
 */
namespace Garlario.At.XFluor.Device.ControlFunctions
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Garlario.At.Common.Controls;
    using Garlario.At.Instrument.Common;

    [ControlFunction()]
    public class Polarization : ControlFunctionParent
    {
        private System.ComponentModel.IContainer components;

        public Polarization()
        {
            this.InitializeComponent();
            this.tabControlPolarization.SelectedTab = this.tabPageGFactor;
            // Checking Calibrate here fires radioButton_CheckedChanged, which the designer code
            // wires, so the enabled fields and tabs start in calibrate mode; ControlChanged does
            // not fire yet because it is attached only below.
            this.radioButtonCalibrate.Checked = true;
            this.plateViewBlank.SetRangeChangedHandler(new PlateRangeChangedType(this.ControlChanged));
            this.plateViewReference.SetRangeChangedHandler(new PlateRangeChangedType(this.ControlChanged));
            this.textBoxReference.TextChanged += new System.EventHandler(this.ControlChanged);
            // The reference box is filtered by Tools.Numeric_KeyPressed and the G-factor box by
            // Tools.Float_KeyPressed, so the two boxes filter keystrokes with different handlers.
            this.textBoxReference.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Tools.Numeric_KeyPressed);
            this.textBoxGFactor.TextChanged += new System.EventHandler(this.ControlChanged);
            this.textBoxGFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(Tools.Float_KeyPressed);
            this.radioButtonCalibrate.CheckedChanged += new System.EventHandler(this.ControlChanged);
            this.radioButtonManual.CheckedChanged += new System.EventHandler(this.ControlChanged);
        }

        /// <summary>
        /// With Calibrate checked and the default texts, this yields "type:Polarization;
        /// calibrate:1; reference:20; gfactor:1; ..." followed by the two range strings and the
        /// cell text; SetValues reads every key except type.
        /// </summary>
        protected override string GetValues()
        {
            return string.Format("type:{0}; calibrate:{1}; reference:{2}; gfactor:{3}; blank-ranges:{4}; reference-ranges:{5}; cell:{6}", 
                GetType().Name,
                (radioButtonCalibrate.Checked) ? "1": "0",
                textBoxReference.Text,
                textBoxGFactor.Text,
                plateViewBlank.SelectedPlateRanges,
                plateViewReference.SelectedPlateRanges,
                textBoxExcelCell.Text);
        }

        /// <summary>
        /// Each key is read with the indexer, so a dictionary missing any of the six keys throws
        /// KeyNotFoundException, and the assignments before it stay applied.
        /// </summary>
        protected override void SetValues(Dictionary<string, string> dict)
        {
            plateViewBlank.SetSelectedPlateRange(dict["blank-ranges"], false);
            plateViewReference.SetSelectedPlateRange(dict["reference-ranges"], false);
            // Any value other than "1", including an empty string, selects Manual.
            if (dict["calibrate"] == "1")
            {
                radioButtonCalibrate.Checked = true;
            }
            else
            {
                radioButtonManual.Checked = true;
            }
            textBoxReference.Text = dict["reference"];
            textBoxGFactor.Text = dict["gfactor"];
            textBoxExcelCell.Text = dict["cell"];
        }

        /// <summary>
        /// Both radio buttons share this handler, so switching fires it twice; each call reads the
        /// current Checked state and arrives at the same layout. The Contains checks keep the
        /// reference tab from being added twice or removed when it is absent.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioButtonCalibrate.Checked)
            {
                labelGFactor.Enabled = false;
                textBoxGFactor.Enabled = false;
                labelReference.Enabled = true;
                textBoxReference.Enabled = true;
                if (!tabControlPolarization.TabPages.Contains(tabPageReferenceRange))
                {
                    tabControlPolarization.TabPages.Add(tabPageReferenceRange);
                }
            }
            else if (radioButtonManual.Checked)
            {
                labelGFactor.Enabled = true;
                textBoxGFactor.Enabled = true;
                labelReference.Enabled = false;
                textBoxReference.Enabled = false;
                if (tabControlPolarization.TabPages.Contains(tabPageReferenceRange))
                {
                    tabControlPolarization.TabPages.Remove(tabPageReferenceRange);
                }
            }
            else
            {
                labelGFactor.Enabled = false;
                textBoxGFactor.Enabled = false;
                labelReference.Enabled = false;
                textBoxReference.Enabled = false;
                if (tabControlPolarization.TabPages.Contains(tabPageReferenceRange))
                {
                    tabControlPolarization.TabPages.Remove(tabPageReferenceRange);
                }
            }
        }

        /// <summary>
        /// Selections are cleared first so the base initialization runs with empty plate ranges.
        /// </summary>
        public override void InitializeData()
        {
            this.plateViewBlank.UnselectAllWells();
            this.plateViewReference.UnselectAllWells();
            base.InitializeData();
        }

        public override void UpdateData()
        {
            InitPlateView(this.plateViewBlank);
            InitPlateView(this.plateViewReference);
            base.UpdateData();
        }

        /// <summary>
        /// A cuvette stripe shows a single well A1, selected; a found plate takes its geometry from
        /// RangeData; otherwise the view falls back to one well with zeroed distances and size and
        /// no selection.
        /// </summary>
        private void InitPlateView(PlateView plateView)
        {
            plateView.ColumnCaption = eCaptionType.Number;
            plateView.RowCaption = eCaptionType.Character;

            if (Data != null && Data.CuvetteStripeKey != null && Data.List.HasStripe(Data.CuvetteStripeKey))
            {
                string plateRange = "A1";
                plateView.Columns = 1;
                plateView.Rows = 1;
                // The last-well distance is set equal to the first, so the one well has a single
                // position.
                plateView.DistancesLastWell_MueM = plateView.DistancesFirstWell_MueM;
                plateView.WellForm = eWellForm.Round;
                if (!string.IsNullOrEmpty(plateRange))
                {
                    plateView.SetSelectedPlateRange(plateRange, false);
                }
            }
            else if ((Data != null) && (Data.RangeData != null) && Data.RangeData.PlateFound)
            {
                string plateRange = "";
                // The old selection survives only if the grid size is unchanged: an 8x12 view on
                // an 8x12 plate keeps its ranges, while a view of another size is cleared.
                if ((plateView.Rows != Data.RangeData.MaxNumberOfRows) || (plateView.Columns != Data.RangeData.MaxNumberOfColumns))
                {
                    plateView.UnselectAllWells();
                }
                else
                {
                    plateRange = plateView.SelectedPlateRanges;
                }
                // The selection is captured before the dimensions change and is reapplied after
                // all geometry is set.
                plateView.Columns = Data.RangeData.MaxNumberOfColumns;
                plateView.Rows = Data.RangeData.MaxNumberOfRows;
                plateView.DistancesFirstWell_MueM = Data.RangeData.DistancesFirstWell_MueM;
                plateView.DistancesLastWell_MueM = Data.RangeData.DistancesLastWell_MueM;
                plateView.WellSizeMueM = Data.RangeData.WellSizeMueM;
                plateView.WellForm = Data.RangeData.WellTopShape;
                
                // Active Plate Range restoren
                if (!string.IsNullOrEmpty(plateRange))
                {
                    plateView.SetSelectedPlateRange(plateRange, false);
                }
            }
            else
            {
                plateView.Columns = 1;
                plateView.Rows = 1;
                plateView.DistancesFirstWell_MueM = new Point();
                plateView.DistancesLastWell_MueM = new Point();
                plateView.WellSizeMueM = new Size();
                plateView.UnselectAllWells();
            }
        }

        /// <summary>
        /// Disposes the designer container, if one was created, before the base class releases the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung -
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlPolarization = new System.Windows.Forms.TabControl();
            this.tabPageGFactor = new System.Windows.Forms.TabPage();
            this.textBoxGFactor = new System.Windows.Forms.TextBox();
            this.labelGFactor = new System.Windows.Forms.Label();
            this.radioButtonCalibrate = new System.Windows.Forms.RadioButton();
            this.radioButtonManual = new System.Windows.Forms.RadioButton();
            this.textBoxReference = new System.Windows.Forms.TextBox();
            this.labelReference = new System.Windows.Forms.Label();
            this.tabPageBlankRange = new System.Windows.Forms.TabPage();
            this.plateViewBlank = new Garlario.At.Common.Controls.PlateView();
            this.tabPageReferenceRange = new System.Windows.Forms.TabPage();
            this.plateViewReference = new Garlario.At.Common.Controls.PlateView();
            this.label2 = new System.Windows.Forms.Label();
            this.tabControlPolarization.SuspendLayout();
            this.tabPageGFactor.SuspendLayout();
            this.tabPageBlankRange.SuspendLayout();
            this.tabPageReferenceRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlPolarization
            // 
            this.tabControlPolarization.Controls.Add(this.tabPageGFactor);
            this.tabControlPolarization.Controls.Add(this.tabPageBlankRange);
            this.tabControlPolarization.Controls.Add(this.tabPageReferenceRange);
            this.tabControlPolarization.Location = new System.Drawing.Point(0, 6);
            this.tabControlPolarization.Name = "tabControlPolarization";
            this.tabControlPolarization.SelectedIndex = 0;
            this.tabControlPolarization.Size = new System.Drawing.Size(309, 157);
            this.tabControlPolarization.TabIndex = 0;
            this.tabControlPolarization.TabStop = false;
            // 
            // tabPageGFactor
            // 
            this.tabPageGFactor.BackColor = System.Drawing.Color.Transparent;
            this.tabPageGFactor.Controls.Add(this.textBoxGFactor);
            this.tabPageGFactor.Controls.Add(this.labelGFactor);
            this.tabPageGFactor.Controls.Add(this.radioButtonCalibrate);
            this.tabPageGFactor.Controls.Add(this.radioButtonManual);
            this.tabPageGFactor.Controls.Add(this.textBoxReference);
            this.tabPageGFactor.Controls.Add(this.labelReference);
            this.tabPageGFactor.Location = new System.Drawing.Point(4, 22);
            this.tabPageGFactor.Name = "tabPageGFactor";
            this.tabPageGFactor.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGFactor.Size = new System.Drawing.Size(301, 131);
            this.tabPageGFactor.TabIndex = 0;
            this.tabPageGFactor.Text = "G-Factor";
            this.tabPageGFactor.UseVisualStyleBackColor = true;
            // 
            // textBoxGFactor
            // 
            this.textBoxGFactor.Location = new System.Drawing.Point(128, 31);
            this.textBoxGFactor.Name = "textBoxGFactor";
            this.textBoxGFactor.Size = new System.Drawing.Size(44, 20);
            this.textBoxGFactor.TabIndex = 5;
            this.textBoxGFactor.Text = "1";
            // 
            // labelGFactor
            // 
            this.labelGFactor.Location = new System.Drawing.Point(55, 34);
            this.labelGFactor.Name = "labelGFactor";
            this.labelGFactor.Size = new System.Drawing.Size(70, 15);
            this.labelGFactor.TabIndex = 4;
            this.labelGFactor.Text = "G-Factor";
            // 
            // radioButtonCalibrate
            // 
            this.radioButtonCalibrate.AutoSize = true;
            this.radioButtonCalibrate.Location = new System.Drawing.Point(11, 65);
            this.radioButtonCalibrate.Name = "radioButtonCalibrate";
            this.radioButtonCalibrate.Size = new System.Drawing.Size(66, 17);
            this.radioButtonCalibrate.TabIndex = 3;
            this.radioButtonCalibrate.Text = "Calibrate";
            this.radioButtonCalibrate.UseVisualStyleBackColor = true;
            this.radioButtonCalibrate.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonManual
            // 
            this.radioButtonManual.AutoSize = true;
            this.radioButtonManual.Location = new System.Drawing.Point(11, 11);
            this.radioButtonManual.Name = "radioButtonManual";
            this.radioButtonManual.Size = new System.Drawing.Size(60, 17);
            this.radioButtonManual.TabIndex = 2;
            this.radioButtonManual.Text = "Manual";
            this.radioButtonManual.UseVisualStyleBackColor = true;
            this.radioButtonManual.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBoxReference
            // 
            this.textBoxReference.Location = new System.Drawing.Point(128, 85);
            this.textBoxReference.Name = "textBoxReference";
            this.textBoxReference.Size = new System.Drawing.Size(44, 20);
            this.textBoxReference.TabIndex = 1;
            this.textBoxReference.Text = "20";
            // 
            // labelReference
            // 
            this.labelReference.Location = new System.Drawing.Point(55, 88);
            this.labelReference.Name = "labelReference";
            this.labelReference.Size = new System.Drawing.Size(70, 15);
            this.labelReference.TabIndex = 0;
            this.labelReference.Text = "Reference";
            // 
            // tabPageBlankRange
            // 
            this.tabPageBlankRange.Controls.Add(this.plateViewBlank);
            this.tabPageBlankRange.Location = new System.Drawing.Point(4, 22);
            this.tabPageBlankRange.Name = "tabPageBlankRange";
            this.tabPageBlankRange.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageBlankRange.Size = new System.Drawing.Size(301, 131);
            this.tabPageBlankRange.TabIndex = 1;
            this.tabPageBlankRange.Text = "Blank Range";
            this.tabPageBlankRange.UseVisualStyleBackColor = true;
            // 
            // plateViewBlank
            // 
            this.plateViewBlank.AutoSize = true;
            this.plateViewBlank.BackgroundColorA = System.Drawing.Color.Lavender;
            this.plateViewBlank.BackgroundColorB = System.Drawing.Color.LightBlue;
            this.plateViewBlank.BorderColor = System.Drawing.Color.DimGray;
            this.plateViewBlank.BrushCursorText = System.Drawing.Color.LightYellow;
            this.plateViewBlank.BrushMeasurementBlankRangeEqualsGFactorBlankRange = System.Drawing.Color.PaleVioletRed;
            this.plateViewBlank.BrushMultiSelection = System.Drawing.Color.SeaGreen;
            this.plateViewBlank.BrushWellActivate = System.Drawing.Color.Gold;
            this.plateViewBlank.BrushWellDeactivate = System.Drawing.Color.SteelBlue;
            this.plateViewBlank.BrushWellInProcess = System.Drawing.Color.Red;
            this.plateViewBlank.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.Number;
            this.plateViewBlank.Columns = 12;
            this.plateViewBlank.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
            this.plateViewBlank.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
            this.plateViewBlank.FitControlTo = Garlario.At.Common.Controls.eFitControlTo.Smallest;
            this.plateViewBlank.FontCursorText = new System.Drawing.Font("Arial", 8F);
            this.plateViewBlank.Location = new System.Drawing.Point(0, 0);
            this.plateViewBlank.MinimalCaptionFontSize = 8;
            this.plateViewBlank.Name = "plateViewBlank";
            this.plateViewBlank.ReadDirection = Garlario.At.Common.Controls.ReadDirection.HorizontalFirst;
            this.plateViewBlank.RowCaption = Garlario.At.Common.Controls.eCaptionType.Character;
            this.plateViewBlank.Rows = 8;
            this.plateViewBlank.Selectable = true;
            this.plateViewBlank.SelectAllWellsOnRefresh = false;
            this.plateViewBlank.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.Multi;
            this.plateViewBlank.Size = new System.Drawing.Size(190, 127);
            this.plateViewBlank.TabIndex = 0;
            this.plateViewBlank.WellForm = Garlario.At.Common.Controls.eWellForm.Round;
            this.plateViewBlank.WellPreInterestetIn = Garlario.At.Common.Controls.eWellPreSelection.NoPreselection;
            this.plateViewBlank.WellSizeMueM = new System.Drawing.Size(6500, 6500);
            // 
            // tabPageReferenceRange
            // 
            this.tabPageReferenceRange.Controls.Add(this.plateViewReference);
            this.tabPageReferenceRange.Location = new System.Drawing.Point(4, 22);
            this.tabPageReferenceRange.Name = "tabPageReferenceRange";
            this.tabPageReferenceRange.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageReferenceRange.Size = new System.Drawing.Size(301, 131);
            this.tabPageReferenceRange.TabIndex = 2;
            this.tabPageReferenceRange.Text = "Reference Range";
            this.tabPageReferenceRange.UseVisualStyleBackColor = true;
            // 
            // plateViewReference
            // 
            this.plateViewReference.AutoSize = true;
            this.plateViewReference.BackgroundColorA = System.Drawing.Color.Lavender;
            this.plateViewReference.BackgroundColorB = System.Drawing.Color.LightBlue;
            this.plateViewReference.BorderColor = System.Drawing.Color.DimGray;
            this.plateViewReference.BrushCursorText = System.Drawing.Color.LightYellow;
            this.plateViewReference.BrushMeasurementBlankRangeEqualsGFactorBlankRange = System.Drawing.Color.PaleVioletRed;
            this.plateViewReference.BrushMultiSelection = System.Drawing.Color.SeaGreen;
            this.plateViewReference.BrushWellActivate = System.Drawing.Color.Gold;
            this.plateViewReference.BrushWellDeactivate = System.Drawing.Color.SteelBlue;
            this.plateViewReference.BrushWellInProcess = System.Drawing.Color.Red;
            this.plateViewReference.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.Number;
            this.plateViewReference.Columns = 12;
            this.plateViewReference.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
            this.plateViewReference.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
            this.plateViewReference.FitControlTo = Garlario.At.Common.Controls.eFitControlTo.Smallest;
            this.plateViewReference.FontCursorText = new System.Drawing.Font("Arial", 8F);
            this.plateViewReference.Location = new System.Drawing.Point(0, 0);
            this.plateViewReference.MinimalCaptionFontSize = 8;
            this.plateViewReference.Name = "plateViewReference";
            this.plateViewReference.ReadDirection = Garlario.At.Common.Controls.ReadDirection.HorizontalFirst;
            this.plateViewReference.RowCaption = Garlario.At.Common.Controls.eCaptionType.Character;
            this.plateViewReference.Rows = 8;
            this.plateViewReference.Selectable = true;
            this.plateViewReference.SelectAllWellsOnRefresh = false;
            this.plateViewReference.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.Multi;
            this.plateViewReference.Size = new System.Drawing.Size(190, 127);
            this.plateViewReference.TabIndex = 1;
            this.plateViewReference.WellForm = Garlario.At.Common.Controls.eWellForm.Round;
            this.plateViewReference.WellPreInterestetIn = Garlario.At.Common.Controls.eWellPreSelection.NoPreselection;
            this.plateViewReference.WellSizeMueM = new System.Drawing.Size(6500, 6500);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(111, 171);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "(G-Factor)";
            // 
            // Polarization
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlPolarization);
            this.Controls.Add(this.label2);
            this.Name = "Polarization";
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.tabControlPolarization, 0);
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.tabControlPolarization.ResumeLayout(false);
            this.tabPageGFactor.ResumeLayout(false);
            this.tabPageGFactor.PerformLayout();
            this.tabPageBlankRange.ResumeLayout(false);
            this.tabPageBlankRange.PerformLayout();
            this.tabPageReferenceRange.ResumeLayout(false);
            this.tabPageReferenceRange.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlPolarization;
        private System.Windows.Forms.TabPage tabPageBlankRange;
        private System.Windows.Forms.TabPage tabPageGFactor;
        private System.Windows.Forms.Label labelReference;
        private System.Windows.Forms.TextBox textBoxReference;
        private PlateView plateViewBlank;
        /// <summary>
        /// The radio handler adds this page to tabControlPolarization or removes it at run time, so
        /// it is not always among its TabPages.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageReferenceRange;
        private PlateView plateViewReference;
        private System.Windows.Forms.RadioButton radioButtonManual;
        private System.Windows.Forms.TextBox textBoxGFactor;
        private System.Windows.Forms.Label labelGFactor;
        private System.Windows.Forms.RadioButton radioButtonCalibrate;
        private System.Windows.Forms.Label label2;
    }
}
