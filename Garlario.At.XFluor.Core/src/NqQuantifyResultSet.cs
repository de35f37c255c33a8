/*
 * Stores per-well absorbance readings for two measuring values plus a reference, and derives
 * blank-corrected absorbances, a concentration and an Abs1/Abs2 ratio from them. The constructor
 * takes the plate and a blanking result, from which it caches the plate-wide blank values and the
 * factor used in the concentration. Readings arrive through SetAbs by plate position. Every
 * derived getter reads XFluorSettings.NQIndividualBlanking at call time to choose between the
 * well's own blank readings and the cached plate-wide values. The Write methods collect these
 * values into fixed-order arrays per well, and a missing reading gives null rather than an
 * exception.
 */
namespace Garlario.At.XFluor.Core
{
    using System;
    using System.Collections.Generic;

    using Garlario.At.Common;
    using Garlario.At.Common.Results;

    public class NqQuantifyResultSet
    {
        #region Fields

        /// <summary>
        /// Decimal places used by the public GetConc and GetRatio; for example 2.03125 is returned
        /// as 2.03.
        /// </summary>
        private const int cNrOfDigitsForDNAconcAndRatio = 2;

        /// <summary>
        /// Factor applied to the corrected Abs1 in every concentration; set once in the constructor
        /// from the first config's Abs1 entry.
        /// </summary>
        protected double m_fExt;

        /// <summary>
        /// Divisor of every concentration, starting from the optical path default setting.
        /// </summary>
        protected double m_fHight = XFluorSettings.NqOpticalPathDefault;

        /// <summary>
        /// Readings keyed by well and written by SetAbs; a well with no entry makes the getters
        /// that need it return null.
        /// </summary>
        protected Dictionary<SimpleWell, double?> m_oAbs1;

        protected Dictionary<SimpleWell, double?> m_oAbs2;

        /// <summary>
        /// Holds the readings passed to SetAbs as Abs3.
        /// </summary>
        protected Dictionary<SimpleWell, double?> m_oAbsRef;
        
        /// <summary>
        /// Filled in the constructor with the blanking result's value for (Abs1, Abs3) and for
        /// (Abs2, Abs3); subtracted whole when individual blanking is off.
        /// </summary>
        protected Dictionary<NqValue, double> m_oBlankingDiffs =
            new Dictionary<NqValue, double>();

        protected NqBlankingResult m_oBlankingResult;

        protected SimplePlate m_oPlate;

        protected ApplicationLogging m_oAppLogger;
        #endregion


        #region Constructors and Destructors

