using System.Windows.Forms;
using Garlario.At.Communication;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Settings;
using Garlario.At.Instrument.Stacker;

namespace Garlario.At.Instrument.Common.Stacker
{
    /// <summary>
    /// Interface for Stacker
    /// </summary>
    public interface IStacker
    {
        /// <summary>
        /// SkirtHeight Set/Get.
        /// 0.01mm units.
        /// "CalcSkirtAndPlatePosF" only sets variables we don't get informations from device.
        /// We use this value if the plate was in or out the instrument.
        /// </summary>
        long SkirtHeight
        {
            // Held in 0.01 mm, so 1050 means 10.5 mm. Compare it with the 0.1 mm bounds below only
            // after scaling.
            get;
            set;
        }

        /// <summary>
        /// PlateHeight to calc Plate position
        /// 0.01mm units.
        /// </summary>
        long PlateHeight
        {
            get;
            set;
        }

        /// <summary>
        /// SkirtHeightClamp
        /// 0.01mm units.
        /// </summary>
        long SkirtHeightClamp
        {
            get;
            set;
        }

        /// <summary>
        /// SkirtHeightShuttle
        /// 0.01mm units.
        /// </summary>
        long SkirtHeightShuttle
        {
            get;
            set;
        }

        /// <summary>
        /// SkirtHeightCarrier
        /// 0.01mm units.
        /// </summary> 
        long SkirtHeightCarrier
        {
            get;
            set;
        }

        /// <summary>
        /// PLATE_POSITION,
        /// UNKOWN
        /// NOPLATE,
        /// TRANSFER,
        /// LOADER,
        /// INSTRUMENT,
        ///</summary>
        PLATE_POSITION PlatePosition
        {
            // Read-only. UNKNOWN is -1 and NOPLATE is 0, so only a value above zero means a plate
            // sits at a known place (transfer, loader or instrument).
            get;
        }

        /// <summary>
        /// Max PlateHeight (in 0.1mm) where we can move without collisions.
        /// </summary>
        int MaxPlateHeight
        {
            // These bounds are in 0.1 mm, while the heights above are in 0.01 mm. A limit of 250
            // therefore matches a PlateHeight of 2500.
            get;
        }

        /// <summary>
        /// Min PlateHeight (in 0.1mm).
        /// </summary>
        int MinPlateHeight
        {
            get;
        }

        /// <summary>
        /// Minimum difference between Skirt and PlateHeight (in 0.1mm).
        /// </summary>
        int MinDiffOfSkirtAndHeight
        {
            // Also in 0.1 mm, so a value of 5 is 0.5 mm, which is 50 in SkirtHeight and
            // PlateHeight units.
            get;
        }

        /// <summary>
        /// LastPlateFile.
        /// </summary>
        string LastPlateFile
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="IInformation"/>
        /// </summary>
        IInformation Information
        {
            // The StackerCommon base returns null here and for Barcode, so callers must check
            // before use.
            get;
        }

        /// <summary>
        /// <see cref="IBarcode"/>
        /// </summary>
        IBarcode Barcode
        {
            get;
        }

        /// <summary>
        /// The StackerCommon base returns null when no service interface exists.
        /// </summary>
        IStackerService GetServiceInterface();

        /// <summary>
        /// Show link dialog for PDFX read command. 
        /// </summary>
        /// <param name="parent">Owner of link dialog</param>
        /// <param name="pdfxName">Name of pdfx file</param>
        /// <param name="bScriptContainsKinetic">Flag if script contains any kinetic commands</param>
        /// <param name="sWarnings">Warnings for carrier and system advices if something was corrected</param>
        /// <returns>DialogResult</returns>
        DialogResult ShowStackerOperationsDialog(
            IWin32Window parent, 
            string pdfxName, 
            bool? bScriptContainsKinetic,
            string sWarnings);

        /// <summary>
        /// Show dialog for upload/download IP or Transfer command.
        /// </summary>
        /// <param name="parent">IWin32Window</param>
        /// <param name="movement">IMovement</param>
        /// <param name="plateFilterDelegate">Plate Definintion File checker for filtering</param>
        /// <returns>DialogResult</returns>
        DialogResult ShowStackerMovementsDialog(
            IWin32Window parent, 
            IMovement movement,
            PlateListItemCheckDelegate plateFilterDelegate);
         
        bool Park();
         
        bool Park(IMovement oInstrumentMovement);

        bool InParkPosition
        {
            get;
        }

        ///<summary>
        /// Custom Restack at the end of a script run. 
        /// Activated by special option Restack in specific Loaders.
        ///</summary>
        bool Restack();
        bool PrepareStackerRun(GarlarioPlateDefinition PlateDef, IMovement oInstrumentMovement);
        bool PrepareRun();
        bool FinishRun();

        /// <summary>
        /// LoadNextPlateFromStacker
        /// </summary>
        /// <param name="oInstrumentMovement">IMovement</param>
        /// <returns></returns>
        LoadNextPlateStatus LoadNextPlateFromStacker(IMovement oInstrumentMovement);

        ///<summary>
        /// PlateFromInstrumentToOutputStack
        ///</summary>
        ///<param name="oInstrumentMovement">IMovement</param>
        void PlateFromInstrumentToOutputStack(IMovement oInstrumentMovement);

        /// <summary>
        /// Input and output stacks are queried separately for emptiness and for being in place.
        /// Check presence before relying on an emptiness result.
        /// </summary>
        bool IsInputStackEmpty();

        bool IsOutputStackEmpty();

        bool IsInputStackInPlace();

        bool IsOutputStackInPlace();
        bool SkipTopmostPlate
        {
            get;
            set;
        }
        
        bool RestackAfterLastPlate
        {
            get;
            set;
        }
        
        AppSettings Settings
        {
            get;
            set;
        }
        int NoOfCycles
        {
            get;
            set;
        }

        bool RunKineticAsStackerKinetic
        {
            get;
            set;
        }

    }

}
