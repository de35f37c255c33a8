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

        public enum Modes
        {
            Single   = 0,
            Scan3D   = 1,
            Scan     = 2,
            Multilabel = 3,
        }

        public Kinetics Kinetic
        {
            get { return m_eKinetic; }
            set { m_eKinetic = value; }
        }
        private Kinetics m_eKinetic = Kinetics.Endpoint;

        public enum Kinetics
        {
            Endpoint = 0,
            Kinetic = 1,
            WellKinetic = 2,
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
        }

        public Shows Show
        {
            get { return m_eShow; }
            set { m_eShow = value; }
        }
        private Shows m_eShow = Shows.All;

        public enum Shows
        {
            Measured = 0,
            All = 1,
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
        }

        public DisplayTimes DisplayTime
        {
            get { return m_eDisplayTime; }
            set { m_eDisplayTime = value; }
        }
        private DisplayTimes m_eDisplayTime = DisplayTimes.NoTime;

        public enum DisplayTimes
        {
            TimePerCycle = 0,
            TimePerWell = 1,
            NoTime = 2,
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
        }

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
        }
    }

    #endregion
}
