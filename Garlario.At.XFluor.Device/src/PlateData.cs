using Garlario.At.FileManagement;
using System;
using Garlario.At.XFluor.Core;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.DocumentManagement;
using System.IO;
using System.Runtime.Serialization;
using Infragistics.Win.UltraWinGrid;
using Garlario.At.Common.Controls;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Connect;
using Garlario.At.XFluor.Connect.Reader;
using Garlario.At.DocumentManagement.Reader;


namespace Garlario.At.XFluor.Device
{
    #region PlateData
    /// <summary> 
    /// Class Describing the Plate Action in the List
    /// One can set the used plate, the plate cover and barcode reading.
    /// </summary>
    [Serializable()]
    public class PlateData : XFluorStripeData, ISerializable
    {
        #region Fields

        //// <summary>
        /// Identification Name for this Stripe Class Type
        /// </summary>
        public const string DefStripeKey = "idPlate";

        /// <summary>
        /// Group Name of this Stripe Class Type
        /// </summary>
        public const string DefGroupKey = "grpLabWare";


        private bool m_bWithCover;
        private int m_iWorkingVolume;
        private bool m_bReadBarcode;
        private Rectangle m_rectWellSize;

        private int m_iPlateHeight;
        private int m_iPlateHeightWithCover;
        private int m_iHeightTolerance;

        private string m_strLoadName;
        private bool m_bHasBarcode;

        private int m_nPlateWidthX;
        private int m_nPlateWidthY;
        private int m_nPlateSizeRows;
        private int m_nPlateSizeCols;

        private PlateWellTopShape m_topShape;

        private string m_sApplicationName = "";
        private string m_sApplicationVersion = "";

        private FileHandling m_oFileHandling;
        #endregion

        #region Properties
        /// <summary>
        /// Gets plate name as PlateListItem. 
        /// </summary>
        protected PlateListItem m_oPlateItem;
        /// <summary>
        /// Gets or sets plate name. 
        /// </summary>
        /// <value>PlateListItem</value>
        public PlateListItem PlateName
        {
            get
            {
                return m_oPlateItem;
            }
            set
            {
                // The undo state is captured before the value changes, and the change is announced
                // afterwards. The other editable settings follow the same order. WorkingVolume and
                // the geometry setters skip both steps.
                UndoHandler();
                m_oPlateItem = (PlateListItem)value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Using a cover for the plate.
        /// </summary>
        public bool WithCover
        {
            get
            {
                return m_bWithCover;
            }
            set
            {
                UndoHandler();
                m_bWithCover = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Working Volume in ul of the plate
        /// </summary>
        public int WorkingVolume
        {
            get
            {
                return m_iWorkingVolume;
            }
            set
            {
                m_iWorkingVolume = value;
            }
        }

        /// <summary>
        /// Height of the plate
        /// </summary>
        public int PlateHeight
        {
            get
            {
                return m_iPlateHeight;
            }
            set
            {
                m_iPlateHeight = value;
            }
        }

        /// <summary>
        /// Height of the plate with cover
        /// </summary>
        public int PlateHeightWithCover
        {
            get
            {
                return m_iPlateHeightWithCover;
            }
            set
            {
                m_iPlateHeightWithCover = value;
            }
        }

        /// <summary>
        /// Tolerance of plate Height .
        /// </summary>
        public int HeightTolerance
        {
            get
            {
                return m_iHeightTolerance;
            }
            set
            {
                m_iHeightTolerance = value;
            }
        }

        /// <summary>
        /// Well diameter,depth and flat area of the plate
        /// </summary>
        public Rectangle WellSize
        {
            get
            {
                return m_rectWellSize;
            }
            set
            {
                m_rectWellSize = value;
            }
        }

        /// <summary>
        /// Well top shape of plate.
        /// </summary>
        public PlateWellTopShape WellShape
        {
            get
            {
                return m_topShape;
            }
            set
            {
                m_topShape = value;
            }
        }

        /// <summary>
        /// Name of software creating the plate
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return m_sApplicationName;
            }
            set
            {
                m_sApplicationName = value;
            }
        }

        /// <summary>
        /// Version of software creating the plate
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                return m_sApplicationVersion;
            }
            set
            {
                m_sApplicationVersion = value;
            }
        }

        /// <summary>
        /// Gets filename containing the plate information. 
        /// </summary>
        /// <value>string</value>
        public virtual string PlateFileName
        {
            get
            {
                string fileName = "";
                if (m_oPlateItem != null)
                {
                    fileName = m_oPlateItem.FullPath;
                }
                return fileName;
            }
        }