        /// <summary>
        /// The plate must be non-null, because its SelectedWells count sizes the three reading
        /// dictionaries.
        /// </summary>
        public NqQuantifyResultSet(SimplePlate plate, NqBlankingResult res)
        {
            m_oPlate = plate;
            int iCount =  m_oPlate.SelectedWells.Length;

            m_oAbs1 = new Dictionary<SimpleWell, double?>(iCount);
            m_oAbs2 = new Dictionary<SimpleWell, double?>(iCount);

            m_oAbsRef = new Dictionary<SimpleWell, double?>(iCount); 

            m_oAppLogger = LogManager.GetLogger();

            m_oBlankingResult = res;
            m_oBlankingDiffs.Add(
                NqValue.Abs1, m_oBlankingResult[NqValue.Abs1, NqValue.Abs3]);
            m_oBlankingDiffs.Add(
                NqValue.Abs2, m_oBlankingResult[NqValue.Abs2, NqValue.Abs3]);

            m_fExt = m_oBlankingResult.NqKey.Configs[0][NqValue.Abs1].Absorbtion;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// An existing reading for the well is overwritten. A position the plate does not resolve,
        /// or a name other than Abs1, Abs2 or Abs3, throws ApplicationException.
        /// </summary>
        public virtual void SetAbs(int row, int col, NqValue dataName, double value)
        {
            SimpleWell well = m_oPlate[row, col];
            
            if (well != null)
            {
                switch (dataName)
                {
                    case NqValue.Abs1:
                        m_oAbs1[well] = value;
                        return;
                    case NqValue.Abs2:
                        m_oAbs2[well] = value;
                        return;
                    case NqValue.Abs3:
                        m_oAbsRef[well] = value;
                        return;
                    default:
                        throw new ApplicationException("Called SetAbs for unknown name");
                }
            }

            // Reached only when the well is null, because every case in the switch either returns
            // or throws.
            throw new ApplicationException("Called SetAbs for unknown position");
        }

        public double? GetAbs1(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            return this.GetAbs1(well);
        }

        public virtual double? GetAbs1Netto(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            m_oAppLogger.Debug("GetAbs1Netto: row " + row + " col " + col);
            return GetAbs1Netto(well);
        }


        public double? GetAbs2(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            return this.GetAbs2(well);
        }

        public virtual double? GetAbs2Netto(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            return GetAbs2Netto(well);
        }

        /// <summary>
        /// A negative concentration is clamped to 0 before rounding, so -0.3 is returned as 0. A
        /// null from the well overload stays null, because the lifted comparison with null is
        /// false.
        /// </summary>
        public double? GetConc(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            double? fValue = GetConc(well);
            if ((fValue < 0) && fValue.HasValue)
            {
                fValue = 0;
            }

            return fValue.HasValue ? (double?)Math.Round(fValue.Value, cNrOfDigitsForDNAconcAndRatio) : null;
        }

        /// <summary>
        /// A negative ratio becomes NaN rather than 0, and Math.Round leaves NaN unchanged. For
        /// example, -1.2 is returned as NaN, while null stays null.
        /// </summary>
        public double? GetRatio(int row, int col)
        {
            SimpleWell well = m_oPlate[row, col];
            double? fValue = GetRatio(well);
            if ((fValue < 0) && fValue.HasValue)
            {
                fValue = double.NaN;
            }

            return fValue.HasValue ? (double?)Math.Round(fValue.Value, cNrOfDigitsForDNAconcAndRatio) : null;
        }

        #endregion

        #region Methods

        private double? GetAbs1(SimpleWell well)
        {
            if (m_oAbs1.ContainsKey(well))
            {
                return m_oAbs1[well];
            }

            return null;
        }

        /// <summary>
        /// Needs both an Abs1 and a reference entry, and nullable arithmetic gives null if either
        /// stored value is null. For example, with Abs1 0.80, reference 0.10 and a blank difference
        /// of 0.05, the result is 0.65.
        /// </summary>
        private double? GetAbs1Netto(SimpleWell well)
        {
            double? fReturn = null;
            m_oAppLogger.Debug("GetAbs1Netto(well): well " + well);
            if (m_oAbs1.ContainsKey(well) && m_oAbsRef.ContainsKey(well))
            {
                if (isIndividualBlanking())
                {
                    m_oAppLogger.Debug("GetAbs1Netto(well): start ");
                    // The well's own blank Abs1 minus its blank Abs3 is subtracted, mirroring the
                    // plate-wide correction in the else branch.
                    fReturn = m_oAbs1[well] - m_oAbsRef[well]
                              - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs1]
                                 - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3]);
                    m_oAppLogger.Debug("GetAbs1Netto(well): fReturn " + fReturn);
                }
                else
                {
                    m_oAppLogger.Debug("GetAbs1Netto(well): start ");
                    fReturn = m_oAbs1[well] - m_oAbsRef[well]
                              - this.m_oBlankingDiffs[NqValue.Abs1];
                    m_oAppLogger.Debug("GetAbs1Netto(well): fReturn " + fReturn);
                }
            }

