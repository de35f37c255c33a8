namespace Garlario.At.XFluor.Core
{
    partial class WellRangeForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WellRangeForm));
            this.plateViewSelect = new Garlario.At.Common.Controls.PlateView();
            this.footerPanel = new Garlario.At.Common.Controls.FooterPanel();
            this.labelSelectedWell = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // plateViewSelect
            // 
            resources.ApplyResources(this.plateViewSelect, "plateViewSelect");
            this.plateViewSelect.BackgroundColorA = System.Drawing.Color.Lavender;
            this.plateViewSelect.BackgroundColorB = System.Drawing.Color.LightBlue;
            this.plateViewSelect.BorderColor = System.Drawing.Color.DimGray;
            this.plateViewSelect.BrushCursorText = System.Drawing.Color.LightYellow;
            this.plateViewSelect.BrushMeasurementBlankRangeEqualsGFactorBlankRange = System.Drawing.Color.PaleVioletRed;
            this.plateViewSelect.BrushMultiSelection = System.Drawing.Color.SeaGreen;
            this.plateViewSelect.BrushWellActivate = System.Drawing.Color.Gold;
            this.plateViewSelect.BrushWellDeactivate = System.Drawing.Color.SteelBlue;
            this.plateViewSelect.BrushWellInProcess = System.Drawing.Color.Red;
            this.plateViewSelect.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.Numeric;
            this.plateViewSelect.Columns = 12;
            this.plateViewSelect.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
            this.plateViewSelect.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
            this.plateViewSelect.FitControlTo = Garlario.At.Common.Controls.eFitControlTo.Width;
            this.plateViewSelect.FontCursorText = new System.Drawing.Font("Arial", 8F);
            this.plateViewSelect.MinimalCaptionFontSize = 8;
            this.plateViewSelect.Name = "plateViewSelect";
            this.plateViewSelect.ReadDirection = Garlario.At.Common.Controls.ReadDirection.Horizontal;
            this.plateViewSelect.RowCaption = Garlario.At.Common.Controls.eCaptionType.Alphabetic;
            this.plateViewSelect.Rows = 8;
            this.plateViewSelect.Selectable = true;
            this.plateViewSelect.SelectAllWellsOnRefresh = false;
            this.plateViewSelect.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.Multiple;
            this.plateViewSelect.WellForm = Garlario.At.Common.Controls.eWellForm.Circle;
            this.plateViewSelect.WellPreInterestetIn = Garlario.At.Common.Controls.eWellPreSelection.None;
            this.plateViewSelect.WellSizeMueM = new System.Drawing.Size(6500, 6500);
            // 
            // footerPanel
            // 
            this.footerPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.footerPanel, "footerPanel");
            this.footerPanel.Name = "footerPanel";
            this.footerPanel.SizeCancelButton = new System.Drawing.Size(75, 23);
            this.footerPanel.SizeOKButton = new System.Drawing.Size(75, 23);
            this.footerPanel.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanel_OKButton);
            this.footerPanel.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanel_CancelButton);
            // 
            // labelSelectedWell
            // 
            resources.ApplyResources(this.labelSelectedWell, "labelSelectedWell");
            this.labelSelectedWell.AutoEllipsis = true;
            this.labelSelectedWell.Name = "labelSelectedWell";
            // 
            // WellRangeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelSelectedWell);
            this.Controls.Add(this.footerPanel);
            this.Controls.Add(this.plateViewSelect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WellRangeForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.WellSelectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Garlario.At.Common.Controls.PlateView plateViewSelect;
        private Garlario.At.Common.Controls.FooterPanel footerPanel;
        private System.Windows.Forms.Label labelSelectedWell;
    }
}