        /// <summary>
        /// Returns the number of wells in the plate.
        /// </summary>
        /// <value>int</value>
        public int WellCount
        {
            get
            {
                // This throws when no plate is selected. PlateFileName returns "" in that case.
                return m_oPlateItem.Size;
            }
        }

        /// <summary>
        /// Returns the descriptors for all plates.
        /// </summary>
        /// <value>PlateListItem[]</value>
        public PlateListItem[] AvailableFiles
        {
            get
            {
                // The handler is created lazily here because the deserialization constructor skips
                // the default constructor, which leaves this field null.
                if (m_oFileHandling == null)
                {
                    m_oFileHandling = new FileHandling();
                }
                // The list is rebuilt on every access. Loops over AvailableFiles rescan the
                // installed plates each time.
                PlateListItem[] plateDescriptionList = m_oFileHandling.PlateDecriptionList();
                return plateDescriptionList;
            }
        }

        /// <summary>
        /// Do read barcode?
        /// </summary>
        public bool ReadBarcode
        {
            get
            {
                return m_bReadBarcode;
            }
            set
            {
                UndoHandler();
                m_bReadBarcode = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Plate Width in X Direction
        /// </summary>
        public int PlateWidthX
        {
            get
            {
                return m_nPlateWidthX;
            }
            set
            {
                m_nPlateWidthX = value;
            }
        }

        /// <summary>
        /// Plate Width in Y Direction
        /// </summary>
        public int PlateWidthY
        {
            get
            {
                return m_nPlateWidthY;
            }
            set
            {
                m_nPlateWidthY = value;
            }
        }

        /// <summary>
        /// Number of wells in a row
        /// </summary>
        public int PlateSizeCols
        {
            get
            {
                return m_nPlateSizeCols;
            }
            set
            {
                m_nPlateSizeCols = value;
            }
        }

        /// <summary>
        /// Number of wells in a Column
        /// </summary>
        public int PlateSizeRows
        {
            get
            {
                return m_nPlateSizeRows;
            }
            set
            {
                m_nPlateSizeRows = value;
            }
        }

        /// <summary>
        /// Is any barcode reader installed?
        /// </summary>
        public bool HasBarcode { get { return m_bHasBarcode; } }

        #endregion

        #region create/destroy
        /// <summary>
        /// Class constructor. Initializes member variables.
        /// </summary>
        public PlateData()
        : base()
        {
            // Set default title for plate item
            this.StripeTitle = Resources.StripNamePlate;
            this.StripeKey = PlateData.DefStripeKey;
            this.StripeGroup = PlateData.DefGroupKey;
            this.StripeImage = Resources.iconStripePlate.ToBitmap();
            // This stripe accepts child stripes, such as the actions performed on the plate.
            this.ChildStripes = true;

            m_bWithCover = false;
            m_iWorkingVolume = 0;
            m_iPlateHeight = 0;
            m_iPlateHeightWithCover = 0;
            m_iHeightTolerance = 0;
            m_rectWellSize = new Rectangle();
            m_topShape = PlateWellTopShape.Flat;

            m_nPlateWidthX = 0;
            m_nPlateWidthY = 0;
            m_nPlateSizeCols = 0;
            m_nPlateSizeRows = 0;

            m_sApplicationName = "Garlario i-control";
            m_sApplicationVersion = "0.1";

            m_oFileHandling = new FileHandling();


        }

        /// <summary>
        /// Contructs the current instance by deserializing the specified
        /// System.Runtime.Serialization.SerializationInfo using the specified
        /// System.Runtime.Serialization.StreamingContext
        /// </summary>
        public PlateData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Only the keys written by GarlarioGetObjectData are read back. Geometry, volume and
            // application fields keep their field initializers or default values.
            GarlarioSetObjectData(objInfo, objContext);
        }

        #endregion

        #region ISerializable Members
        /// <summary>
        /// Retrieves the values of the properties of the current instance of
        /// System.Runtime.Serialization.SerializationInfo from the current instance.
        /// </summary>
        /// <param name="objInfo">SerializationInfo to store property values to.</param>
        /// <param name="objContext">StreamingContext indicating the destination of the
        /// streaming operation.</param>
        public void GetObjectData(SerializationInfo objInfo,
                                  StreamingContext objContext)
        {
            GarlarioGetObjectData(objInfo, objContext);
        }

        /// <summary>
        /// Retrieves the values of the properties of the current instance of
        /// System.Runtime.Serialization.SerializationInfo from the current instance.
        /// </summary>
        protected override void GarlarioGetObjectData(SerializationInfo objInfo,
                                                  StreamingContext objContext)
        {
            base.GarlarioGetObjectData(objInfo, objContext);

            objInfo.AddValue("WithCover", m_bWithCover);
            objInfo.AddValue("UseBarcode", m_bHasBarcode);
            objInfo.AddValue("ReadBarcode", m_bReadBarcode);
            // Only the file name without extension is stored. On load it is resolved against the
            // installed plates, so a plate that is no longer installed comes back as null.
            objInfo.AddValue("PlateName", (m_oPlateItem != null) ? m_oPlateItem.FilenameWithoutExtension : null);
        }

        /// <summary>
        /// Initializes the current instance by deserializing the specified
        /// System.Runtime.Serialization.SerializationInfo using the specified
        /// System.Runtime.Serialization.StreamingContext
        /// </summary>
        /// <param name="objInfo">SerializationInfo to initialize from.</param>
        /// <param name="objContext">StreamingContext indicating the source of the
        /// streaming operation.</param>
        protected override void GarlarioSetObjectData(SerializationInfo objInfo,
                                                StreamingContext objContext)
        {
            base.GarlarioSetObjectData(objInfo, objContext);

            m_bWithCover = objInfo.GetBoolean("WithCover");
            m_bHasBarcode = objInfo.GetBoolean("UseBarcode");
            m_bReadBarcode = objInfo.GetBoolean("ReadBarcode");
            // m_strLoadName is not restored, so a deserialized stripe whose plate is missing
            // reports ERR_NoPlate rather than ERR_PlateNotInstalled.
            m_oPlateItem = FindPlateFromName(objInfo.GetString("PlateName"));
        }
        #endregion

        /// <summary>
        /// Formats a range given as "NNN~NNN" to "NNN:NNN" form
        /// </summary>
        /// <param name="strRange"> Range with parts separated by '~'</param>
        public static string FormatPlateRange(string strRange)
        {
            // Input that is null, empty, or does not split into exactly two parts on '~' gives
            // Resources.None. For example, "001~096" becomes "001:096", while "1~2~3" becomes
            // None.
            string strResult = Resources.None;

            if (!String.IsNullOrEmpty(strRange))
            {
                string[] strRangeParts = strRange.Split(new char[] { '~' });
                if (strRangeParts.Length == 2)
                {
                    strResult = String.Format("{0}:{1}", strRangeParts[0], strRangeParts[1]);
                }                
            }
            return strResult;
        }

        /// <summary>
        /// Copies the data of an instrument element stripe to this.
        /// </summary>
        public override void CloneData(StripeData objReference)
        {
            PlateData plate = (PlateData)objReference;

            // This copies through the setters, so every assignment records undo and raises
            // StripeChanged. Geometry and barcode-availability fields are not copied.
            PlateName  = plate.PlateName;
            WithCover = plate.WithCover;
            WorkingVolume = plate.WorkingVolume;
            ReadBarcode = plate.ReadBarcode;
        }
        
        /// <summary>
        /// Gets the stripe description for the details panel.
        /// </summary>
        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> infoStrings = new List<StripeInfo>();

            infoStrings.Add(new StripeInfo(Resources.PlateDescription,
                                           (m_oPlateItem != null) ? m_oPlateItem.ToString() : Resources.MarkerUnknown));
            infoStrings.Add(new StripeInfo(Resources.PlateWithCover,
                                           m_bWithCover ? Resources.Yes : Resources.No,
                                           true));
            infoStrings.Add(new StripeInfo(Resources.Barcode,
                                           m_bReadBarcode ? Resources.Yes : Resources.No,
                                           true));


            return infoStrings;
        }


