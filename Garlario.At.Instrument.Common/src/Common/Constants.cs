/*
 * Groups string tokens into classes and nested classes or structs, so callers can write names such
 * as MOVEMENT.SPEED.Fast instead of literal text. Apart from BINARYDATATYPEID, every type here
 * holds only constants or static readonly strings and keeps no state. Values are not unique within
 * or across classes: seven MODULEMOTOR members are "Z", and GAINTYPE, REFGAINTYPE and POSITIONTYPE
 * all use "VALUE". A value alone therefore does not tell which constant produced it. The one
 * method, BINARYDATATYPEID.GetDebugDescription, turns the numeric IDs declared beside it into
 * readable names.
 */
#region Namespaces

using System;

#endregion

namespace Garlario.At.Instrument.Common
{
    #region MEASMODE
    /// <summary>
    /// Measurement mode enumeration
    /// </summary>
    public class MEASMODE
    {
        /// <summary>
        /// Luminescence, Fluorescence and Absorbance have the same text as the MODULE members of
        /// the same name. FluorescencePolarization is "FP" while MODULE.FP is "FPO", so for
        /// polarization a mode string and a module string do not compare equal.
        /// </summary>
        public const string Luminescence                    = "LUM";
        public const string Fluorescence                    = "FI";
        public const string Absorbance                      = "ABS";
        public const string FluorescencePolarization        = "FP";
    }
    /// <summary>
    /// Measurement option enumeration
    /// </summary>
    public class MEASOPTION
    {
        /// <summary>
        /// This is declared static readonly rather than const, unlike the nested members. It is
        /// read at run time, so it cannot be a switch case label, an attribute argument or a
        /// default parameter value.
        /// </summary>
        public static readonly string None = "";

        /// <summary>
        /// Each nested struct lists the options for the MEASMODE member of the same name. The
        /// structs contain only constants, so an instance of one carries nothing.
        /// </summary>
        public struct LUM
        {
            public const string None = "";
        }
        /// <summary>
        /// FI is the only group here without a None member.
        /// </summary>
        public struct FI
        {
            public const string Top = "TOP";
            public const string Bottom = "BOTTOM";
        }
        public struct ABS
        {
            public const string None = "";
            public const string Cuvette = "CUV";
        }
        public struct FP
        {
            public const string None = "";
        }
    }
    #endregion

    #region INITOPTION
    /// <summary>
    /// Initsystem option enumeration
    /// </summary>
    public class INITOPTION
    {
        /// <summary>
        /// As with MEASOPTION.None, these are static readonly fields, not const, so switch
        /// statements cannot use them as case labels.
        /// </summary>
        public static readonly string None   = "";
        public static readonly string Force  = "FORCE";
        public static readonly string Break  = "BREAK";
    }
    #endregion

    #region PREPAREOPTION
    /// <summary>
    /// Prepare options enum
    /// </summary>
    public class PREPAREOPTION
    {
        public const string Reference           = "REF";
        public const string NoReference         = "NOREF";
    }
    #endregion

    #region SCANMODE
    /// <summary>
    /// Scan modes enum
    /// </summary>
    public class SCANMODE
    {
        /// <summary>
        /// The axis letters equal the MODULEMOTOR axis values, for example OverZ and MTP_Z are both
        /// "Z".
        /// </summary>
        public const string OverX   = "X";
        public const string OverY   = "Y";
        public const string OverZ   = "Z";
        public const string OverTime= "T";
        public const string Now     = "";
    }
    #endregion

    #region MODULEMOTOR
    /// <summary>
    /// The prefixes match MODULE codes such as MTP, FIL and INJ, but the values omit them. Seven
    /// members are "Z", so a motor name received as text cannot be mapped back to one constant
    /// without knowing the module separately.
    /// </summary>
    public class MODULEMOTOR
    {
        /// <summary>
        /// This is spelled "NONE", unlike the None members of MEASOPTION and CHECKOPTION, so the
        /// two kinds of None never compare equal.
        /// </summary>
        public const string NONE                = "NONE";

        public const string MTP_X               = "X";
        public const string MTP_Y               = "Y";
        public const string MTP_Z               = "Z";

