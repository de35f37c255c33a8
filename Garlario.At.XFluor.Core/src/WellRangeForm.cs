using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Garlario.At.DocumentManagement;
using Garlario.At.Common.Controls;
using Garlario.At.FileManagement;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// This class provides a form to enter all well numbers used for the Smart or
    /// Focal Gain measurement.
    /// </summary>
    public partial class WellRangeForm : Form
    {
        #region Properties

        /// <summary>
        /// Properties for class internal use.
        /// </summary>
        private string m_strRange = "";
        private string m_strPlate = "";
        private bool m_bEmptyAllowed = true;

        // Color for the wells under the mask.
        private Color m_oColorSelection = System.Drawing.Color.Gold;

        // Color for the wells not selected.
        private Color m_oColorUnselected = System.Drawing.Color.SteelBlue;

        // Color of the well under the cursor.
        private Color m_oColorMultiSelection = System.Drawing.Color.SeaGreen;

        // Color of the selected wells
        private Color m_oColorSelectedWells = System.Drawing.Color.Green;


        /// <summary>
        /// Gets or sets the range of the wells. Format as the PlateView.
        /// </summary>
        public String Range
        {
            get { return m_strRange; }
            // Setting this after the form has loaded changes neither the label nor the plate; the
            // value is applied in the Load handler.
            set { m_strRange = value; }
        }

        /// <summary>
        /// Gets or sets the name incl. path of the analyzed plate definition file.
        /// </summary>
        public String Plate
        {
            get { return m_strPlate; }
            // Read only in the Load handler; a later change does not redraw the plate.
            set { m_strPlate = value; }
        }

        /// <summary>
        /// Gets the PlateView object.
        /// </summary>
        public PlateView Plateview
        {
            get { return plateViewSelect; }
        }

        /// <summary>
        /// Gets or sets the title of this dialog.
        /// </summary>
        public String Title
        {
            get 
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the empty allowed flag.
        /// </summary>
        public bool EmptyAllowed
        {
            get { return m_bEmptyAllowed; }
            set
            {
                m_bEmptyAllowed = value;
                // Only the OK button follows the new flag; the label text changes on the next
                // UpdateSelectedWell.
                UpdateControlState();
            }
        }

        /// <summary>
        /// Gets or sets the color of the selection wells.
        /// </summary>
        public Color ColorSelection
        {
            get { return m_oColorSelection; }
            set 
            {
                m_oColorSelection = value;
                plateViewSelect.BrushWellActivate = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the routine wells.
        /// </summary>
        public Color ColorUnSelectedWells
        {
            get { return m_oColorUnselected; }
            set
            {
                m_oColorUnselected = value;
                plateViewSelect.BrushWellDeactivate = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the selected wells.
        /// </summary>
        public Color ColorSelectedWells
        {
            get { return m_oColorSelectedWells; }
            set
            {
                m_oColorSelectedWells = value;
            }
        }

        /// <summary>
        /// Gets or sets the color the well under the cursor.
        /// </summary>
        public Color ColorMultiSelection
        {
            get { return m_oColorMultiSelection; }
            set
            {
                m_oColorMultiSelection = value;
                plateViewSelect.BrushMultiSelection = value;
            }
        }


        #endregion

        #region Constructor

        public WellRangeForm()
        {
            InitializeComponent();

            // Every selection change in the plate view runs PlateRangeChanged, which overwrites
            // m_strRange with the plate's current range.
            plateViewSelect.SetRangeChangedHandler(PlateRangeChanged);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Updates the plate view user control with the selected plate.
        /// </summary>
        private void UpdatePlateData()
        {
            // With no plate name, a missing file, or content that is not a plate definition, the
            // designer's 12 x 8 layout stays in place and no error is shown.
            if (!String.IsNullOrEmpty(m_strPlate))
            {
                FileHandling oFileHandler = new FileHandling();

                if (File.Exists(m_strPlate))
                {
                    GarlarioFile oFile = FileHandling.Load(m_strPlate);
                    GarlarioPlateDefinition oGarlarioPlateDef = oFile.DocumentContent as GarlarioPlateDefinition;
                    if (oGarlarioPlateDef != null)
                    {
                        DefinitionRectanglePlateBaseDimensions plateBase = oGarlarioPlateDef.RectangleBaseDimensions;
                        DefinitionWellBaseDimensions wellBase = oGarlarioPlateDef.WellBaseDimensions;

                        plateViewSelect.BrushWellActivate = m_oColorSelection;
                        plateViewSelect.BrushMultiSelection = m_oColorMultiSelection;

                        plateViewSelect.Columns = plateBase.NROfColumns;
                        plateViewSelect.Rows = plateBase.NROfRows;
                        // Round and Ring top shapes are drawn as circles; every other shape is drawn
                        // as squares.
                        plateViewSelect.WellForm = 
                            (oGarlarioPlateDef.WellBaseDimensions.TopShape == PlateWellTopShape.Round ||
                             oGarlarioPlateDef.WellBaseDimensions.TopShape == PlateWellTopShape.Ring) 
                            ? 
                            eWellForm.Circle 
                            : 
                            eWellForm.Square;
                        plateViewSelect.DistancesFirstWell_MueM = 
                            new Point(plateBase.FirstColumnDistanceX, plateBase.FirstColumnDistanceY);
                        plateViewSelect.DistancesLastWell_MueM = 
                            new Point(plateBase.LastColumnDistanceX, plateBase.LastColumnDistanceY);
                        plateViewSelect.WellSizeMueM = new Size(wellBase.X, wellBase.Y);

                        // Called after rows, columns, distances and well size are all set.
                        plateViewSelect.UpdatePreSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the call of the selected wells.
        /// </summary>
        /// <param name="bWithPlate">
        /// This flag updates the Plate User Control too. 
        /// Some times the controle does alreay this handling.
        /// </param>
        private void UpdateSelectedWell(bool bWithPlate)
        {
            string strState = "";
            string strRange = "";
            if (!String.IsNullOrEmpty(m_strRange))
            {
                // Only the displayed text uses "; " as the separator; m_strRange keeps "|", so
                // "a|b" is shown as "a; b".
                strRange = m_strRange.Replace("|", "; ");
                strState = String.Format(Properties.Resources.idsMaskRangeValid, strRange);
            }

            // An empty range reads as "none chosen" or as an error, depending on EmptyAllowed.
            if (String.IsNullOrEmpty(strRange))
            {
                if (m_bEmptyAllowed)
                {
                    strState = Properties.Resources.idsMaskRangeNone;
                }
                else
                {
                    strState = Properties.Resources.idsMaskRangeError;
                }
            }

            labelSelectedWell.Text = strState;
            
            if (bWithPlate)
            {
                // Runs on load and after Clear, when m_strRange has changed without the plate view
                // knowing.
                plateViewSelect.SetSelectedPlateRange(m_strRange, false);
            }
        }

        /// <summary>
        /// Sets the enable/disable state of the controls depending on the settings.
        /// </summary>
        protected void UpdateControlState()
        {
            // OK is allowed with a non-empty range, or with an empty one only when EmptyAllowed is
            // set.
            footerPanel.buttonOk.Enabled = (!string.IsNullOrEmpty(m_strRange) || m_bEmptyAllowed);
        }

        
        #endregion


        #region EventHandler

        /// <summary>
        /// The form loading event handler.
        /// </summary>
        private void WellSelectForm_Load(object sender, EventArgs e)
        {
            // The plate geometry is loaded before the range is applied, so the selection is drawn
            // on the loaded grid and not on the designer default.
            UpdatePlateData();
            UpdateSelectedWell(true);
        }

        /// <summary>
        /// Well selection range check callback.
        /// </summary>
        public void PlateRangeChanged(object objSender, EventArgs e)
        {
            m_strRange = plateViewSelect.SelectedPlateRanges;

            // The plate view already shows this range, so only the label and the OK button are
            // refreshed; the range is not pushed back to the control.
            UpdateSelectedWell(false);
            UpdateControlState();
        }

        
        #endregion

        private void footerPanel_CancelButton(object sender, EventArgs e)
        {
            // DialogResult is set before Close so a ShowDialog caller receives the result.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void footerPanel_OKButton(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            this.m_strRange = "";
            // The empty range must be pushed to the plate view so that its selection is cleared as
            // well.
            UpdateSelectedWell(true);
            UpdateControlState();
        }
    }
}
