/*
 * Stripe that shows a multi-well plate and lets the user pick well ranges, keeping the selection
 * in a RangeData object. InitializeData hooks the view's range-changed event, so clicks in the
 * view are copied into RangeData.SelectedPlateRanges. UpdateData resizes the view to the plate
 * geometry from RangeData and reapplies the stored selection. It then rebuilds the Parameter
 * summary text. The details button opens a WellRangeForm on the current selection and stores the
 * result on OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device {
  public class RangeStripe : Core.StripesBar {

    private Common.Controls.PlateView plateView1;
    private Common.Controls.GarlarioButton garlarioBtnDetails;

    private System.ComponentModel.IContainer components = null;

    #region Constructors

    public RangeStripe() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RangeStripe));
      this.plateView1 = new Common.Controls.PlateView();
      this.garlarioBtnDetails = new Common.Controls.GarlarioButton();
      this.SuspendLayout();
      // 
      // plateView1
      // 
      resources.ApplyResources(this.plateView1, "plateView1");
      this.plateView1.BackgroundColorA = System.Drawing.Color.Lavender;
      this.plateView1.BackgroundColorB = System.Drawing.Color.LightBlue;
      this.plateView1.BorderColor = System.Drawing.Color.DimGray;
      this.plateView1.BrushCursorText = System.Drawing.Color.LightYellow;
      this.plateView1.BrushMeasurementBlankRangeEqualsGFactorBlankRange = System.Drawing.Color.PaleVioletRed;
      this.plateView1.BrushMultiSelection = System.Drawing.Color.SeaGreen;
      this.plateView1.BrushWellActivate = System.Drawing.Color.Gold;
      this.plateView1.BrushWellDeactivate = System.Drawing.Color.SteelBlue;
      this.plateView1.BrushWellInProcess = System.Drawing.Color.Red;
      this.plateView1.ColumnCaption = Common.Controls.eCaptionType.Auto;
      this.plateView1.Columns = 12;
      this.plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
      this.plateView1.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
      this.plateView1.FitControlTo = Common.Controls.eFitControlTo.Columns;
      this.plateView1.FontCursorText = new System.Drawing.Font("Arial", 8F);
      this.plateView1.MinimalCaptionFontSize = 8;
      this.plateView1.Name = "plateView1";
      this.plateView1.ReadDirection = Common.Controls.ReadDirection.ColumnsThenRows;
      this.plateView1.RowCaption = Common.Controls.eCaptionType.Letters;
      this.plateView1.Rows = 8;
      this.plateView1.Selectable = true;
      this.plateView1.SelectAllWellsOnRefresh = false;
      this.plateView1.SelectionMode = Common.Controls.eSelectionMode.MultipleWells;
      this.plateView1.WellForm = Common.Controls.eWellForm.Round;
      this.plateView1.WellPreInterestetIn = Common.Controls.eWellPreSelection.NoValue;
      this.plateView1.WellSizeMueM = new System.Drawing.Size(6500, 6500);
      // 
      // garlarioBtnDetails
      // 
      resources.ApplyResources(this.garlarioBtnDetails, "garlarioBtnDetails");
      this.garlarioBtnDetails.Name = "garlarioBtnDetails";
      this.garlarioBtnDetails.UseVisualStyleBackColor = true;
      this.garlarioBtnDetails.Click += new System.EventHandler(this.garlarioBtnDetails_Click);
      // 
      // RangeStripe
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.garlarioBtnDetails);
      this.Controls.Add(this.plateView1);
      this.Name = "RangeStripe";
      this.Controls.SetChildIndex(this.plateView1, 0);
      this.Controls.SetChildIndex(this.garlarioBtnDetails, 0);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    protected override void InitializeValues() {
    }

    /// <summary>
    /// In single-well mode any selection is cleared. Otherwise the stored ranges are pushed into
    /// the view. The cast throws if Data is not a RangeData.
    /// </summary>
    public override void InitializeData() {
      plateView1.SetRangeChangedHandler(PlateRangeChanged);
      RangeData rangeData = (RangeData)Data;
      if (plateView1.SelectionMode == Common.Controls.eSelectionMode.SingleWell) {
        plateView1.UnselectAllWells();
      }
      else {
        plateView1.SetSelectedPlateRange(rangeData.SelectedPlateRanges, false);
      }
    }

    public override void UpdateControlState() {
    }

    public override void UpdateData() {
      RangeData rangeData = (RangeData)Data;
      if (rangeData != null) {

        plateView1.ColumnCaption = Common.Controls.eCaptionType.Auto;
        plateView1.RowCaption = Common.Controls.eCaptionType.Letters;
        // Without a plate, the view collapses to a single well with zero distances and zero size,
        // so no real layout is drawn.
        if (rangeData.PlateFound) {
          plateView1.Columns = rangeData.MaxNumberOfColumns;
          plateView1.Rows = rangeData.MaxNumberOfRows;
          plateView1.DistancesFirstWell_MueM = rangeData.DistancesFirstWell_MueM;
          plateView1.DistancesLastWell_MueM = rangeData.DistancesLastWell_MueM;
          plateView1.WellSizeMueM = rangeData.WellSizeMueM;
          plateView1.WellForm = rangeData.WellTopShape;
          // If the stored ranges could not be applied, the view's current selection is written
          // back so that RangeData matches what is shown.
          bool HasSelection = plateView1.SetSelectedPlateRange(rangeData.SelectedPlateRanges, false);
          if (!HasSelection)
            rangeData.SelectedPlateRanges = plateView1.SelectedPlateRanges;
        }
        else {
          plateView1.Columns = 1;
          plateView1.Rows = 1;
          plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(0, 0);
          plateView1.DistancesLastWell_MueM = new System.Drawing.Point(0, 0);
          plateView1.WellSizeMueM = new System.Drawing.Size(0, 0);
        }

        // The details dialog needs a range string to preselect, so the button is enabled only when
        // one exists.
        garlarioBtnDetails.Enabled = (rangeData.SelectedPlateRanges != null);
      }
      // This runs even when Data is null, because UpdateParameterString checks for null itself.
      UpdateParameterString();
    }

    /// <summary>
    /// Turns the stored '|'-separated list into display text, for example "A1:B2|C3|" becomes
    /// "A1:B2,C3". An empty or null selection shows the no-wells message instead.
    /// </summary>
    public override void UpdateParameterString() {
      RangeData rangeData = (RangeData)Data;
      if (rangeData != null) {
        if (!string.IsNullOrEmpty(rangeData.SelectedPlateRanges)) {
          string selRange = rangeData.SelectedPlateRanges;
          selRange = selRange.TrimEnd('|');
          selRange = selRange.Replace('|', ',');
          Parameter = selRange;
        }
        else {
          Parameter = Garlario.At.XFluor.Device.Properties.Resources.ERR_NoWellsSelected;
        }
      }
    }

    /// <summary>
    /// Hooked to the view's range-changed event in InitializeData, so every selection change in the
    /// plate is copied into RangeData.
    /// </summary>
    public void PlateRangeChanged(object objSender, System.EventArgs evt) {
      RangeData rangeData = (RangeData)Data;
      if (rangeData != null) {
        rangeData.SelectedPlateRanges = plateView1.SelectedPlateRanges;
      }
    }

    private void garlarioBtnDetails_Click(object sender, System.EventArgs e) {
      RangeData rangeData = (RangeData)Data;
      if (rangeData != null) {
        if (rangeData.SelectedPlateRanges != null) {
          Core.WellRangeForm formWellRange = new Core.WellRangeForm();
          formWellRange.Plateview.ResetPreSelection();
          Common.Controls.PreSelectionValue psv = new Common.Controls.PreSelectionValue();
          List<Common.Controls.TypeColorCombinationValues> wellcolors = new List<Common.Controls.TypeColorCombinationValues>();
          Common.Controls.TypeColorCombinationValues item1 = new Common.Controls.TypeColorCombinationValues(Common.Controls.eWellPreSelection.White, Color.Gold, false);
          wellcolors.Add(item1);
          psv.TypeColorCombinationValues = wellcolors;
          // The pre-selection string uses '~' where the stored range uses ':', for example "A1:B2"
          // becomes "A1~B2". The form's Range property still receives the original text.
          string sSelRange = rangeData.SelectedPlateRanges.Replace(':', '~');
          Common.Controls.PlateView.PreSelection ps = new Common.Controls.PlateView.PreSelection(sSelRange, psv);
          formWellRange.Plateview.AddPreSelection(ps);
          formWellRange.Range = rangeData.SelectedPlateRanges;
          formWellRange.Plate = rangeData.PlateFileName;
          formWellRange.EmptyAllowed = true;
          formWellRange.Title = Garlario.At.XFluor.Device.ResourceStringLocalize.Caption_PlateRangeDetails;
          formWellRange.Plateview.WellPreInterestetIn = Common.Controls.eWellPreSelection.White;
          // Cancelling leaves RangeData untouched. On OK the new selection is stored and
          // UpdateStrip is called to refresh the stripe.
          if (formWellRange.ShowDialog(ApplicationForm) == DialogResult.OK) {
            rangeData.SelectedPlateRanges = formWellRange.Plateview.SelectedPlateRanges;
            rangeData.UpdateStrip();
          }
        }
      }
    }
  }
}
