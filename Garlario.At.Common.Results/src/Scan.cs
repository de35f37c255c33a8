using System.Linq;

namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        public static partial class SCAN
        {
            /// <summary>The ticker value during scan measurements.</summary>
            public const string Ticker = @"SCAN.TICKER";

            /// <summary>The overall validation state of a scan measurement.</summary>
            public const string Validation = @"SCAN.VALIDATION";

            /// <summary>Define the component keys for the header of the measurement.</summary>
            public static partial class HEADER
            {
                /// <summary>The Generated label of a Scan measurement.</summary>
                public const string Label = @"SCAN.HEADER.LABEL";

                /// <summary>The excitation filter centre wavelength of a Scan measurement.</summary>
                public const string ExFilter = @"SCAN.HEADER.EXFILTER";

                /// <summary>The emission filter centre wavelength of a Scan measurement.</summary>
                public const string EmFilter = @"SCAN.HEADER.EMFILTER";
            }

            public static partial class MEAS
            {
                public static partial class BRIGHT
                {
                    /// <summary>The signal counts in a Bright measurement.</summary>
                    public const string Counts = @"SCAN.MEASBRIGHT.COUNTS";

                    /// <summary>
                    /// The validation state of the bright signal counts. It keeps the
                    /// SCAN.MEASBRIGHT prefix so the state is stored next to its counts.
                    /// </summary>
                    public const string Validation = @"SCAN.MEASBRIGHT.VALIDATION";
                }


                public static partial class DARK
                {
                    /// <summary>The signal counts in a Dark measurement.</summary>
                    public const string Counts = @"SCAN.MEASDARK.COUNTS";

                    /// <summary>
                    /// The validation state of the dark signal counts. It keeps the SCAN.MEASDARK
                    /// prefix of the dark counts key.
                    /// </summary>
                    public const string Validation = @"SCAN.MEASDARK.VALIDATION";
                }

                public static partial class GAIN
                {
                    /// <summary>The Gain value of a Scan measurement.</summary>
                    public const string Value = @"SCAN.MEASGAIN.VALUE";

                    /// <summary>
                    /// The validation state of the signal gain. Its key keeps the SCAN prefix,
                    /// while the reference gain value key above begins with different text, so the
                    /// two keys do not share a prefix.
                    /// </summary>
                    public const string Validation = @"SCAN.MEASGAIN.VALIDATION";
                }
            }

            public static partial class REF
            {
                public static partial class BRIGHT
                {
                    /// <summary>Counts from the reference signal during a scan measurement.</summary>
                    public const string Counts = @"SCAN.REFBRIGHT.COUNTS";

                    /// <summary>
                    /// The validation state of the bright reference counts, stored under the
                    /// SCAN.REFBRIGHT prefix.
                    /// </summary>
                    public const string Validation = @"SCAN.REFBRIGHT.VALIDATION";
                }

                public static partial class DARK
                {
                    /// <summary>Counts from the reference signal during a scan measurement.</summary>
                    public const string Counts = @"SCAN.REFDARK.COUNTS";

                    /// <summary>
                    /// The validation state of the dark reference counts, stored under the
                    /// SCAN.REFDARK prefix.
                    /// </summary>
                    public const string Validation = @"SCAN.REFDARK.VALIDATION";
                }

                public static partial class GAIN
                {
                    /// <summary>Gain from the reference signal during a scan measurement.</summary>
                    public const string Value = @"SCNA.REFGAIN.VALUE";

                    /// <summary>
                    /// The validation state of the reference gain. Lookups must use this exact key
                    /// text, because it does not share its prefix with the reference gain value
                    /// key.
                    /// </summary>
                    public const string Validation = @"SCAN.REFGAIN.VALIDATION";
                }
            }

            public static partial class SYSTEM
            {
                /// <summary>Ticker value of instrument during a scan measurement.</summary>
                public const string Ticker = @"SCAN.SYSTEM.TICKER";
            }
        }
    }
}
