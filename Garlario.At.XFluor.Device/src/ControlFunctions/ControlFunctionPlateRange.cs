/*
 * Presents a plate well grid in which the user selects well ranges, and converts that selection
 * plus an output cell to and from a parameter string of "key:value;" pairs. UpdateData lays out
 * the grid from the shared Data in one of three ways: a single well for a cuvette stripe, the
 * plate described by Data.RangeData, or an empty 1x1 placeholder. GetValues and SetValues are the
 * two directions of that string conversion, and subclasses can add fields through
 * GetInternalValues. RawDataPolarization reuses all of it under its own ControlFunction name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Garlario.At.Common.Controls;
using System.Drawing;


namespace Garlario.At.XFluor.Device.ControlFunctions
{
	public class PlateRangeControl : ControlFunctionParent
	{
		#region -- module variables --
		protected PlateView plateView1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		public PlateRangeControl()
		{
			InitializeComponent();

			// Every change of the selected wells is reported through the inherited ControlChanged
			// handler.
			plateView1.SetRangeChangedHandler(ControlChanged);
		}
		
		/// <summary>
		/// Generate parameter string from data in controls
		/// </summary>
		/// <returns></returns>
		protected override string GetValues()
		{
			string internalValue = GetInternalValues();
			if (string.IsNullOrEmpty(internalValue))
			{
				// The type field comes from the runtime class, so a RawDataPolarization with no
				// extra fields yields "type:RawDataPolarization; ranges:<selection>; cell:<cell
				// text>".
				return string.Format("type:{0}; ranges:{1}; cell:{2}", GetType().Name, plateView1.SelectedPlateRanges, this.textBoxExcelCell.Text);
			}
			return string.Format("type:{0}; ranges:{1}; {2}; cell:{3}", GetType().Name, plateView1.SelectedPlateRanges, internalValue, this.textBoxExcelCell.Text);
		}

		/// <summary>
		/// Hook for subclasses; a non-empty result is inserted between the ranges field and the
		/// cell field.
		/// </summary>
		protected virtual string GetInternalValues()
		{
			return "";
		}

		/// <summary>
		/// Set values from parameter to controls
		/// </summary>
		/// <param name="dict">parameter</param>
		protected override void SetValues(Dictionary<string, string> dict)
		{
			// The grid is sized to the plate maximum before the stored ranges are applied, so the
			// ranges are selected on the full plate layout. A missing "ranges" or "cell" key makes
			// the dictionary indexer throw.
			plateView1.Columns = Data.RangeData.MaxNumberOfColumns;
			plateView1.Rows = Data.RangeData.MaxNumberOfRows;
			plateView1.SetSelectedPlateRange(dict["ranges"], false);

			this.textBoxExcelCell.Text = dict["cell"];
		}

		public override void InitializeData()
		{
			plateView1.UnselectAllWells();
			base.InitializeData();
		}

		public override void UpdateData()
		{
			this.plateView1.ColumnCaption = eCaptionType.Above;
			this.plateView1.RowCaption = eCaptionType.Left;
			// A cuvette stripe takes precedence over plate data. The grid collapses to the single
			// rectangular well A1, with the last-well distance set equal to the first-well
			// distance.
			if (Data != null && Data.CuvetteStripeKey != null && Data.List.HasStripe(Data.CuvetteStripeKey))
			{
				string plateRange = "A1";
				plateView1.Columns = 1;
				plateView1.Rows = 1;
				plateView1.DistancesLastWell_MueM = plateView1.DistancesFirstWell_MueM;
				plateView1.WellForm = eWellForm.Rect;
				if (!string.IsNullOrEmpty(plateRange))
				{
					plateView1.SetSelectedPlateRange(plateRange, false);
				}
			}
			else if (Data != null && Data.RangeData != null && Data.RangeData.PlateFound)
			{
				// get selected wells from present
				string plateRange = "";
				// The current selection survives only if the grid dimensions stay the same. For
				// example, switching from 12x8 to 24x16 clears it, while staying at 12x8 keeps it
				// so it can be re-applied after the layout properties below are set.
				if (plateView1.Columns != Data.RangeData.MaxNumberOfColumns || plateView1.Rows != Data.RangeData.MaxNumberOfRows)
				{
					plateView1.UnselectAllWells();
				}
				else
				{
					plateRange = plateView1.SelectedPlateRanges;
				}

				// user layout
				plateView1.Columns = Data.RangeData.MaxNumberOfColumns;
				plateView1.Rows = Data.RangeData.MaxNumberOfRows;
				plateView1.DistancesFirstWell_MueM = Data.RangeData.DistancesFirstWell_MueM;
				plateView1.DistancesLastWell_MueM = Data.RangeData.DistancesLastWell_MueM;
				plateView1.WellSizeMueM = Data.RangeData.WellSizeMueM;
				plateView1.WellForm = Data.RangeData.WellTopShape;
				if (!string.IsNullOrEmpty(plateRange))
				{
					plateView1.SetSelectedPlateRange(plateRange, false);
				}
			}
			else
			{
				// Without stripe or plate data, the grid shows one well with zero distances, zero
				// size and nothing selected.
				plateView1.Columns = 1;
				plateView1.Rows = 1;
				plateView1.DistancesFirstWell_MueM = new Point();
				plateView1.DistancesLastWell_MueM = new Point();
				plateView1.WellSizeMueM = new Size();
				plateView1.UnselectAllWells();
			}
			// The base update runs last, after the grid reflects the current data.
			base.UpdateData();
		}


		#region Component Designer generated code
		/// <summary>
		/// clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlateRangeControl));
            this.plateView1 = new Garlario.At.Common.Controls.PlateView();
            this.SuspendLayout();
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
            this.plateView1.ColumnCaption = eCaptionType.Above;
            this.plateView1.Columns = 12;
            this.plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
            this.plateView1.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
            this.plateView1.FitControlTo = eFitControlTo.BestFit;
            this.plateView1.FontCursorText = new System.Drawing.Font("Arial", 8F);
            this.plateView1.MinimalCaptionFontSize = 8;
            this.plateView1.Name = "plateView1";
            this.plateView1.ReadDirection = ReadDirection.HorizontalFirst;
            this.plateView1.RowCaption = eCaptionType.Left;
            this.plateView1.Rows = 8;
            this.plateView1.Selectable = true;
            this.plateView1.SelectAllWellsOnRefresh = false;
            this.plateView1.SelectionMode = eSelectionMode.Mode2;
            this.plateView1.WellForm = eWellForm.Rect;
            this.plateView1.WellSizeMueM = new System.Drawing.Size(6500, 6500);
            // 
            // PlateRangeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.plateView1);
            this.Name = "PlateRangeControl";
            this.Controls.SetChildIndex(this.plateView1, 0);
            this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// Registered under the name "Raw Data Polarization"; it adds nothing to the inherited
	/// plate-range behaviour or parameter format.
	/// </summary>
	[ControlFunction("Raw Data Polarization")]
	public class RawDataPolarization : PlateRangeControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#region Component Designer generated code
		/// <summary>
		/// clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

		public RawDataPolarization()
		{
			InitializeComponent();
		}
	}
}
