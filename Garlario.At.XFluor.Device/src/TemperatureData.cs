/*
 * Stripe that switches plate temperature control on or off and sets its target. The value is held
 * internally in tenths of a degree Celsius, and the Temperature property converts it to and from
 * degrees. Serialization and the file export write the internal value, and file import reads it
 * back unchanged. Allowed ranges for plate and cuvette are read from the device definitions in
 * InitStripeDefs, and validation uses only the plate range.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Garlario.At.XFluor.Core;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Device.Properties;

using Garlario.At.Measurement.Server;
using Garlario.At.XFluor.Connect;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device
{
	[Serializable]
	public class TemperatureData : XFluorStripeData, ISerializable {
		// Const

		public const string DefStripeKey = "idTemperature";
		public const string DefGroupKey = "grpActions";

		// Attributes

		bool m_bTempOn = true;
		/// <summary>
		/// Internal tenths of a degree, so the default 240 is 24.0 °C.
		/// </summary>
		GarlarioDecimal m_oTemperature = new GarlarioDecimal(240);

		// range types
		private NumRange m_objTempRangePlate = null;
		private NumRange m_objTempRangeCuvette = null;
    
        #region property methods

		public bool TempOn {
			get { return m_bTempOn; }
			set {
				// The undo state is recorded before the change and the change notification is
				// raised after it; the Temperature setter follows the same order.
				UndoHandler();
				m_bTempOn = value;
				StripeChanged();
			}
		}

		public GarlarioDecimal Temperature {
			get {
				// we store the temperature in internal units, that is: the unit BEHIND the decimal point is used for the 1/10 degree celsius place. 
				// to present the user with the correct unit, we need to divide the temperatur by ten (internal value = Gui value * 10).
				GarlarioDecimal objTemperature = new GarlarioDecimal(m_oTemperature.DoubleValue / (double) 10);
				objTemperature.IsValid = m_oTemperature.IsValid;
				return objTemperature; 
			}
			set { 
				UndoHandler();
				// see getter method, where the inverse is done.
				m_oTemperature.DoubleValue = value.DoubleValue * (double) 10;
				m_oTemperature.IsValid = value.IsValid;
				StripeChanged();
			}
		}

		public NumRange TempRangePlate {
			get { return m_objTempRangePlate; }
		}

		public NumRange TempRangeCuvette {
			get { return m_objTempRangeCuvette; }
		}

		#endregion

		#region constructors
	
		public TemperatureData() {
			// Initialize fix stripe settings.
			StripeTitle = Resources.StripNameTemperature;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeTemperature.ToBitmap();
		}

		public TemperatureData(SerializationInfo objInfo, StreamingContext objContext) {
			GarlarioSetObjectData(objInfo, objContext);
		}

		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			GarlarioGetObjectData(objInfo, objContext);
		}

		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			base.GarlarioGetObjectData(objInfo, objContext);
			// Saved in internal tenths of a degree, matching what GarlarioSetObjectData reads back.
			objInfo.AddValue("Temperature", (decimal) m_oTemperature);
			objInfo.AddValue("TempOnOff", m_bTempOn);
		}

		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			base.GarlarioSetObjectData(objInfo, objContext);
			m_oTemperature = (GarlarioDecimal) objInfo.GetDecimal("Temperature");
			m_bTempOn = objInfo.GetBoolean("TempOnOff");
		}

		#endregion

		#region abstract StripeData members

		protected override void InitStripeData() {
			// nothing to initialize.
		}

        /// <summary>
        /// Ranges stay null when the device has no temperature definition or no "PLATE" or
        /// "CUVETTE" entry. ValidateStripe reports a null plate range as an error while control is
        /// on.
        /// </summary>
        protected override void InitStripeDefs() {
			GarlarioReaderDefinition objReaderDef = (GarlarioReaderDefinition) Device.Definitions;
			TemperatureDef objTempDef = objReaderDef.TemperatureDef;

			if (objTempDef != null) {
				string sRange = "";
				if (objTempDef.TemperatureTargetDef.TryGetValue("PLATE", out sRange)) {
					m_objTempRangePlate = new NumRange(sRange);
				}
				if (objTempDef.TemperatureTargetDef.TryGetValue("CUVETTE", out sRange)) {
					m_objTempRangeCuvette = new NumRange(sRange);
				}
			}
        }

		public override void CloneData(StripeData objReference) {
			TemperatureData objTemp = (TemperatureData) objReference;

			// Copying goes through the properties, so undo and change notifications fire. The
			// temperature survives the round trip of dividing by ten and multiplying back.
			Temperature = objTemp.Temperature;
			TempOn = objTemp.TempOn;
		}

        protected override StripesBar MakeNewStripe() {
			return new TemperatureStripe();
		}

		public override List<StripeInfo> GetStripeInfo() {
			List<StripeInfo> objOutput = new List<StripeInfo>();

			// Displayed in degrees with one decimal, e.g. 240 becomes "24.0"; the value line is
			// omitted when control is off.
			decimal dTemperatureValue = (decimal) (double) (m_oTemperature.DoubleValue / 10.0);

			objOutput.Add(new StripeInfo(Resources.TemperatureMode, m_bTempOn ? Resources.TemperatureOn : Resources.TemperatureOff));
			if (m_bTempOn) {
				objOutput.Add(new StripeInfo(Resources.Temperature, dTemperatureValue.ToString("#0.0"), Resources.Unit_Celisus));
			}

			return objOutput;
		}

		protected override void ValidateMinMaxIndent() {
			PlateData objPlate = (PlateData) List.FindPrevStripe(this, "idPlate");
			if (objPlate != null) {
				// The stripe must sit at least one level deeper than the nearest earlier plate
				// stripe; without one, MinIndent is left unchanged.
				MinIndent = objPlate.Indent + 1;
			}
		}

		protected override void ValidateStripe() {
			// we need to place temperature on ground level.
			if (List.FindParentStripe(this, "idKineticCycle") != null) {
				SetStripeError(new StripeError(StripesState.Error, Resources.ERR_TemperatureInKinetic));
			}
			if (m_bTempOn) {
				if (m_objTempRangePlate != null) {
					// The internal tenths value is checked directly against the plate range
					// limits.
					CheckTemperature((decimal) m_oTemperature, m_objTempRangePlate.Min, m_objTempRangePlate.Max, Resources.Temperature);
				} else {
					SetStripeError(new StripeError(StripesState.Error, Resources.ERR_UnableToGetTempRange));
				}
			}
			if (!IsPlateIn) {
				SetStripeError(new StripeError(StripesState.Error, Resources.ERR_PlateMovedOut));
			}
		}

		protected override ObjectDescriptor GetFileData() {
			DocumentManagement.Temperature oTemp = new Garlario.At.DocumentManagement.Temperature();
			// The file always uses the "PLATE" module and the integer internal value in tenths.
			oTemp.ID = GetNextNodeID(false);
			oTemp.Module = "PLATE";
			oTemp.Switch = m_bTempOn ? "ON" : "OFF";
			oTemp.Value = m_oTemperature.IntValue;

			ObjectDescriptor objAppendData = new ObjectDescriptor(oTemp);

			return objAppendData;
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus) {
			DocumentManagement.Temperature oTemp = (DocumentManagement.Temperature) objNode.Root;
			// Fields are set directly, with no undo record and no change notification; any switch
			// text other than "ON" means off.
			m_bTempOn = (oTemp.Switch == "ON");
			m_oTemperature = (GarlarioDecimal) oTemp.Value;
		}

		#endregion
	}
}
