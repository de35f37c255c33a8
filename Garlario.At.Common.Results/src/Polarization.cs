/*
 * Holds the string keys under which polarization scan results are stored, nested so each
 * constant's class path mirrors its dotted key. Every key here starts with SCAN., and all classes
 * are partial, so other declarations can add keys to the same groups. HEADER.FilterAlignment uses
 * the shared SCAN.HEADER prefix rather than a POLARIZATION segment.
 */
namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        public static partial class POLARIZATION
        {
            public static partial class SCAN
            {
                /// <summary>calculated G-Factor (using well A1).</summary>
                public const string GFactor = @"SCAN.POLARIZATION.GFACTOR";

                public static partial class ANISOTROPY
                {
                    /// <summary>
                    /// Key for the anisotropy value of a polarization scan.
                    /// </summary>
                    public const string Value = @"SCAN.POLARIZATION.ANISOTROPY.VALUE";
                }

                public static partial class BLANK
                {
                    /// <summary>
                    /// Key for the blank reading in parallel orientation.
                    /// </summary>
                    public const string Parallel = @"SCAN.POLARIZATION.BLANK.PARALLEL";

                    /// <summary>
                    /// Differs from the parallel blank key only in its last segment.
                    /// </summary>
                    public const string Perpendicular = @"SCAN.POLARIZATION.BLANK.PERPENDICULAR";
                }

                /// <summary>Define the component keys for the header of the polarization measurement.</summary>
                public static partial class HEADER
                {
                    /// <summary>the alignment setting of a Polarization measurement.</summary>
                    public const string FilterAlignment = @"SCAN.HEADER.FILTER.ALIGNMENT";
                }

                public static partial class INTENSITY
                {
                    /// <summary>
                    /// Key for the parallel intensity; the key text is used exactly as written
                    /// here, so it must not be retyped.
                    /// </summary>
                    public const string Parallel = @"SCAN.POLARIZATION.INTESITY.PARALLEL";

                    public const string Perpendicular = @"SCAN.POLARIZATION.INTESITY.PERPENDICULAR";

                    /// <summary>
                    /// Key for the total intensity.
                    /// </summary>
                    public const string Total = @"SCAN.POLARIZATION.INTESITY.TOTAL";
                }

                public static partial class RFU
                {
                    public static partial class CORR
                    {
                        public static partial class PARALLEL
                        {
                            /// <summary>
                            /// Key for the corrected parallel RFU values; the key uses the short
                            /// PAR segment, not the class name PARALLEL.
                            /// </summary>
                            public const string Values = @"SCAN.POLARIZATION.RFU.CORR.PAR.VALUE";

                            /// <summary>
                            /// Key for the mean of the corrected parallel values.
                            /// </summary>
                            public const string Mean = @"SCAN.POLARIZATION.RFU.CORR.PAR.MEAN";

                            /// <summary>
                            /// Key for their standard deviation.
                            /// </summary>
                            public const string Std = @"SCAN.POLARIZATION.RFU.CORR.PAR.STD";
                        }

                        public static partial class PERPENDICULAR
                        {
                            /// <summary>
                            /// Perpendicular keys use the short PERP segment.
                            /// </summary>
                            public const string Values = @"SCAN.POLARIZATION.RFU.CORR.PERP.VALUE";

                            public const string Mean = @"SCAN.POLARIZATION.RFU.CORR.PERP.MEAN";

                            public const string Std = @"SCAN.POLARIZATION.RFU.CORR.PERP.STD";
                        }
                    }
                }

                public static partial class VALUE
                {
                    /// <summary>
                    /// The class path has a VALUE level, but these key strings do not.
                    /// </summary>
                    public const string Validation = @"SCAN.POLARIZATION.VALIDATION";

                    public const string ValidationDetails = @"SCAN.POLARIZATION.VALIDATION.DETAILS";

                    /// <summary>
                    /// Key for the polarization value itself.
                    /// </summary>
                    public const string Value = @"SCAN.POLARIZATION.VALUE";
                }
            }
        }
    }
}