            return fReturn;
        }

        private double? GetAbs2(SimpleWell well)
        {
            if (m_oAbs2.ContainsKey(well))
            {
                return m_oAbs2[well];
            }

            return null;
        }

        /// <summary>
        /// Same scheme as GetAbs1Netto, but with Abs2 and its blank offset.
        /// </summary>
        private double? GetAbs2Netto(SimpleWell well)
        {
            double? fReturn = null;

            if (m_oAbs2.ContainsKey(well) && m_oAbsRef.ContainsKey(well))
            {
                if (this.isIndividualBlanking())
                {
                    fReturn = m_oAbs2[well] - m_oAbsRef[well]
                              - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs2]
                                 - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3]);
                }
                else
                {
                    fReturn = m_oAbs2[well] - m_oAbsRef[well]- 
                              this.m_oBlankingDiffs[NqValue.Abs2];
                }
            }

            return fReturn;
        }

        private double? GetAbsRef(SimpleWell well)
        {
            if (m_oAbsRef.ContainsKey(well))
            {
                return m_oAbsRef[well];
            }

            return null;
        }

        /// <summary>
        /// Individual blanking subtracts the well's own blank Abs3. Otherwise it subtracts the
        /// single-key Abs3 value of the blanking result, not an entry of m_oBlankingDiffs.
        /// </summary>
        private double? GetAbsRefNetto(SimpleWell well)
        {
            double? fReturn = null;

            if (m_oAbsRef.ContainsKey(well))
            {
                if (this.isIndividualBlanking())
                {
                    fReturn = m_oAbsRef[well]
                              - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3];
                }
                else
                {
                    fReturn = m_oAbsRef[well] - m_oBlankingResult[NqValue.Abs3];
                }
            }

            return fReturn;
        }

        /// <summary>
        /// Returns null without an Abs1 entry. With a non-null reference, it returns (Abs1 -
        /// reference - blank offset) * m_fExt / m_fHight. For example, (0.80 - 0.10 - 0.05) * 50 /
        /// 1 gives 32.5.
        /// </summary>
        protected virtual double? GetConc(SimpleWell well)
        {
            if (this.m_oAbs1.ContainsKey(well))
            {
                if (m_oAbsRef.ContainsKey(well))
                {
                    double? x = m_oAbsRef[well];
                    if (x != null)
                    {
                        if (this.isIndividualBlanking())
                        {
                            double fBlankOfWell = m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs1];

                            double? absX = this.m_oAbs1[well] - this.m_oAbsRef[well];


                            double fDiff = m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs1]
                            - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3];

                            return
                                ( ( absX - fDiff) * m_fExt) /this.m_fHight;
                        }

                        return
                            ((m_oAbs1[well] - m_oAbsRef[well] - m_oBlankingDiffs[NqValue.Abs1]) * m_fExt)
                                   /this.m_fHight;
                    }
                }

                    // Taken when the reference entry is missing or null. Abs1 is then used
                    // uncorrected, with no reference or blank subtraction.
                    return
                        ((m_oAbs1[well] * m_fExt))
                             / this.m_fHight;
            }

            return null;
        }

        /// <summary>
        /// Needs both an Abs1 and an Abs2 entry. When the reference is present and non-null, each
        /// reading is corrected like its Netto value before dividing. For example, (0.80 - 0.10 -
        /// 0.05) / (0.45 - 0.10 - 0.03) = 0.65 / 0.32 = 2.03125.
        /// </summary>
        protected virtual double? GetRatio(SimpleWell well)
        {
            if (this.m_oAbs1.ContainsKey(well) && this.m_oAbs2.ContainsKey(well))
            {
                if (m_oAbsRef.ContainsKey(well))
                {
                    double? x = m_oAbsRef[well];
                    if (x != null)
                    {
                        if (this.isIndividualBlanking())
                        {
                            double fDiffAbs1 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs1]
                            - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3];

                            double fDiffAbs2 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs2]
                            - m_oBlankingResult.m_oBlankingResults[well][NqValue.Abs3];


                            double? absX = this.m_oAbs1[well] - this.m_oAbsRef[well]
                              - fDiffAbs1;

                            double? absRatio = this.m_oAbs2[well] - this.m_oAbsRef[well]
                             - fDiffAbs2;

                            // Double division, so a corrected Abs2 of zero gives Infinity, or NaN
                            // if the numerator is also zero, instead of an exception.
                            return
                                absX /
                                absRatio;
                        }

                        return
                         (m_oAbs1[well] - m_oAbsRef[well] - m_oBlankingDiffs[NqValue.Abs1])
                               / (m_oAbs2[well] - m_oAbsRef[well] - m_oBlankingDiffs[NqValue.Abs2]);
                    }
                }


                    // Without a usable reference the ratio is simply raw Abs1 over raw Abs2, with
                    // no blank correction.
                    return
                        (m_oAbs1[well])
                            / (m_oAbs2[well]);
            }

            return null;
        }


        /// <summary>
        /// Fixed slot order: net Abs1, net Abs2, concentration, ratio, and in the detailed layout
        /// also raw Abs1, raw Abs2 and reference. Concentration and ratio come through the
        /// row/column overloads, so they are clamped and rounded while the net values are not
        /// rounded.
        /// </summary>
        protected internal virtual double?[] WriteData(SimpleWell well)
        {
            double?[] data = null;
            
            if (this.isSummarySheetDetail())
            {
                data = new double?[7];
                data[0] = this.GetAbs1Netto(well.Row, well.Column);
                data[1] = this.GetAbs2Netto(well.Row, well.Column);
                data[2] = this.GetConc(well.Row, well.Column);
                data[3] = this.GetRatio(well.Row, well.Column);
                data[4] = this.GetAbs1(well);
                data[5] = this.GetAbs2(well);
                data[6] = this.GetAbsRef(well);
            }
            else
            {
                data = new double?[4];
                data[0] = this.GetAbs1Netto(well.Row, well.Column);
                data[1] = this.GetAbs2Netto(well.Row, well.Column);
                data[2] = this.GetConc(well.Row, well.Column);
                data[3] = this.GetRatio(well.Row, well.Column);
            }

          
            return data;
        }


        /// <summary>
        /// Raw readings in slots 0 to 2, followed by the clamped and rounded concentration and
        /// ratio.
        /// </summary>
        protected internal virtual double?[] WriteRawDataBrutto(SimpleWell well)
        {
            double?[] rawData = new double?[5];

            rawData[0] = this.GetAbs1(well);
            rawData[1] = this.GetAbs2(well);
            rawData[2] = this.GetAbsRef(well);
            rawData[3] = this.GetConc(well.Row, well.Column);
            rawData[4] = this.GetRatio(well.Row, well.Column);

            return rawData;
        }

        /// <summary>
        /// Same layout as WriteRawDataBrutto, but slots 0 to 2 hold blank-corrected values,
        /// including the corrected reference.
        /// </summary>
        protected internal virtual double?[] WriteRawDataNetto(SimpleWell well)
        {
            double?[] rawData = new double?[5];

            rawData[0] = this.GetAbs1Netto(well);
            rawData[1] = this.GetAbs2Netto(well);
            rawData[2] = this.GetAbsRefNetto(well);
            rawData[3] = this.GetConc(well.Row, well.Column);
            rawData[4] = this.GetRatio(well.Row, well.Column);

            return rawData;
        }

        /// <summary>
        /// Reads the setting on every call, so changing it between calls switches how all later net
        /// values, concentrations and ratios are corrected.
        /// </summary>
        public bool isIndividualBlanking()
        {
            bool temp = true;
            temp = XFluorSettings.NQIndividualBlanking;

            return temp;
        }

        /// <summary>
        /// Also read on every call; it decides whether WriteData returns 7 slots or 4.
        /// </summary>
        public bool isSummarySheetDetail()
        {
            bool temp = true;
            temp = XFluorSettings.NQResultPresentation;

          
                return temp;
        }

        #endregion
    }
}
