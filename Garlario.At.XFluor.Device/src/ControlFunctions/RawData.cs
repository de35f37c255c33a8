/*
 * Lets the user select wells on a plate-style grid and stores that selection as a range string,
 * together with a target cell, in a "type:RawData; ranges:…; cell:…" parameter string. UpdateData
 * shapes the grid from the current data before the base update. If a cuvette stripe is present,
 * the grid becomes one round well with A1 selected. If a plate was found, the grid takes the
 * plate's geometry and keeps the current selection. Otherwise it shrinks to a single well with
 * zero geometry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Garlario.At.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
    /// <summary>
    /// This class defines a control function raw data
    /// </summary>
    [ControlFunction("Raw Data")]
    public class RawData : ControlFunctionParent
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The well grid whose selected ranges are the stored value of this control function.
        /// </summary>
        private Garlario.At.Common .Controls .PlateView plateView1;

        #region Construction, Dispose
        /// <summary>
        /// Standard constructor
        /// </summary>
        public RawData()
        {
            // This call is required by the ControlFunctionParent.
            InitializeComponent();
            // Every change to the selected ranges is reported through ControlChanged, the same way
            // text edits are in the other control functions.
            this.plateView1.SetRangeChangedHandler(new Garlario.At.Common.Controls.PlateRangeChangedType(ControlChanged));
        }
        #endregion

        #region setValues, getValues

        /// <summary>
        /// same as above
        /// </summary>
        /// <returns>string with this class parameter</returns>
        protected override string GetValues()
        {
            return String.Format("type:RawData; ranges:{0}; cell:{1}", this.plateView1.SelectedPlateRanges, this.textBoxExcelCell.Text);
        }

        /// <summary>
        /// same as above
        /// </summary>
        /// <param name="dict">Dictionary with values</param>
        protected override void SetValues(Dictionary<string, string> dict)
        {
            // The grid is sized to the plate before the stored range is applied, so the saved
            // wells are placed on a grid of the right size. Data and RangeData are read here
            // without a null check, so both must be set.
            plateView1.Columns = Data.RangeData.MaxNumberOfColumns;
            plateView1.Rows = Data.RangeData.MaxNumberOfRows;
            this.plateView1.SetSelectedPlateRange(dict["ranges"], false);
            textBoxExcelCell.Text = dict["cell"];
        }
        #endregion

        /// <summary>
        /// same as above
        /// </summary>
        public override void InitializeData()
        {
            // All wells are deselected before the base initialization, so no earlier selection
            // carries into a freshly initialized function.
            this.plateView1.UnselectAllWells();
            base.InitializeData();
        }

        /// <summary>
        /// same as above
        /// </summary>
        public override void UpdateData()
        {
            plateView1.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.Number;
            plateView1.RowCaption = Garlario.At.Common.Controls.eCaptionType.ABC;

            // The cuvette case takes priority over a found plate. HasStripe is only reached when
            // Data and its CuvetteStripeKey are both non-null.
            if ( this.Data != null && this.Data.CuvetteStripeKey != null && this.Data.List.HasStripe(this.Data.CuvetteStripeKey) )
            {
                string plateRange = "A1";
                this.plateView1.Columns = 1;
                this.plateView1.Rows = 1;
                // With a single well, the last-well distance is set equal to the first-well
                // distance, so the well has no pitch to span.
                this.plateView1.DistancesLastWell_MueM = this.plateView1.DistancesFirstWell_MueM;
                this.plateView1.WellForm = Garlario.At.Common.Controls.eWellForm.round;
                if (! string.IsNullOrEmpty(plateRange) )
                {
                    this.plateView1.SetSelectedPlateRange(plateRange, false);
                }
            }
            else  if ( this.Data != null && this.Data.RangeData != null && this.Data.RangeData.PlateFound)
            {
                // The current selection is read before the grid is resized and applied again
                // afterwards, so it carries over to the new plate geometry.
                string plateRange = this.plateView1.SelectedPlateRanges;
                this.plateView1.Columns = Data.RangeData.MaxNumberOfColumns;
                this.plateView1.Rows = Data.RangeData.MaxNumberOfRows;
                this.plateView1.DistancesFirstWell_MueM = Data.RangeData.DistancesFirstWell_MueM;
                this.plateView1.DistancesLastWell_MueM = Data.RangeData.DistancesLastWell_MueM;
                this.plateView1.WellSizeMueM = Data.RangeData.WellSizeMueM;
                this.plateView1.WellForm = Data.RangeData.WellTopShape;
                this.plateView1.SetSelectedPlateRange(plateRange, false);
            }
            else
            {
                // When there is neither a cuvette nor a plate, the grid falls back to one well
                // with zero distances and zero size. The selection and well form are left as they
                // are.
                this.plateView1.Columns = 1;
                this.plateView1.Rows = 1;
                this.plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(0, 0);
                this.plateView1.DistancesLastWell_MueM = new System.Drawing.Point(0, 0);
                this.plateView1.WellSizeMueM = new System.Drawing.Size(0, 0);
            }
            base.UpdateData();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RawData));
            this.plateView1 = new Garlario.At.Common.Controls.PlateView();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            // 
            // textBoxExcelCell
            // 
            resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
            // 
            // plateView1
            // 
            resources.ApplyResources(this.plateView1, "plateView1");
            this.plateView1.BackgroundColorA = System.Drawing.Color.Lavender;
            this.plateView1.BackgroundColorB = System.Drawing.Color.LightBlue;
            this.plateView1.BorderColor = System.Drawing.Color.DimGray;
            this.plateView1.BrushCursorText = System.Drawing.Color.LightYellow;
            this.plateView1.BrushWellActivate = System.Drawing.Color.Gold;
            this.plateView1.BrushWellDeactivate = System.Drawing.Color.SteelBlue;
            this.plateView1.BrushWellInProcess = System.Drawing.Color.Red;
            this.plateView1.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.Number;
            this.plateView1.Columns = 12;
            this.plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
            this.plateView1.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
            this.plateView1.FitControlTo = Garlario.At.Common.Controls.eFitControlTo.eFitToControl;
            this.plateView1.FontCursorText = new System.Drawing.Font("Arial", 8F);
            this.plateView1.MinimalCaptionFontSize = 8;
            this.plateView1.Name = "plateView1";
            this.plateView1.ReadDirection = Garlario.At.Common.Controls.ReadDirection.normal;
            this.plateView1.RowCaption = Garlario.At.Common.Controls.eCaptionType.ABC;
            this.plateView1.Rows = 8;
            this.plateView1.Selectable = true;
            this.plateView1.SelectAllWellsOnRefresh = false;
            this.plateView1.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.MultiSelection;
            this.plateView1.WellForm = Garlario.At.Common.Controls.eWellForm.round;
            this.plateView1.WellSizeMueM = new System.Drawing.Size(6500, 6500);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.plateView1);
            this.Name = "RawData";
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.plateView1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
