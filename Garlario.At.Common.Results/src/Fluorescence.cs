using System;

namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        public static partial class FLUORESCENCE
        {
            public static partial class PREPARE
            {
                /// <summary>The ticker value during prepare measurements.</summary>
                public const string Ticker = @"PREPARE.TICKER";

                /// <summary>The overall validation state of a prepare measurement.</summary>
                public const string Validation = @"PREPARE.VALIDATION";

                /// <summary>Define the component keys for the prepare measurement.</summary>
                public static partial class MEAS
                {
                    /// <summary>Define the component keys for a dark measurement.</summary>
                    public static partial class DARK
                    {
                        /// <summary>The signal counts in a dark measurement.</summary>
                        public const string Counts = @"PREPARE.MEASDARK.COUNTS";

                        /// <summary>The signal counts at 2-dimensional positions.</summary>
                        public const string Counts_X = @"PREPARE.MEASDARK_X.COUNTS";

                        /// <summary>The signal counts at 2-dimensional positions.</summary>
                        public const string Counts_Y = @"PREPARE.MEASDARK_Y.COUNTS";
                    }

                    /// <summary>Define the component keys for the static value of the internal gain.</summary>
                    public static partial class GAIN
                    {
                        /// <summary>The signal value.</summary>
                        public const string Value = @"PREPARE.MEASGAIN.VALUE";
                    }
                }

                /// <summary>Define the component keys for the prepare reference measurement.</summary>
                public static partial class REF
                {
                    /// <summary>Define the component keys for a bright measurement.</summary>
                    public static partial class BRIGHT
                    {
                        /// <summary>The reference counts in a bright measurement.</summary>
                        public const string Counts = @"PREPARE.REFBRIGHT.COUNTS";
                    }

                    /// <summary>Define the component keys for a dark measurement.</summary>
                    public static partial class DARK
                    {
                        /// <summary>The reference counts in a dark measurement.</summary>
                        public const string Counts = @"PREPARE.REFDARK.COUNTS";
                    }

                    /// <summary>The static value of the internal gain.</summary>
                    public static partial class GAIN
                    {
                        /// <summary>The reference value.</summary>
                        public const string Value = @"PREPARE.REFGAIN.VALUE";
                    }
                }
            }

            /// <summary>Define the component keys for the scan measurement.</summary>
            public static partial class SCAN
            {
                /// <summary>The calibration type used for the measurement (automatic or manual).</summary>
                public static partial class CALIBRATION
                {
                    /// <summary>The type value.</summary>
                    public const string Type = @"SCAN.CALIBRATION.TYPE";

                    /// <summary>The calibration value used for the measurement.</summary>
                    public const string Value = @"SCAN.CALIBRATION.VALUE";
                }
                
                /// <summary>Define the component keys for the header of the measurement.</summary>
                public static partial class HEADER
                {
                    /// <summary>The user defined label for a Scan measurement.</summary>
                    public const string Label = @"SCAN.HEADER.LABEL";

                    /// <summary>The excitation filter setting of a Scan measurement.</summary>
                    public const string ExFilter = @"SCAN.HEADER.EXFILTER";

                    /// <summary>The emission filter setting of a Scan measurement.</summary>
                    public const string EmFilter = @"SCAN.HEADER.EMFILTER";

                    /// <summary>The Z position index within VS1.</summary>
                    public const string ZPosition = @"SCAN.HEADER.ZPOSITION";

                    /// <summary>The gain value used for this measurement.</summary>
                    public const string Gain = @"SCAN.HEADER.GAIN";

                    /// <summary>The gain value index. This does not apply to internal gains.</summary>
                    public const string GainIndex = @"SCAN.HEADER.GAIN.INDEX";

                    /// <summary>The multi-packet data flag of the Scan measurement.</summary>
                    public const string MultiPacket = @"SCAN.HEADER.MULTIPACKET";
                }

                /// <summary>Define the component keys for the scan signal measurement.</summary>
                public static partial class SIGNAL
                {
                    /// <summary>The signal counts in a Scan measurement.</summary>
                    public const string MeasCounts = @"SCAN.SIGNAL.MEAS.COUNTS";

                    /// <summary>The reference counts in a Scan measurement.</summary>
                    public const string RefCounts = @"SCAN.SIGNAL.REF.COUNTS";

                    /// <summary>The ticker value during scan measurements.</summary>
                    public const string Ticker = @"SCAN.SIGNAL.TICKER";

                    /// <summary>The overall validation state of a scan measurement.</summary>
                    public const string Validation = @"SCAN.SIGNAL.VALIDATION";

                    /// <summary>The validation flags of all scan measurements (>1 only if multi well plates were measured).</summary>
                    public const string ValidationDetails = @"SCAN.SIGNAL.VALIDATION.DETAILS";

                    /// <summary>The signal values of a scan measurement (these values are not authorized).</summary>
                    public static partial class RAW
                    {
                        /// <summary>The raw signal values.</summary>
                        public const string Values = @"SCAN.SIGNAL.RAW.VALUE";

                        /// <summary>The average values of all raw measurement values in the scan measurement.</summary>
                        public const string Mean = @"SCAN.SIGNAL.RAW.VALUE.MEAN";

                        /// <summary>The standard deviation of all raw measured values in the scan measurement.</summary>
                        public const string Std = @"SCAN.SIGNAL.RAW.VALUE.STD";
                    }

                    /// <summary>The signal values of a scan measurement.</summary>
                    public static partial class VALUE
                    {
                        /// <summary>The normalized signal values.</summary>
                        public const string Values = @"SCAN.SIGNAL.VALUE";

                        /// <summary>The average values of all normalized measurement values in the scan measurement.</summary>
                        public const string Mean = @"SCAN.SIGNAL.VALUE.MEAN";

                        /// <summary>The standard deviation of all normalized measured values in the scan measurement.</summary>
                        public const string Std = @"SCAN.SIGNAL.VALUE.STD";
                    }
                }

                /// <summary>Define the component keys for the scan system measurement.</summary>
                public static partial class SYSTEM
                {
                    /// <summary>The ticker value during scan measurements.</summary>
                    public const string Ticker = @"SCAN.SYSTEM.TICKER";
                }
            }
        }
    }
}