        public const string LUM_Z               = "Z";

        public const string FIL_EX              = "EX";
        public const string FIL_EM              = "EM";
        public const string FIL_MIRROR          = "MIRROR";
        public const string FIL_Z               = "Z";

        public const string FI_Z                = "Z";

        public const string ABS_Z               = "Z";

        public const string FP_Z                = "Z";
        public const string INJ_Z               = "Z";
    }
    #endregion

    #region CHECKTYPE
    /// <summary>
    /// Every value is a dotted string whose first segment matches the name of its enclosing struct,
    /// for example LUM.Fiber is "LUM.FIBER".
    /// </summary>
    public class CHECKTYPE
    {
        public struct MTP
        {
            public const string Steploss        = "MTP.STEPLOSS";
        }

        public struct CUV
        {
            public const string Steploss        = "CUV.STEPLOSS";
        }

        public struct LUM
        {
            public const string Steploss        = "LUM.STEPLOSS";
            public const string Fiber           = "LUM.FIBER";
            public const string Lid             = "LUM.LID";
        }

        public struct FI
        {
            /// <summary>
            /// Z puts the axis after STEPLOSS ("FI.STEPLOSS.Z"), while Top and Bottom put their
            /// part before it ("FI.TOP.STEPLOSS"). These strings therefore cannot be rebuilt by
            /// joining struct names in one fixed order.
            /// </summary>
            public struct Z
            {
                public const string Steploss    = "FI.STEPLOSS.Z";
            }

            public struct Top
            {
                public const string Steploss    = "FI.TOP.STEPLOSS";
            }

            public struct Bottom
            {
                public const string Steploss    = "FI.BOTTOM.STEPLOSS";
            }
        }

        public struct ABS
        {
            public const string Steploss        = "ABS.STEPLOSS";
        }

        public struct FIL
        {
            public const string Steploss        = "FIL.STEPLOSS";
        }

        public struct FP
        {
            public const string Steploss        = "FP.STEPLOSS";
        }
    }
    #endregion

    #region CHECKOPTION
    public class CHECKOPTION
    {
        public const string None                = "";

        /// <summary>
        /// Only the LUM group has check options. Their names tie them to the steploss check, and
        /// Steploss_Z has the same text as the MODULEMOTOR Z values.
        /// </summary>
        public struct LUM
        {
            public const string Steploss_Z      = "Z";
            public const string Steploss_Filter = "FILTER";
        }
    }
    #endregion

    #region TIMINGTYPE
    /// <summary>
    /// Timing type enumeration.
    /// </summary>
    public class TIMINGTYPE
    {
        /// <summary>
        /// Each timing type is an upper-case word. Comparisons with == on strings are ordinal and
        /// case-sensitive, so "Integration" would not match.
        /// </summary>
        public const string Integration              = "INTEGRATION";
        public const string ReadDelay                = "READDELAY";
        public const string Flash                    = "FLASH";
        public const string Lag                      = "LAG";
        public const string Dark                     = "DARK";
    }
    #endregion

    #region READINGTYPE
    /// <summary>
    /// Reading type enumeration.
    /// </summary>
    public class READINGTYPE
    {
        /// <summary>
        /// Number and Speed are alternative ways to specify readings, named by the same upper-case
        /// convention.
        /// </summary>
        public const string Number       = "NUMBER";
        public const string Speed        = "SPEED";
    }
    #endregion

    #region GAINTYPE
    /// <summary>
    /// Gain type enumeration.
    /// </summary>
    public class GAINTYPE
    {
        /// <summary>
        /// GAINTYPE.Value, REFGAINTYPE.Value and POSITIONTYPE.Value are all "VALUE". Which of the
        /// three a received "VALUE" belongs to has to come from the surrounding context.
        /// </summary>
        public const string Value        = "VALUE";
    }
    #endregion

    #region REFGAINTYPE
    /// <summary>
    /// RefGain type enumeration.
    /// </summary>
    public class REFGAINTYPE
    {
        public const string Value        = "VALUE";
    }
    #endregion

    #region FLASHTYPE
    /// <summary>
    /// Flash type enumeration.
    /// </summary>
    public class FLASHTYPE
    {
        public const string Energy       = "ENERGY";
    }
    #endregion

