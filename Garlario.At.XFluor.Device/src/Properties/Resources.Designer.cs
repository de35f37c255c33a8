namespace Garlario.At.XFluor.Device.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Garlario.At.XFluor.Device.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ACT_NqStripeNoBlank {
            get {
                return ResourceManager.GetString("ACT_NqStripeNoBlank", resourceCulture);
            }
        }

        internal static string ACT_PlateWithoutAction {
            get {
                return ResourceManager.GetString("ACT_PlateWithoutAction", resourceCulture);
            }
        }

        internal static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ArrowDown {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowDown", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap ArrowUp {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ArrowUp", resourceCulture)));
            }
        }

        internal static string Barcode {
            get {
                return ResourceManager.GetString("Barcode", resourceCulture);
            }
        }

        internal static string CommandAtCycle {
            get {
                return ResourceManager.GetString("CommandAtCycle", resourceCulture);
            }
        }

        internal static string DefLabelName {
            get {
                return ResourceManager.GetString("DefLabelName", resourceCulture);
            }
        }

        internal static string DeleteIgnored {
            get {
                return ResourceManager.GetString("DeleteIgnored", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteItem {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("DeleteItem", resourceCulture)));
            }
        }

        internal static string DilutionInMicroLiter {
            get {
                return ResourceManager.GetString("DilutionInMicroLiter", resourceCulture);
            }
        }

        internal static string DilutionSumInMicroLiter {
            get {
                return ResourceManager.GetString("DilutionSumInMicroLiter", resourceCulture);
            }
        }

        internal static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }

        internal static string ERR_DescriptionFieldIsEmpty {
            get {
                return ResourceManager.GetString("ERR_DescriptionFieldIsEmpty", resourceCulture);
            }
        }

        internal static string ERR_ExcelSheetFieldIsEmpty {
            get {
                return ResourceManager.GetString("ERR_ExcelSheetFieldIsEmpty", resourceCulture);
            }
        }

        internal static string ERR_FilterNotPartOfSlideName {
            get {
                return ResourceManager.GetString("ERR_FilterNotPartOfSlideName", resourceCulture);
            }
        }

        internal static string ERR_INTERVAL_GREATER_THAN_DURATION {
            get {
                return ResourceManager.GetString("ERR_INTERVAL_GREATER_THAN_DURATION", resourceCulture);
            }
        }

        internal static string ERR_InjectorNotPrimedA {
            get {
                return ResourceManager.GetString("ERR_InjectorNotPrimedA", resourceCulture);
            }
        }

        internal static string ERR_InjectorNotPrimedB {
            get {
                return ResourceManager.GetString("ERR_InjectorNotPrimedB", resourceCulture);
            }
        }

        internal static string ERR_InstrumentWavelengthTooLarge {
            get {
                return ResourceManager.GetString("ERR_InstrumentWavelengthTooLarge", resourceCulture);
            }
        }

        internal static string ERR_InstrumentWavelengthTooSmall {
            get {
                return ResourceManager.GetString("ERR_InstrumentWavelengthTooSmall", resourceCulture);
            }
        }

        internal static string ERR_InvalidFunction {
            get {
                return ResourceManager.GetString("ERR_InvalidFunction", resourceCulture);
            }
        }

        internal static string ERR_InvalidName {
            get {
                return ResourceManager.GetString("ERR_InvalidName", resourceCulture);
            }
        }

        internal static string ERR_InvalidTemperatureSettings {
            get {
                return ResourceManager.GetString("ERR_InvalidTemperatureSettings", resourceCulture);
            }
        }

        internal static string ERR_ItemAlreadyInList {
            get {
                return ResourceManager.GetString("ERR_ItemAlreadyInList", resourceCulture);
            }
        }

        internal static string ERR_ItemListIsEmpty {
            get {
                return ResourceManager.GetString("ERR_ItemListIsEmpty", resourceCulture);
            }
        }

        internal static string ERR_KineticCantBeNested {
            get {
                return ResourceManager.GetString("ERR_KineticCantBeNested", resourceCulture);
            }
        }

        internal static string ERR_KineticConditionWithoutActions {
            get {
                return ResourceManager.GetString("ERR_KineticConditionWithoutActions", resourceCulture);
            }
        }

        internal static string ERR_KineticConditionWithoutKinetic {
            get {
                return ResourceManager.GetString("ERR_KineticConditionWithoutKinetic", resourceCulture);
            }
        }

        internal static string ERR_KineticConditionWithoutPlate {
            get {
                return ResourceManager.GetString("ERR_KineticConditionWithoutPlate", resourceCulture);
            }
        }

        internal static string ERR_KineticOnlyOneAllowed {
            get {
                return ResourceManager.GetString("ERR_KineticOnlyOneAllowed", resourceCulture);
            }
        }

        internal static string ERR_KineticWithoutAction {
            get {
                return ResourceManager.GetString("ERR_KineticWithoutAction", resourceCulture);
            }
        }

        internal static string ERR_KineticWithoutPlate {
            get {
                return ResourceManager.GetString("ERR_KineticWithoutPlate", resourceCulture);
            }
        }

        internal static string ERR_MaskMinLargerMax {
            get {
                return ResourceManager.GetString("ERR_MaskMinLargerMax", resourceCulture);
            }
        }

        internal static string ERR_MaskTempTooLarge {
            get {
                return ResourceManager.GetString("ERR_MaskTempTooLarge", resourceCulture);
            }
        }

        internal static string ERR_MaskTempTooSmall {
            get {
                return ResourceManager.GetString("ERR_MaskTempTooSmall", resourceCulture);
            }
        }

        internal static string ERR_MaskValueNotValid {
            get {
                return ResourceManager.GetString("ERR_MaskValueNotValid", resourceCulture);
            }
        }

        internal static string ERR_MaskValueTooLarge {
            get {
                return ResourceManager.GetString("ERR_MaskValueTooLarge", resourceCulture);
            }
        }

        internal static string ERR_MaskValueTooSmall {
            get {
                return ResourceManager.GetString("ERR_MaskValueTooSmall", resourceCulture);
            }
        }

        internal static string ERR_MeasurementModeFieldEmpty {
            get {
                return ResourceManager.GetString("ERR_MeasurementModeFieldEmpty", resourceCulture);
            }
        }

        internal static string ERR_MeasurementTypeFieldEmpty {
            get {
                return ResourceManager.GetString("ERR_MeasurementTypeFieldEmpty", resourceCulture);
            }
        }

        internal static string ERR_MovePlateWithinKinetic {
            get {
                return ResourceManager.GetString("ERR_MovePlateWithinKinetic", resourceCulture);
            }
        }

        internal static string ERR_MovePlateWithoutPlate {
            get {
                return ResourceManager.GetString("ERR_MovePlateWithoutPlate", resourceCulture);
            }
        }

        internal static string ERR_MovementInWellNotAllowed {
            get {
                return ResourceManager.GetString("ERR_MovementInWellNotAllowed", resourceCulture);
            }
        }

        internal static string ERR_MultipleWellInKinetic {
            get {
                return ResourceManager.GetString("ERR_MultipleWellInKinetic", resourceCulture);
            }
        }

        internal static string ERR_NoPlate {
            get {
                return ResourceManager.GetString("ERR_NoPlate", resourceCulture);
            }
        }

        internal static string ERR_NoWellsSelected {
            get {
                return ResourceManager.GetString("ERR_NoWellsSelected", resourceCulture);
            }
        }

        internal static string ERR_Nq1Well {
            get {
                return ResourceManager.GetString("ERR_Nq1Well", resourceCulture);
            }
        }

        internal static string ERR_Nq2Wells {
            get {
                return ResourceManager.GetString("ERR_Nq2Wells", resourceCulture);
            }
        }

        internal static string ERR_NqFilterMissing {
            get {
                return ResourceManager.GetString("ERR_NqFilterMissing", resourceCulture);
            }
        }

        internal static string ERR_NqStripeFilterMissing4 {
            get {
                return ResourceManager.GetString("ERR_NqStripeFilterMissing4", resourceCulture);
            }
        }

        internal static string ERR_NqStripeFilterMissingRef {
            get {
                return ResourceManager.GetString("ERR_NqStripeFilterMissingRef", resourceCulture);
            }
        }

        internal static string ERR_NqStripeXlsTemplate {
            get {
                return ResourceManager.GetString("ERR_NqStripeXlsTemplate", resourceCulture);
            }
        }

        internal static string ERR_OneOrMoreEmptyFields {
            get {
                return ResourceManager.GetString("ERR_OneOrMoreEmptyFields", resourceCulture);
            }
        }

        internal static string ERR_OnlyOneRemainingAllowed {
            get {
                return ResourceManager.GetString("ERR_OnlyOneRemainingAllowed", resourceCulture);
            }
        }

        internal static string ERR_PartOfPlateEmpty {
            get {
                return ResourceManager.GetString("ERR_PartOfPlateEmpty", resourceCulture);
            }
        }

        internal static string ERR_PartOfPlateWithoutPlate {
            get {
                return ResourceManager.GetString("ERR_PartOfPlateWithoutPlate", resourceCulture);
            }
        }

        internal static string ERR_PlateAlreadyDefined {
            get {
                return ResourceManager.GetString("ERR_PlateAlreadyDefined", resourceCulture);
            }
        }

        internal static string ERR_PlateMovedOut {
            get {
                return ResourceManager.GetString("ERR_PlateMovedOut", resourceCulture);
            }
        }

        internal static string ERR_PlateNotInstalled {
            get {
                return ResourceManager.GetString("ERR_PlateNotInstalled", resourceCulture);
            }
        }

        internal static string ERR_PlateTypeFieldEmpty {
            get {
                return ResourceManager.GetString("ERR_PlateTypeFieldEmpty", resourceCulture);
            }
        }

        internal static string ERR_RangeNotPartOfPlate {
            get {
                return ResourceManager.GetString("ERR_RangeNotPartOfPlate", resourceCulture);
            }
        }

        internal static string ERR_RangesAreNotAllowedToOverlap {
            get {
                return ResourceManager.GetString("ERR_RangesAreNotAllowedToOverlap", resourceCulture);
            }
        }

        internal static string ERR_RangesOverlap {
            get {
                return ResourceManager.GetString("ERR_RangesOverlap", resourceCulture);
            }
        }

        internal static string ERR_RatioKineticWithoutMeasurement {
            get {
                return ResourceManager.GetString("ERR_RatioKineticWithoutMeasurement", resourceCulture);
            }
        }

        internal static string ERR_ReallyDeleteItem {
            get {
                return ResourceManager.GetString("ERR_ReallyDeleteItem", resourceCulture);
            }
        }

        internal static string ERR_RefillVolumeOverInjectVolume {
            get {
                return ResourceManager.GetString("ERR_RefillVolumeOverInjectVolume", resourceCulture);
            }
        }

        internal static string ERR_SelectCondition {
            get {
                return ResourceManager.GetString("ERR_SelectCondition", resourceCulture);
            }
        }

        internal static string ERR_SelectPlate {
            get {
                return ResourceManager.GetString("ERR_SelectPlate", resourceCulture);
            }
        }

        internal static string ERR_SelectRangeFor {
            get {
                return ResourceManager.GetString("ERR_SelectRangeFor", resourceCulture);
            }
        }

        internal static string ERR_ShakingWitoutPlate {
            get {
                return ResourceManager.GetString("ERR_ShakingWitoutPlate", resourceCulture);
            }
        }

        internal static string ERR_SpecItemWithoutSpec {
            get {
                return ResourceManager.GetString("ERR_SpecItemWithoutSpec", resourceCulture);
            }
        }

        internal static string ERR_SpecificationMustBeFirst {
            get {
                return ResourceManager.GetString("ERR_SpecificationMustBeFirst", resourceCulture);
            }
        }

        internal static string ERR_StackerAfterPlate {
            get {
                return ResourceManager.GetString("ERR_StackerAfterPlate", resourceCulture);
            }
        }

        internal static string ERR_StackerAlreadyDefinied {
            get {
                return ResourceManager.GetString("ERR_StackerAlreadyDefinied", resourceCulture);
            }
        }

        internal static string ERR_StackerWithoutAction {
            get {
                return ResourceManager.GetString("ERR_StackerWithoutAction", resourceCulture);
            }
        }

        internal static string ERR_TemperatureInKinetic {
            get {
                return ResourceManager.GetString("ERR_TemperatureInKinetic", resourceCulture);
            }
        }

        internal static string ERR_TooManyShakingOptions {
            get {
                return ResourceManager.GetString("ERR_TooManyShakingOptions", resourceCulture);
            }
        }

        internal static string ERR_TooManyWaitTimeAction {
            get {
                return ResourceManager.GetString("ERR_TooManyWaitTimeAction", resourceCulture);
            }
        }

        internal static string ERR_UnableToGetTempRange {
            get {
                return ResourceManager.GetString("ERR_UnableToGetTempRange", resourceCulture);
            }
        }

        internal static string ERR_UnknownItemIsIgnored {
            get {
                return ResourceManager.GetString("ERR_UnknownItemIsIgnored", resourceCulture);
            }
        }

        internal static string ERR_WaitTemperatureInKinetic {
            get {
                return ResourceManager.GetString("ERR_WaitTemperatureInKinetic", resourceCulture);
            }
        }

        internal static string ERR_WaitTemperatureMinLargerMax {
            get {
                return ResourceManager.GetString("ERR_WaitTemperatureMinLargerMax", resourceCulture);
            }
        }

        internal static string ERR_WavelengthOutOfRange {
            get {
                return ResourceManager.GetString("ERR_WavelengthOutOfRange", resourceCulture);
            }
        }

        internal static string ERR_WellNestedNotSupported {
            get {
                return ResourceManager.GetString("ERR_WellNestedNotSupported", resourceCulture);
            }
        }

        internal static string ERR_WellWithoutAction {
            get {
                return ResourceManager.GetString("ERR_WellWithoutAction", resourceCulture);
            }
        }

        internal static string ERR_WellWithoutPlate {
            get {
                return ResourceManager.GetString("ERR_WellWithoutPlate", resourceCulture);
            }
        }

        internal static string ERR_WellWithoutRatioMeasurement {
            get {
                return ResourceManager.GetString("ERR_WellWithoutRatioMeasurement", resourceCulture);
            }
        }

        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string GroupNameActions {
            get {
                return ResourceManager.GetString("GroupNameActions", resourceCulture);
            }
        }

        internal static string GroupNameGeneral {
            get {
                return ResourceManager.GetString("GroupNameGeneral", resourceCulture);
            }
        }

        internal static string GroupNameKinetic {
            get {
                return ResourceManager.GetString("GroupNameKinetic", resourceCulture);
            }
        }

        internal static string GroupNameLabWare {
            get {
                return ResourceManager.GetString("GroupNameLabWare", resourceCulture);
            }
        }

        internal static string GroupNameMeasurements {
            get {
                return ResourceManager.GetString("GroupNameMeasurements", resourceCulture);
            }
        }

        internal static string GroupNameNanoQuant {
            get {
                return ResourceManager.GetString("GroupNameNanoQuant", resourceCulture);
            }
        }

        internal static string Heating {
            get {
                return ResourceManager.GetString("Heating", resourceCulture);
            }
        }

        internal static string IgnoreWaitForLastCycle {
            get {
                return ResourceManager.GetString("IgnoreWaitForLastCycle", resourceCulture);
            }
        }

        internal static string InjectRefill {
            get {
                return ResourceManager.GetString("InjectRefill", resourceCulture);
            }
        }

        internal static string InjectStandard {
            get {
                return ResourceManager.GetString("InjectStandard", resourceCulture);
            }
        }

        internal static string InjectorA {
            get {
                return ResourceManager.GetString("InjectorA", resourceCulture);
            }
        }

        internal static string InjectorB {
            get {
                return ResourceManager.GetString("InjectorB", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap InsertItem {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("InsertItem", resourceCulture)));
            }
        }

        internal static string InsertionIgnored {
            get {
                return ResourceManager.GetString("InsertionIgnored", resourceCulture);
            }
        }

        internal static string KineticDuration {
            get {
                return ResourceManager.GetString("KineticDuration", resourceCulture);
            }
        }

        internal static string KineticInterval {
            get {
                return ResourceManager.GetString("KineticInterval", resourceCulture);
            }
        }

        internal static string MarkerEmpty {
            get {
                return ResourceManager.GetString("MarkerEmpty", resourceCulture);
            }
        }

        internal static string MarkerUnknown {
            get {
                return ResourceManager.GetString("MarkerUnknown", resourceCulture);
            }
        }

        internal static string MarkerWithCover {
            get {
                return ResourceManager.GetString("MarkerWithCover", resourceCulture);
            }
        }

        internal static string MaskCycle {
            get {
                return ResourceManager.GetString("MaskCycle", resourceCulture);
            }
        }

        internal static string MaskCycles {
            get {
                return ResourceManager.GetString("MaskCycles", resourceCulture);
            }
        }

        internal static string MaskInvalidValue {
            get {
                return ResourceManager.GetString("MaskInvalidValue", resourceCulture);
            }
        }

        internal static string MaskKineticConditionHandling {
            get {
                return ResourceManager.GetString("MaskKineticConditionHandling", resourceCulture);
            }
        }

        internal static string MaskKineticDuration {
            get {
                return ResourceManager.GetString("MaskKineticDuration", resourceCulture);
            }
        }

        internal static string MaskShakingInfo {
            get {
                return ResourceManager.GetString("MaskShakingInfo", resourceCulture);
            }
        }

        internal static string MaskWavelengthBandwidth {
            get {
                return ResourceManager.GetString("MaskWavelengthBandwidth", resourceCulture);
            }
        }

        internal static string MoveIn {
            get {
                return ResourceManager.GetString("MoveIn", resourceCulture);
            }
        }

        internal static string MoveOut {
            get {
                return ResourceManager.GetString("MoveOut", resourceCulture);
            }
        }

        internal static string MovePlateIn {
            get {
                return ResourceManager.GetString("MovePlateIn", resourceCulture);
            }
        }

        internal static string MovePlateOut {
            get {
                return ResourceManager.GetString("MovePlateOut", resourceCulture);
            }
        }

        internal static string MovePlateUnknown {
            get {
                return ResourceManager.GetString("MovePlateUnknown", resourceCulture);
            }
        }

        internal static string MsgBoxCaptionInfo {
            get {
                return ResourceManager.GetString("MsgBoxCaptionInfo", resourceCulture);
            }
        }

        internal static string MsgBoxCaptionWarning {
            get {
                return ResourceManager.GetString("MsgBoxCaptionWarning", resourceCulture);
            }
        }

        internal static string MultipleReadsCircle {
            get {
                return ResourceManager.GetString("MultipleReadsCircle", resourceCulture);
            }
        }

        internal static string MultipleReadsCircleFilled {
            get {
                return ResourceManager.GetString("MultipleReadsCircleFilled", resourceCulture);
            }
        }

        internal static string MultipleReadsLineX {
            get {
                return ResourceManager.GetString("MultipleReadsLineX", resourceCulture);
            }
        }

        internal static string MultipleReadsLineXY {
            get {
                return ResourceManager.GetString("MultipleReadsLineXY", resourceCulture);
            }
        }

        internal static string MultipleReadsLineY {
            get {
                return ResourceManager.GetString("MultipleReadsLineY", resourceCulture);
            }
        }

        internal static string MultipleReadsSingle {
            get {
                return ResourceManager.GetString("MultipleReadsSingle", resourceCulture);
            }
        }

        internal static string MultipleReadsSquare {
            get {
                return ResourceManager.GetString("MultipleReadsSquare", resourceCulture);
            }
        }

        internal static string MultipleReadsSquareFilled {
            get {
                return ResourceManager.GetString("MultipleReadsSquareFilled", resourceCulture);
            }
        }

        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        internal static string NqButtonBlankingDo {
            get {
                return ResourceManager.GetString("NqButtonBlankingDo", resourceCulture);
            }
        }

        internal static string NqButtonBlankingRepeat {
            get {
                return ResourceManager.GetString("NqButtonBlankingRepeat", resourceCulture);
            }
        }

        internal static string NqConfEditCorrFact {
            get {
                return ResourceManager.GetString("NqConfEditCorrFact", resourceCulture);
            }
        }

        internal static string NqConfEditHeadRatio {
            get {
                return ResourceManager.GetString("NqConfEditHeadRatio", resourceCulture);
            }
        }

        internal static string NqConfEditHeadWavelength {
            get {
                return ResourceManager.GetString("NqConfEditHeadWavelength", resourceCulture);
            }
        }

        internal static string NqConfEditName {
            get {
                return ResourceManager.GetString("NqConfEditName", resourceCulture);
            }
        }

        internal static string NqConfEditTitleSamples {
            get {
                return ResourceManager.GetString("NqConfEditTitleSamples", resourceCulture);
            }
        }

        internal static string NqEditOther {
            get {
                return ResourceManager.GetString("NqEditOther", resourceCulture);
            }
        }

        internal static string NqFilterNameNone {
            get {
                return ResourceManager.GetString("NqFilterNameNone", resourceCulture);
            }
        }

        internal static string NqGrpBxCptBlanking {
            get {
                return ResourceManager.GetString("NqGrpBxCptBlanking", resourceCulture);
            }
        }

        internal static string NqGrpBxCptPartOfPlate {
            get {
                return ResourceManager.GetString("NqGrpBxCptPartOfPlate", resourceCulture);
            }
        }

        internal static string NqGrpBxMono {
            get {
                return ResourceManager.GetString("NqGrpBxMono", resourceCulture);
            }
        }

        internal static string NqMsgBxConfAddedInfo {
            get {
                return ResourceManager.GetString("NqMsgBxConfAddedInfo", resourceCulture);
            }
        }

        internal static string NqMsgBxConfMergeInfo {
            get {
                return ResourceManager.GetString("NqMsgBxConfMergeInfo", resourceCulture);
            }
        }

        internal static string NqMsgBxDiscardBlanksCaption {
            get {
                return ResourceManager.GetString("NqMsgBxDiscardBlanksCaption", resourceCulture);
            }
        }

        internal static string NqMsgBxDiscardBlanksText {
            get {
                return ResourceManager.GetString("NqMsgBxDiscardBlanksText", resourceCulture);
            }
        }

        internal static string NqValueAbs1 {
            get {
                return ResourceManager.GetString("NqValueAbs1", resourceCulture);
            }
        }

        internal static string NqValueAbs2 {
            get {
                return ResourceManager.GetString("NqValueAbs2", resourceCulture);
            }
        }

        internal static string NqValueDye1 {
            get {
                return ResourceManager.GetString("NqValueDye1", resourceCulture);
            }
        }

        internal static string NqValueDye2 {
            get {
                return ResourceManager.GetString("NqValueDye2", resourceCulture);
            }
        }

        internal static string NumberOfCycles {
            get {
                return ResourceManager.GetString("NumberOfCycles", resourceCulture);
            }
        }

        internal static string PlateDescription {
            get {
                return ResourceManager.GetString("PlateDescription", resourceCulture);
            }
        }

        internal static string PlateWithCover {
            get {
                return ResourceManager.GetString("PlateWithCover", resourceCulture);
            }
        }

        internal static string Range {
            get {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }

        internal static string RefillMode {
            get {
                return ResourceManager.GetString("RefillMode", resourceCulture);
            }
        }

        internal static string RefillSpeed {
            get {
                return ResourceManager.GetString("RefillSpeed", resourceCulture);
            }
        }

        internal static string RefillVolume {
            get {
                return ResourceManager.GetString("RefillVolume", resourceCulture);
            }
        }

        internal static string ShakingAmplitude {
            get {
                return ResourceManager.GetString("ShakingAmplitude", resourceCulture);
            }
        }

        internal static string ShakingDuration {
            get {
                return ResourceManager.GetString("ShakingDuration", resourceCulture);
            }
        }

        internal static string ShakingFrequency {
            get {
                return ResourceManager.GetString("ShakingFrequency", resourceCulture);
            }
        }

        internal static string ShakingMode {
            get {
                return ResourceManager.GetString("ShakingMode", resourceCulture);
            }
        }

        internal static string ShakingModeLinear {
            get {
                return ResourceManager.GetString("ShakingModeLinear", resourceCulture);
            }
        }

        internal static string ShakingModeOrbital {
            get {
                return ResourceManager.GetString("ShakingModeOrbital", resourceCulture);
            }
        }

        internal static string ShakingTime {
            get {
                return ResourceManager.GetString("ShakingTime", resourceCulture);
            }
        }

        internal static string SpecItemInfo {
            get {
                return ResourceManager.GetString("SpecItemInfo", resourceCulture);
            }
        }

        internal static string SpecificationInfo {
            get {
                return ResourceManager.GetString("SpecificationInfo", resourceCulture);
            }
        }

        internal static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }

        internal static string Steps {
            get {
                return ResourceManager.GetString("Steps", resourceCulture);
            }
        }

        internal static string StripNameComment {
            get {
                return ResourceManager.GetString("StripNameComment", resourceCulture);
            }
        }

        internal static string StripNameDispense {
            get {
                return ResourceManager.GetString("StripNameDispense", resourceCulture);
            }
        }

        internal static string StripNameIncubation {
            get {
                return ResourceManager.GetString("StripNameIncubation", resourceCulture);
            }
        }

        internal static string StripNameInjection {
            get {
                return ResourceManager.GetString("StripNameInjection", resourceCulture);
            }
        }

        internal static string StripNameKineticCondition {
            get {
                return ResourceManager.GetString("StripNameKineticCondition", resourceCulture);
            }
        }

        internal static string StripNameKineticCycle {
            get {
                return ResourceManager.GetString("StripNameKineticCycle", resourceCulture);
            }
        }

        internal static string StripNameMovePlate {
            get {
                return ResourceManager.GetString("StripNameMovePlate", resourceCulture);
            }
        }

        internal static string StripNameNQLabeling {
            get {
                return ResourceManager.GetString("StripNameNQLabeling", resourceCulture);
            }
        }

        internal static string StripNameNQQuantify {
            get {
                return ResourceManager.GetString("StripNameNQQuantify", resourceCulture);
            }
        }

        internal static string StripNamePartOfPlate {
            get {
                return ResourceManager.GetString("StripNamePartOfPlate", resourceCulture);
            }
        }

        internal static string StripNamePlate {
            get {
                return ResourceManager.GetString("StripNamePlate", resourceCulture);
            }
        }

        internal static string StripNameRemainingWaitTime {
            get {
                return ResourceManager.GetString("StripNameRemainingWaitTime", resourceCulture);
            }
        }

        internal static string StripNameShaking {
            get {
                return ResourceManager.GetString("StripNameShaking", resourceCulture);
            }
        }

        internal static string StripNameSpecification {
            get {
                return ResourceManager.GetString("StripNameSpecification", resourceCulture);
            }
        }

        internal static string StripNameSpecificationItem {
            get {
                return ResourceManager.GetString("StripNameSpecificationItem", resourceCulture);
            }
        }

        internal static string StripNameStacker {
            get {
                return ResourceManager.GetString("StripNameStacker", resourceCulture);
            }
        }

        internal static string StripNameTemperature {
            get {
                return ResourceManager.GetString("StripNameTemperature", resourceCulture);
            }
        }

        internal static string StripNameUserRequest {
            get {
                return ResourceManager.GetString("StripNameUserRequest", resourceCulture);
            }
        }

        internal static string StripNameWaitForTemperature {
            get {
                return ResourceManager.GetString("StripNameWaitForTemperature", resourceCulture);
            }
        }

        internal static string StripNameWaitTimer {
            get {
                return ResourceManager.GetString("StripNameWaitTimer", resourceCulture);
            }
        }

        internal static string StripNameWell {
            get {
                return ResourceManager.GetString("StripNameWell", resourceCulture);
            }
        }

        internal static string StripeInfo_KineticCondition {
            get {
                return ResourceManager.GetString("StripeInfo_KineticCondition", resourceCulture);
            }
        }

        internal static string Temperature {
            get {
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }

        internal static string TemperatureMax {
            get {
                return ResourceManager.GetString("TemperatureMax", resourceCulture);
            }
        }

        internal static string TemperatureMin {
            get {
                return ResourceManager.GetString("TemperatureMin", resourceCulture);
            }
        }

        internal static string TemperatureMode {
            get {
                return ResourceManager.GetString("TemperatureMode", resourceCulture);
            }
        }

        internal static string TemperatureOff {
            get {
                return ResourceManager.GetString("TemperatureOff", resourceCulture);
            }
        }

        internal static string TemperatureOn {
            get {
                return ResourceManager.GetString("TemperatureOn", resourceCulture);
            }
        }

        internal static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }

        internal static string ThreeDots {
            get {
                return ResourceManager.GetString("ThreeDots", resourceCulture);
            }
        }

        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }

        internal static string Unit_Celisus {
            get {
                return ResourceManager.GetString("Unit_Celisus", resourceCulture);
            }
        }

        internal static string Unit_mm {
            get {
                return ResourceManager.GetString("Unit_mm", resourceCulture);
            }
        }

        internal static string Unit_ms {
            get {
                return ResourceManager.GetString("Unit_ms", resourceCulture);
            }
        }

        internal static string Unit_nm {
            get {
                return ResourceManager.GetString("Unit_nm", resourceCulture);
            }
        }

        internal static string Unit_rpm {
            get {
                return ResourceManager.GetString("Unit_rpm", resourceCulture);
            }
        }

        internal static string Unit_sec {
            get {
                return ResourceManager.GetString("Unit_sec", resourceCulture);
            }
        }

        internal static string Unit_ul {
            get {
                return ResourceManager.GetString("Unit_ul", resourceCulture);
            }
        }

        internal static string Unit_ul_sec {
            get {
                return ResourceManager.GetString("Unit_ul_sec", resourceCulture);
            }
        }

        internal static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }

        internal static string WNG_InjectionExceedsMaxPossibleVol {
            get {
                return ResourceManager.GetString("WNG_InjectionExceedsMaxPossibleVol", resourceCulture);
            }
        }

        internal static string WNG_InjectionExceedsMaxRefillVol {
            get {
                return ResourceManager.GetString("WNG_InjectionExceedsMaxRefillVol", resourceCulture);
            }
        }

        internal static string WNG_InjectionWithKineticDurationWoCondition {
            get {
                return ResourceManager.GetString("WNG_InjectionWithKineticDurationWoCondition", resourceCulture);
            }
        }

        internal static string WNG_NanoQantPlate {
            get {
                return ResourceManager.GetString("WNG_NanoQantPlate", resourceCulture);
            }
        }

        internal static string WNG_NqNoConfig {
            get {
                return ResourceManager.GetString("WNG_NqNoConfig", resourceCulture);
            }
        }

        internal static string WNG_NqNoSampleConfig {
            get {
                return ResourceManager.GetString("WNG_NqNoSampleConfig", resourceCulture);
            }
        }

        internal static string WaitForInjection {
            get {
                return ResourceManager.GetString("WaitForInjection", resourceCulture);
            }
        }

        internal static string WaitTime {
            get {
                return ResourceManager.GetString("WaitTime", resourceCulture);
            }
        }

        internal static string Wavelength {
            get {
                return ResourceManager.GetString("Wavelength", resourceCulture);
            }
        }

        internal static string WavelengthFrom {
            get {
                return ResourceManager.GetString("WavelengthFrom", resourceCulture);
            }
        }

        internal static string WavelengthTo {
            get {
                return ResourceManager.GetString("WavelengthTo", resourceCulture);
            }
        }

        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        internal static System.Drawing.Icon iconNanoQuantLabeling {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconNanoQuantLabeling", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconNanoQuantQuantify {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconNanoQuantQuantify", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconSpecs {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconSpecs", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconSpecsItem {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconSpecsItem", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeComment {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeComment", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeFillPlateRange {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeFillPlateRange", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeInjection {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeInjection", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeKineticCondition {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeKineticCondition", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeKineticCycle {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeKineticCycle", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeLuminecenceDualColor {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeLuminecenceDualColor", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeMovePlate {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeMovePlate", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripePlate {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripePlate", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeRange {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeRange", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeShaking {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeShaking", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeStacker {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeStacker", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeTemperature {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeTemperature", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeUserRequest {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeUserRequest", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeWaitTemperature {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeWaitTemperature", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeWaitTimer {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeWaitTimer", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon iconStripeWell {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("iconStripeWell", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon pfeil_links {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("pfeil_links", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon pfeil_oben {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("pfeil_oben", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon pfeil_rechts {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("pfeil_rechts", resourceCulture)));
            }
        }

        internal static System.Drawing.Icon pfeil_unten {
            get {
                return ((System.Drawing.Icon)(ResourceManager.GetObject("pfeil_unten", resourceCulture)));
            }
        }
    }
}
