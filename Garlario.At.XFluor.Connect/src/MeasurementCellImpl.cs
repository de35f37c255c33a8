using System;
using System.Collections.Generic;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// One value of a measurement section as handed to the IMeasurementDataOutput: the WellData
    /// of one well (one label, one cycle, one scan point or multiple-read point) read through the
    /// keys of the label that was current when the cell was made.
    /// The label of a cell is its WellData.MeasurementNumber - 1 (the result output numbers the
    /// labels of a section from 1 there); row and column are those of the WellData (zero based).
    /// </summary>
    public class MeasurementCellImpl : IMeasurementCell
    {
        private MeasurementSectionImpl m_oParent;
        private Label m_oLabel;
        private WellDataPresentationBase m_oPresentation;
        private WellData m_oWellData;
        private DataTypeMeaning m_eDataMeaning = DataTypeMeaning.STANDARD;
        private DataTypeInfo m_eTypeInfo = DataTypeInfo.None;
        private int m_nCuvetteLoop;
        private int m_nWavelength;
        private int m_nWavelengthEx;
        private int m_nWavelengthEm;
        private int m_nMultipleReadsRow;
        private int m_nMultipleReadsCol;

        /// <summary>
        /// A cell without section (z-position data), read with the fluorescence keys.
        /// </summary>
        public MeasurementCellImpl()
        {
            m_oPresentation = new WellDataPresentationFlu();
        }

        public MeasurementCellImpl(MeasurementSectionImpl section)
            : this()
        {
            m_oParent = section;
            if (section != null && section.CurrentLabelNr < section.LabelList.Count)
            {
                m_oLabel = section.CurrentLabel;
                if (m_oLabel.WellDataPresentation != null)
                {
                    m_oPresentation = m_oLabel.WellDataPresentation;
                }
            }
        }

        #region properties

        public WellData WellData
        {
            get { return m_oWellData; }
            set { m_oWellData = value; }
        }

        public DataTypeMeaning DataMeaning
        {
            get { return m_eDataMeaning; }
            set { m_eDataMeaning = value; }
        }

        public DataTypeInfo TypeInfo
        {
            get { return m_eTypeInfo; }
            set { m_eTypeInfo = value; }
        }

        public int CuvetteLoop
        {
            get { return m_nCuvetteLoop; }
            set { m_nCuvetteLoop = value; }
        }

        public int Wavelength
        {
            get { return m_nWavelength; }
            set { m_nWavelength = value; }
        }

        public int WavelengthEx
        {
            get { return m_nWavelengthEx; }
            set { m_nWavelengthEx = value; }
        }

        public int WavelengthEm
        {
            get { return m_nWavelengthEm; }
            set { m_nWavelengthEm = value; }
        }

        /// <summary>
        /// Row of the multiple-read point; -1 marks the mean, -2 the standard deviation of the well.
        /// </summary>
        public int MultipleReadsRow
        {
            get { return m_nMultipleReadsRow; }
            set { m_nMultipleReadsRow = value; }
        }

        public int MultipleReadsCol
        {
            get { return m_nMultipleReadsCol; }
            set { m_nMultipleReadsCol = value; }
        }

        public MeasurementSectionImpl Parent
        {
            get { return m_oParent; }
        }

        #endregion

        #region values

        /// <summary>
        /// The name of the cell's label.
        /// </summary>
        public string GetLabel()
        {
            int nLabel = GetLabelId();
            if (m_oParent != null && nLabel >= 0 && nLabel < m_oParent.GetNumberOfLabels())
            {
                return m_oParent.GetLabelName(nLabel);
            }
            return (m_oLabel != null) ? m_oLabel.Name : "";
        }

        /// <summary>
        /// The value under the mean value key of the label's presentation (an array gives its mean),
        /// 0 when there is none.
        /// </summary>
        public double GetDefaultMeanValueAsDouble()
        {
            object oValue;
            if (m_oWellData == null || !m_oWellData.DataDictionary.TryGetValue(m_oPresentation.GetMeanValueKey(), out oValue) || oValue == null)
            {
                return 0.0;
            }
            return ToDouble(oValue);
        }

        private static double ToDouble(object oValue)
        {
            Array oArray = oValue as Array;
            if (oArray != null)
            {
                if (oArray.Length == 0)
                {
                    return 0.0;
                }
                double dSum = 0.0;
                foreach (object o in oArray)
                {
                    dSum += Convert.ToDouble(o);
                }
                return dSum / oArray.Length;
            }
            return Convert.ToDouble(oValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The validation text of the cell: VALID (also when none is given), NO_VALIDATION, or the
        /// first failing detail (e.g. SIGNAL OVER) of an invalid value.
        /// </summary>
        private string GetValidation()
        {
            object oValue;
            if (m_oWellData == null || !m_oWellData.DataDictionary.TryGetValue(m_oPresentation.GetValidationKey(), out oValue) || oValue == null)
            {
                return "VALID";
            }
            string sValidation = oValue as string;
            string[] sValidations = oValue as string[];
            if (sValidations != null)
            {
                sValidation = (sValidations.Length > 0) ? sValidations[0] : "";
            }
            if (string.IsNullOrEmpty(sValidation) || sValidation == "VALID" || sValidation == "NO_VALIDATION")
            {
                return string.IsNullOrEmpty(sValidation) ? "VALID" : sValidation;
            }
            object oDetails;
            if (m_oWellData.DataDictionary.TryGetValue(m_oPresentation.GetValidationDetailsKey(), out oDetails))
            {
                string[] sDetails = oDetails as string[];
                if (sDetails == null && oDetails is string)
                {
                    sDetails = new string[] { (string)oDetails };
                }
                if (sDetails != null)
                {
                    foreach (string sDetail in sDetails)
                    {
                        foreach (string sPart in sDetail.Split('|'))
                        {
                            if (sPart.Length > 0 && sPart != "VALID")
                            {
                                return sPart;
                            }
                        }
                    }
                }
            }
            return sValidation;
        }

        #endregion

        #region IMeasurementCell

        public string GetDataName()
        {
            return m_oWellData.DataName;
        }

        public int GetSectionId()
        {
            if (m_oParent == null || m_oParent.MeasurementData == null)
            {
                return 0;
            }
            return m_oParent.MeasurementID;
        }

        public int GetLabelId()
        {
            return (int)m_oWellData.MeasurementNumber - 1;
        }

        public UInt32 GetCycle()
        {
            return Label.DetermineCycle(m_oWellData.CycleInfo, m_oParent != null && m_oParent.IsCuvette);
        }

        public int GetRow()
        {
            return (int)m_oWellData.Row;
        }

        public int GetCol()
        {
            return (int)m_oWellData.Col;
        }

        public double GetMeanValue()
        {
            return GetDefaultMeanValueAsDouble();
        }

        /// <summary>
        /// Mean of the ticker values (ms) in seconds.
        /// </summary>
        public double GetMeanTime()
        {
            object oValue;
            if (m_oWellData == null || !m_oWellData.DataDictionary.TryGetValue(m_oPresentation.GetTickerKey(), out oValue) || oValue == null)
            {
                return 0.0;
            }
            return ToDouble(oValue) / 1000.0;
        }

        public double GetMeanFlashTime()
        {
            return GetMeanTime();
        }

        /// <summary>
        /// A cell holds one value (the one at GetDataIndex()), none when the WellData has no value.
        /// </summary>
        public int GetDataLength()
        {
            return (m_oWellData != null && m_oWellData.DataDictionary.ContainsKey(m_oPresentation.GetMeanValueKey())) ? 1 : 0;
        }

        public double GetDataValue(int index)
        {
            return GetMeanValue();
        }

        /// <summary>
        /// Which value of its well the cell holds: the multiple-read point (-1 mean, -2 standard
        /// deviation), the scan point (excitation points negative, -1 for the first, in a 3D scan),
        /// else 0.
        /// </summary>
        public int GetDataIndex()
        {
            if (m_nMultipleReadsRow < 0)
            {
                return m_nMultipleReadsRow;
            }
            if (m_oLabel == null)
            {
                return 0;
            }
            if (m_oLabel.MultipleReadsPerWellPoints > 1)
            {
                return m_oLabel.IndexAtMRWPoint(m_nMultipleReadsRow, m_nMultipleReadsCol);
            }
            if (m_oLabel.ScanType != ScanMode.Point)
            {
                if (m_oLabel.ScanPointsEx > 0 && m_oLabel.ScanPointsEm > 0)
                {
                    return (m_oParent != null && m_oParent.GetSettings().Mode == MeasurementSectionSettings.Modes.F3d)
                        ? -(m_oLabel.IndexAtWavelengthEx(m_nWavelengthEx) + 1)
                        : m_oLabel.IndexAtWavelengthEm(m_nWavelengthEm);
                }
                if (m_oLabel.ScanPointsEx > 0)
                {
                    return m_oLabel.IndexAtWavelengthEx(m_nWavelengthEx);
                }
                if (m_oLabel.ScanPointsEm > 0)
                {
                    return m_oLabel.IndexAtWavelengthEm(m_nWavelengthEm);
                }
            }
            return 0;
        }

        public double GetDataTime(int index)
        {
            return GetMeanTime();
        }

        public bool IsValid(int index)
        {
            string sValidation = GetValidation();
            return sValidation == "VALID" || sValidation == "NO_VALIDATION";
        }

        public string InvalidTag(int index)
        {
            return IsValid(index) ? "" : GetValidation();
        }

        /// <summary>
        /// The gain index (KeyValueItem GAININDEX) and the z-position (Dictionary with ZPOSITION)
        /// of the value, where the WellData has them.
        /// </summary>
        public Object[] GetMetaData()
        {
            List<object> oMetaData = new List<object>();
            object oValue;
            if (m_oWellData.DataDictionary.TryGetValue("SCAN.HEADER.GAIN.INDEX", out oValue) && oValue is int)
            {
                KeyValueItem oGainIndex = new KeyValueItem();
                oGainIndex.Name = "GAININDEX";
                oGainIndex.Value = (int)oValue;
                oMetaData.Add(oGainIndex);
            }
            if (m_oWellData.DataDictionary.TryGetValue(m_oPresentation.GetZPositionKey(), out oValue) && oValue is int)
            {
                Dictionary<string, int> oZPosition = new Dictionary<string, int>();
                oZPosition.Add("ZPOSITION", (int)oValue);
                oMetaData.Add(oZPosition);
            }
            return oMetaData.ToArray();
        }

        public string GetWellIdentifier()
        {
            return m_oWellData.WellIdentifier;
        }

        public void Dispose()
        {
            m_oWellData = null;
            m_oParent = null;
            m_oLabel = null;
        }

        #endregion
    }
}