    #region POSITIONTYPE
    /// <summary>
    /// Position type enumeration.
    /// </summary>
    public class POSITIONTYPE
    {
        public const string Value        = "VALUE";
    }
    #endregion

    #region BEAMTYPE
    /// <summary>
    /// Beam type enumeration.
    /// </summary>
    public class BEAMTYPE
    {
        public const string Diameter     = "DIAMETER";
    }
    #endregion

    #region MIRRORTYPE
    /// <summary>
    /// mirror type enumeration.
    /// </summary>
    public class MIRRORTYPE
    {
        /// <summary>
        /// MIRRORTYPE.Beam is "BEAM" while BEAMTYPE.Diameter is "DIAMETER". The class name BEAMTYPE
        /// does not appear in any value.
        /// </summary>
        public const string Type         = "TYPE";
        public const string Beam         = "BEAM";
    }
    #endregion

    #region CONFIGTYPE
    /// <summary>
    /// Config type enumeration.
    /// </summary>
    public class CONFIGTYPE
    {
        /// <summary>
        /// Check is "CHECK", distinct from the dotted CHECKTYPE values it sits beside.
        /// </summary>
        public const string Module       = "MODULE";
        public const string Offset       = "OFFSET";
        public const string Check        = "CHECK";
    }
    #endregion

    #region MODULE
    /// <summary>
    /// Module type enumeration.
    /// </summary>
    public class MODULE
    {
        /// <summary>
        /// Most module codes have three letters, but StackerA and StackerB have four and FiTopZScan
        /// has five. Code that splits or pads module codes cannot assume a fixed length.
        /// </summary>
        public const string Main          = "MAI";
        public const string MonoEx        = "MEX";
        public const string MonoEm        = "MEM";
        public const string Filter        = "FIL";
        public const string PlateTransport= "MTP";
        public const string Heating       = "HCP";
        /// <summary>
        /// Injector1 and Injector2 are separate codes ("INA", "INB") from Injectors ("INJ"), which
        /// FUNCTION.Injection and the MODULEMOTOR INJ prefix share.
        /// </summary>
        public const string Injector1     = "INA";
        public const string Injector2     = "INB";
        public const string Injectors     = "INJ";
        public const string Cuvette       = "CUV";
        public const string Luminescence  = "LUM";
        public const string Fluorescence  = "FI";
        public const string Absorbance    = "ABS";
        public const string EnhancedPMT   = "EHC";
        public const string Barcode       = "BCR";
        public const string MeasModule    = "MEA";
        public const string FP            = "FPO";
        public const string FiTop         = "FIT";
        public const string FiBottom      = "FIB";
        /// <summary>
        /// "STP" is a prefix of both "STPA" and "STPB". A StartsWith test against Stacker therefore
        /// matches all three stacker codes, while == matches only this one.
        /// </summary>
        public const string Stacker       = "STP";
        public const string StackerA      = "STPA";
        public const string StackerB      = "STPB";
        /// <summary>
        /// This has the same text as FUNCTION.FLUORESCENCE.ZSCAN.
        /// </summary>
        public const string FiTopZScan    = "ZSCAN";
    }
    #endregion

    #region RATIO
    /// <summary>
    /// ratio option enumeration.
    /// </summary>
    public class RATIO
    {
        public const string Labels = "LABELS";
    }
    #endregion

    #region SCANDIRECTION
    /// <summary>
    /// Scan direction enum
    /// </summary>
    public class SCANDIRECTION
    {
        /// <summary>
        /// AltUp and AltDown contain Up and Down as substrings, for example "ALTUP" ends with "UP",
        /// so only a whole-string comparison tells them apart.
        /// </summary>
        public const string Up      = "UP";
        public const string Down    = "DOWN";
        public const string AltUp   = "ALTUP";
        public const string AltDown = "ALTDOWN";
    }
    #endregion