        /// <summary>
        /// Makes an XFluorStripe instance.
        /// Virtual class may be overridden. Don't call it directly.
        /// </summary>
        protected override StripesBar MakeNewStripe()
        {
            return (new PlateStripe());
        }


        /// <summary>
        /// Manages the plate stripe after initialization.
        /// </summary>
        protected override void InitFinished(bool bDefault)
        {
            // Only a new default stripe picks the configured default plate. If no installed plate
            // matches that name, m_oPlateItem stays null and ValidateStripe reports that no plate
            // is set.
            if (bDefault)
            {
                foreach (PlateListItem plateItem in AvailableFiles)
                {
                    if (plateItem.FilenameWithoutExtension == Garlario.At.XFluor.Core.XFluorSettings.DefaultPlate)
                    {
                        m_oPlateItem = plateItem;
                        break;
                    }
                }
            }
            // HasBarcode is true when either the reader or the stacker has a barcode unit. This
            // runs on every init, so a value restored by deserialization is replaced by the
            // current device state.
            m_bHasBarcode = ((XFluorDeviceReaderBase)Device).HasBarcode || ((XFluorDeviceReaderBase)Device).HasStackerBarcode ;
            
        }

        /// <summary>
        /// Calculate min max (first, last point) for the plate stripe.
        /// Needed by list when keyboard navigation is used.
        /// </summary>
        protected override void ValidateMinMaxIndent()
        {
            // Under a stacker the plate is indented one level and held there. Otherwise it stays
            // at the top level.
            bool bIsUnderStacker = ((StackerData)List.FindPrevStripe((StripeData)this, "idStacker")) != null;
            if (bIsUnderStacker)
            {
                MinIndent = 1;
                MaxIndent = 1;
            }
            else
            {
                MinIndent = 0;
                MaxIndent = 0;
            }
        }

