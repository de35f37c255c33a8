using System.Drawing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Garlario.At.XFluor.Device
{
  public class NqQuantifyNucleicAcidStripe : Garlario.At.XFluor.Core.StripesBar
  {
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.Label whichView;
    protected Garlario.At.Common.Controls.GarlarioLabel labelMode;
    protected Garlario.At.Common.Controls.GarlarioComboBox comboBoxMeasurementType;

    protected System.Windows.Forms.Label labelBlankingRngCapt;
    protected System.Windows.Forms.Label labelTimeCapt;
    protected System.Windows.Forms.Label label5;
    protected System.Windows.Forms.Label labelSampleWavelength2;
    protected System.Windows.Forms.Label labelSampleWavelength1;
    protected System.Windows.Forms.GroupBox groupBoxWavelengths;
    protected Garlario.At.Common.Controls.PlateView plateView1;
    protected System.Windows.Forms.GroupBox groupBoxSample;
    protected System.Windows.Forms.GroupBox groupBoxAbsorbances;
    protected System.Windows.Forms.GroupBox groupBoxPlate;
    protected System.Windows.Forms.ComboBox comboBoxThePlate;
    protected System.Windows.Forms.LinkLabel linkLabelEditSample;
    private System.Windows.Forms.Button buttonNewBlanking;

    protected System.Windows.Forms.Label labelBlankingRng;
    protected System.Windows.Forms.Label labelTime;
    protected System.Windows.Forms.ErrorProvider errorProvider2;
    protected System.Windows.Forms.ErrorProvider errorProvider1;
    protected System.Windows.Forms.GroupBox labelBlankingTitle;

    protected NqColorInfo m_oColorInfo;
    protected System.Windows.Forms.Label labelCVCapt;
    protected System.Windows.Forms.Label labelCV;
    protected string m_sMeasurementRange = string.Empty;
    protected readonly object m_sOther = Properties.Resources.NqEditOther;
    private System.Windows.Forms.Button buttonNQSampleID;
    private System.Windows.Forms.CheckBox cbIndividualBlanking;
    protected System.Windows.Forms.GroupBox groupBoxBlanking;

    public NqQuantifyNucleicAcidStripe(): base ()
    {
      this.InitializeComponent();
      this.m_oColorInfo = new NqColorInfo( this.plateView1 );
    }

		public override void InitializeData()
		{
      base.InitializeData();
      NqQuantifyNucleicAcidData myData = (NqQuantifyNucleicAcidData)Data;
      myData.SetMyState();
      myData.OnFinishedBlanking += new NqQuantifyNucleicAcidData.BlankingFinishedHandler(this.UpdateData);

      myData.SimplePlate.OnSelectionChange += new Core.SimplePlate.SelectionChangeHandler(SimplePlate_OnSelectionChange);

      if ( myData.Device.IsMonochromator )
      {
        this.groupBoxWavelengths.Text = Garlario.At.XFluor.Device.Properties.Resources.NqGrpBxMono;
      }
      this.plateView1.SelectionMode = Common.Controls.eSelectionMode.multiSelection;

      this.cbIndividualBlanking.CheckedChanged -= new System.EventHandler(this.cbIndividualBlanking_CheckedChanged);
      if ( GetType() == typeof( Device.NqLabelingEfficiencyStripe ) )
      {
        this.cbIndividualBlanking.Checked = Core.XFluorSettings.NQIndividualBlankingLabelingEfficiency;
      } else
      {
        this.cbIndividualBlanking.Checked = Core.XFluorSettings.NQIndividualBlankingQuantifyNucleicAcid;
      }
      this.cbIndividualBlanking.CheckedChanged += new System.EventHandler(this.cbIndividualBlanking_CheckedChanged);
		}

		public override void UpdateParameterString()
		{
			NqQuantifyNucleicAcidData myData = (NqQuantifyNucleicAcidData)Data;
      Parameter = myData.CurrentSample != null ? myData.CurrentSample.Name : string.Empty;
    }

    private void CheckBlankingRange()
    {
      NqQuantifyNucleicAcidData myData = Data as NqQuantifyNucleicAcidData;
      if ( myData != null )
      {
        errorProvider1.Clear ();
        if ( !isIndividualBlanking() )
        {
          if ( myData.SimplePlate.SelectedWells.Length < 2 )
          {
            buttonNewBlanking.Enabled = false;
            errorProvider1.SetError (buttonNewBlanking, Properties.Resources.ERR_Nq2Wells);
          } else
          {
            buttonNewBlanking.Enabled = true;
          }
        } else
        {
          if ( myData.SimplePlate.SelectedWells.Length < 1 )
          {
            buttonNewBlanking.Enabled = false;
            errorProvider1.SetError (buttonNewBlanking, Properties.Resources.ERR_Nq1Well);
          } else
          {
            buttonNewBlanking.Enabled = true;
          }
        }
      }
    }

    void SimplePlate_OnSelectionChange(object sender, Core.SimpleWell[] newRange)
    {
      NqQuantifyNucleicAcidData myData = (NqQuantifyNucleicAcidData)Data;
      if ( myData.State == NqQuantifyNucleicAcidData.NqMeasurementState.Blanking )
      {
        errorProvider1.Clear ();
        if ( myData.MissingFilters().Length > 0 )
        {
          buttonNewBlanking.Enabled = false;
          errorProvider1.SetError( buttonNewBlanking, Properties.Resources.ERR_NqFilterMissing);
        } else
        {
          CheckBlankingRange();
        }
      } else if (myData.State == NqQuantifyNucleicAcidData.NqMeasurementState.Measuring && isIndividualBlanking())
      {
        // need to deselect wells that have not been selectable when the user 
        // enabled the checkbox for individual blanking during measurement
        Core.NqBlankingResult blanking = myData.CurrentBlankingResult;
        List<Core.SimpleWell> markedWells = new List<Core.SimpleWell>();
        foreach ( Core.SimpleWell bw in blanking.m_oBlankingResults.Keys )
        {
          foreach ( Core.SimpleWell w in newRange )
          {
            if ( bw.Name == w.Name )
            {
              markedWells.Add( bw );
            }
          }
        }
        myData.SimplePlate.setSelection( markedWells );
        myData.SimplePlate.Update();
      }
    }

    public override void UpdateData()
    {
      NqQuantifyNucleicAcidData myData = Data as NqQuantifyNucleicAcidData;
      if ( myData != null )
      {
        comboBoxThePlate.Items.Clear();
        comboBoxThePlate.Items.Add (myData.SimplePlate);
        comboBoxThePlate.SelectedIndex = 0;
        UpdatePlateSection( myData );
        UpdateSampleComboBox( myData );
        this.UpdateWavelengths( myData );
      }
    }
    void UpdateSampleComboBox( NqQuantifyNucleicAcidData objData )
    {
      if ( objData != null )
      {
        this.comboBoxMeasurementType.Items.Clear();
        this.comboBoxMeasurementType.Items.AddRange( objData.SampleList.ToArray() );
        this.comboBoxMeasurementType.Items.Add (this.m_sOther);
        this.comboBoxMeasurementType.SelectedItem = objData.CurrentSample;
      }
    }

    protected void UpdatePlateSection( NqQuantifyNucleicAcidData objData )
    {
      objData.SetMyState();
      objData.SimplePlate.PlateView = this.plateView1;
      switch( objData.State )
      {
        case NqQuantifyNucleicAcidData.NqMeasurementState.Blanking:
          {
            errorProvider1.Clear();
            this.BackgroundColorA = Color.White;
            buttonNewBlanking.Enabled = true;
            this.groupBoxBlanking.Text = Properties.Resources.NqGrpBxCptBlanking;
            foreach (Core.SimpleWell w in objData.SimplePlate.Wells)
            {
              w.ColorSelected = this.m_oColorInfo.ColorBlankSelected;
              w.ColorUnselected = this.m_oColorInfo.ColorBlankUnselected;
            }
            buttonNewBlanking.Text = Properties.Resources.NqButtonBlankingDo;
            this.writeBlankingResults( objData );
            if ( objData.MissingFilters().Length > 0 )
            {
              buttonNewBlanking.Enabled = false;
              errorProvider1.SetError( buttonNewBlanking, Properties.Resources.ERR_NqFilterMissing);
            }
            break;
          }
        case NqQuantifyNucleicAcidData.NqMeasurementState.Measuring:
          {
            this.BackgroundColorA = this.BackgroundColorB;
            this.groupBoxBlanking.Text = Properties.Resources.NqGrpBxCptPartOfPlate;
            foreach (Core.SimpleWell w in objData.SimplePlate.Wells)
            {
              w.ColorSelected = this.m_oColorInfo.ColorWellSelected;
              w.ColorUnselected = this.m_oColorInfo.ColorWellUnselected;
            }
            buttonNewBlanking.Text = Properties.Resources.NqButtonBlankingRepeat;
            this.writeBlankingResults( objData );
            break;
          }
      }
      objData.SimplePlate.Update();
    }
    void writeBlankingResults( NqQuantifyNucleicAcidData myData )
    {
      Core.NqBlankingResult br= myData.CurrentBlankingResult;
      if ( br == null )
      {
        this.labelBlankingTitle.Visible = false;
        this.labelTimeCapt.Visible = false;
        this.labelBlankingRngCapt.Visible = false;
        this.labelCVCapt.Visible = false;
        this.labelTime.Visible = false;
        this.labelBlankingRng.Visible = false;
        this.labelCV.Visible = false;
        myData.SimplePlate.SelectAll();
        this.m_oColorInfo.SetState( Device.NqColorInfo.state.blanking );
      }
      else
      {
        if ( br.Ok )
        {
          this.labelBlankingTitle.Visible = true;
          this.labelTimeCapt.Visible = true;
          this.labelBlankingRngCapt.Visible = true;
          this.labelCVCapt.Visible = true;
          this.labelTime.Visible = true;
          this.labelBlankingRng.Visible = true;
          this.labelCV.Visible = true;

          this.labelTime.Text = br.Time.ToLongTimeString();
          this.labelBlankingRng.Text = br.Range;
          this.labelCV.Text = isIndividualBlanking() == true ? "---" :
                              br.maxCV.ToString ("F1", System.Globalization.NumberFormatInfo.CurrentInfo) + " %";
          SelectMeasurementRange( myData );
          this.m_oColorInfo.SetState (Device.NqColorInfo.state.measuring);
          return;
        }
        else
        {
          if ( myData.State != NqQuantifyNucleicAcidData.NqMeasurementState.Blanking )
          {
            throw new ApplicationException( "Fishy Blanking Result" );
          }
          this.labelBlankingTitle.Visible = true;
          this.labelTimeCapt.Visible = true;
          this.labelBlankingRngCapt.Visible = true;
          this.labelCVCapt.Visible = true;
          this.labelTime.Visible = true;
          this.labelBlankingRng.Visible = true;
          this.labelCV.Visible = true;
          this.labelTime.Text = br.Time.ToLongTimeString();
          this.labelBlankingRng.Text = br.Range;
          this.labelCV.Text = br.maxCV.ToString( "F1", System.Globalization.NumberFormatInfo.CurrentInfo ) + " %";
          
          foreach( Core.SimpleWell w in br.BadWells )
          {
            w.ColorSelected = this.m_oColorInfo.ColorBadWellSelected;
            w.ColorUnselected = this.m_oColorInfo.ColorBadWellUnselected;
          }
          myData.SimplePlate.SelectedRange = myData.CurrentBlankingResult.Range;
          this.m_oColorInfo.SetState( Device.NqColorInfo.state.blankingWithBadWells );
        }
      }
    }

    void SelectMeasurementRange( NqQuantifyNucleicAcidData myData )
    {
      if ( m_sMeasurementRange == string.Empty )
      {
        if ( myData.CurrentBlankingResult != null )
        {
          myData.SimplePlate.SelectedRange = myData.CurrentBlankingResult.Range;
        }
        if ( !myData.SimplePlate.SelectionInverted() )
        {
          myData.SimplePlate.SelectAll();
        }
        m_sMeasurementRange = myData.SimplePlate.SelectedRange;
      }
    }
    void UpdateWavelengths(NqQuantifyNucleicAcidData objData)
		{
      this.errorProvider2.Clear();
      objData.FillFilterDict();
      this.labelSampleWavelength1.Text = objData.LongName(Common.NqValue.NqValue_ONE);
      if( this.labelSampleWavelength1.Text == String.Empty && objData.CurrentSample.Type != Common.NqConfigType.NucleicAcidGeneral )
      {
        this.errorProvider2.SetError( this.labelSampleWavelength1, Properties.Resources.ERR_NqFilterMissing);
      }
      this.labelSampleWavelength2.Text = objData.LongName(Common.NqValue.NqValue_TWO);
      if( this.labelSampleWavelength2.Text == String.Empty && objData.CurrentSample.Type != Common.NqConfigType.NucleicAcidGeneral )
      {
        this.errorProvider2.SetError( this.labelSampleWavelength2, Properties.Resources.ERR_NqFilterMissing);
      }
		}
    protected virtual void comboBoxMeasurementType_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      NqQuantifyNucleicAcidData myData = this.Data as NqQuantifyNucleicAcidData;
      if ( myData != null )
      {
        if(this.comboBoxMeasurementType.SelectedItem == this.m_sOther)
        {
          linkLabelEditSample_LinkClicked(this, new LinkLabelLinkClickedEventArgs( this.linkLabelEditSample.Links[0]) );
        } else
        {
          myData.CurrentSample = (Common.NqConfig)this.comboBoxMeasurementType.SelectedItem;
          this.m_sMeasurementRange = string.Empty;
          this.UpdatePlateSection( myData );
          this.UpdateWavelengths( myData );
        }
      }
    }
    private void buttonNewBlanking_Click(object sender, System.EventArgs e)
    {
      NqQuantifyNucleicAcidData myData = this.Data as NqQuantifyNucleicAcidData;
      if ( myData != null )
      {
        if( myData.State == NqQuantifyNucleicAcidData.NqMeasurementState.Blanking )
        {
          // store the individual blanking setting
          Core.XFluorSettings.NQIndividualBlanking = cbIndividualBlanking.Checked;
          myData.FireOnNqBlanking();
        } else
        {
          DialogResult result = MessageBox.Show( this
                                                  , Properties.Resources.NqMsgBxDiscardBlanksText
                                                  , Properties.Resources.NqMsgBxDiscardBlanksCaption
                                                  , MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
          if( result == DialogResult.OK )
          {
            myData.ResetBlanking();
            this.m_sMeasurementRange = string.Empty;
          }
        }
      }
    }
    private void linkLabelEditSample_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      NqQuantifyNucleicAcidData myData = (NqQuantifyNucleicAcidData)Data;
      Common.NqValue[] notNeeded = new Common.NqValue[]{ Common.NqValue.NqValue_ONE, Common.NqValue.NqValue_TWO, Common.NqValue.NqValue_ALL };
      NqConcentrationParamEdit dialog = new NqConcentrationParamEdit( Core.XFluorSettings.NqSampleConfigs, notNeeded, myData.EditSampleSetting );
      dialog.OnConcentrationParameterEditOk += new NqConcentrationParamEdit.ConcentrationParamEditOk ( myData.CheckBlankingResultsForNewDefinitions );
      dialog.Text = Properties.Resources.NqConfEditTitleSamples;
      dialog.ShowDialog();
      this.UpdateData();
    }

    private void buttonNQSampleID_Click(object sender, System.EventArgs e)
    {
      int rows = plateView1.Rows;
      int cols = plateView1.Columns;

      Core.DialogSampleID dialog = new Core.DialogSampleID(rows, cols);
      dialog.ShowDialog(this);
    }

    private void cbIndividualBlanking_CheckedChanged(object sender, EventArgs e)
    {
      if ( GetType() == typeof( Device.NqLabelingEfficiencyStripe ) )
      {
        Core.XFluorSettings.NQIndividualBlankingLabelingEfficiency = cbIndividualBlanking.Checked;
      } else
      {
        Core.XFluorSettings.NQIndividualBlankingQuantifyNucleicAcid = cbIndividualBlanking.Checked;
      }
      CheckBlankingRange();
      NqQuantifyNucleicAcidData myData = this.Data as NqQuantifyNucleicAcidData;
      if ( myData != null ) 
      {
        if ( myData.State != NqQuantifyNucleicAcidData.NqMeasurementState.Blanking )
        {
          // changing the checkbox while measuring - > must re-select the blanking wells
          myData.ResetBlanking();
          this.m_sMeasurementRange = string.Empty;
        }
      }
    }

    private bool isIndividualBlanking()
    {
      return cbIndividualBlanking.Checked;
    }

    protected override void Dispose (bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose (disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NqQuantifyNucleicAcidStripe));
      this.comboBoxMeasurementType = new Garlario.At.Common.Controls.GarlarioComboBox();
      this.labelMode = new Garlario.At.Common.Controls.GarlarioLabel();
      this.whichView = new System.Windows.Forms.Label();
      this.plateView1 = new Garlario.At.Common.Controls.PlateView();
      this.groupBoxBlanking = new System.Windows.Forms.GroupBox();
      this.cbIndividualBlanking = new System.Windows.Forms.CheckBox();
      this.buttonNQSampleID = new System.Windows.Forms.Button();
      this.labelBlankingTitle = new System.Windows.Forms.GroupBox();
      this.labelTimeCapt = new System.Windows.Forms.Label();
      this.labelCVCapt = new System.Windows.Forms.Label();
      this.labelBlankingRngCapt = new System.Windows.Forms.Label();
      this.labelCV = new System.Windows.Forms.Label();
      this.labelTime = new System.Windows.Forms.Label();
      this.labelBlankingRng = new System.Windows.Forms.Label();
      this.buttonNewBlanking = new System.Windows.Forms.Button();
      this.groupBoxAbsorbances = new System.Windows.Forms.GroupBox();
      this.groupBoxWavelengths = new System.Windows.Forms.GroupBox();
      this.labelSampleWavelength2 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.labelSampleWavelength1 = new System.Windows.Forms.Label();
      this.groupBoxSample = new System.Windows.Forms.GroupBox();
      this.linkLabelEditSample = new System.Windows.Forms.LinkLabel();
      this.groupBoxPlate = new System.Windows.Forms.GroupBox();
      this.comboBoxThePlate = new System.Windows.Forms.ComboBox();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.errorProvider2 = new System.Windows.Forms.ErrorProvider(this.components);
      this.groupBoxBlanking.SuspendLayout();
      this.labelBlankingTitle.SuspendLayout();
      this.groupBoxAbsorbances.SuspendLayout();
      this.groupBoxWavelengths.SuspendLayout();
      this.groupBoxSample.SuspendLayout();
      this.groupBoxPlate.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).BeginInit();
      this.SuspendLayout();
      // 
      // comboBoxMeasurementType
      // 
      this.comboBoxMeasurementType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMeasurementType.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxMeasurementType, "comboBoxMeasurementType");
      this.comboBoxMeasurementType.Name = "comboBoxMeasurementType";
      this.comboBoxMeasurementType.SelectedIndexChanged += new System.EventHandler(this.comboBoxMeasurementType_SelectedIndexChanged);
      // 
      // labelMode
      // 
      resources.ApplyResources(this.labelMode, "labelMode");
      this.labelMode.BackColor = System.Drawing.Color.Transparent;
      this.labelMode.Name = "labelMode";
      // 
      // whichView
      // 
      resources.ApplyResources(this.whichView, "whichView");
      this.whichView.BackColor = System.Drawing.Color.Transparent;
      this.whichView.Name = "whichView";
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
      this.plateView1.ColumnCaption = Garlario.At.Common.Controls.eCaptionType.isWellNumber;
      this.plateView1.Columns = 12;
      this.plateView1.DistancesFirstWell_MueM = new System.Drawing.Point(14000, 10500);
      this.plateView1.DistancesLastWell_MueM = new System.Drawing.Point(112500, 73500);
      this.plateView1.FitControlTo = Garlario.At.Common.Controls.eFitControlTo.Panel;
      this.plateView1.FontCursorText = new System.Drawing.Font("Arial", 8F);
      this.plateView1.MinimalCaptionFontSize = 8;
      this.plateView1.Name = "plateView1";
      this.plateView1.ReadDirection = Garlario.At.Common.Controls.ReadDirection.Downwards;
      this.plateView1.RowCaption = Garlario.At.Common.Controls.eCaptionType.isAlpha;
      this.plateView1.Rows = 8;
      this.plateView1.Selectable = true;
      this.plateView1.SelectAllWellsOnRefresh = false;
      this.plateView1.SelectionMode = Garlario.At.Common.Controls.eSelectionMode.oneWell;
      this.plateView1.WellForm = Garlario.At.Common.Controls.eWellForm.round;
      this.plateView1.WellPreInterestetIn = Garlario.At.Common.Controls.eWellPreSelection.nothingSelected;
      this.plateView1.WellSizeMueM = new System.Drawing.Size(6500, 6500);
      // 
      // groupBoxBlanking
      // 
      resources.ApplyResources(this.groupBoxBlanking, "groupBoxBlanking");
      this.groupBoxBlanking.Controls.Add(this.cbIndividualBlanking);
      this.groupBoxBlanking.Controls.Add(this.buttonNQSampleID);
      this.groupBoxBlanking.Controls.Add(this.labelBlankingTitle);
      this.groupBoxBlanking.Controls.Add(this.buttonNewBlanking);
      this.groupBoxBlanking.Controls.Add(this.plateView1);
      this.groupBoxBlanking.Name = "groupBoxBlanking";
      this.groupBoxBlanking.TabStop = false;
      // 
      // cbIndividualBlanking
      // 
      resources.ApplyResources(this.cbIndividualBlanking, "cbIndividualBlanking");
      this.cbIndividualBlanking.Name = "cbIndividualBlanking";
      this.cbIndividualBlanking.UseVisualStyleBackColor = true;
      this.cbIndividualBlanking.CheckedChanged += new System.EventHandler(this.cbIndividualBlanking_CheckedChanged);
      // 
      // buttonNQSampleID
      // 
      resources.ApplyResources(this.buttonNQSampleID, "buttonNQSampleID");
      this.buttonNQSampleID.Name = "buttonNQSampleID";
      this.buttonNQSampleID.UseVisualStyleBackColor = true;
      this.buttonNQSampleID.Click += new System.EventHandler(this.buttonNQSampleID_Click);
      // 
      // labelBlankingTitle
      // 
      this.labelBlankingTitle.Controls.Add(this.labelTimeCapt);
      this.labelBlankingTitle.Controls.Add(this.labelCVCapt);
      this.labelBlankingTitle.Controls.Add(this.labelBlankingRngCapt);
      this.labelBlankingTitle.Controls.Add(this.labelCV);
      this.labelBlankingTitle.Controls.Add(this.labelTime);
      this.labelBlankingTitle.Controls.Add(this.labelBlankingRng);
      resources.ApplyResources(this.labelBlankingTitle, "labelBlankingTitle");
      this.labelBlankingTitle.Name = "labelBlankingTitle";
      this.labelBlankingTitle.TabStop = false;
      // 
      // labelTimeCapt
      // 
      resources.ApplyResources(this.labelTimeCapt, "labelTimeCapt");
      this.labelTimeCapt.Name = "labelTimeCapt";
      // 
      // labelCVCapt
      // 
      resources.ApplyResources(this.labelCVCapt, "labelCVCapt");
      this.labelCVCapt.Name = "labelCVCapt";
      // 
      // labelBlankingRngCapt
      // 
      resources.ApplyResources(this.labelBlankingRngCapt, "labelBlankingRngCapt");
      this.labelBlankingRngCapt.Name = "labelBlankingRngCapt";
      // 
      // labelCV
      // 
      resources.ApplyResources(this.labelCV, "labelCV");
      this.labelCV.Name = "labelCV";
      // 
      // labelTime
      // 
      resources.ApplyResources(this.labelTime, "labelTime");
      this.labelTime.Name = "labelTime";
      // 
      // labelBlankingRng
      // 
      resources.ApplyResources(this.labelBlankingRng, "labelBlankingRng");
      this.labelBlankingRng.Name = "labelBlankingRng";
      // 
      // buttonNewBlanking
      // 
      resources.ApplyResources(this.buttonNewBlanking, "buttonNewBlanking");
      this.buttonNewBlanking.Name = "buttonNewBlanking";
      this.buttonNewBlanking.UseVisualStyleBackColor = true;
      this.buttonNewBlanking.Click += new System.EventHandler(this.buttonNewBlanking_Click);
      // 
      // groupBoxAbsorbances
      // 
      resources.ApplyResources(this.groupBoxAbsorbances, "groupBoxAbsorbances");
      this.groupBoxAbsorbances.Controls.Add(this.groupBoxWavelengths);
      this.groupBoxAbsorbances.Controls.Add(this.groupBoxSample);
      this.groupBoxAbsorbances.Name = "groupBoxAbsorbances";
      this.groupBoxAbsorbances.TabStop = false;
      // 
      // groupBoxWavelengths
      // 
      this.groupBoxWavelengths.Controls.Add(this.labelSampleWavelength2);
      this.groupBoxWavelengths.Controls.Add(this.label5);
      this.groupBoxWavelengths.Controls.Add(this.labelSampleWavelength1);
      this.groupBoxWavelengths.Controls.Add(this.whichView);
      resources.ApplyResources(this.groupBoxWavelengths, "groupBoxWavelengths");
      this.groupBoxWavelengths.Name = "groupBoxWavelengths";
      this.groupBoxWavelengths.TabStop = false;
      // 
      // labelSampleWavelength2
      // 
      resources.ApplyResources(this.labelSampleWavelength2, "labelSampleWavelength2");
      this.labelSampleWavelength2.BackColor = System.Drawing.Color.Transparent;
      this.labelSampleWavelength2.Name = "labelSampleWavelength2";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.BackColor = System.Drawing.Color.Transparent;
      this.label5.Name = "label5";
      // 
      // labelSampleWavelength1
      // 
      resources.ApplyResources(this.labelSampleWavelength1, "labelSampleWavelength1");
      this.labelSampleWavelength1.BackColor = System.Drawing.Color.Transparent;
      this.labelSampleWavelength1.Name = "labelSampleWavelength1";
      // 
      // groupBoxSample
      // 
      resources.ApplyResources(this.groupBoxSample, "groupBoxSample");
      this.groupBoxSample.Controls.Add(this.linkLabelEditSample);
      this.groupBoxSample.Controls.Add(this.labelMode);
      this.groupBoxSample.Controls.Add(this.comboBoxMeasurementType);
      this.groupBoxSample.Name = "groupBoxSample";
      this.groupBoxSample.TabStop = false;
      // 
      // linkLabelEditSample
      // 
      resources.ApplyResources(this.linkLabelEditSample, "linkLabelEditSample");
      this.linkLabelEditSample.Name = "linkLabelEditSample";
      this.linkLabelEditSample.TabStop = true;
      this.linkLabelEditSample.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelEditSample_LinkClicked);
      // 
      // groupBoxPlate
      // 
      resources.ApplyResources(this.groupBoxPlate, "groupBoxPlate");
      this.groupBoxPlate.BackColor = System.Drawing.Color.Transparent;
      this.groupBoxPlate.Controls.Add(this.comboBoxThePlate);
      this.groupBoxPlate.Name = "groupBoxPlate";
      this.groupBoxPlate.TabStop = false;
      // 
      // comboBoxThePlate
      // 
      this.comboBoxThePlate.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxThePlate, "comboBoxThePlate");
      this.comboBoxThePlate.Name = "comboBoxThePlate";
      // 
      // errorProvider1
      // 
      this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.errorProvider1.ContainerControl = this;
      // 
      // errorProvider2
      // 
      this.errorProvider2.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.errorProvider2.ContainerControl = this;
      // 
      // NqQuantifyNucleicAcidStripe
      // 
      resources.ApplyResources(this, "$this");
      this.BackgroundColorB = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(253)))), ((int)(((byte)(211)))));
      this.Controls.Add(this.groupBoxAbsorbances);
      this.Controls.Add(this.groupBoxBlanking);
      this.Controls.Add(this.groupBoxPlate);
      this.Name = "NqQuantifyNucleicAcidStripe";
      this.Controls.SetChildIndex(this.groupBoxPlate, 0);
      this.Controls.SetChildIndex(this.groupBoxBlanking, 0);
      this.Controls.SetChildIndex(this.groupBoxAbsorbances, 0);
      this.groupBoxBlanking.ResumeLayout(false);
      this.groupBoxBlanking.PerformLayout();
      this.labelBlankingTitle.ResumeLayout(false);
      this.labelBlankingTitle.PerformLayout();
      this.groupBoxAbsorbances.ResumeLayout(false);
      this.groupBoxWavelengths.ResumeLayout(false);
      this.groupBoxWavelengths.PerformLayout();
      this.groupBoxSample.ResumeLayout(false);
      this.groupBoxSample.PerformLayout();
      this.groupBoxPlate.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
