/*
 * Holds the settings for a "wait for temperature" step: a minimum and maximum temperature, kept
 * internally in tenths of a degree, and an optional maximum wait time. The allowed bounds for each
 * temperature come from the reader's "PLATE" range, read in InitStripeDefs, and are narrowed
 * around the target of the nearest preceding "idTemperature" stripe by UpdateMinMaxRanges.
 * MakeNewStripe presets the values from that target unless data was already cloned or loaded, as
 * tracked by m_bLoaded. ValidateStripe checks the stored values against those bounds, and
 * GetFileData and SetFileData convert them to and from the WaitTemperature file object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
	[Serializable]
	public class WaitTemperatureData : XFluorStripeData, ISerializable
	{
		#region Defines

		public const string DefStripeKey = "idWaitTemperature";
		public const string DefGroupKey = "grpGeneral";

		#endregion

		#region Members

		/// <summary>
		/// Stored in tenths, so 240 here is presented as 24.0 through MinTemp, and 250 below as
		/// 25.0 through MaxTemp.
		/// </summary>
		private GarlarioDecimal m_oMinTemp = new GarlarioDecimal(240);
		private GarlarioDecimal m_oMaxTemp = new GarlarioDecimal(250);
		private TimeSpan m_objWaitTime = new TimeSpan(0, 1, 0);
		private bool m_bUseWaitTime = false;
		private NumRange m_objTempRangePlate;
		private NumRange m_objTempRangeCuvette;
		private int m_nMinRangePlateMin;
		private int m_nMinRangePlateMax;
		private int m_nMaxRangePlateMin;
		private int m_nMaxRangePlateMax;
		/// <summary>
		/// Set by CloneData and SetFileData so that MakeNewStripe does not overwrite copied or
		/// loaded temperatures with presets.
		/// </summary>
		private bool m_bLoaded = false;

		#endregion

		#region TemperatureStripe

		public TemperatureData TemperatureStripe
		{
			get
			{
				TemperatureData objTempStripe = null;

				if (List != null)
				{
					// Yields null when there is no preceding temperature stripe.
					objTempStripe = (TemperatureData)List.FindPrevStripe(this, "idTemperature");
				}

				return objTempStripe;
			}
		}

		#endregion

		#region MinTemp

		public GarlarioDecimal MinTemp
		{
			get
			{
				// Converts the stored tenths back to degrees, for example 245 to 24.5.
				return (GarlarioDecimal) ((decimal)m_oMinTemp / 10);
			}
			set
			{
				UndoHandler();
				// Multiplying by 10 keeps the stored value in tenths. IsValid is copied separately
				// so the validity flag of the assigned value is carried over to the stored value.
				m_oMinTemp = (GarlarioDecimal)((decimal)value * 10);
				m_oMinTemp.IsValid = value.IsValid;
				// Recomputed because the allowed bounds depend on the current target temperature.
				UpdateMinMaxRanges();

				StripeChanged();
			}
		}

		#endregion

		#region MaxTemp

		public GarlarioDecimal MaxTemp
		{
			get
			{
				return (GarlarioDecimal) ((decimal)m_oMaxTemp / 10);
			}
			set
			{
				UndoHandler();
				m_oMaxTemp = (GarlarioDecimal)((decimal)value * 10);
				m_oMaxTemp.IsValid = value.IsValid;
				UpdateMinMaxRanges();

				StripeChanged();
			}
		}

		#endregion

		#region TempRangePlate

		public NumRange TempRangePlate { get { return m_objTempRangePlate; } }

		#endregion

		#region TempRangeCuvette

		public NumRange TempRangeCuvette { get { return m_objTempRangeCuvette; } }

		#endregion

		#region WaitTime

		public TimeSpan WaitTime
		{
			get { return m_objWaitTime; }
			set
			{
				UndoHandler();
				m_objWaitTime = value;
				StripeChanged();
			}
		}

		#endregion

		#region UseWaitTime

		public bool UseWaitTime
		{
			get { return m_bUseWaitTime; }
			set
			{
				UndoHandler();
				m_bUseWaitTime = value;
				StripeChanged();
			}
		}

		#endregion

		#region MinRangePlateMin

		/// <summary>
		/// The four bounds below are in tenths and are filled only by UpdateMinMaxRanges; they stay
		/// 0 until a plate range is known.
		/// </summary>
		public int MinRangePlateMin { get { return m_nMinRangePlateMin; } }

		#endregion

		#region MinRangePlateMax

		public int MinRangePlateMax { get { return m_nMinRangePlateMax; } }

		#endregion

		#region MaxRangePlateMin

		public int MaxRangePlateMin { get { return m_nMaxRangePlateMin; } }

		#endregion

		#region MaxRangePlateMax

		public int MaxRangePlateMax { get { return m_nMaxRangePlateMax; } }

		#endregion

		#region Construction/Destruction

		public WaitTemperatureData() : base()
		{
			StripeTitle = Properties.Resources.StripNameWaitForTemperature;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeWaitTemperature.ToBitmap();
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		public WaitTemperatureData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);

			// The values are written in tenths, exactly as stored, so GarlarioSetObjectData reads
			// them back without scaling.
			objInfo.AddValue("MinTemperature", (decimal)m_oMinTemp);
			objInfo.AddValue("MaxTemperature", (decimal)m_oMaxTemp);
			objInfo.AddValue("UseWaitTime", m_bUseWaitTime);
			objInfo.AddValue("WaitTime", m_objWaitTime.ToString());
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);

			m_oMinTemp = (GarlarioDecimal)objInfo.GetDecimal("MinTemperature"); ;
			m_oMaxTemp = (GarlarioDecimal)objInfo.GetDecimal("MaxTemperature");
			m_bUseWaitTime = objInfo.GetBoolean("UseWaitTime");
			// If parsing fails, TryParse leaves the wait time as TimeSpan.Zero.
			TimeSpan.TryParse(objInfo.GetString("WaitTime"), out m_objWaitTime);
		}

		#endregion

		#region Base data

		protected override void InitStripeData()
		{
		}

		#endregion

		#region CleanUp

		public override void CleanStripeData()
		{
		}

		#endregion

		#region StripeNotification

		protected override void StripeNotification(StripeAction eAction, StripeData objData)
		{
			if (objData.StripeKey == "idTemperature")
			{
				// Temp stripe notification
				UpdateMinMaxRanges();
				// The stripe control may not exist yet, hence the null check before its displayed
				// bounds and parameter text are refreshed.
				WaitTemperatureStripe objStripe = (WaitTemperatureStripe)Stripe;
				if (objStripe != null)
				{
					objStripe.UpdateMinMaxValues();
					objStripe.UpdateParameterString();
				}
			}
		}

		#endregion

		#region Clone

		public override void CloneData(StripeData objReference)
		{
			WaitTemperatureData objWTRef = (WaitTemperatureData)objReference;
			
			// Copying through the properties means each getter divides by 10 and each setter
			// multiplies back, and every assignment also registers undo and raises a change.
			this.MinTemp = objWTRef.MinTemp;
			this.MaxTemp = objWTRef.MaxTemp;
			this.UseWaitTime = objWTRef.UseWaitTime;
			this.WaitTime = objWTRef.WaitTime;

			m_bLoaded = true;
		}

		#endregion

		#region Get target temperature

		private int GetTargetTemp()
		{
			// int.MinValue signals that no target is available: there is no list, no preceding
			// temperature stripe, or that stripe has its temperature switched off.
			int nTemp = int.MinValue;

			if (List != null)
			{
				TemperatureData objStripe = (TemperatureData)List.FindPrevStripe(this, "idTemperature");
				if (objStripe != null && objStripe.TempOn)
				{
					// Converts the target to tenths and truncates, so 37.0 becomes 370.
					nTemp = (int)((decimal)objStripe.Temperature * 10);
				}
			}

			return nTemp;
		}

		#endregion

		#region GetStripeInfo

		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> objInfo = new List<StripeInfo>();

			// Get temperatures with tenth value:
			decimal nMinTemp = (decimal)(m_oMinTemp.DoubleValue / 10.0d);
			// Divides the tenths for display; a stored 245 is shown as "24.5".
			decimal nMaxTemp = (decimal)(m_oMaxTemp.DoubleValue / 10.0d);

			objInfo.Add(new StripeInfo(Properties.Resources.TemperatureMin, nMinTemp.ToString("#0.0"), Properties.Resources.Unit_Celisus));
			objInfo.Add(new StripeInfo(Properties.Resources.TemperatureMax, nMaxTemp.ToString("#0.0"), Properties.Resources.Unit_Celisus));

			return objInfo;
		}
		
		#endregion

		#region MakeNewStripe

		protected override StripesBar MakeNewStripe()
		{
			// Presets are applied only to a fresh stripe whose plate range has already been read.
			// For a target of 370 and a plate range of 200..450, the presets are min 365 and max
			// 375; the clamping keeps them inside the plate range.
			if (!m_bLoaded && m_objTempRangePlate != null)
			{
				// Set preset value
				int nTemp = GetTargetTemp();
				if (nTemp != int.MinValue)
				{
					m_oMinTemp = (GarlarioDecimal)Math.Max(nTemp - 5, m_objTempRangePlate.Min); ;
					m_oMaxTemp = (GarlarioDecimal)Math.Min(nTemp + 5, m_objTempRangePlate.Max);
				}
				else
				{
					m_oMinTemp = (GarlarioDecimal)m_objTempRangePlate.Min;
					m_oMaxTemp = (GarlarioDecimal)m_objTempRangePlate.Max;
				}
			}

			return new WaitTemperatureStripe();
		}

		#endregion

		#region InitFinished

		protected override void InitFinished(bool bDefault)
		{
			UpdateMinMaxRanges();
		}

		#endregion

		#region UpdateMinMaxRanges

		protected void UpdateMinMaxRanges()
		{
			int nTemp = GetTargetTemp();
			if (m_objTempRangePlate != null)
			{
				// Set plate range
				this.m_nMinRangePlateMin = m_objTempRangePlate.Min;
				// The lower bound of the minimum and the upper bound of the maximum always come
				// from the full plate range.
				this.m_nMaxRangePlateMax = m_objTempRangePlate.Max;

				// Set restricted range depending of selected temperature
				if (nTemp != int.MinValue)
				{
					// The minimum must stay at least 5 tenths below the target and the maximum at
					// least 5 tenths above it. With target 370 and range 200..450, this allows a
					// minimum of 200..365 and a maximum of 375..450.
					m_nMinRangePlateMax = nTemp - 5;
					m_nMaxRangePlateMin = nTemp + 5;
				}
				else
				{
					// With no target, both temperatures may span the whole plate range.
					m_nMinRangePlateMax = m_objTempRangePlate.Max;
					m_nMaxRangePlateMin = m_objTempRangePlate.Min;
				}
			}
		}

		#endregion

		#region InitStripeDefs

		protected override void InitStripeDefs()
		{
			GarlarioReaderDefinition objReaderDef = (GarlarioReaderDefinition)Device.Definitions;

			TemperatureDef objTempDef = objReaderDef.TemperatureDef;
			if (objTempDef != null)
			{
				string sVal;

				// Each range is created only when the reader definition has its key; otherwise
				// that range stays null and the presets and bounds are skipped.
				if (objTempDef.TemperatureTargetDef.TryGetValue("PLATE", out sVal))
				{
					this.m_objTempRangePlate = new NumRange(sVal);
				}

				if (objTempDef.TemperatureTargetDef.TryGetValue("CUVETTE", out sVal))
				{
					this.m_objTempRangeCuvette = new NumRange(sVal);
				}
			}
		}

		#endregion

		#region ValidateMinMaxIndent

		protected override void ValidateMinMaxIndent()
		{
			// Search parent PlateData
			PlateData objPlate = (PlateData)List.FindPrevStripe(this, "idPlate");
			if (objPlate != null)
			{
				// Only the lower indent is tied to a preceding plate stripe; MaxIndent is left
				// unchanged here.
				MinIndent = objPlate.Indent + 1;
			}
		}

		#endregion

		#region ValidateStripe

		protected override void ValidateStripe()
		{
			// validate temperatures
			CheckTemperature(m_oMinTemp, m_nMinRangePlateMin, m_nMinRangePlateMax,
							 Properties.Resources.TemperatureMin);
			// Each stored tenths value is checked against its own bounds from UpdateMinMaxRanges.
			CheckTemperature(m_oMaxTemp, m_nMaxRangePlateMin, m_nMaxRangePlateMax,
							 Properties.Resources.TemperatureMax);

			if (m_oMinTemp > m_oMaxTemp)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_WaitTemperatureMinLargerMax));
			}
			
			// An error is raised when the step sits inside a kinetic cycle stripe.
			if (List.FindParentStripe(this, "idKineticCycle") != null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_WaitTemperatureInKinetic));
			}

			if (!IsPlateIn)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PlateMovedOut));
			}
		}

		#endregion

		#region GetFileData

		protected override ObjectDescriptor GetFileData()
		{
			// Create return data
			WaitTemperature objData = new WaitTemperature();

			// Set data
			objData.ID = GetNextNodeID(true);
			// The file receives the tenths as integers, for example 245 for 24.5.
			objData.MinTemperature = m_oMinTemp.IntValue;
			objData.MaxTemperature = m_oMaxTemp.IntValue;
			objData.Module = "PLATE";
			if (m_bUseWaitTime)
			{
				objData.MaxWaitTimeSpan = m_objWaitTime;
			}
			else
			{
				// TimeSpan.MaxValue stands for no time limit; SetFileData reads it back as
				// UseWaitTime false.
				objData.MaxWaitTimeSpan = TimeSpan.MaxValue;
			}

			// Create object
			ObjectDescriptor objODescr = new ObjectDescriptor(objData);

			// exit
			return objODescr;
		}

		#endregion

		#region SetFileData

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			// Create cast object
			WaitTemperature objData = (WaitTemperature)objNode.Root;

			// Copy data
			m_oMinTemp = (GarlarioDecimal) objData.MinTemperature;
			m_oMaxTemp = (GarlarioDecimal) objData.MaxTemperature;
			// Any value below MaxValue counts as an explicit limit and turns UseWaitTime on.
			if (objData.MaxWaitTimeSpan < TimeSpan.MaxValue)
			{
				m_objWaitTime = objData.MaxWaitTimeSpan;
				m_bUseWaitTime = true;
			}
			else
			{
				m_objWaitTime = new TimeSpan();
				m_bUseWaitTime = false;
			}
			m_bLoaded = true;
		}

		#endregion
	}
}