        /// <summary>
        /// Do errorchecking for the plate stripe.
        /// </summary>
        protected override void ValidateStripe()
        {
            // Only 1 Plate can be defined!
            if (List.FindPrevStripe((StripeData)this, DefStripeKey) != null)
            {
                SetStripeError(new StripeError(StripesState.Error, Garlario.At.XFluor.Device.Properties.Resources.ERR_PlateAlreadyDefined));
            }

            // We habe to do something with this plate!
            if (!List.StripeHasAction((StripeData)this))
            {
                SetStripeError(new StripeError(StripesState.Warn, Garlario.At.XFluor.Device.Properties.Resources.ACT_PlateWithoutAction));
            }

            // A null plate with a load name means the run file named a plate that is not
            // installed. A null plate with no load name means nothing was chosen. The two checks
            // below split these cases, so m_strLoadName must keep its value after SetFileData.
            if (m_oPlateItem == null && m_strLoadName != null)
            {
                SetStripeError(new StripeError(StripesState.Error, string.Format(Garlario.At.XFluor.Device.Properties.Resources.ERR_PlateNotInstalled, m_strLoadName)));
            }
            // This comparison relies on the exact file name in XFluorSettings.NqPlate, so that
            // name must not change.
            if (m_oPlateItem != null && m_oPlateItem.FilenameWithoutExtension == XFluorSettings.NqPlate)    // String cannot Changed!
            {
                SetStripeError(new StripeError(StripesState.Warning, Garlario.At.XFluor.Device.Properties.Resources.WNG_NanoQantPlate));
            }
            if (m_oPlateItem == null && string.IsNullOrEmpty(m_strLoadName))
            {
                SetStripeError(new StripeError(StripesState.Error, Garlario.At.XFluor.Device.Properties.Resources.ERR_NoPlate));
            }
        }
        
        /// <summary>
        /// Convert plate name to plate description.
        /// </summary>
        /// <param name="strPlateName"> File name of plate</param>
        public string GetPlateDescription(string strPlateName)
        {
            foreach (PlateListItem plateItem in AvailableFiles)
            {
                if (plateItem.FilenameWithoutExtension == strPlateName)
                    return plateItem.ToString();
            }

            return null;
        }


        #region Do final Stacker Start checks