    #region TEMPERATURE
    /// <summary>
    /// Temperature option enumeration.
    /// </summary>
    public class TEMPERATURE
    {
        /// <summary>
        /// SWITCH is a valid class name because C# keywords are lower-case and identifiers are
        /// case-sensitive.
        /// </summary>
        public class SWITCH
        {
            public const string On      = "ON";
            public const string Off     = "OFF";
        }
        public const string Plate       = "PLATE";
        public const string Cuvette     = "CUVETTE";
    }
    #endregion

    #region MOVEMENT
    /// <summary>
    /// Movement option enumeration.
    /// </summary>
    public class MOVEMENT
    {
        /// <summary>
        /// Inside MOVEMENT, the simple name MODULE resolves to this nested class, not to the
        /// top-level MODULE. Code in this class that needs the top-level one must qualify it. Plate
        /// ("MTP") and Cuvette ("CUV") still equal their top-level counterparts.
        /// </summary>
        public class MODULE
        {
            public const string Plate           = "MTP";
            public const string Cuvette         = "CUV";
            public const string ExSlide         = "EXSLIDE";
            public const string EmSlide         = "EMSLIDE";
        }
        /// <summary>
        /// The combined values use "PLATE", not MODULE.Plate. So "PLATE." + POSITION.In gives
        /// "PLATE.IN", equal to PlateIn, but MODULE.Plate + "." + POSITION.In gives "MTP.IN", which
        /// matches no constant here.
        /// </summary>
        public const string PlateIn             = "PLATE.IN";
        public const string PlateOut            = "PLATE.OUT";
        public const string PlateHome           = "PLATE.HOME";
        public const string PlateHeating        = "PLATE.HEATING";
        public const string PlateShaking        = "PLATE.SHAKING";
        public const string CuvetteIn           = "CUVETTE.IN";
        public const string CuvetteOut          = "CUVETTE.OUT";
        public const string ExSlideIn           = "EXSLIDE.IN";
        public const string ExSlideOut          = "EXSLIDE.OUT";
        public const string EmSlideIn           = "EMSLIDE.IN";
        public const string EmSlideOut          = "EMSLIDE.OUT";

        /// <summary>
        /// POSITION includes Init, which has no combined PlateInit or CuvetteInit constant in this
        /// class.
        /// </summary>
        public class POSITION
        {
            public const string In                  = "IN";
            public const string Out                 = "OUT";
            public const string Init                = "INIT";
            public const string Home                = "HOME";
            public const string Heating             = "HEATING";
            public const string Shaking             = "SHAKING";
        }
        /// <summary>
        /// Speed (the string "SPEED") and the nested class SPEED coexist because identifiers differ
        /// by case. MOVEMENT.Speed is a string, while MOVEMENT.SPEED.Fast reaches an option.
        /// </summary>
        public const string Modules             = "MODULES";
        public const string Speed               = "SPEED";
        public class SPEED
        {
            public const string Slow            = "SLOW";
            public const string Normal          = "NORMAL";
            public const string Fast            = "FAST";
        }
        /// <summary>
        /// As with Speed, Acceleration is the string "ACCELERATION" and ACCELERATION holds Low,
        /// Normal and High. Both SPEED.Normal and ACCELERATION.Normal are "NORMAL".
        /// </summary>
        public const string Acceleration        = "ACCELERATION";
        public class ACCELERATION
        {
            public const string Low             = "LOW";
            public const string Normal          = "NORMAL";
            public const string High            = "HIGH";
        }
        public const string Optimal             = "OPTIMAL";
    }
    #endregion

    #region CALIBRATION
    /// <summary>
    /// Calibration flags enum
    /// </summary>
    public class CALIBRATION
    {
        public const string None        = "NONE";

        public const string ScanEx      = "EXSCAN";
        public const string ScanEm      = "EMSCAN";
        /// <summary>
        /// Scan3D is the only value here starting with a digit. Like ScanEx and ScanEm, it ends in
        /// SCAN, so an EndsWith("SCAN") test matches all three.
        /// </summary>
        public const string Scan3D      = "3DSCAN";
    }
    #endregion

