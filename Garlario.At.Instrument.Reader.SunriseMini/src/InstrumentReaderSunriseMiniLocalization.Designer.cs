namespace Garlario.At.Instrument.Reader {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class InstrumentReaderSunriseMiniLocalization {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal InstrumentReaderSunriseMiniLocalization() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlario.At.Instrument.Reader.InstrumentReaderSunriseMiniLocalization", typeof(InstrumentReaderSunriseMiniLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ABS.
        /// </summary>
        internal static string ABS_MODE {
            get {
                return ResourceManager.GetString("ABS_MODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 0-9,Nn,+-..
        /// </summary>
        internal static string ALLOWED_CHARS {
            get {
                return ResourceManager.GetString("ALLOWED_CHARS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not all attenuators moved out of the beam.\nMove all attenuators out of the beam and try again..
        /// </summary>
        internal static string ATTENUATOR_MSG_BOX_TEXT {
            get {
                return ResourceManager.GetString("ATTENUATOR_MSG_BOX_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BANDWIDTH.
        /// </summary>
        internal static string BANDWIDTH {
            get {
                return ResourceManager.GetString("BANDWIDTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Backflush in progress.\nPlease wait a moment.
        /// </summary>
        internal static string BusyText_Backflush {
            get {
                return ResourceManager.GetString("BusyText_Backflush", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prime in progress.\nPlease wait a moment.
        /// </summary>
        internal static string BusyText_Prime {
            get {
                return ResourceManager.GetString("BusyText_Prime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wash in progress.\nPlease wait a moment.
        /// </summary>
        internal static string BusyText_Wash {
            get {
                return ResourceManager.GetString("BusyText_Wash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFF.
        /// </summary>
        internal static string BUTTON_OFF {
            get {
                return ResourceManager.GetString("BUTTON_OFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ON.
        /// </summary>
        internal static string BUTTON_ON {
            get {
                return ResourceManager.GetString("BUTTON_ON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save and close. It seems the instrument is already downloading another filter set. Please reconnect and try again..
        /// </summary>
        internal static string CANNOT_SAVE_CLOSE {
            get {
                return ResourceManager.GetString("CANNOT_SAVE_CLOSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Carrier is inserted.
        /// </summary>
        internal static string Caption_InjectorCarrierInserted {
            get {
                return ResourceManager.GetString("Caption_InjectorCarrierInserted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attention.
        /// </summary>
        internal static string Caption_UnableToGetCarrierPosition {
            get {
                return ResourceManager.GetString("Caption_UnableToGetCarrierPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allowed characters: [0-9].
        /// </summary>
        internal static string CHARS_TEXTBOX {
            get {
                return ResourceManager.GetString("CHARS_TEXTBOX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CONFIGURATION_ERROR.
        /// </summary>
        internal static string CONFIGURATION_ERROR {
            get {
                return ResourceManager.GetString("CONFIGURATION_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash counter.
        /// </summary>
        internal static string DOC_FLASH_COUNTER {
            get {
                return ResourceManager.GetString("DOC_FLASH_COUNTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to empty.
        /// </summary>
        internal static string EMPTY {
            get {
                return ResourceManager.GetString("EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A problem occurred while switching the Filter.\nPlease remove the plate.
        /// </summary>
        internal static string ERR_FILTER_SWITCH {
            get {
                return ResourceManager.GetString("ERR_FILTER_SWITCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not all attenuators moved INTO the beam!.
        /// </summary>
        internal static string ERR_INITIALIZATION {
            get {
                return ResourceManager.GetString("ERR_INITIALIZATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removal failed due to empty input stack.
        /// </summary>
        internal static string ERR_INPUT_STACK_EMPTY {
            get {
                return ResourceManager.GetString("ERR_INPUT_STACK_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not possible while input stack not empty!.
        /// </summary>
        internal static string ERR_INPUT_STACK_NOT_EMPTY {
            get {
                return ResourceManager.GetString("ERR_INPUT_STACK_NOT_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not possible because input stack position not meet. Insert the input stack properly..
        /// </summary>
        internal static string ERR_INPUT_STACK_NOT_IN_PLACE {
            get {
                return ResourceManager.GetString("ERR_INPUT_STACK_NOT_IN_PLACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instrument terminates due to an internal runtime error..
        /// </summary>
        internal static string ERR_INTERNAL_RUNTIME_ERROR {
            get {
                return ResourceManager.GetString("ERR_INTERNAL_RUNTIME_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid bandwidth or excitation wavelength!.
        /// </summary>
        internal static string ERR_INVALID_WAVELENGTH_OR_BANDWIDTH {
            get {
                return ResourceManager.GetString("ERR_INVALID_WAVELENGTH_OR_BANDWIDTH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement aborted due to an error..
        /// </summary>
        internal static string ERR_MEASUREMENTABORT_ERROR {
            get {
                return ResourceManager.GetString("ERR_MEASUREMENTABORT_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input or Output stack doesn&apos;t exist..
        /// </summary>
        internal static string ERR_MODULE_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("ERR_MODULE_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not possible while output stack not empty!.
        /// </summary>
        internal static string ERR_OUTPUT_STACK_NOT_EMPTY {
            get {
                return ResourceManager.GetString("ERR_OUTPUT_STACK_NOT_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not possible because output stack position not meet. Insert the output stack properly..
        /// </summary>
        internal static string ERR_OUTPUT_STACK_NOT_IN_PLACE {
            get {
                return ResourceManager.GetString("ERR_OUTPUT_STACK_NOT_IN_PLACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not able to determine plate height..
        /// </summary>
        internal static string ERR_PLATE_HEIGHT_NOT_SET {
            get {
                return ResourceManager.GetString("ERR_PLATE_HEIGHT_NOT_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Difference of plate &amp; plate with skirt height too small..
        /// </summary>
        internal static string ERR_PLATE_HEIGHTS_DIFFERENCE_TO_SMALL {
            get {
                return ResourceManager.GetString("ERR_PLATE_HEIGHTS_DIFFERENCE_TO_SMALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not able to determine some plate heights..
        /// </summary>
        internal static string ERR_PLATE_HEIGHTS_SKIRTSHEIGHTS_NOT_EQUAL {
            get {
                return ResourceManager.GetString("ERR_PLATE_HEIGHTS_SKIRTSHEIGHTS_NOT_EQUAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please remove plate first!.
        /// </summary>
        internal static string ERR_PLATE_ON_INSTRUMENT {
            get {
                return ResourceManager.GetString("ERR_PLATE_ON_INSTRUMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action not possible because plate position not meet. Place the plate properly..
        /// </summary>
        internal static string ERR_PLATE_POSITION_NOT_NO_PLATE {
            get {
                return ResourceManager.GetString("ERR_PLATE_POSITION_NOT_NO_PLATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not able to determine a plate skirt height..
        /// </summary>
        internal static string ERR_PLATE_SKIRT_HEIGHT_NOT_SET {
            get {
                return ResourceManager.GetString("ERR_PLATE_SKIRT_HEIGHT_NOT_SET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run preparation is not done yet..
        /// </summary>
        internal static string ERR_PREPARE_RUN_NOT_DONE {
            get {
                return ResourceManager.GetString("ERR_PREPARE_RUN_NOT_DONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stacker Error.
        /// </summary>
        internal static string ERR_STACKER_ERROR {
            get {
                return ResourceManager.GetString("ERR_STACKER_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal error Sunrise Driver, StPending timeout..
        /// </summary>
        internal static string ERR_TIMEOUT_DURING_WAIT_FOR_ST {
            get {
                return ResourceManager.GetString("ERR_TIMEOUT_DURING_WAIT_FOR_ST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Some carriers are not in a well defined position.
        ///Retract the carriers manually or let the instrument initialize.
        /// </summary>
        internal static string ERR_UnableToGetCarrierPosition {
            get {
                return ResourceManager.GetString("ERR_UnableToGetCarrierPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Received telegram has not the expected acknowledge.
        ///Instrument might be busy..
        /// </summary>
        internal static string ERR_WRONG_ANSWER {
            get {
                return ResourceManager.GetString("ERR_WRONG_ANSWER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please assign a valid number..
        /// </summary>
        internal static string ERR_WRONG_VALUE_TYPE {
            get {
                return ResourceManager.GetString("ERR_WRONG_VALUE_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error writing filter.
        ///Previous filter definition will be restored.
        ///Please reconnect instrument to read back new filter definition..
        /// </summary>
        internal static string ERROR_WRITING_FILTER {
            get {
                return ResourceManager.GetString("ERROR_WRITING_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        internal static string ExceptionBox_Caption {
            get {
                return ResourceManager.GetString("ExceptionBox_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string ExceptionBox_CloseButton {
            get {
                return ResourceManager.GetString("ExceptionBox_CloseButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FI/SCAN.
        /// </summary>
        internal static string FI_MODE {
            get {
                return ResourceManager.GetString("FI_MODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument changed and saved successfully..
        /// </summary>
        internal static string FILTER_CHANGED_SAVE {
            get {
                return ResourceManager.GetString("FILTER_CHANGED_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Definition.
        /// </summary>
        internal static string FILTER_DEFINITION {
            get {
                return ResourceManager.GetString("FILTER_DEFINITION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter have been changed.\nClose this dialog to save all changes permanent or reconnect the instrument to discard the changes..
        /// </summary>
        internal static string Filter_Status_Text_Changed {
            get {
                return ResourceManager.GetString("Filter_Status_Text_Changed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error. Reconnect instrument and try again..
        /// </summary>
        internal static string Filter_Status_Text_Error {
            get {
                return ResourceManager.GetString("Filter_Status_Text_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter are still the same. Do not change or save them if you don&apos;t want to change instrument..
        /// </summary>
        internal static string Filter_Status_Text_NoChange {
            get {
                return ResourceManager.GetString("Filter_Status_Text_NoChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument is updated..
        /// </summary>
        internal static string Filter_Status_Text_Saved {
            get {
                return ResourceManager.GetString("Filter_Status_Text_Saved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter switch has been successful. Instrument  is available again. Please reconnect  the instrument ..
        /// </summary>
        internal static string FILTER_SWITCH_DONE {
            get {
                return ResourceManager.GetString("FILTER_SWITCH_DONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please close the instrument cover before action can be performed..
        /// </summary>
        internal static string FILTER_SWITCHING_INFO {
            get {
                return ResourceManager.GetString("FILTER_SWITCHING_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 1.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER1 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 2.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER2 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 3.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER3 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 4.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER4 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 5.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER5 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter 6.
        /// </summary>
        internal static string FP_INFOTEXT_FILTER6 {
            get {
                return ResourceManager.GetString("FP_INFOTEXT_FILTER6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FP.
        /// </summary>
        internal static string FP_MODE {
            get {
                return ResourceManager.GetString("FP_MODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please insert the excitation filter slide for the measurement..
        /// </summary>
        internal static string INSERT_FILTERSLIDE_EM {
            get {
                return ResourceManager.GetString("INSERT_FILTERSLIDE_EM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please insert the emission filer slide for the measurement..
        /// </summary>
        internal static string INSERT_FILTERSLIDE_EX {
            get {
                return ResourceManager.GetString("INSERT_FILTERSLIDE_EX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mirror position: value out of range.
        /// </summary>
        internal static string MIRROR_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("MIRROR_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Must not be empty..
        /// </summary>
        internal static string MUST_NOT_BE_EMPTY {
            get {
                return ResourceManager.GetString("MUST_NOT_BE_EMPTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Out of range..
        /// </summary>
        internal static string OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("OUT_OF_RANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bootloader is already parked..
        /// </summary>
        internal static string Parking_AlreadyParked {
            get {
                return ResourceManager.GetString("Parking_AlreadyParked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please insert the instrument transport lock. Close the cover and fix the transport lock with two torx screws as described in the instrument manual..
        /// </summary>
        internal static string Parking_AttachTransportLock {
            get {
                return ResourceManager.GetString("Parking_AttachTransportLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parking Sunrise instrument.
        /// </summary>
        internal static string Parking_Caption {
            get {
                return ResourceManager.GetString("Parking_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Store secure plate.
        /// </summary>
        internal static string Parking_Caption_SecurePlate {
            get {
                return ResourceManager.GetString("Parking_Caption_SecurePlate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parking command failed..
        /// </summary>
        internal static string Parking_Failed {
            get {
                return ResourceManager.GetString("Parking_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instrument will be switched off. Please fasten the screws of the Input Stack and switch off the main power switch on the rear side..
        /// </summary>
        internal static string Parking_FastenScrews {
            get {
                return ResourceManager.GetString("Parking_FastenScrews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please store the secure plate in the output stack for better transportability. This plate is used to prevent unintended emergency stop of Sunrise instrument while it is unpowered / disconnected e.g. by an autofocus laser of a microscope, during transportation. It must be re-inserted only if the instrument is operational to ensure proper functionality. Press YES to continue with parking, NO to abort..
        /// </summary>
        internal static string Parking_Question1 {
            get {
                return ResourceManager.GetString("Parking_Question1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument is switched off. Please connect instrument and switch on instrument first to exit bootloader mode..
        /// </summary>
        internal static string Parking_Reconnect {
            get {
                return ResourceManager.GetString("Parking_Reconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parking successful. Instrument will be switched off..
        /// </summary>
        internal static string Parking_Successful {
            get {
                return ResourceManager.GetString("Parking_Successful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please switch off instrument..
        /// </summary>
        internal static string Parking_SwitchOff {
            get {
                return ResourceManager.GetString("Parking_SwitchOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reader interface implementation is NULL.
        /// </summary>
        internal static string READER_INTERFACE_NULL {
            get {
                return ResourceManager.GetString("READER_INTERFACE_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to value undefined, use range as set point.
        /// </summary>
        internal static string UNDEFINED_VALUE {
            get {
                return ResourceManager.GetString("UNDEFINED_VALUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown measurement mode..
        /// </summary>
        internal static string UNKNOWN_MEASMODE {
            get {
                return ResourceManager.GetString("UNKNOWN_MEASMODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call Garlario service.
        /// </summary>
        internal static string WARN_ServiceCounterReached_CallSupport {
            get {
                return ResourceManager.GetString("WARN_ServiceCounterReached_CallSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto flash count limit reached.
        /// </summary>
        internal static string WARN_ServiceCounterReached_FlashCounter {
            get {
                return ResourceManager.GetString("WARN_ServiceCounterReached_FlashCounter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On time limit reached.
        /// </summary>
        internal static string WARN_ServiceCounterReached_OnTime {
            get {
                return ResourceManager.GetString("WARN_ServiceCounterReached_OnTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A carrier is inserted inside the device. Please remove it, as the instrument might have changed it&apos;s position and therefore cannot initialize guarantying a save operation!.
        /// </summary>
        internal static string WARNING_InjectorCarrierInserted {
            get {
                return ResourceManager.GetString("WARNING_InjectorCarrierInserted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WAVELENGTH.
        /// </summary>
        internal static string WAVELENGTH {
            get {
                return ResourceManager.GetString("WAVELENGTH", resourceCulture);
            }
        }
    }
}
