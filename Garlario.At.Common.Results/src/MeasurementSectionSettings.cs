/*
 * Holds the display and parsing options of one measurement section as plain mutable properties,
 * each backed by a field with a fixed starting value. Each option is an enum whose later members
 * are mostly aliases that share the number of a primary member. Text from different result sources
 * therefore converts through Enum.Parse to one value, and comparisons see a single value. The
 * DataSeries object is created once with the settings and exposed without a setter, so callers
 * edit its mode and interval list in place.
 */
using System;
using System.Xml;
using Garlario.At.Common;

namespace Garlario.At.Common.Results
{
    #region class MeasurementSectionSettings

    /// <summary>
    /// Class encapsulates the MeasurementSectionSettings settings. These are the necessary settings that parsers of the 
    /// passthru resultfile data use to identify the file type to help to parse the incoming Xml data.
    /// </summary>
    public class MeasurementSectionSettings
    {
        #region constructor

        /// <summary>
        /// Does nothing beyond the field initializers. A new instance starts as Single, Endpoint,
        /// Matrix, All, ColsOverRows, Row, NoTime, AllCycles, cycles 0 to 999, no extended value
        /// and TRG_PULSE.
        /// </summary>
        public MeasurementSectionSettings()
        {
        }

        #endregion

        public Modes Mode
        {
            get { return m_eMode; }
            set { m_eMode = value; }
        }
        private Modes m_eMode = Modes.Single;

        /// <summary>
        /// After Multilabel, each member either aliases an earlier value or takes a new number from
        /// 4 to 8. Time (7) and TIMERESOLVED (8) are distinct modes, unlike Kinetics.Time, which
        /// aliases Kinetic. Aliased values share a number, so Enum.ToString on such a value may
        /// return either name. Code that stores the text should not expect the alias spelling to
        /// survive.
        /// </summary>
        public enum Modes
        {
            Single   = 0,
            Scan3D   = 1,
            Scan     = 2,
            Multilabel = 3,
            // Spellings of the result collector and the outputs.
            Well = Single,
            Wavelength = Multilabel,
            Emission = Scan, WLScan = Scan, SPECTRAL = Scan,
            F3d = Scan3D,
            Lines = 4,
            Laser = 5,
            Matrix = 6,
            Time = 7,
            TIMERESOLVED = 8,
        }

        public Kinetics Kinetic
        {
            get { return m_eKinetic; }
            set { m_eKinetic = value; }
        }
        private Kinetics m_eKinetic = Kinetics.Endpoint;

        /// <summary>
        /// Simple (3) has no alias. Cycle parses to Endpoint (0), and Well parses to WellKinetic
        /// (2), so Enum.Parse of those words yields the primary members.
        /// </summary>
        public enum Kinetics
        {
            Endpoint = 0,
            Kinetic = 1,
            WellKinetic = 2,
            Simple = 3,
            // Spellings of the result collector and the outputs.
            Cycle = Endpoint,
            Time = Kinetic, MEASKINETIC_AUTOMATIC = Kinetic,
            Well = WellKinetic,
        }

        public Views View
        {
            get { return m_eView; }
            set { m_eView = value; }
        }
        private Views m_eView = Views.Matrix;

        public enum Views
        {
            Matrix = 0,
            List = 1,
            MultipleReadsPerWell = 2,
            Cuvette = 3,
            Chains = 4,
            Barcode = 5,
            // Spellings of the result collector and the outputs ("Graph" has no mapper of its own
            // and is shown as a matrix).
            Numeric = Matrix, ExcelSheet = Matrix, ExcelChart = Matrix,
            ExcelSheetPlateGraph = MultipleReadsPerWell, MULTIPLEREADS = MultipleReadsPerWell, SlowMultiple = MultipleReadsPerWell,
            Lines = List,
        }

        public Shows Show
        {
            get { return m_eShow; }
            set { m_eShow = value; }
        }
        /// <summary>
        /// The initializer picks All (1), so a new settings object differs from default(Shows),
        /// which is Measured (0).
        /// </summary>
        private Shows m_eShow = Shows.All;

        public enum Shows
        {
            Measured = 0,
            All = 1,
            Blanks = 2,
            Value = All,
            Samples = Measured,
        }

        public Sortings Sorting
        {
            get { return m_eSorting; }
            set { m_eSorting = value; }
        }
        private Sortings m_eSorting = Sortings.ColsOverRows;

        public enum Sortings
        {
            ColsOverRows = 0,
            RowsOverCols = 1,
            Well = 2,
            Time = 3,
            UpDown = ColsOverRows,
            Rowwise = RowsOverCols,
        }

        public Rotations Rotation
        {
            get { return m_eRotation; }
            set { m_eRotation = value; }
        }
        private Rotations m_eRotation = Rotations.Row;

