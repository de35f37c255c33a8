/*
 * Holds measurement mode identifiers as string constants in nested classes per technique, so
 * callers write names such as MeasMode.FI.Top.Fixed instead of literals. Most values are
 * dot-separated, technique first. Being const, each value is copied into calling assemblies at
 * compile time, so changing one requires rebuilding them.
 */
namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// This class contains a set of SW strings to identify different measurement modes.
    /// </summary>
    public class MeasMode
    {
        public class Lumi // Luminescence
        {
            public const string Fixed = "LUM.FIXED";
            public const string Multi = "LUM.MULTICOLOR";
        }

        public class Abs // Absorbance
        {
            public const string Fixed = "ABS.FIXED";
            public const string Scan = "ABS.SCAN";
            public const string Cuv = "ABS.CUV";
        }

        /// <summary>
        /// Top and Bottom hold the same five modes, whose values differ only in the middle segment,
        /// e.g. FI.TOP.EXSCAN versus FI.BOTTOM.EXSCAN.
        /// </summary>
        public class FI // FI
        {
            public class Top
            {
                public const string Fixed = "FI.TOP.FIXED";
                public const string ExScan = "FI.TOP.EXSCAN";
                public const string EmScan = "FI.TOP.EMSCAN";
                public const string SyncScan = "FI.TOP.SYNCSCAN";
                public const string Scan3D = "FI.TOP.3DSCAN";
            }
            public class Bottom
            {
                public const string Fixed = "FI.BOTTOM.FIXED";
                public const string ExScan = "FI.BOTTOM.EXSCAN";
                public const string EmScan = "FI.BOTTOM.EMSCAN";
                public const string SyncScan = "FI.BOTTOM.SYNCSCAN";
                public const string Scan3D = "FI.BOTTOM.3DSCAN";
            }
        }
        public class Pol // Polarization
        {
            /// <summary>
            /// The single polarization value is the bare "POL", with no trailing segment.
            /// </summary>
            public const string Fixed = "POL";
        }
        /// <summary>
        /// Kept apart from Abs.Cuv: "CUVETTE.FIXED" and "ABS.CUV" are different identifiers.
        /// </summary>
        public class Cuvette
        {
            public const string Fixed = "CUVETTE.FIXED"; // measurement with defined wavelength. 
            public const string Scan = "CUVETTE.SCAN"; // spectra measurement.
        }
    }
}
