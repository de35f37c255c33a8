namespace Garlario.At.XFluor.Device {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceStrParameters
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ResourceStrParameters()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlario.At.XFluor.Device.ResourceStrParameters", typeof(ResourceStrParameters).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bandwidth.
        /// </summary>
        internal static string ParameterAbsorbanceScanBandwidth
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanBandwidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceScanBandwidthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanBandwidthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of measurements.
        /// </summary>
        internal static string ParameterAbsorbanceScanNumberOfMeasurements
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanNumberOfMeasurements", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of reads.
        /// </summary>
        internal static string ParameterAbsorbanceScanNumberOfReads
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanNumberOfReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Step size.
        /// </summary>
        internal static string ParameterAbsorbanceScanStepSize
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanStepSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceScanStepSizeUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanStepSizeUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time between reads.
        /// </summary>
        internal static string ParameterAbsorbanceScanTimeBetweenReads
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanTimeBetweenReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterAbsorbanceScanTimeBetweenReadsUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanTimeBetweenReadsUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start wavelength.
        /// </summary>
        internal static string ParameterAbsorbanceScanWavelengthFrom
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanWavelengthFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceScanWavelengthFromUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanWavelengthFromUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End wavelength.
        /// </summary>
        internal static string ParameterAbsorbanceScanWavelengthTo
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanWavelengthTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceScanWavelengthToUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceScanWavelengthToUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bandwidth.
        /// </summary>
        internal static string ParameterAbsorbanceSingleBandwidth
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleBandwidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceSingleBandwidthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleBandwidthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Measurement wavelength.
        /// </summary>
        internal static string ParameterAbsorbanceSingleMeasurementWavelength
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleMeasurementWavelength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceSingleMeasurementWavelengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleMeasurementWavelengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of reads.
        /// </summary>
        internal static string ParameterAbsorbanceSingleNumberOfReads
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleNumberOfReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reference wavelength.
        /// </summary>
        internal static string ParameterAbsorbanceSingleReferenceWavelength
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleReferenceWavelength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterAbsorbanceSingleReferenceWavelengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleReferenceWavelengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time between reads.
        /// </summary>
        internal static string ParameterAbsorbanceSingleTimeBetweenReads
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleTimeBetweenReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterAbsorbanceSingleTimeBetweenReadsUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterAbsorbanceSingleTimeBetweenReadsUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 3D-Scan.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScan3DScan
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScan3DScan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Emission scan range from.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanEmissionFromWaveLength
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanEmissionFromWaveLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Emission wavelength scan.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanEmissionScan
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanEmissionScan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offset.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanEmissionScanOffset
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanEmissionScanOffset", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanEmissionScanOffsetUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanEmissionScanOffsetUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanEmissionWaveLengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanEmissionWaveLengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Excitation scan range from.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanExcitationFromWaveLength
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanExcitationFromWaveLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Excitation wavelength scan.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanExcitationScan
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanExcitationScan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanExcitationWaveLengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanExcitationWaveLengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Synchronous Scan.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanSyncScan
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanSyncScan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt;&lt; - &gt;&gt;.
        /// </summary>
        internal static string ParameterFluorescenceIntensityScanWaveLengthSeperator
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescenceIntensityScanWaveLengthSeperator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Emission wavelength.
        /// </summary>
        internal static string ParameterFluorescencePolarisationEmissionWavelength
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationEmissionWavelength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterFluorescencePolarisationEmissionWavelengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationEmissionWavelengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Excitation wavelength.
        /// </summary>
        internal static string ParameterFluorescencePolarisationExcitationWavelength
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationExcitationWavelength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to nm.
        /// </summary>
        internal static string ParameterFluorescencePolarisationExcitationWavelengthUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationExcitationWavelengthUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter switch mode.
        /// </summary>
        internal static string ParameterFluorescencePolarisationFilterSwitchMode
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationFilterSwitchMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Per plate.
        /// </summary>
        internal static string ParameterFluorescencePolarisationFilterSwitchModePerPlate
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationFilterSwitchModePerPlate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Per well.
        /// </summary>
        internal static string ParameterFluorescencePolarisationFilterSwitchModePerWell
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationFilterSwitchModePerWell", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gain mode.
        /// </summary>
        internal static string ParameterFluorescencePolarisationGainMode
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationGainMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Calculated from well.
        /// </summary>
        internal static string ParameterFluorescencePolarisationGainModeCalculatedFromWell
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationGainModeCalculatedFromWell", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extended dynamic range.
        /// </summary>
        internal static string ParameterFluorescencePolarisationGainModeExtendedDynamicRange
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationGainModeExtendedDynamicRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manual.
        /// </summary>
        internal static string ParameterFluorescencePolarisationGainModeManual
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationGainModeManual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Optimal.
        /// </summary>
        internal static string ParameterFluorescencePolarisationGainModeOptimal
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationGainModeOptimal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number of reads.
        /// </summary>
        internal static string ParameterFluorescencePolarisationNumberOfReads
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationNumberOfReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time between read.
        /// </summary>
        internal static string ParameterFluorescencePolarisationTimeBetweenReads
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationTimeBetweenReads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterFluorescencePolarisationTimeBetweenReadsUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterFluorescencePolarisationTimeBetweenReadsUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gain from wells.
        /// </summary>
        internal static string ParameterGainFromWellParameter
        {
            get
            {
                return ResourceManager.GetString("ParameterGainFromWellParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Gain from well.
        /// </summary>
        internal static string ParameterGainFromWellStandard
        {
            get
            {
                return ResourceManager.GetString("ParameterGainFromWellStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manual gain extended range.
        /// </summary>
        internal static string ParameterGainManualExtended
        {
            get
            {
                return ResourceManager.GetString("ParameterGainManualExtended", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manual gain.
        /// </summary>
        internal static string ParameterGainManualStandard
        {
            get
            {
                return ResourceManager.GetString("ParameterGainManualStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incubation.
        /// </summary>
        internal static string ParameterIncubation
        {
            get
            {
                return ResourceManager.GetString("ParameterIncubation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attenuation.
        /// </summary>
        internal static string ParameterLuminescenceDualAttenuation
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualAttenuation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 1 OD.
        /// </summary>
        internal static string ParameterLuminescenceDualAttenuation1OD
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualAttenuation1OD", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Automatic.
        /// </summary>
        internal static string ParameterLuminescenceDualAttenuationAutomatic
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualAttenuationAutomatic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string ParameterLuminescenceDualAttenuationNone
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualAttenuationNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Luminescence 1 integration.
        /// </summary>
        internal static string ParameterLuminescenceDualIntegrationTime1
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualIntegrationTime1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterLuminescenceDualIntegrationTime1Unit
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualIntegrationTime1Unit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Luminescence 2 integration.
        /// </summary>
        internal static string ParameterLuminescenceDualIntegrationTime2
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualIntegrationTime2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterLuminescenceDualIntegrationTime2Unit
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualIntegrationTime2Unit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settle time.
        /// </summary>
        internal static string ParameterLuminescenceDualSettleTime
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualSettleTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterLuminescenceDualSettleTimeUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceDualSettleTimeUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attenuation.
        /// </summary>
        internal static string ParameterLuminescenceSingleAttenuation
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleAttenuation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 1 OD.
        /// </summary>
        internal static string ParameterLuminescenceSingleAttenuation1OD
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleAttenuation1OD", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Automatic.
        /// </summary>
        internal static string ParameterLuminescenceSingleAttenuationAutomatic
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleAttenuationAutomatic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string ParameterLuminescenceSingleAttenuationNone
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleAttenuationNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Integration.
        /// </summary>
        internal static string ParameterLuminescenceSingleIntegrationTime
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleIntegrationTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterLuminescenceSingleIntegrationTimeUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleIntegrationTimeUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settle time.
        /// </summary>
        internal static string ParameterLuminescenceSingleSettleTime
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleSettleTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to s.
        /// </summary>
        internal static string ParameterLuminescenceSingleSettleTimeUnit
        {
            get
            {
                return ResourceManager.GetString("ParameterLuminescenceSingleSettleTimeUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to &lt;&lt; - &gt;&gt;.
        /// </summary>
        internal static string ParameterSeperator
        {
            get
            {
                return ResourceManager.GetString("ParameterSeperator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temperature device.
        /// </summary>
        internal static string ParameterTemperatureDevice
        {
            get
            {
                return ResourceManager.GetString("ParameterTemperatureDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        internal static string ParameterTemperatureOff
        {
            get
            {
                return ResourceManager.GetString("ParameterTemperatureOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        internal static string ParameterTemperatureOn
        {
            get
            {
                return ResourceManager.GetString("ParameterTemperatureOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        internal static string ParameterTemperatureRange
        {
            get
            {
                return ResourceManager.GetString("ParameterTemperatureRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Timer.
        /// </summary>
        internal static string ParameterTimer
        {
            get
            {
                return ResourceManager.GetString("ParameterTimer", resourceCulture);
            }
        }
    }
}