        public enum Rotations
        {
            Row = 0,
            Col = 1,
            /// <summary>
            /// None is an alias of Row, so after parsing, a request for no rotation and one for row
            /// orientation carry the same value 0.
            /// </summary>
            None = Row, Horizontal = Row,
            Vertical = Col, Rot90 = Col, Rotate90CW = Col,
        }

        public DisplayTimes DisplayTime
        {
            get { return m_eDisplayTime; }
            set { m_eDisplayTime = value; }
        }
        /// <summary>
        /// The initial value NoTime is 2, not the enum's zero member TimePerCycle.
        /// </summary>
        private DisplayTimes m_eDisplayTime = DisplayTimes.NoTime;

        public enum DisplayTimes
        {
            TimePerCycle = 0,
            TimePerWell = 1,
            NoTime = 2,
            Absolut = 3,
            Relative = 4,
            Equidistant = 5,
            TimePerMeasurement = TimePerCycle, PerMeasurement = TimePerCycle,
            PerWell = TimePerWell,
        }

        public DisplayCycles DisplayCycle
        {
            get { return m_eDisplayCycle; }
            set { m_eDisplayCycle = value; }
        }
        private DisplayCycles m_eDisplayCycle = DisplayCycles.AllCycles;

        public enum DisplayCycles
        {
            AllCycles = 0,
            SpecifiedCycles = 1,
            MeanIntensity = 2,
            First = 3,
            All = AllCycles, DISPLAYCYCLE_ALL = AllCycles,
            FromTo = SpecifiedCycles,
        }

        /// <summary>
        /// The setters store any integer without a range check, so nothing keeps FromCycle at or
        /// below ToCycle.
        /// </summary>
        public int FromCycle
        {
            get { return m_nFromCycle; }
            set { m_nFromCycle = value;  }
        }
        private int m_nFromCycle = 0;

        public int ToCycle
        {
            get { return m_nToCycle; }
            set { m_nToCycle = value; }
        }
        /// <summary>
        /// Together with FromCycle 0, the starting upper bound 999 spans cycles 0 through 999.
        /// </summary>
        private int m_nToCycle = 999;

        public ExtendedValues ExtendedValue
        {
            get { return m_eExtendedValue; }
            set { m_eExtendedValue = value; }
        }
        private ExtendedValues m_eExtendedValue = ExtendedValues.None;

        public enum ExtendedValues
        {
            None = 0,
            ExValue = 1,
            /// <summary>
            /// Four spellings, among them YES and Yes, all stand for ExValue (1). Enum.Parse
            /// without ignoreCase is case-sensitive, so input must match one of these spellings
            /// exactly.
            /// </summary>
            MeanValues = ExValue, Wellmean = ExValue, YES = ExValue, Yes = ExValue,
            NOEXTENDEDVALUE = None,
        }

        public TriggerModes TrgMode
        {
            get { return m_eTrgMode; }
            set { m_eTrgMode = value; }
        }
        private TriggerModes m_eTrgMode = TriggerModes.TRG_PULSE;

        /// <summary>
        /// TRG_PULSE is the only member, so TrgMode holds 0 unless an integer is cast into it.
        /// </summary>
        public enum TriggerModes
        {
            TRG_PULSE = 0,
        }

        /// <summary>
        /// Data series of a time-resolved measurement: its mode and the time intervals per label.
        /// </summary>
        public DataSeriesParameters DataSeries
        {
            get { return m_oDataSeries; }
        }
        /// <summary>
        /// Created once per settings object. The property has no setter, so every reader of
        /// DataSeries works on this same instance.
        /// </summary>
        private DataSeriesParameters m_oDataSeries = new DataSeriesParameters();

        public class DataSeriesParameters
        {
            /// <summary>
            /// This is a separate enum from the outer Modes. Inside DataSeriesParameters, the name
            /// Modes refers to this one.
            /// </summary>
            public enum Modes
            {
                ENDPOINT = 0,
                KINETIC = 1,
            }

            public Modes Mode = Modes.ENDPOINT;
            /// <summary>
            /// These are public fields, so Area can be replaced by assignment, unlike DataSeries
            /// itself.
            /// </summary>
            public DataSeriesArea Area = new DataSeriesArea();
        }

        public class DataSeriesArea
        {
            /// <summary>
            /// One interval per label.
            /// </summary>
            public System.Collections.Generic.List<DataSeriesInterval> Intervalls = new System.Collections.Generic.List<DataSeriesInterval>();
        }

        public class DataSeriesInterval
        {
            /// <summary>
            /// Milliseconds; NaN or not positive: to the end.
            /// </summary>
            public double StopTime = double.NaN;
        }
    }

    #endregion
}
