namespace Garlario.At.Measurement.Server {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceValidationStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceValidationStrings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlario.At.Measurement.Server.ResourceValidationStrings", typeof(ResourceValidationStrings).Assembly);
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

        internal static string ValidationMessageChannelNotSupportedID {
            get {
                return ResourceManager.GetString("ValidationMessageChannelNotSupportedID", resourceCulture);
            }
        }

        internal static string ValidationMessageChannelNotSupportedText {
            get {
                return ResourceManager.GetString("ValidationMessageChannelNotSupportedText", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitCountToHighID {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitCountToHighID", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitCountToHighText {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitCountToHighText", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitTimeIsToSmallID {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitTimeIsToSmallID", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitTimeIsToSmallText {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitTimeIsToSmallText", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitTimeMissingID {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitTimeMissingID", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationRemaingWaitTimeMissingText {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationRemaingWaitTimeMissingText", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationTimeToSmallID {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationTimeToSmallID", resourceCulture);
            }
        }

        internal static string ValidationMessageIncubationTimeToSmallText {
            get {
                return ResourceManager.GetString("ValidationMessageIncubationTimeToSmallText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedDoesNotFitRangeID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedDoesNotFitRangeID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedDoesNotFitRangeText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedDoesNotFitRangeText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedToHighID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedToHighID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedToHighText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedToHighText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedToLowID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedToLowID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionSpeedToLowText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionSpeedToLowText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeDoesNotFitRangeID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeDoesNotFitRangeID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeDoesNotFitRangeText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeDoesNotFitRangeText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeToHighID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeToHighID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeToHighText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeToHighText", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeToLowID {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeToLowID", resourceCulture);
            }
        }

        internal static string ValidationMessageInjectionVolumeToLowText {
            get {
                return ResourceManager.GetString("ValidationMessageInjectionVolumeToLowText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoActionsFoundID {
            get {
                return ResourceManager.GetString("ValidationMessageNoActionsFoundID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoActionsFoundText {
            get {
                return ResourceManager.GetString("ValidationMessageNoActionsFoundText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoInjectionDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoInjectionDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoInjectionDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoInjectionDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoReaderDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoReaderDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoReaderDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoReaderDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingAmplitudeDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingAmplitudeDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingAmplitudeDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingAmplitudeDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingFrequencyDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingFrequencyDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingFrequencyDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingFrequencyDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingTimeDefinitionsLoadedID {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingTimeDefinitionsLoadedID", resourceCulture);
            }
        }

        internal static string ValidationMessageNoShakingTimeDefinitionsLoadedText {
            get {
                return ResourceManager.GetString("ValidationMessageNoShakingTimeDefinitionsLoadedText", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedDoesNotFitRangeID {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedDoesNotFitRangeID", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedDoesNotFitRangeText {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedDoesNotFitRangeText", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedToHighID {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedToHighID", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedToHighText {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedToHighText", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedToLowID {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedToLowID", resourceCulture);
            }
        }

        internal static string ValidationMessageRefillSpeedToLowText {
            get {
                return ResourceManager.GetString("ValidationMessageRefillSpeedToLowText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeCouldNotBeLoadedFromInstrumentID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeCouldNotBeLoadedFromInstrumentID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeCouldNotBeLoadedFromInstrumentText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeCouldNotBeLoadedFromInstrumentText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeNotSupportedForSelectedModeID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeNotSupportedForSelectedModeID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeNotSupportedForSelectedModeText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeNotSupportedForSelectedModeText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeNotSupportedID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeNotSupportedID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingAmplitudeNotSupportedText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingAmplitudeNotSupportedText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyCouldNotBeLoadedFromInstrumentID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyCouldNotBeLoadedFromInstrumentID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyCouldNotBeLoadedFromInstrumentText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyCouldNotBeLoadedFromInstrumentText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyNotSupportedForSelectedModeID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyNotSupportedForSelectedModeID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyNotSupportedForSelectedModeText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyNotSupportedForSelectedModeText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyNotSupportedID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyNotSupportedID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingFrequencyNotSupportedText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingFrequencyNotSupportedText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingModeCouldNotBeLoadedFromInstrumentID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingModeCouldNotBeLoadedFromInstrumentID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingModeCouldNotBeLoadedFromInstrumentText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingModeCouldNotBeLoadedFromInstrumentText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingModeNotSupportedID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingModeNotSupportedID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingModeNotSupportedText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingModeNotSupportedText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeCouldNotBeLoadedFromInstrumentID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeCouldNotBeLoadedFromInstrumentID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeCouldNotBeLoadedFromInstrumentText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeCouldNotBeLoadedFromInstrumentText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeNotSupportedForSelectedModeID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeNotSupportedForSelectedModeID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeNotSupportedForSelectedModeText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeNotSupportedForSelectedModeText", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeNotSupportedID {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeNotSupportedID", resourceCulture);
            }
        }

        internal static string ValidationMessageShakingTimeNotSupportedText {
            get {
                return ResourceManager.GetString("ValidationMessageShakingTimeNotSupportedText", resourceCulture);
            }
        }

        internal static string ValidationMessageUnknownActionID {
            get {
                return ResourceManager.GetString("ValidationMessageUnknownActionID", resourceCulture);
            }
        }

        internal static string ValidationMessageUnknownActionText {
            get {
                return ResourceManager.GetString("ValidationMessageUnknownActionText", resourceCulture);
            }
        }
    }
}