        /// <summary>
        /// Collects every stacker-run problem with this plate into finalCheckErrors instead of
        /// stopping at the first one, so the user sees all of them together. It only adds entries
        /// and never clears the list. objServer is cast to ConnectReader with "as", so a server of
        /// any other type makes the height reads below throw. The skirt and name checks dereference
        /// m_oPlateItem, so a plate must be selected before this is called.
        /// </summary>
        public override void FinalChecksBeforeStackerStart(IConnectServerCommon objServer, List<FinalCheckError> finalCheckErrors)
        {
             
            if(m_bWithCover)
            {
                FinalCheckError errorCover = new FinalCheckError();
                errorCover.StripeIndex = StripeIndex;
                errorCover.ErrorText = String.Format(ResourceStringLocalize.ErrorTextPlateMustNotHaveACover);
                finalCheckErrors.Add(errorCover);
            }

            // Heights are compared against limits read from the server on each call.
            // m_iPlateHeight is set only through the PlateHeight setter and starts at 0, which is
            // below any positive minimum.
            int maxPlateHeight  = (objServer as ConnectReader).MaxPlateHeight;
            
            if (m_iPlateHeight > maxPlateHeight)
            {
                FinalCheckError errorMaxPlateHeight = new FinalCheckError();
                errorMaxPlateHeight.StripeIndex = StripeIndex;
                errorMaxPlateHeight.ErrorText = String.Format(ResourceStringLocalize.ErrorTextPlateToHighForStackerRun, maxPlateHeight, m_iPlateHeight);
                finalCheckErrors.Add(errorMaxPlateHeight);
            }

            int minPlateHeight = (objServer as ConnectReader).MinPlateHeight;

            if (m_iPlateHeight < minPlateHeight)
            {
                FinalCheckError errorMinPlateHeight = new FinalCheckError();
                errorMinPlateHeight.StripeIndex = StripeIndex;
                errorMinPlateHeight.ErrorText = String.Format(ResourceStringLocalize.ErrorTextPlateToSmallForStackerRun, minPlateHeight, m_iPlateHeight);
                finalCheckErrors.Add(errorMinPlateHeight);
            }

            int minDiffSkirtAndHeight = (objServer as ConnectReader).MinDiffOfSkirtAndHeight;
            int skirtHeight = m_oPlateItem.PlateListItemValue.SkirtHeight;
            
            // The usable height is the plate height minus its skirt. For example, a plate of 14
            // with a skirt of 6 leaves 8, and with a minimum difference of 10 this adds an error
            // reporting 10 and 8.
            if (m_iPlateHeight - m_oPlateItem.PlateListItemValue.SkirtHeight  < minDiffSkirtAndHeight)
            {
                FinalCheckError errorErrorSkirt = new FinalCheckError();
                errorErrorSkirt.StripeIndex = StripeIndex;
                errorErrorSkirt.ErrorText = String.Format(ResourceStringLocalize.ErrorTextSkirtHeightDoesNotFit, minDiffSkirtAndHeight, (m_iPlateHeight - skirtHeight));
                finalCheckErrors.Add(errorErrorSkirt);
            }

            // These checks go by the plate file name prefix alone. Renaming a plate file changes
            // whether the stacker accepts it.
            if (m_oPlateItem.FilenameWithoutExtension.StartsWith("CUV"))
            {
                FinalCheckError errorCuvetteAdaptorPlate = new FinalCheckError();
                errorCuvetteAdaptorPlate.StripeIndex = StripeIndex;
                errorCuvetteAdaptorPlate.ErrorText = String.Format(ResourceStringLocalize.ErrorTextCuvetteAdapterPlate, m_oPlateItem.FilenameWithoutExtension);
                finalCheckErrors.Add(errorCuvetteAdaptorPlate);
            }

            if (m_oPlateItem.FilenameWithoutExtension.StartsWith("BD96ft_FluoroBlok"))
            {
                FinalCheckError errorPlateIsNotAllowed = new FinalCheckError();
                errorPlateIsNotAllowed.StripeIndex = StripeIndex;
                errorPlateIsNotAllowed.ErrorText = String.Format(ResourceStringLocalize.ErrorTextStackerPlateNotAllowed, m_oPlateItem.FilenameWithoutExtension);
                finalCheckErrors.Add(errorPlateIsNotAllowed);
            }

            if (m_oPlateItem.FilenameWithoutExtension.StartsWith("NanoQuantPlate"))
            {
                FinalCheckError errorPlateIsNotAllowed = new FinalCheckError();
                errorPlateIsNotAllowed.StripeIndex = StripeIndex;
                errorPlateIsNotAllowed.ErrorText = String.Format(ResourceStringLocalize.ErrorTextStackerPlateNotAllowed, m_oPlateItem.FilenameWithoutExtension);
                finalCheckErrors.Add(errorPlateIsNotAllowed);
            }
        }
        #endregion

        /// <summary>
        /// Convert plate name string to a plate description
        /// </summary>
        protected PlateListItem FindPlateFromName(string strName)
        {
            PlateListItem item = null;
            if (strName != null)
            {
                foreach (PlateListItem plateItem in AvailableFiles)
                {
                    if (plateItem.FilenameWithoutExtension == strName)
                    {
                        item = plateItem;
                        break;
                    }
                }
            }
             
            return item;

        }


