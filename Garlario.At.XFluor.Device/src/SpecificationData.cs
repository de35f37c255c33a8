using System.Collections.Generic ;
using Garlario.At.Common ;
using Garlario.At.XFluor.Core ;
using System;
using System.Windows.Forms;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.Common.Controls;
using Garlario.At.FileManagement;


namespace Garlario.At.XFluor.Device {
    //=================================================================
    [ System.Serializable ]
    public class SpecificationData : XFluorStripeData {
        #region Definitions
        //-------------------------------------------------------------
        public const string DefStripeKey = "idSpecification" ;
        public const string DefGroupKey = "grpGeneral" ;

        //-------------------------------------------------------------

        private string m_sPlate ;
        private string m_sPlateType ;
        private string m_sMeasurementType ;
        private string m_sMeasureMode ;

        #endregion
        //-------------------------------------------------------------

        #region properties
        public string Plate {
            get { return m_sPlate ; }
            set {
                // The undo handler is called before the value changes, so undo gets the previous
                // value. The change notification comes after, so listeners see the new value. The
                // other three setters follow the same order.
                UndoHandler() ;
                m_sPlate = value ;
                StripeChanged() ;
            }
        }
        public string PlateType {
            get { return m_sPlateType ; }
            set {
                UndoHandler() ;
                m_sPlateType = value ;
                StripeChanged() ;
            }
        }

        public string MeasurementType {
            get { return m_sMeasurementType ; }
            set {
                UndoHandler() ;
                m_sMeasurementType = value ;
                StripeChanged() ;
            }
        }

        public string MeasureMode {
            get { return m_sMeasureMode ; }
            set {
                UndoHandler() ;
                m_sMeasureMode = value ;
                StripeChanged() ;
            }
        }
        #endregion
        //-------------------------------------------------------------

        #region construction
        //-------------------------------------------------------------
        /// <summary>
        /// Initialize SpecificationData
        /// </summary>
        public SpecificationData() {

            StripeTitle = Resources.StripNameSpecification ;

            StripeKey = DefStripeKey ;
            StripeGroup = DefGroupKey ;
            StripeImage = Resources.iconSpecs.ToBitmap() ;
        }
        #endregion

        #region methods
        //-------------------------------------------------------------
        public override void CloneData( StripeData objReference ) {
            // The cast throws InvalidCastException if the reference is not a SpecificationData.
            // Copying goes through the properties, so each of the four fields records its own undo
            // step and change notification.
            SpecificationData objCloneXBData = (SpecificationData)objReference ;
            Plate = objCloneXBData.Plate ;
            PlateType = objCloneXBData.PlateType ;
            MeasurementType = objCloneXBData.MeasurementType ;
            MeasureMode = objCloneXBData.MeasureMode ;
        }

        /// <summary>
        /// Reacts only to the plate stripe, whatever the action. The plate name is stored without
        /// its extension, and a null plate name leaves Plate unchanged.
        /// </summary>
        protected override void StripeNotification( StripeAction eAction, StripeData objData ) {
            if( objData.StripeKey == "idPlate" ) {
                PlateData plateData = (PlateData)objData ;
                if( plateData.PlateName != null ) {
                    Plate = plateData.PlateName.FilenameWithoutExtension ;
                    // Plate is set through its property, so this records an undo step and raises a
                    // change notification before the data is updated.
                    this.UpdateData( ) ;
                }
            }
        }
        /// <summary>
        /// Supplies a string for the listbox in the device step detail area.
        /// </summary>
        public override List<StripeInfo> GetStripeInfo() {
            List<StripeInfo> arrlsInfo = new List<StripeInfo>() ;

            // 3 dots are requested to show editable fields
            string sValue = Resources.ThreeDots ;

            // no content leads to missing marker in listbox
            if( string.IsNullOrEmpty(sValue ) ) {
                sValue = Resources.MarkerEmpty ;
            }

            arrlsInfo.Add(
                new StripeInfo(Resources.Text,sValue)) ;
            return arrlsInfo ;
        }

        /// <summary>
        /// Creates new instrument stripe
        /// </summary>
        /// <returns>Stripe</returns>
        protected override StripesBar MakeNewStripe() {
            return new SpecificationStripe( ) ;
        }
        /// <summary>
        /// Minimum- and maximum indent limits to be applied by the step editor (in case of
        /// instrument steps, they can be derived from maximum number of path instruments)
        /// </summary>
        protected override void ValidateMinMaxIndent( ) {
            // Both limits are zero, so the step editor can never indent this stripe.
            this.MinIndent = 0 ;
            this.MaxIndent = 0 ; // this stripe can only be a parent
        }
        /// <summary>
        /// Verifies the stripe data. Each problem found is set as a
        /// stripe warning.
        /// </summary>
        protected override void ValidateStripe( ) {
            // Only the first stripe, at index zero, passes this check.
            if( this.StripeIndex > 0 ) {
                this.SetStripeError(
                    new StripeError(
                        StripesState.IsWarning,
                        Resources.ERR_SpecificationMustBeFirst ) ) ;
            }
            // All checks run independently, so a stripe can carry several warnings at once. They
            // are warnings, not errors, so an incomplete step is still kept. The plate name is not
            // checked.
            if( string.IsNullOrEmpty( m_sMeasurementType ) ) {
                this.SetStripeError(
                    new StripeError(
                        StripesState.IsWarning,
                        Resources.ERR_MeasurementTypeFieldEmpty) ) ;
            }
            if( string.IsNullOrEmpty(m_sPlateType) ) {
                this.SetStripeError(
                    new StripeError(
                        StripesState.IsWarning,
                        Resources.ERR_PlateTypeFieldEmpty) ) ;
            }
            if( string.IsNullOrEmpty(m_sMeasureMode) ) {
                this.SetStripeError(
                    new StripeError(
                        StripesState.IsWarning,
                        Resources.ERR_MeasurementModeFieldEmpty) ) ;
            }
        }
        //-------------------------------------------------------------
        #endregion
        //-------------------------------------------------------------

        #region file methods
        //---------------------------------------------------------
        public GarlarioSpecification GetFileSpecData() {
            GarlarioSpecification objData = new GarlarioSpecification() ;
            // Passes true when taking the next node ID for the saved specification.
            objData.ID = this.GetNextNodeID( true ) ;
            // Copies the raw fields, so null values are written out as null rather than replaced
            // by a default.
            objData.Plate = m_sPlate ;
            objData.PlateType = m_sPlateType ;
            objData.MeasurementType = m_sMeasurementType ;
            objData.MeasureMode = m_sMeasureMode ;
            return objData ;
        }
        //--------------------------------------------------------------
        protected override ObjectDescriptor GetFileData() {
            // this stripe does not belong to the XFluor proprietary file format
            return null ;
        }

        /// <summary>
        /// Writes the fields directly, bypassing the property setters, so loading a saved method
        /// records no undo step and raises no change notification. The cast assumes the node root
        /// is an GarlarioSpecification; any other root type throws InvalidCastException.
        /// </summary>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus ) {
            GarlarioSpecification spec = (GarlarioSpecification)objNode.Root ;
            m_sPlate = spec.Plate ;
            m_sPlateType = spec.PlateType ;
            m_sMeasurementType = spec.MeasurementType ;
            m_sMeasureMode = spec.MeasureMode ;                        
        }

        #endregion

    }
}