    #region SIGNALVALIDATION
    /// <summary>
    /// Type enum
    /// </summary>
    public class SIGNALVALIDATION
    {
        /// <summary>
        /// Over, SignalOver, LampOver and RangeOver all end in "OVER". A Contains or EndsWith test
        /// for "OVER" matches four members, and only == isolates Over.
        /// </summary>
        public const string Valid           = "VALID";
        public const string Invalid         = "INVALID";
        public const string NoValidation    = "NO_VALIDATION";
        public const string Over            = "OVER";
        public const string Low             = "LOW";

        /// <summary>
        /// These values contain spaces, so splitting a line on spaces breaks them into separate
        /// words, for example "LAMP DROP OUT" becomes three tokens.
        /// </summary>
        public const string SignalOver      = "SIGNAL OVER";
        public const string LampOver        = "LAMP OVER";
        public const string LampDropOut     = "LAMP DROP OUT";
        
        public const string RangeOver       = "RANGE OVER";

        public const string Ignored         = "IGNORED";
    }
    #endregion

    #region VALIDATIONMODE
    /// <summary>
    /// Validation mode enumeration.
    /// </summary>
    public class VALIDATIONMODE
    {
        /// <summary>
        /// These values are mixed case, unlike every other class in this file. An ordinal
        /// comparison against "NOVALIDATION" or SIGNALVALIDATION.NoValidation ("NO_VALIDATION")
        /// does not match.
        /// </summary>
        public const string NoValidation    = "NoValidation";
        public const string FullValidation  = "FullValidation";
    }
    #endregion

    #region FUNCTION
    /// <summary>
    /// Function enumeration.
    /// </summary>
    public class FUNCTION
    {
        /// <summary>
        /// Each function has a const giving its code and a nested class of the same name in
        /// capitals holding its sub-options. For example, Fluorescence ("FI") goes with
        /// FLUORESCENCE.Top ("TOP").
        /// </summary>
        public const string Fluorescence    = "FI";
        public class FLUORESCENCE
        {
            public const string Top         = "TOP";
            public const string Bottom      = "BOTTOM";
            /// <summary>
            /// The Bottom_ prefix exists only in the names. The values "UV" and "VIS" do not carry
            /// "BOTTOM".
            /// </summary>
            public const string Bottom_UV   = "UV";
            public const string Bottom_VIS  = "VIS";
            public const string ExScan      = "EXSCAN";
            public const string EmScan      = "EMSCAN";
            public const string SyncScan    = "SYNCSCAN";
            public const string Flash       = "FLASH";
            public const string Sync        = "SYNC";
            public const string ZSCAN       = "ZSCAN";
        }

        public const string Polarization    = "FP";
        public class POLARIZATION
        {
            public const string Top         = "TOP";
        }

        public const string Absorbance      = "ABS";
        public class ABSORBANCE
        {
            public const string Fixed       = "FIXED";
            public const string Scan        = "SCAN";
            public const string Single      = "SINGLE";
            public const string Excitation  = "EXCITATION";
            public const string Ratio       = "RATIO";
            public const string Flash       = "FLASH";
            public const string Cuvette     = "CUV";
        }

        public const string Luminescence    = "LUM";
        public class LUMINESCENCE
        {
            /// <summary>
            /// These plate sizes duplicate FUNCTION.PLATE; the same text is used in both groups.
            /// </summary>
            public const string Plate96     = "96";
            public const string Plate384    = "384";
            public const string Plate1536   = "1536";
            public const string Ratio       = "RATIO";
            public const string Flash       = "FLASH";
            public const string Basic       = "BASIC";
            public const string Standard    = "STANDARD";
        }

        public const string Heating         = "HEA";
        public class HEATING
        {
            public const string Cuvette     = "CUVETTE";
            public const string Plate       = "PLATE";
        }

        public const string Shaking         = "SHK";

        public const string Stacker         = "STK";

        public const string Injection       = "INJ";
        /// <summary>
        /// INJECTION is a struct where the sibling groups are classes. The injector numbers are the
        /// strings "1" and "2", not integers.
        /// </summary>
        public struct INJECTION
        {
            public const string Nr1         = "1";
            public const string Nr2         = "2";
        }

        public const string Cuvette         = "CUV";

        public const string Pmt             = "PMT";
        public class PMT
        {
            public const string Normal      = "NORMAL";
            public const string Enhanced    = "ENHANCED";
        }

