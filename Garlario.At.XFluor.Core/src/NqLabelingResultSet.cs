/*
 * Extends the base quantification result set with two more absorbance readings per well (m_oAbs3
 * and m_oAbs4). It uses them both to correct the base class's two corrected absorbances,
 * concentration and ratio, and to compute a separate concentration for each of the two readings.
 * Each reading first has the well's reference absorbance and a blank offset subtracted. With
 * individual blanking the offset comes from that well's own blanking results; otherwise it comes
 * from plate-wide values in m_oBlankingDiffs. Callers store readings through SetAbs before any
 * getter or WriteData can return non-null values for them.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
	public class NqLabelingResultSet : NqQuantifyResultSet
	{
		/// <summary>
		/// Divisors for the two added concentrations; m_fExt4 stays 0 when Cnfg3 has type None.
		/// </summary>
		private double m_fExt3;
		private double m_fExt4;
		/// <summary>
		/// Raw readings per well, filled only by SetAbs; a well with no entry makes the getters
		/// return null or fall back to the base result.
		/// </summary>
		private Dictionary<SimpleWell, double?> m_oAbs3;
		private Dictionary<SimpleWell, double?> m_oAbs4;

		/// <summary>
		/// Weights for subtracting the two added readings from the base channel-1 reading (C260)
		/// and channel-2 reading (CRatio); the dye2 weights stay 0 without Cnfg3, so those terms
		/// drop out.
		/// </summary>
		private float m_fC260dye1;
		private float m_fC260dye2;
		private float m_fCRatioDye1;
		private float m_fCRatioDye2;

		/// <summary>
		/// Decimal places used by the public GetConc3 and GetConc4.
		/// </summary>
		const int cNrOfDigitsForDyeConc = 4;

		public NqLabelingResultSet(SimplePlate plate, NqBlankingResult res)
			: base(plate, res)
		{
			// Cnfg2 always supplies the first set of factors; Cnfg3 is read only when its type is
			// not None.
			m_fExt3 = m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg2][NqValue.Groesse4].Absorbtion;

			m_fC260dye1 = (float)m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg2][NqValue.Groesse1].Absorbtion;
			m_fCRatioDye1 = (float)m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg2][NqValue.Groesse2].Absorbtion;

			if (m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg3].Type != NqConfigType.None)
			{
				m_fExt4 = m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg3][NqValue.Groesse4].Absorbtion;

				m_fC260dye2 = (float)m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg3][NqValue.Groesse1].Absorbtion;
				m_fCRatioDye2 = (float)m_oBlankingResult.NqKey.Configs[NqConfigIndex.Cnfg3][NqValue.Groesse2].Absorbtion;
			}

			// The selected-well count only presizes the dictionaries and does not restrict which
			// wells can be stored.
			int plateElements = m_oPlate.SelectedWells.Length;
			m_oAbs3 = new Dictionary<SimpleWell, double?>(plateElements);
			m_oAbs4 = new Dictionary<SimpleWell, double?>(plateElements);

			// Plate-wide blank offsets for the added readings, each taken from the blanking result
			// indexed against Groesse3, as the per-well branches also do; the non-individual
			// branches below read these keys.
			m_oBlankingDiffs.Add(NqValue.Groesse4, m_oBlankingResult[NqValue.Groesse4, NqValue.Groesse3]);
			m_oBlankingDiffs.Add(NqValue.Groesse5, m_oBlankingResult[NqValue.Groesse5, NqValue.Groesse3]);
		}

		/// <summary>
		/// Groesse4 is stored in m_oAbs3 and Groesse5 in m_oAbs4; every other value goes to the
		/// base set. A later call for the same well and value overwrites the earlier one. A
		/// position with no well on the plate throws.
		/// </summary>
		public override void SetAbs(int row, int col, NqValue dataName, double value)
		{
			SimpleWell well = m_oPlate[row, col];
			if (well != null)
			{
				switch (dataName)
				{
					case NqValue.Groesse4:
						m_oAbs3[well] = value;
						break;
					case NqValue.Groesse5:
						m_oAbs4[well] = value;
						break;
					default:
						base.SetAbs(row, col, dataName, value);
						break;
				}
				return;
			}
			throw new ApplicationException("Called SetAbs for unknown position");
		}

		/// <summary>
		/// The row/column overloads look up the well and delegate to the private well-based
		/// versions below.
		/// </summary>
		public override double? GetAbs1Netto(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs1Netto(well);
		}

		public override double? GetAbs2Netto(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs2Netto(well);
		}
		public double? GetAbs3(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs3(well);
		}

		public double? GetAbs3Netto(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs3Netto(well);
		}

		public double? GetAbs4(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs4(well);
		}

		public double? GetAbs4Netto(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			return GetAbs4Netto(well);
		}

		/// <summary>
		/// A negative concentration is clamped to 0, then the value is rounded to
		/// cNrOfDigitsForDyeConc places, e.g. -0.002 gives 0 and 5.333333 gives 5.3333; null passes
		/// through unchanged. Math.Round uses its default midpoint-to-even mode.
		/// </summary>
		public double? GetConc3(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			double? ret = GetConc3(well);
			if (ret < 0 && ret != null)
			{
				ret = 0;
			}
			ret = (ret == null) ? null : (double?)Math.Round((double)ret, NqLabelingResultSet.cNrOfDigitsForDyeConc);
			return ret;
		}

		public double? GetConc4(int row, int col)
		{
			SimpleWell well = m_oPlate[row, col];
			double? ret = GetConc4(well);
			if (ret < 0 && ret != null)
			{
				ret = 0;
			}
			ret = (ret == null) ? null : (double?)Math.Round((double)ret, NqLabelingResultSet.cNrOfDigitsForDyeConc);
			return ret;

		}


		private double? GetAbs3(SimpleWell well)
		{
			if (m_oAbs3.ContainsKey(well))
			{
				return m_oAbs3[well];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the corrected channel-1 absorbance a - m_fC260dye1*a3 - m_fC260dye2*a4, where
		/// each term is raw minus reference minus blank offset. Example: a = 1.0-0.1-0.05 = 0.85,
		/// a3 = 0.5-0.1-0 = 0.4, m_fC260dye1 = 0.25 and m_fC260dye2 = 0 give 0.85-0.1 = 0.75.
		/// </summary>
		private double? GetAbs1Netto(SimpleWell well)
		{
			double? fRet = null;
			m_oAppLogger.Debug("GetAbs1Netto(well): well " + well);

			// All four readings must exist for the correction; otherwise the uncorrected base
			// value is returned. The dictionaries only check keys, so a stored null value would
			// throw at .Value.
			if (m_oAbs1.ContainsKey(well) &&
				m_oAbs3.ContainsKey(well) &&
				m_oAbs4.ContainsKey(well) &&
				m_oAbsRef.ContainsKey(well))
			{
				if (isIndividualBlanking())
				{
					m_oAppLogger.Debug("GetAbs1Netto(well): start ");
					double a = m_oAbs1[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse1] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);

					fRet = a - m_fC260dye1 * a260_dye1 - m_fC260dye2 * a260_dye2;
					m_oAppLogger.Debug("GetAbs1Netto(well): fReturn " + fRet);
				}
				else
				{
					m_oAppLogger.Debug("GetAbs1Netto(well): start ");
					double a = m_oAbs1[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse1];
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse4];
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse5];
					fRet = a - m_fC260dye1 * a260_dye1 - m_fC260dye2 * a260_dye2;
					m_oAppLogger.Debug("GetAbs1Netto(well): fReturn " + fRet);
				}

			}
			else
			{
				// The base keyword calls the base implementation, so this does not recurse back
				// into the override.
				fRet = base.GetAbs1Netto(well.Row, well.Column);
			}
			return fRet;
		}

		/// <summary>
		/// Same as GetAbs1Netto but for channel 2, weighted with the CRatio factors.
		/// </summary>
		private double? GetAbs2Netto(SimpleWell well)
		{
			double? fRet = null;
			m_oAppLogger.Debug("GetAbs2Netto(well): well " + well);

			if (m_oAbs2.ContainsKey(well) &&
				m_oAbs3.ContainsKey(well) &&
				m_oAbs4.ContainsKey(well) &&
				m_oAbsRef.ContainsKey(well))
			{
				if (isIndividualBlanking())
				{
					m_oAppLogger.Debug("GetAbs2Netto(well): start ");
					double a = m_oAbs2[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse2] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);

					fRet = a - m_fCRatioDye1 * a260_dye1 - m_fCRatioDye2 * a260_dye2;
					m_oAppLogger.Debug("GetAbs2Netto(well): fReturn " + fRet);
				}
				else
				{
					m_oAppLogger.Debug("GetAbs2Netto(well): start ");
					double a = m_oAbs2[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse2];
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse4];
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse5];
					fRet = a - m_fCRatioDye1 * a260_dye1 - m_fCRatioDye2 * a260_dye2;
					m_oAppLogger.Debug("GetAbs2Netto(well): fReturn " + fRet);
				}
			}
			else
			{
				fRet = base.GetAbs2Netto(well.Row, well.Column);
			}
			return fRet;
		}

		/// <summary>
		/// Net value of the first added reading without any cross-correction; returns null when the
		/// reading or the reference is missing, and also when either stored value is null, through
		/// lifted nullable arithmetic.
		/// </summary>
		private double? GetAbs3Netto(SimpleWell well)
		{
			double? fRet = null;

			if (m_oAbs3.ContainsKey(well) && m_oAbsRef.ContainsKey(well))
			{
				if (isIndividualBlanking())
				{
					double? tmp = m_oAbs3[well] - m_oAbsRef[well];
					double d6 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3];
					fRet = tmp - d6;
				}
				else
				{
					double? tmp = m_oAbs3[well] - m_oAbsRef[well];
					double d6 = m_oBlankingDiffs[NqValue.Groesse4];
					fRet = tmp - d6;
				}
			}
			return fRet;
		}

		private double? GetAbs4(SimpleWell well)
		{
			if (m_oAbs4.ContainsKey(well))
			{
				return m_oAbs4[well];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same as GetAbs3Netto for the second added reading, using the Groesse5 blank offset.
		/// </summary>
		private double? GetAbs4Netto(SimpleWell well)
		{
			double? fRet = null;

			if (m_oAbs4.ContainsKey(well) && m_oAbsRef.ContainsKey(well))
			{
				if (isIndividualBlanking())
				{
					double? tmp = m_oAbs4[well] - m_oAbsRef[well];
					double d6 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3];
					fRet = tmp - d6;
				}
				else
				{
					double? tmp = m_oAbs4[well] - m_oAbsRef[well];
					double d6 = m_oBlankingDiffs[NqValue.Groesse5];
					fRet = tmp - d6;
				}
			}
			return fRet;
		}

		/// <summary>
		/// Replaces the base concentration only when the base returns a value and both added
		/// readings and the reference are present and non-null. The corrected channel-1 absorbance
		/// is then scaled by m_fExt / m_fHight, e.g. 0.75 * 50 / 0.5 = 75.
		/// </summary>
		protected override double? GetConc(SimpleWell well)
		{
			double? fRet = base.GetConc(well);

			if (fRet != null &&
				m_oAbs3.ContainsKey(well) &&
				m_oAbs4.ContainsKey(well) &&
				m_oAbsRef.ContainsKey(well) &&
				m_oAbs3[well] != null &&
				m_oAbs4[well] != null &&
				m_oAbsRef[well] != null)
			{
				if (isIndividualBlanking())
				{
					double a = m_oAbs1[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse1] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);

					double fConcNetto = (a - m_fC260dye1 * a260_dye1 - m_fC260dye2 * a260_dye2) * m_fExt / m_fHight;
					fRet = fConcNetto;
				}
				else
				{
					double a = m_oAbs1[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse1];
					double a260_dye1 = m_oAbs3[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse4];
					double a260_dye2 = m_oAbs4[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse5];
					double fConcNetto = (a - m_fC260dye1 * a260_dye1 - m_fC260dye2 * a260_dye2) * m_fExt / m_fHight;
					fRet = fConcNetto;
				}
			}
			return fRet;
		}

		/// <summary>
		/// Ratio of corrected channel 1 to corrected channel 2, under the same conditions as
		/// GetConc. A zero denominator gives an infinite or NaN double rather than an exception.
		/// </summary>
		protected override double? GetRatio(SimpleWell well)
		{
			double? fRet = base.GetRatio(well);

			if (fRet != null &&
				m_oAbs3.ContainsKey(well) &&
				m_oAbs4.ContainsKey(well) &&
				m_oAbsRef.ContainsKey(well) &&
				m_oAbs3[well] != null && 
				m_oAbs4[well] != null &&
				m_oAbsRef[well] != null)
			{
				if (isIndividualBlanking())
				{
					double a1 = m_oAbs1[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse1] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a2 = m_oAbs2[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse2] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a3 = m_oAbs3[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);
					double a4 = m_oAbs4[well].Value - m_oAbsRef[well].Value - (m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3]);

					double fRatioNetto = (a1 - m_fC260dye1 * a3 - m_fC260dye2 * a4) / (a2 - m_fCRatioDye1 * a3 - m_fCRatioDye2 * a4);
					fRet = fRatioNetto;
				}
				else
				{
					double a1 = m_oAbs1[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse1];
					double a2 = m_oAbs2[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse2];
					double a3 = m_oAbs3[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse4];
					double a4 = m_oAbs4[well].Value - m_oAbsRef[well].Value - m_oBlankingDiffs[NqValue.Groesse5];
					double fRatioNetto = (a1 - m_fC260dye1 * a3 - m_fC260dye2 * a4) / (a2 - m_fCRatioDye1 * a3 - m_fCRatioDye2 * a4);
					fRet = fRatioNetto;
				}
			}
			return fRet;
		}

		/// <summary>
		/// Concentration of the first added reading: net absorbance * 1,000,000 / m_fExt3 /
		/// m_fHight. Example: net 0.4, m_fExt3 150000 and m_fHight 0.5 give 400000/150000 = 2.6667,
		/// then 5.3333. No clamping or rounding is applied here, only in the public overload.
		/// </summary>
		private double? GetConc3(SimpleWell well)
		{
			if (m_oAbs3.ContainsKey(well))
			{
				// The reference and blank are subtracted only when a non-null reference exists for
				// the well.
				if (m_oAbsRef.ContainsKey(well) && m_oAbsRef[well] != null)
				{
					if (isIndividualBlanking())
					{
						double? fTemp1 = m_oAbs3[well] - m_oAbsRef[well];
						double d5 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse4] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3];
						double? fTemp2 = fTemp1 - d5;
						double? fTemp3 = fTemp2 * 1000000;
						double dTemp = m_fExt3;
						double? fTemp4 = fTemp3 / dTemp;
						double dTemp1 = m_fHight;
						return fTemp4 / dTemp1;
					}
					else
					{
						double? fTemp1 = m_oAbs3[well] - m_oAbsRef[well];
						double d5 = m_oBlankingDiffs[NqValue.Groesse4];
						double? fTemp2 = fTemp1 - d5;
						double? fTemp3 = fTemp2 * 1000000;
						double dTemp = m_fExt3;
						double? fTemp4 = fTemp3 / dTemp;
						double dTemp1 = m_fHight;
						return fTemp4 / dTemp1;
					}
				}
				else
				{
					// Without a reference the raw reading is scaled directly, with no blank
					// subtraction.
					double? fTemp3 = m_oAbs3[well] * 1000000;
					double dTemp = m_fExt3;
					double? fTemp4 = fTemp3 / dTemp;
					//similar to sample dataset -> no well depth
					double dTemp1 = m_fHight;
					return fTemp4 / dTemp1;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Mirrors GetConc3 for the second added reading, using m_fExt4 and the Groesse5 blank.
		/// </summary>
		private double? GetConc4(SimpleWell well)
		{
			if (m_oAbs4.ContainsKey(well))
			{
				if (m_oAbsRef.ContainsKey(well) && m_oAbsRef[well] != null)
				{
					if (isIndividualBlanking())
					{
						double? fTemp1 = m_oAbs4[well] - m_oAbsRef[well];
						double d5 = m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse5] - m_oBlankingResult.m_oBlankingResults[well][NqValue.Groesse3];
						double? fTemp2 = fTemp1 - d5;
						double? fTemp3 = fTemp2 * 1000000;
						double dTemp = m_fExt4;
						double? fTemp4 = fTemp3 / dTemp;
						double dTemp1 = m_fHight;
						return fTemp4 / dTemp1;
					}
					else
					{
						double? fTemp1 = m_oAbs4[well] - m_oAbsRef[well];
						double d5 = m_oBlankingDiffs[NqValue.Groesse5];
						double? fTemp2 = fTemp1 - d5;
						double? fTemp3 = fTemp2 * 1000000;
						double dTemp = m_fExt4;
						double? fTemp4 = fTemp3 / dTemp;
						double dTemp1 = m_fHight;
						return fTemp4 / dTemp1;
					}
				}
				else
				{

					double? fTemp3 = m_oAbs4[well] * 1000000;
					double dTemp = m_fExt4;
					double? fTemp4 = fTemp3 / dTemp;
					double dTemp1 = m_fHight;

					return fTemp4 / dTemp1;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Appends this class's per-well values after the base values. The layout depends on
		/// whether the second added reading holds a value: 4 values (6 in detail mode) with it, 2
		/// (3 in detail mode) without it. Example: base data of length n gives n+6 in detail mode.
		/// </summary>
		protected internal override double?[] WriteData(SimpleWell well)
		{
			double?[] oAuslagern;
			if (m_oAbs4.ContainsKey(well) && m_oAbs4[well] != null)
			{
				if (isSummarySheetDetail())
				{
					// The concentrations go through the row/column overloads, so written
					// concentrations are clamped and rounded while the net absorbances are not.
					oAuslagern = new double?[] { GetAbs3Netto(well), GetAbs4Netto(well),
												GetConc3(well.Row, well.Column), GetConc4(well.Row, well.Column),
												GetAbs3(well), GetAbs4(well)};
				}
				else
				{
					oAuslagern = new double?[] { GetAbs3Netto(well), GetAbs4Netto(well),
												GetConc3(well.Row, well.Column), GetConc4(well.Row, well.Column) };
				}
			}
			else
			{
				if (isSummarySheetDetail())
				{
					oAuslagern = new double?[] { GetAbs3Netto(well),
												GetConc3(well.Row, well.Column),
												GetAbs3(well)};
				}
				else
				{
					oAuslagern = new double?[] { GetAbs3Netto(well),
												GetConc3(well.Row, well.Column)};
				}
			}
			// The base values come first, so their positions in the output stay the same whichever
			// layout is chosen.
			double?[] oWriteData = base.WriteData(well);
			double?[] oRetVal = new double?[oAuslagern.Length + oWriteData.Length];
			oWriteData.CopyTo(oRetVal, 0);
			oAuslagern.CopyTo(oRetVal, oWriteData.Length);

			return oRetVal;
		}
	}
}
