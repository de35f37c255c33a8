namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        /// <summary>Define the component keys.</summary>
        public static partial class LUMINESCENCE
        {
            /// <summary>Define the component keys for the prepare measurement.</summary>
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
                    }
                }
            }

            /// <summary>Define the component keys for the scan measurement.</summary>
            public static partial class SCAN
            {
                /// <summary>Define the component keys for the header of the measurement.</summary>
                public static partial class HEADER
                {
                    /// <summary>The Generated label of a Scan measurement.</summary>
                    public const string Label = @"SCAN.HEADER.LABEL";

                    /// <summary>The emission filter setting of a Scan measurement.</summary>
                    public const string EmFilter = @"SCAN.HEADER.EMFILTER";

                    /// <summary>The emission attenuation of a Scan measurement.</summary>
                    public const string EmAttenuation = @"SCAN.HEADER.EMATTENUATION";
                }

                /// <summary>Define the component keys for the scan signal measurement.</summary>
                public static partial class SIGNAL
                {
                    /// <summary>The signal counts in a Scan measurement.</summary>
                    public const string Counts = @"SCAN.SIGNAL.COUNTS";

                    /// <summary>The ticker value during scan measurements.</summary>
                    public const string Ticker = @"SCAN.SIGNAL.TICKER";

                    /// <summary>The normalized signal value of a Scan measurement.</summary>
                    public const string Value = @"SCAN.SIGNAL.VALUE";

                    /// <summary>The overall validation state of a scan measurement.</summary>
                    public const string Validation = @"SCAN.SIGNAL.VALIDATION";

                    /// <summary>The validation flags of all scan measurements (>1 only if multi well plates were measured).</summary>
                    public const string ValidationDetails = @"SCAN.SIGNAL.VALIDATION.DETAILS";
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