        public const string Barcode         = "BARCODE";

        public const string Plate           = "PLATE";
        public class PLATE
        {
            public const string Plate96     = "96";
            public const string Plate384    = "384";
            public const string Plate1536   = "1536";
        }
    }
    #endregion
    #region EXCEPTION

    /// <summary>
    /// Only holds HANDLINGTYPE; the class has no members of its own.
    /// </summary>
    public class EXCEPTION
    {
        #region HANDLINGTYPE

        /// <summary>
        /// Deblock behavior after a reply with exception
        /// </summary>
        public class HANDLINGTYPE
        {
            /// <summary>
            /// Direct response on instrument/script error
            /// </summary>
            public const string ServiceMode = "SERVICE";
            /// <summary>
            /// Default response
            /// </summary>
            public const string Default = "DEFAULT";
        }
        #endregion
    }
    #endregion

    #region RANGE

    /// <summary>
    /// Type enumeration.
    /// </summary>
    public class RANGETYPE
    {
        /// <summary>
        /// Same text as FUNCTION.Pmt. RANGEOPTION.PMT lists Excitation and Emission as the options
        /// for it.
        /// </summary>
        public const string PMT     = "PMT";
    }


    /// <summary>
    /// Option enumeration.
    /// </summary>
    public class RANGEOPTION
    {
        public class PMT
        {
            public const string Excitation  = "EXCITATION";
            public const string Emission    = "EMISSION";
        }
    }
    #endregion

    /// <summary>
    /// Unlike the string classes, these IDs are ushort constants. Being const, they can serve as
    /// case labels in GetDebugDescription.
    /// </summary>
    public class BINARYDATATYPEID
    {
        public const ushort NoData                  = 0x0000;
        public const ushort LumiPrepare             = 0x0100;
        public const ushort LumiScan                = 0x0110;
        public const ushort LumiScanEx1             = 0x0111;
        public const ushort FluorescencePrepare     = 0x0200;
        public const ushort FluorescenceScan        = 0x0210;
        public const ushort FluorescenceScanEx1     = 0x0211;
        public const ushort PolarizationPrepare     = 0x0300;
        public const ushort PolarizationScan        = 0x0310;
        public const ushort AbsorbancePrepare       = 0x0400;
        public const ushort AbsorbanceScan          = 0x0410;
        public const ushort AbsorbanceScanEx1       = 0x0411;

        /// <summary>
        /// Returns the constant's name for each declared ID except NoData, which has no case, and
        /// "ERROR: Unknown Type" for every other value. For example, 0x0110 gives "LumiScan" and
        /// 0x0500 gives the error text. A newly added ID needs its own case or it falls through to
        /// default.
        /// </summary>
        public static string GetDebugDescription(ushort iType)
        {
            string sDescription = "NoData";

            switch (iType)
            {
                case LumiPrepare: sDescription = "LumiPrepare"; break;
                case LumiScan: sDescription = "LumiScan"; break;
                case LumiScanEx1: sDescription = "LumiScanEx1"; break;
                case FluorescencePrepare: sDescription = "FluorescencePrepare"; break;
                case FluorescenceScan: sDescription = "FluorescenceScan"; break;
                case FluorescenceScanEx1: sDescription = "FluorescenceScanEx1"; break;
                case PolarizationPrepare: sDescription = "PolarizationPrepare"; break;
                case PolarizationScan: sDescription = "PolarizationScan"; break;
                case AbsorbancePrepare: sDescription = "AbsorbancePrepare"; break;
                case AbsorbanceScan: sDescription = "AbsorbanceScan"; break;
                case AbsorbanceScanEx1: sDescription = "AbsorbanceScanEx1"; break;
                default: sDescription = "ERROR: Unknown Type"; break;
            }

            return sDescription;
        }
    }

    #region BARCODE
    public class BARCODE
    {
        public class READINGFROM
        {
            public const string All       = "ALL";
            /// <summary>
            /// BuiltIn contains a hyphen, unlike the other values in this file.
            /// </summary>
            public const string BuiltIn   = "BUILT-IN";
            public const string Stacker   = "STACKER";
        }
    }
    #endregion
}