        /// <summary>
        /// Virtual method for constructing the instrument file object tree.
        /// </summary>
        /// <returns> Instance of <c>ObjectDescriptor</c> containing information about the Object </returns>
        protected override ObjectDescriptor GetFileData()
        {
            Object oIFNode = null;
            Object oICNode = null;
            // Without an enclosing stacker the plate is wrapped in a single manual cycle. Inside a
            // stacker, the stacker provides the cycle and only the CyclePlate node is emitted.
            if (List.FindParentStripe(this, "idStacker") == null)
            {
                // no stacker stripe, so insert IF_MeasurementManualCycle node
                oIFNode = GetFileMeasurementManualCycle(out oICNode);
            }
            else
            {
                // Stacker,MTP,LN2 , insert only CyclePlate node
                oIFNode = GetFilePlate();
            }
            // oICNode is non-null only in the manual-cycle case, where it points at the inner
            // CyclePlate.
            return new Garlario.At.XFluor.Core.ObjectDescriptor(oIFNode, oICNode);
        }

        /// <summary>
        /// Private helper function for GetFileData.
        /// </summary>
        /// <returns> Instance of <c>MeasurementManualCycle</c> </returns>
        protected MeasurementManualCycle GetFileMeasurementManualCycle(out Object objList)
        {

            MeasurementManualCycle oIFNode = new MeasurementManualCycle();
            // The argument passed to GetNextNodeID differs here (false) and for the plate node
            // (true), so the cycle and plate IDs are assigned in this order: the cycle first, then
            // the plate.
            oIFNode.ID = GetNextNodeID(false);
            oIFNode.CycleType = CycleType.Manual;
            oIFNode.Number = 1;

            objList = GetFilePlate();
            oIFNode.Actions.Add(objList);

            return oIFNode;
        }

        /// <summary>
        /// Constructs the plate node for the instrument file object tree.
        /// </summary>
        /// <returns> Instance of <c>CyclePlate</c> </returns>
        protected CyclePlate GetFilePlate()
        {
            CyclePlate cycleNode = new CyclePlate();
            cycleNode.ID = GetNextNodeID(true);

            
            // This throws when no plate is selected. Callers are expected to have passed
            // ValidateStripe with no ERR_NoPlate first.
            cycleNode.PlateName = PlateName.FilenameWithoutExtension;
            cycleNode.PlateWithCover = WithCover;

            if (ReadBarcode == true)
            {
                Barcode barCodeNode = new Barcode();

                barCodeNode.ID = GetNextNodeID(false);

                // "STACKER" is written only when the stacker has a barcode unit and the reader
                // does not. Every other combination, including neither unit, writes "ALL".
                if (((XFluorDeviceReaderBase)Device).HasBarcode && ((XFluorDeviceReaderBase)Device).HasStackerBarcode)
                {    
                    barCodeNode.ReadingFrom = "ALL";
                }
                else if (!((XFluorDeviceReaderBase)Device).HasBarcode && ((XFluorDeviceReaderBase)Device).HasStackerBarcode)
                {
                    barCodeNode.ReadingFrom = "STACKER";
                }
                else
                {
                    barCodeNode.ReadingFrom = "ALL";
                }

                cycleNode.Actions.Add(barCodeNode);
            }

            return cycleNode;
        }

        /// <summary>
        /// Virtual method for setting the data of an instrument file tree.
        /// </summary>
        /// <param name="objNode">Instrument file tree to extract data from</param>
        /// <param name="objStatus">Status of parsing in XFluorDevice object. Needed to store internal data</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            // The root must be a CyclePlate. This is the inner node in both layouts written by
            // GetFileData.
            CyclePlate plateNode = (CyclePlate)objNode.Root;
            
            // The plate is looked up by file name among the installed plates. It is null when that
            // file is missing, and the raw name is kept below for the error message.
            m_oPlateItem = FindPlateFromName(plateNode.PlateName);
            
            m_strLoadName = plateNode.PlateName; // for possible errorcheck: No matching Plate.
            // This goes through the property setters, so loading records an undo step and raises
            // StripeChanged.
            WithCover = plateNode.PlateWithCover;
            // A barcode action counts only when it is the first action under the plate, which
            // matches how GetFilePlate writes it. Without a Barcode node, ReadBarcode keeps its
            // existing value and is never reset to false.
            if (plateNode.Actions.Count > 0)
            {
                Barcode barCodeNode = plateNode.Actions[0] as Barcode;
                if (barCodeNode != null)
                {
                    ReadBarcode = true;
                }
            }
        }
    }
    #endregion

   
}
