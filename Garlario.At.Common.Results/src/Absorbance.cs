namespace Garlario.At.Common.Results
{
    public static partial class RESULTDATA
    {
        /// <summary>Define the component keys.</summary>
        public static partial class ABSORBANCE
        {
            /// <summary>Define the component keys for the prepare measurement.</summary>
            public static partial class PREPARE
            {
                /// <summary>The ticker value during prepare measurements.</summary>
                public const string Ticker = @"PREPARE.TICKER";

                /// <summary>The overall validation state of a prepare measurement.</summary>
                public const string Validation = @"PREPARE.VALIDATION";

                /// <summary>Define the component keys for a header measurement.</summary>
                public static partial class HEADER
                {
                    /// <summary>The Generated label of a Prepare measurement.</summary>
                    public const string Label = @"PREPARE.HEADER.LABEL";

                    /// <summary>The excitation filter setting of a Prepare measurement.</summary>
                    public const string ExFilter = @"PREPARE.HEADER.EXFILTER";
                }

                /// <summary>Define the component keys for the prepare signal measurement.</summary>
                public static partial class MEAS
                {
                    /// <summary>Define the component keys for a bright measurement.</summary>
                    public static partial class BRIGHT
                    {
                        /// <summary>The signal counts in a bright measurement.</summary>
                        public const string Counts = @"PREPARE.MEASBRIGHT.COUNTS";
                    }

                    /// <summary>Define the component keys for a dark measurement.</summary>
                    public static partial class DARK
                    {
                        /// <summary>The signal counts in a dark measurement.</summary>
                        public const string Counts = @"PREPARE.MEASDARK.COUNTS";
                    }

                    /// <summary>The static value of the internal gain.</summary>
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
                /// <summary>Define the component keys for a scan measurement.</summary>
                public static partial class HEADER
                {
                    /// <summary>The Generated label of a Scan measurement.</summary>
                    public const string Label = @"SCAN.HEADER.LABEL";

                    /// <summary>The excitation filter setting of a Scan measurement.</summary>
                    public const string ExFilter = @"SCAN.HEADER.EXFILTER";

                    /// <summary>The multi-packet data flag of the Scan measurement.</summary>
                    public const string MultiPacket = @"SCAN.HEADER.MULTIPACKET";

                    /// <summary>The multi-channel data flag of the Scan measurement.</summary>
                    public const string MultiChannel = @"SCAN.HEADER.MULTICHANNEL";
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
                
                    /// <summary>The signal value.</summary>
                    public const string Value = @"SCAN.SIGNAL.VALUE.OD";
                    
                    /// <summary>The overall validation state of a Scan measurement.</summary>
                    public const string Validation = @"SCAN.SIGNAL.VALIDATION";

                    /// <summary>The validation details of a Scan measurement.</summary>
                    public const string ValidationDetails = @"SCAN.SIGNAL.VALIDATION.DETAILS";

                    /// <summary>Define the component keys for calculated scan values.</summary>
                    public static partial class CALC
                    {
                        /// <summary>The calibration factor value.</summary>
                        public const string FCorr = @"SCAN.SIGNAL.CALC.FCORR";

                        /// <summary>The value for ODMax.</summary>
                        public const string ODMax = @"SCAN.SIGNAL.CALC.ODMAX";

                        /// <summary>The normalized transmission value of the measurement (for the current Ct).</summary>
                        public const string CorrTransmission = @"SCAN.SIGNAL.CALC.CORRTRANSMISSION";
                    }
                    
                    /// <summary>Define the component keys for the transmission values of a Scan measurement.</summary>
                    public static partial class TRANSMISSION
                    {
                        /// <summary>The signal value.</summary>
                        public const string Value = @"SCAN.SIGNAL.VALUE.TRANSMISSION";

                        /// <summary>The average transmission value of the scan measurement.</summary>
                        public const string Mean = @"SCAN.SIGNAL.TRANSMISSION.MEAN";

                        /// <summary>The standard deviation of all transmission values in the scan measurement.</summary>
                        public const string Std = @"SCAN.SIGNAL.TRANSMISSION.STD";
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
