/*
 * Lets the user pick one rectangular well range on a plate view and shows it as text. On Load it
 * reads the plate definition file named by Plate to set the plate's size, well shape and colour
 * legend, then shows the stored Range on the plate and in a label. Range is held as "first~last",
 * while the plate view reports selections as "first:last" with "|" between ranges, and
 * PlateRangeChanged and UpdateSelectedWell convert between the two. Callers set Plate, Range, the
 * colours and EmptyAllowed before showing the form, because Load reads them. OK and Cancel set
 * DialogResult and close the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;

using Garlario.At.Common.Controls;
using Garlario.At.FileManagement;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.Core
{
  public class WellSelectForm : Form
  {
    /// <summary>
    /// Current selection as "first~last"; an empty string means nothing is selected.
    /// </summary>
    private string m_strRange = "";
    private string m_strPlate = "";
    private bool m_bEmptyAllowed;
    private Color m_oColorSelection = Color.Gold;
    private Color m_oColorUnselected = Color.SteelBlue;
    /// <summary>
    /// These colours are only copied to the legend swatches in UpdatePlateData and are never given
    /// to the plate view.
    /// </summary>
    private Color m_oColorSelectedWells;
    private Color m_oColorMultiSelection = Color.SeaGreen;
    private Color m_oColorGFactorReference;
    private Color m_oColorGFactorBlanks;
    private Color m_oColorMeasurementBlank;
    private Color m_oColorMeasurementBlankRangeEqualsGFactorBlankRange;
    private System.ComponentModel.IContainer components;
    private PlateView plateViewSelect;
    private System.Windows.Forms.Label labelSelectedWell;
    private Garlario.At.Common.Controls.FooterPanel footerPanel;
    private System.Windows.Forms.Button buttonClear;
    private System.Windows.Forms.GroupBox groupBoxWellCaptions;
    private System.Windows.Forms.Label labelMeasurementBlankRange;
    private System.Windows.Forms.Label labelGFactorBlankRange;
    private System.Windows.Forms.Label labelGFactorRefernceRange;
    private System.Windows.Forms.PictureBox pictureBoxMeasurementBlankRange;
    private System.Windows.Forms.PictureBox pictureBoxBlankRange;
    private System.Windows.Forms.PictureBox pictureGFactorBoxlabelRefernceRange;
    private Label labelSelectedWells;
    private PictureBox pictureBoxSelectedWells;
    private Label labelUnselectedWells;
    private PictureBox pictureBoxUnSelectedWells;
    private Label labelMultiSelectedWells;
    private PictureBox pictureBoxMultiSelectedWells;
    private Label labelMeasurementBlankRangeEqualsGFactorBlankRange;
    private PictureBox pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange;
    /// <summary>
    /// Setting this only stores the value; the label and plate show it on Load or after the next
    /// UpdateSelectedWell call.
    /// </summary>
    public string Range
    {
      set { m_strRange = value; }
      get { return m_strRange; }
    }

    /// <summary>
    /// Path of the plate definition file read on Load; if it is empty or the file is missing, the
    /// plate keeps its designer layout of 12 columns by 8 rows.
    /// </summary>
    public string Plate
    {
      set { m_strPlate = value; }
      get { return m_strPlate; }
    }

    public PlateView Plateview
    {
      get { return plateViewSelect; }
    }

    public string Title
    {
      set { Text = value; }
      get { return Text; }
    }

    /// <summary>
    /// The setter refreshes OK and Clear at once, so they follow the new rule even before Load.
    /// </summary>
    public bool EmptyAllowed
    {
      set
      {
        m_bEmptyAllowed = value;
        UpdateControlState();
      }
      get { return m_bEmptyAllowed; }
    }
    /// <summary>
    /// Selected wells
    /// </summary>
    public Color ColorSelection
    {
      // The colour goes to the plate view at once and is applied again in UpdatePlateData.
      set
      {
        m_oColorSelection = value;
        plateViewSelect.BrushWellActivate = value;
      }
      get { return m_oColorSelection; }
    }
    /// <summary>
    /// Unselected wells
    /// </summary>
    public Color ColorUnSelectedWells
    {
      set
      {
        m_oColorUnselected = value;
        plateViewSelect.BrushWellDeactivate = value;
      }
      get { return m_oColorUnselected; }
    }
    /// <summary>
    /// GFactor and selected Wells
    /// </summary>
    public Color ColorSelectedWells
    {
      set { m_oColorSelectedWells = value; }
      get { return m_oColorSelectedWells; }
    }
    public Color ColorMultiSelection
    {
      set
      {
        m_oColorMultiSelection = value;
        plateViewSelect.BrushMultiSelection = value;
      }
      get { return m_oColorMultiSelection; }
    }

    public Color ColorGFactorReference
    {
      set { m_oColorGFactorReference = value; }
      get { return m_oColorGFactorReference; }
    }
    public Color ColorGFactorBlanks
    {
      set { m_oColorGFactorBlanks = value; }
      get { return m_oColorGFactorBlanks; }
    }

    public Color ColorMeasurementBlank
    {
      set { m_oColorMeasurementBlank = value; }
      get { return m_oColorMeasurementBlank; }
    }

    public Color MeasurementBlankRangeEqualsGFactorBlankRange
    {
      set { m_oColorMeasurementBlankRangeEqualsGFactorBlankRange = value; }
      get { return m_oColorMeasurementBlankRangeEqualsGFactorBlankRange; }
    }

    /// <summary>
    /// Range selection mode and the change handler are set here, so every user selection on the
    /// plate goes through PlateRangeChanged.
    /// </summary>
    public WellSelectForm()
    {
      InitializeComponent();

      plateViewSelect.SelectionMode = eSelectionMode.eRangeSelection;
      plateViewSelect.SetRangeChangedHandler(PlateRangeChanged);

    }


    /// <summary>
    /// If the file loads but its content is not a plate definition, the legend group box is hidden
    /// and the plate layout is left unchanged.
    /// </summary>
    private void UpdatePlateData()
    {      
      if (!string.IsNullOrEmpty(m_strPlate))
      {
        FileHandling file = new FileHandling();

        if (System.IO.File.Exists(m_strPlate))
        {
          GarlarioFile tf = FileHandling.Load(m_strPlate);

          GarlarioPlateDefinition plateDef = tf.DocumentContent as GarlarioPlateDefinition;

          if (plateDef != null)
          {
            DefinitionRectanglePlateBaseDimensions pl = plateDef.RectangleBaseDimensions;
            DefinitionWellBaseDimensions kl = plateDef.WellBaseDimensions;
            plateViewSelect.BrushWellActivate = m_oColorSelection;
            plateViewSelect.BrushMultiSelection = m_oColorMultiSelection;

            plateViewSelect.Columns = pl.NROfColumns;
            plateViewSelect.Rows = pl.NROfRows;

            // Every top shape other than Round is drawn as a square well.
            plateViewSelect.WellForm = (plateDef.WellBaseDimensions.TopShape == PlateWellTopShape.Round) ? eWellForm.RoundWell : eWellForm.SquareWell;

            plateViewSelect.DistancesFirstWell_MueM = new System.Drawing.Point(pl.FirstColumnDistanceX, pl.FirstColumnDistanceY);
            plateViewSelect.DistancesLastWell_MueM = new System.Drawing.Point(pl.LastColumnDistanceX, pl.LastColumnDistanceY);
            plateViewSelect.WellSizeMueM = new System.Drawing.Size(kl.X, kl.Y);
            // Called after columns, rows, distances and well size are set, so the preselection
            // uses the new geometry.
            plateViewSelect.UpdatePreSelection();

            pictureBoxBlankRange.BackColor = m_oColorGFactorBlanks;
            pictureGFactorBoxlabelRefernceRange.BackColor = m_oColorGFactorReference;
            pictureBoxMeasurementBlankRange.BackColor = m_oColorMeasurementBlank;
            pictureBoxMultiSelectedWells.BackColor = m_oColorMultiSelection;
            pictureBoxUnSelectedWells.BackColor = m_oColorUnselected;
            pictureBoxSelectedWells.BackColor = m_oColorSelectedWells;
            pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange.BackColor = m_oColorMeasurementBlankRangeEqualsGFactorBlankRange;
          }
          else
          {
            groupBoxWellCaptions.Visible = false;
          }
        }
      }
      
    }

    /// <summary>
    /// Builds the label text from m_strRange: "B2~D5" splits into two parts and becomes "B2:D5",
    /// which is put into the idsMaskRangeValid format. With fewer than two parts, such as "" or
    /// "B2", strRange stays null and the label shows the None or Error text, depending on
    /// EmptyAllowed. bWithPlate is false when the change came from the plate itself, which already
    /// shows it.
    /// </summary>
    private void UpdateSelectedWell(bool bWithPlate)
    {
      string strRange = null;

      string text = null;
      if (!string.IsNullOrEmpty(m_strRange))
      {
        string[] astrSelected = m_strRange.Split('~');
        if (astrSelected.Length >= 2)
        {
          strRange = string.Format("{0}:{1}", astrSelected[0], astrSelected[1]);

          text = string.Format(XFluor.Core.Properties.Resources.idsMaskRangeValid, strRange);
          
        }


      }
      if (strRange == null)
      {
        if (m_bEmptyAllowed)
        {
          text = XFluor.Core.Properties.Resources.idsMaskRangeNone;
        }
        else
        {
          text = XFluor.Core.Properties.Resources.idsMaskRangeError;
        }
      }            
      labelSelectedWell.Text = text;

      if (bWithPlate)
      {
        // A null strRange is passed on when there is no valid range.
        plateViewSelect.SetSelectedPlateRange(strRange,false);
      }
    }
    /// <summary>
    /// OK is disabled only when the range is empty and an empty range is not allowed. This checks
    /// emptiness only, so "B2" with no "~" still enables OK. Clear is shown whenever EmptyAllowed
    /// is set and is enabled only while a range exists.
    /// </summary>
    protected void UpdateControlState()
    {

      if (string.IsNullOrEmpty(m_strRange) && !m_bEmptyAllowed)
      {
        footerPanel.buttonOk.Enabled = false;

      }
      else
      {
        footerPanel.buttonOk.Enabled = true;
      }
      if ((!string.IsNullOrEmpty(m_strRange)) && m_bEmptyAllowed)
      {
        buttonClear.Visible = true;
        buttonClear.Enabled = true;
      }
      else if (m_bEmptyAllowed)
      {
        buttonClear.Visible = true;
        buttonClear.Enabled = false;
      }
      else
      {
        buttonClear.Visible = false;
        buttonClear.Enabled = false;
      }

    }
    /// <summary>
    /// The plate geometry is set first so the stored range is applied to the final rows and
    /// columns; the label and buttons are updated afterwards.
    /// </summary>
    private void WellSelectForm_Load(object sender, EventArgs e)
    {
      UpdatePlateData();
      UpdateSelectedWell(true);
      UpdateControlState();
    }

    /// <summary>
    /// Splits the plate's mask on both ':' and '|' and keeps only the first two parts. For example,
    /// "B2:D5|F1:F3" gives B2, D5, F1, F3 and stores "B2~D5". A mask with one part, such as "C3",
    /// clears the range.
    /// </summary>
    public void PlateRangeChanged(object objSender, EventArgs e)
    {
      string strMask = plateViewSelect.SelectedPlateRanges;

      string[] astrSplit = strMask.Split(':', '|');

      if (astrSplit.Length >= 2)
      {
        m_strRange = string.Format("{0}~{1}", astrSplit[0], astrSplit[1]);
      }
      else
      {
        m_strRange = "";
      }
      UpdateSelectedWell(false);
      UpdateControlState();
    }

    /// <summary>
    /// DialogResult is set before Close, so the caller of ShowDialog receives Cancel.
    /// </summary>
    private void footerPanel_CancelButton(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void footerPanel_OKButton(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Empties the range and pushes a null range to the plate, which clears its selection; Clear
    /// then becomes disabled.
    /// </summary>
    private void buttonClear_Click(object sender, EventArgs e)
    {
      m_strRange = "";
      UpdateSelectedWell(true);
      UpdateControlState();
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WellSelectForm));
      this.plateViewSelect = new Garlario.At.Common.Controls.PlateView();
      this.labelSelectedWell = new System.Windows.Forms.Label();
      this.footerPanel = new Garlario.At.Common.Controls.FooterPanel();
      this.buttonClear = new System.Windows.Forms.Button();
      this.groupBoxWellCaptions = new System.Windows.Forms.GroupBox();
      this.labelMeasurementBlankRangeEqualsGFactorBlankRange = new System.Windows.Forms.Label();
      this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange = new System.Windows.Forms.PictureBox();
      this.labelMultiSelectedWells = new System.Windows.Forms.Label();
      this.pictureBoxMultiSelectedWells = new System.Windows.Forms.PictureBox();
      this.labelMeasurementBlankRange = new System.Windows.Forms.Label();
      this.labelGFactorBlankRange = new System.Windows.Forms.Label();
      this.labelGFactorRefernceRange = new System.Windows.Forms.Label();
      this.pictureBoxMeasurementBlankRange = new System.Windows.Forms.PictureBox();
      this.pictureBoxBlankRange = new System.Windows.Forms.PictureBox();
      this.pictureGFactorBoxlabelRefernceRange = new System.Windows.Forms.PictureBox();
      this.labelSelectedWells = new System.Windows.Forms.Label();
      this.pictureBoxSelectedWells = new System.Windows.Forms.PictureBox();
      this.labelUnselectedWells = new System.Windows.Forms.Label();
      this.pictureBoxUnSelectedWells = new System.Windows.Forms.PictureBox();
      this.groupBoxWellCaptions.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMultiSelectedWells)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMeasurementBlankRange)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankRange)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureGFactorBoxlabelRefernceRange)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSelectedWells)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnSelectedWells)).BeginInit();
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
      this.plateViewSelect.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.None;
      this.plateViewSelect.Columns = 12;
      this.plateViewSelect.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
      this.plateViewSelect.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
      this.plateViewSelect.FitControlTo = default(Garlario.At.Common.Controls.eFitControlTo);
      this.plateViewSelect.FontCursorText = new System.Drawing.Font("Arial", 8F);
      this.plateViewSelect.MinimalCaptionFontSize = 8;
      this.plateViewSelect.Name = "plateViewSelect";
      this.plateViewSelect.ReadDirection = Garlario.At.Common.Controls.ReadDirection.ColumnFirst;
      this.plateViewSelect.RowCaption = Garlario.At.Common.Controls.eCaptionType.FreeText;
      this.plateViewSelect.Rows = 8;
      this.plateViewSelect.Selectable = true;
      this.plateViewSelect.SelectAllWellsOnRefresh = false;
      this.plateViewSelect.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.eRangeSelection;
      this.plateViewSelect.WellForm = Garlario.At.Common.Controls.eWellForm.SquareWell;
      this.plateViewSelect.WellPreInterestetIn = default(Garlario.At.Common.Controls.eWellPreSelection);
      this.plateViewSelect.WellSizeMueM = new System.Drawing.Size(6500, 6500);
      // 
      // labelSelectedWell
      // 
      resources.ApplyResources(this.labelSelectedWell, "labelSelectedWell");
      this.labelSelectedWell.Name = "labelSelectedWell";
      // 
      // footerPanel
      // 
      this.footerPanel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.footerPanel, "footerPanel");
      this.footerPanel.Name = "footerPanel";
      this.footerPanel.OKButton += new Garlario.At.Common.Controls.OKButtonEventHandler(this.footerPanel_OKButton);
      this.footerPanel.CancelButton += new Garlario.At.Common.Controls.CancelButtonEventHandler(this.footerPanel_CancelButton);
      // 
      // buttonClear
      // 
      resources.ApplyResources(this.buttonClear, "buttonClear");
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.UseVisualStyleBackColor = true;
      this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
      // 
      // groupBoxWellCaptions
      // 
      this.groupBoxWellCaptions.Controls.Add(this.labelMeasurementBlankRangeEqualsGFactorBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.labelMultiSelectedWells);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxMultiSelectedWells);
      this.groupBoxWellCaptions.Controls.Add(this.labelMeasurementBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.labelGFactorBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.labelGFactorRefernceRange);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxMeasurementBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxBlankRange);
      this.groupBoxWellCaptions.Controls.Add(this.pictureGFactorBoxlabelRefernceRange);
      this.groupBoxWellCaptions.Controls.Add(this.labelSelectedWells);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxSelectedWells);
      this.groupBoxWellCaptions.Controls.Add(this.labelUnselectedWells);
      this.groupBoxWellCaptions.Controls.Add(this.pictureBoxUnSelectedWells);
      resources.ApplyResources(this.groupBoxWellCaptions, "groupBoxWellCaptions");
      this.groupBoxWellCaptions.Name = "groupBoxWellCaptions";
      this.groupBoxWellCaptions.TabStop = false;
      // 
      // labelMeasurementBlankRangeEqualsGFactorBlankRange
      // 
      resources.ApplyResources(this.labelMeasurementBlankRangeEqualsGFactorBlankRange, "labelMeasurementBlankRangeEqualsGFactorBlankRange");
      this.labelMeasurementBlankRangeEqualsGFactorBlankRange.Name = "labelMeasurementBlankRangeEqualsGFactorBlankRange";
      // 
      // pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange
      // 
      resources.ApplyResources(this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange, "pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange");
      this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange.Name = "pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange";
      this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange.TabStop = false;
      // 
      // labelMultiSelectedWells
      // 
      resources.ApplyResources(this.labelMultiSelectedWells, "labelMultiSelectedWells");
      this.labelMultiSelectedWells.Name = "labelMultiSelectedWells";
      // 
      // pictureBoxMultiSelectedWells
      // 
      resources.ApplyResources(this.pictureBoxMultiSelectedWells, "pictureBoxMultiSelectedWells");
      this.pictureBoxMultiSelectedWells.Name = "pictureBoxMultiSelectedWells";
      this.pictureBoxMultiSelectedWells.TabStop = false;
      // 
      // labelMeasurementBlankRange
      // 
      resources.ApplyResources(this.labelMeasurementBlankRange, "labelMeasurementBlankRange");
      this.labelMeasurementBlankRange.Name = "labelMeasurementBlankRange";
      // 
      // labelGFactorBlankRange
      // 
      resources.ApplyResources(this.labelGFactorBlankRange, "labelGFactorBlankRange");
      this.labelGFactorBlankRange.Name = "labelGFactorBlankRange";
      // 
      // labelGFactorRefernceRange
      // 
      resources.ApplyResources(this.labelGFactorRefernceRange, "labelGFactorRefernceRange");
      this.labelGFactorRefernceRange.Name = "labelGFactorRefernceRange";
      // 
      // pictureBoxMeasurementBlankRange
      // 
      resources.ApplyResources(this.pictureBoxMeasurementBlankRange, "pictureBoxMeasurementBlankRange");
      this.pictureBoxMeasurementBlankRange.Name = "pictureBoxMeasurementBlankRange";
      this.pictureBoxMeasurementBlankRange.TabStop = false;
      // 
      // pictureBoxBlankRange
      // 
      resources.ApplyResources(this.pictureBoxBlankRange, "pictureBoxBlankRange");
      this.pictureBoxBlankRange.Name = "pictureBoxBlankRange";
      this.pictureBoxBlankRange.TabStop = false;
      // 
      // pictureGFactorBoxlabelRefernceRange
      // 
      resources.ApplyResources(this.pictureGFactorBoxlabelRefernceRange, "pictureGFactorBoxlabelRefernceRange");
      this.pictureGFactorBoxlabelRefernceRange.Name = "pictureGFactorBoxlabelRefernceRange";
      this.pictureGFactorBoxlabelRefernceRange.TabStop = false;
      // 
      // labelSelectedWells
      // 
      resources.ApplyResources(this.labelSelectedWells, "labelSelectedWells");
      this.labelSelectedWells.Name = "labelSelectedWells";
      // 
      // pictureBoxSelectedWells
      // 
      resources.ApplyResources(this.pictureBoxSelectedWells, "pictureBoxSelectedWells");
      this.pictureBoxSelectedWells.Name = "pictureBoxSelectedWells";
      this.pictureBoxSelectedWells.TabStop = false;
      // 
      // labelUnselectedWells
      // 
      resources.ApplyResources(this.labelUnselectedWells, "labelUnselectedWells");
      this.labelUnselectedWells.Name = "labelUnselectedWells";
      // 
      // pictureBoxUnSelectedWells
      // 
      resources.ApplyResources(this.pictureBoxUnSelectedWells, "pictureBoxUnSelectedWells");
      this.pictureBoxUnSelectedWells.Name = "pictureBoxUnSelectedWells";
      this.pictureBoxUnSelectedWells.TabStop = false;
      // 
      // WellSelectForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBoxWellCaptions);
      this.Controls.Add(this.buttonClear);
      this.Controls.Add(this.footerPanel);
      this.Controls.Add(this.labelSelectedWell);
      this.Controls.Add(this.plateViewSelect);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WellSelectForm";
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.WellSelectForm_Load);
      this.groupBoxWellCaptions.ResumeLayout(false);
      this.groupBoxWellCaptions.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMeasurementBlankRangeEqualsGFactorBlankRange)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMultiSelectedWells)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMeasurementBlankRange)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBlankRange)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureGFactorBoxlabelRefernceRange)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSelectedWells)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxUnSelectedWells)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Clean Up
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
        // The designer container is disposed only on an explicit Dispose; the base class still
        // runs in both cases.
        if( disposing )
        {
          if( components != null )
            components.Dispose();
        }
        base.Dispose( disposing );
      }
    #endregion

  }
}
