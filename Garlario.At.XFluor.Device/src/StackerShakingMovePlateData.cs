using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using Garlario.At.XFluor.Core;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// Strip data class for all stackers
	/// </summary>
	[Serializable]
	public class StackerData : XFluorStripeData
	{
		#region Fields

		/// <summary>Default stripe key for the stacker stripe.</summary>
		public const string DefStripeKey = "idStacker";
		/// <summary>Default group key for the stacker stripe.</summary>
		public const string DefGroupKey = "grpLabWare";

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor (serialization)
		/// </summary>
		public StackerData()
			: base()
		{
			// Stacker stripe. It has no settings of its own and only opens a child block, which is
			// why ChildStripes is set.
			StripeTitle = Resources.StripNameStacker;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeStacker.ToBitmap();
			ChildStripes = true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copy the source data to this instance - must be overridden in derived classes.
		/// </summary>
		/// <param name="objReference">Source data.</param>
		public override void CloneData(StripeData objReference)
		{
			// The cast throws InvalidCastException for a non-stacker source, even though there is
			// no field to copy.
			StackerData objRefData = (StackerData)objReference;
		}

		/// <summary>
		/// Creates a new stacker strip object (factory method)
		/// </summary>
		/// <returns>New instance of a stacker strip object.</returns>
		protected override StripesBar MakeNewStripe()
		{
			return new StackerStripe();
		}

		protected override void ValidateMinMaxIndent()
		{
			// Indent 0 is both the minimum and the maximum, so the stacker can only sit at top
			// level.
			MinIndent = 0; //Stacker muss first entry be in plate stackers
			MaxIndent = 0;
		}

		/// <summary>
		/// Validates the stripe perform the state checks.
		/// </summary>
		protected override void ValidateStripe()
		{
			// check for other stackers in parent data list
			StripeData parStackerStripe = List.FindPrevStripe(this, DefStripeKey);
			// The three checks below do not stop at the first failure, so each failing condition
			// calls SetStripeError.
			if (parStackerStripe != null)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_StackerAlreadyDefinied));
			}

			StripeData parPlateStripe = List.FindPrevStripe(this, "idPlate");
			if (parPlateStripe != null)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_StackerAfterPlate));
			}

			// A stacker with no action stripe beneath it is an error, because it would cycle
			// without doing anything.
			if (!List.StripeHasAction(this))
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_StackerWithoutAction));
			}
		}

		/// <summary>
		/// Creates a new measurement value from this data (serializes this data instance)
		/// </summary>
		/// <returns>Generated measurement object list.</returns>
		protected override ObjectDescriptor GetFileData()
		{
			MeasurementStackerCycle objStackerData = new MeasurementStackerCycle();
			// The stacker document node always holds exactly one cycle; the number is never taken
			// from user settings.
			objStackerData.Number = 1;
			objStackerData.ID = GetNextNodeID(true);
			return new ObjectDescriptor(objStackerData);
		}
		#endregion
	}

	/// <summary>
	/// Strip data class for all shaking settings (mode, duration, amplitude, frequency)
	/// </summary>
	[Serializable]
	public class ShakingData : XFluorStripeData, ISerializable	// Only directly serialized instances must implement ISerializable
	{
		#region Fields

		/// <summary>Default stripe key for the shaking stripe.</summary>
		public const string DefStripeKey = "idShaking";
		/// <summary>Default group key for the shaking stripe.</summary>
		public const string DefGroupKey = "grpActions";

		protected GarlarioDecimal m_oDuration;
		protected ShakingMode m_eShakeMode;
		protected float m_fFrequency;
		protected float m_fAmplitude;

		protected NumRange m_objAmplitudeRangeLinear;
		protected NumRange m_objAmplitudeRangeOrbital;
		protected NumRange m_objFrequencyRangeLinear;
		protected NumRange m_objFrequencyRangeOrbital;
		protected NumRange m_objTimeRangeLinear;
		protected NumRange m_objTimeRangeOrbital;
		protected StringRange m_objModeRange;
		protected bool m_bWithinWell;

		#endregion

		#region Properties

		/// <summary>
		/// Duration of the shaking - set as GarlarioDecimal for validation
		/// </summary>
		public GarlarioDecimal Duration
		{
			get { return m_oDuration; }
			set
			{
				UndoHandler();
				m_oDuration = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// ShakeMode
		/// </summary>
		public ShakingMode ShakingMode
		{
			get { return m_eShakeMode; }
			set
			{
				UndoHandler();
				m_eShakeMode = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// Frequency of shake
		/// </summary>
		public float Frequency
		{
			get { return m_fFrequency; }
			set
			{
				UndoHandler();
				m_fFrequency = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// Amplitude of shaking
		/// </summary>
		public float Amplitude
		{
			get { return m_fAmplitude; }
			set
			{
				UndoHandler();
				m_fAmplitude = value;
				StripeChanged();
			}
		}

		public NumRange AmplitudeRangeLinear
		{
			get { return m_objAmplitudeRangeLinear; }
			set { m_objAmplitudeRangeLinear = value; }
		}

		public NumRange AmplitudeRangeOrbital
		{
			get { return m_objAmplitudeRangeOrbital; }
			set { m_objAmplitudeRangeOrbital = value; }
		}

		public NumRange FrequencyRangeLinear
		{
			get { return m_objFrequencyRangeLinear; }
			set { m_objFrequencyRangeLinear = value; }
		}

		public NumRange FrequencyRangeOrbital
		{
			get { return m_objFrequencyRangeOrbital; }
			set { m_objFrequencyRangeOrbital = value; }
		}

		public NumRange TimeRangeLinear
		{
			get { return m_objTimeRangeLinear; }
			set { m_objTimeRangeLinear = value; }
		}

		public NumRange TimeRangeOrbital
		{
			get { return m_objTimeRangeOrbital; }
			set { m_objTimeRangeOrbital = value; }
		}

		public StringRange ModeRange
		{
			get { return m_objModeRange; }
			set { m_objModeRange = value; }
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor (serialization)
		/// </summary>
		public ShakingData()
			: base()
		{
			StripeTitle = Resources.StripNameShaking;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeShaking.ToBitmap();
			// Defaults are 1 second, linear mode, frequency 60 and amplitude 1. InitDefaultData
			// replaces them once a reader definition has supplied ranges.
			m_oDuration = new GarlarioDecimal(1);
			m_eShakeMode = ShakingMode.linear;
			m_fFrequency = 60; //1 Hz
			m_fAmplitude = 1; //1 mm
		}
		#endregion

		#region ISerializable Members

		/// <summary>Constructor for deserialization.</summary>
		public ShakingData(SerializationInfo objInfo, StreamingContext objContext)
		{
			this.GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>Get object data (serialization).</summary>
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}
		#endregion

		#region Methods

		/// <summary>Store data for serialization.</summary>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);
			// The mode is stored as the text "Linear" or "Orbital". On read, any string other than
			// "Linear" becomes orbital, so an unknown value never fails to load.
			objInfo.AddValue("ShakingMode", ((m_eShakeMode == ShakingMode.linear) ? "Linear" : "Orbital"));
			// Float values are stored as Decimal, so saved files do not depend on binary float
			// layout; reading reverses the cast.
			objInfo.AddValue("Amplitude", (Decimal)((float)m_fAmplitude));
			objInfo.AddValue("Frequency", (Decimal)((float)m_fFrequency));
			objInfo.AddValue("Duration", (Decimal)((GarlarioDecimal)m_oDuration));
		}

		/// <summary>Retrieve data from serialization.</summary>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);
			m_eShakeMode = (objInfo.GetString("ShakingMode") == "Linear") ? ShakingMode.linear : ShakingMode.orbital;
			m_fAmplitude = (float)(float)objInfo.GetDecimal("Amplitude");
			m_fFrequency = (float)(float)objInfo.GetDecimal("Frequency");
			m_oDuration = (GarlarioDecimal)objInfo.GetDecimal("Duration");
		}
		/// <summary>
		/// Inits the stripe data - must be overridden in derived classes.
		/// </summary>
		protected override void InitStripeData()
		{
		}

		/// <summary>
		/// Cleans the stripe data - must be overridden in derived classes.
		/// </summary>
		public override void CleanStripeData()
		{
		}

		/// <summary>
		/// Reactions to stripe notifications (Move, Insert, Remove...)
		/// </summary>
		/// <param name="eAction">Action for notification.</param>
		/// <param name="objData">Stripes data where the action was done.</param>
		protected override void StripeNotification(StripeAction eAction, StripeData objData)
		{
			// Records whether this shaking step sits inside a well block. It is refreshed on every
			// list change, such as a move, insert or remove.
			if (List.FindParentStripe(this, "idWell") != null)
			{
				m_bWithinWell = true;
			}
			else
			{
				m_bWithinWell = false;
			}

			if (Stripe != null)
			{
				Stripe.UpdateData();
			}
		}

		/// <summary>Copies the definitions from the source data instance.</summary>
		public void CopyDefinitions(ShakingData objRefData)
		{
			// Each range is rebuilt from its string form, so this instance holds its own copies
			// and does not share them with the source. This throws if any source range is null.
			m_objAmplitudeRangeLinear = new NumRange((objRefData.m_objAmplitudeRangeLinear).ToString());
			m_objFrequencyRangeLinear = new NumRange((objRefData.m_objFrequencyRangeLinear).ToString());
			m_objTimeRangeLinear = new NumRange((objRefData.m_objTimeRangeLinear).ToString());
			m_objAmplitudeRangeOrbital = new NumRange((objRefData.m_objAmplitudeRangeOrbital).ToString());
			m_objFrequencyRangeOrbital = new NumRange((objRefData.m_objFrequencyRangeOrbital).ToString());
			m_objTimeRangeOrbital = new NumRange((objRefData.m_objTimeRangeOrbital).ToString());
			m_objModeRange = new StringRange((objRefData.m_objModeRange).ToString());
		}

		/// <summary>
		/// Inits the stripe definitions here the default data is read from stripes list.
		/// </summary>
		protected override void InitStripeDefs()
		{
			String strLinear = "LINEAR";
			String strOrbital = "ORBITAL";

			GarlarioReaderDefinition oReaderDef = (GarlarioReaderDefinition)Device.Definitions;
			if (oReaderDef.ShakingDef != null)
			{
				ShakingDef oShakingDef = oReaderDef.ShakingDef;
				if (oShakingDef != null)
				{
					m_objAmplitudeRangeLinear = oShakingDef.GetAmplitudeRange(strLinear);
					m_objFrequencyRangeLinear = oShakingDef.GetFrequencyRange(strLinear);
					NumRange oTimeRangeLinear = oShakingDef.GetTimeRange(strLinear);
					// Time ranges get Max raised by 1. For example, a device range of 1..600 step
					// 1 becomes 1..601, which ValidateStripe then uses as the bound for Duration.
					NumRange oRangeLinear = new NumRange(oTimeRangeLinear.Min, oTimeRangeLinear.Max + 1, oTimeRangeLinear.Step);
					m_objTimeRangeLinear = oRangeLinear;
					m_objAmplitudeRangeOrbital = oShakingDef.GetAmplitudeRange(strOrbital);
					m_objFrequencyRangeOrbital = oShakingDef.GetFrequencyRange(strOrbital);
					NumRange oTimeRangeOrbital = oShakingDef.GetTimeRange(strOrbital);
					NumRange oRangeOrbital = new NumRange(oTimeRangeOrbital.Min, oTimeRangeOrbital.Max + 1, oTimeRangeOrbital.Step);
					m_objTimeRangeOrbital = oRangeOrbital;
					m_objModeRange = oShakingDef.GetModeRange();
				}
			}
		}

		/// <summary>
		/// Change event of stripe - ALWAYS use this method to notify parent list
		/// </summary>
		public override void StripeChanged()
		{
			// inform parent data about changes
			if (m_oParentData != null)
			{
				m_oParentData.StripeChanged();
			}
			base.StripeChanged();
		}

		/// <summary>Init default data.</summary>
		public override void InitDefaultData()
		{
			// This relies on the frequency range being set along with the amplitude range. Only
			// the linear amplitude range is checked for null.
			if (m_objAmplitudeRangeLinear != null)
			{
				int[] nAmpRange = m_objAmplitudeRangeLinear.ToArray();
				// Device range values are integers in finer units. For example, an amplitude
				// minimum of 1000 becomes 1 (mm), and a frequency minimum of 60000000 becomes 60.
				m_fAmplitude = (float)nAmpRange[0] / 1000;

				int[] nFrecRange = m_objFrequencyRangeLinear.ToArray();
				m_fFrequency = (float)nFrecRange[0] / 1000000;

				m_eShakeMode = ShakingMode.linear;
				m_oDuration = new GarlarioDecimal(1);
			}
		}

		/// <summary>
		/// Copy the source data to this instance - must be overridden in derived classes.
		/// </summary>
		/// <param name="objReference">Source data.</param>
		public override void CloneData(StripeData objReference)
		{
			ShakingData objRefData = (ShakingData)objReference;
			m_fAmplitude = objRefData.m_fAmplitude;
			m_oDuration = new GarlarioDecimal((decimal)objRefData.m_oDuration);
			m_fFrequency = objRefData.m_fFrequency;
			// Any mode other than linear is copied as orbital.
			m_eShakeMode = (objRefData.m_eShakeMode == ShakingMode.linear) ? ShakingMode.linear : ShakingMode.orbital;
		}

		/// <summary>
		/// Creates a new shaking strip object.
		/// </summary>
		/// <returns>New instance of a shaking strip object.</returns>
		protected override StripesBar MakeNewStripe()
		{
			return new ShakingStripe();
		}

		/// <summary>
		/// Creates a list of textual informations for a shaking strip - collected in stripes information window.
		/// </summary>
		/// <returns>List of textual informations for the shaking strip.</returns>
		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> objStripeInfo = new List<StripeInfo>();
			String sMode = m_eShakeMode == ShakingMode.linear ? Resources.ShakingModeLinear : Resources.ShakingModeOrbital;

			objStripeInfo.Add(new StripeInfo(Resources.ShakingDuration, m_oDuration.IntValue.ToString(), Resources.Unit_sec));
			objStripeInfo.Add(new StripeInfo(Resources.ShakingMode, sMode));
			
			objStripeInfo.Add(new StripeInfo(Resources.ShakingAmplitude, m_fAmplitude.ToString(), Resources.Unit_mm));
			objStripeInfo.Add(new StripeInfo(Resources.ShakingFrequency, m_fFrequency.ToString(), Resources.Unit_rpm));

			return objStripeInfo;
		}

		/// <summary>
		/// Validates the minimum and maximum stripe indent.
		/// </summary>
		protected override void ValidateMinMaxIndent()
		{
			// The cast assumes the stripe found with key "idPlate" is PlateData. Shaking must be
			// indented at least one level deeper than the nearest plate above it.
			PlateData objPlateSearch = (PlateData)List.FindPrevStripe(this, "idPlate");
			if (objPlateSearch != null)
			{
				MinIndent = objPlateSearch.Indent + 1;
			}
		}

		/// <summary>
		/// Validates the stripe perform the state checks.
		/// </summary>
		protected override void ValidateStripe()
		{
			// Duration is checked only against the range for the current mode. If that range is
			// not loaded, no time check takes place.
			if (m_eShakeMode == ShakingMode.linear && TimeRangeLinear != null)
			{
				CheckRange(m_oDuration, TimeRangeLinear.Min, TimeRangeLinear.Max, Resources.ShakingTime);
			}
			if (m_eShakeMode == ShakingMode.orbital && TimeRangeOrbital != null)
			{
				CheckRange(m_oDuration, TimeRangeOrbital.Min, TimeRangeOrbital.Max, Resources.ShakingTime);
			}

			if (List != null && List.FindParentStripe(this, "idPlate") == null)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_ShakingWitoutPlate));
			}

			// Shaking is refused while the plate is moved out, whether that happens through an
			// earlier move-plate step or through the plate state.
			if (!IsPlateIn)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_PlateMovedOut));
			}
		}
		/// <summary>
		/// Creates a new measurement value from this data.
		/// </summary>
		/// <returns>Generated measurement object list.</returns>
		protected override ObjectDescriptor GetFileData()
		{
            object objMain = null;
			object objSubs = null;

			Shaking objShakingData = new Shaking();
			objShakingData.ID = GetNextNodeID(true);
			objShakingData.Mode = m_eShakeMode;
			// Only whole seconds reach the document. For example, a duration of 2.7 is written as
			// the IntValue of the duration, not as 2.7 seconds.
			objShakingData.Time = new TimeSpan(0, 0, 0, m_oDuration.IntValue);
			// The amplitude is written in thousandths. For example, 1.5 mm is written as 1500, and
			// the fraction beyond that is cut off.
			objShakingData.Amplitude = (int)(m_fAmplitude * 1000);
			// The frequency is always written as 0 and is not read back in SetFileData, so a
			// loaded step keeps whatever frequency it already had.
			objShakingData.Frequency = 0;

			objMain = objShakingData;

			return new ObjectDescriptor(objMain, objSubs);
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			Shaking objShakingData = (Shaking)objNode.Root;
			m_eShakeMode = objShakingData.Mode;
			// Fractional seconds in the stored time are dropped when loading.
			m_oDuration = (GarlarioDecimal)(decimal)(int)objShakingData.Time.TotalSeconds;

			m_fAmplitude = (float)objShakingData.Amplitude / 1000;
		}

		#endregion
	}

	/// <summary>
	/// Movement stripe
	/// </summary>
	[Serializable]
	public class MovePlateData : XFluorStripeData, ISerializable	// Only directly serialized instances must implement ISerializable
	{
		#region Fields

		public const string DefStripeKey = "idMovePlate";
		public const string DefGroupKey = "grpActions";

		/// <summary>
		/// New move steps start as "PLATE.OUT" unless InitFinished toggles the value based on an
		/// earlier move step.
		/// </summary>
		private String m_strMovement = "PLATE.OUT";

		#endregion

		#region Properties
		public String Movement
		{
			get { return m_strMovement; }
			set
			{
				UndoHandler();
				m_strMovement = value;
				StripeChanged();
			}
		}


		#endregion
		#region Constructor

		/// <summary>
		/// Constructor (serialization)
		/// </summary>
		public MovePlateData()
			: base()
        {
            this.StripeTitle = Resources.StripNameMovePlate;
            this.StripeKey = DefStripeKey;
            this.StripeGroup = DefGroupKey;
            this.StripeImage = Resources.iconStripeMovePlate.ToBitmap();
            this.HasParameter = true;
        }
		#endregion

		#region ISerializable Members

		/// <summary>
		/// Constructor for deserialization.
		/// </summary>
		public MovePlateData(SerializationInfo objInfo, StreamingContext objContext)
		{
			this.GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Get object data (serialization).
		/// </summary>
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}

		#endregion
		#region Methods

		/// <summary>
		/// Store data for serialization
		/// </summary>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);
			objInfo.AddValue("Movement", m_strMovement);
		}

		/// <summary>
		/// Retrieve data from serialization
		/// </summary>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);
			m_strMovement = objInfo.GetString("Movement");
		}

		/// <summary>
		/// Copy the source data to this instance - must be overridden in derived classes.
		/// </summary>
		/// <param name="objReference">Source data.</param>
		public override void CloneData(StripeData objReference)
		{
			MovePlateData objRefData = (MovePlateData)objReference;
			this.Movement = objRefData.Movement;
		}

		/// <summary>
		/// Reactions after intializations are done
		/// </summary>
		/// <param name="bDefault">Init with default data.</param>
		protected override void InitFinished(bool bDefault)
		{
			if (bDefault)
			{
				// must initialize differently to default behaviour
				MovePlateData previous = (MovePlateData)List.FindPrevStripe(this, MovePlateData.DefStripeKey);
				if (previous != null)
				{
					// A default-created move step alternates with the previous move step, so that
					// in and out moves pair up. Any previous value other than "PLATE.IN" leads to
					// "PLATE.IN".
					m_strMovement = previous.Movement == "PLATE.IN" ? "PLATE.OUT" : "PLATE.IN";
				}
			}
		}


		/// <summary>
		/// Creates a new move stripe object.
		/// </summary>
		/// <returns>New instance of a move stripe object.</returns>
		protected override StripesBar MakeNewStripe()
		{
			return new MovePlateStripe();
		}

		/// <summary>
		/// Creates a list of textual informations for a move strip.
		/// Used by action - "Info stripe" context menu item
		/// </summary>
		/// <returns>List of textual informations for the move strip.</returns>
		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> objStripeInfo = new List<StripeInfo>();
			String sMovement;

			// Any command other than "PLATE.IN", including heating or home, is shown as a move
			// out.
			if (m_strMovement == "PLATE.IN")
			{
				sMovement = Resources.MoveIn;
			}
			else
			{
				sMovement = Resources.MoveOut;
			}

			objStripeInfo.Add(new StripeInfo(Resources.Action, sMovement));

			return objStripeInfo;
		}

		/// <summary>
		/// Validates the minimum and maximum stripe indent.
		/// </summary>
		protected override void ValidateMinMaxIndent()
		{
			PlateData prev = (PlateData)List.FindPrevStripe(this, "idPlate");
			if (prev != null)
			{
				MinIndent = prev.Indent + 1;
			}
		}

		/// <summary>
		/// Validates the stripe perform the state checks.
		/// </summary>
		protected override void ValidateStripe()
		{
			if (List.FindParentStripe(this, "idPlate") == null)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_MovePlateWithoutPlate));
			}

			// The cast assumes the device is a reader base. A move inside a well block is allowed
			// only if the device reports that it supports it.
			if (!((XFluorDeviceReaderBase)DeviceXFluor).CanDoMovementsInWellStrip && List.FindParentStripe(this, "idWell") != null)
			{
				SetStripeError(new StripeError(StripesState.error, Resources.ERR_MovementInWellNotAllowed));
			}

			if (List.FindParentStripe(this, "idKineticCycle") != null)
			{
				StripeData objParent = List.FindParentStripe(this, "idKineticCycle");
				// Moves are refused only inside a kinetic cycle that itself lies inside a well
				// block. A kinetic cycle at plate level is allowed.
				if (objParent != null && List.FindParentStripe(objParent, "idWell") != null)
				{
					SetStripeError(new StripeError(StripesState.error, Resources.ERR_MovePlateWithinKinetic));
				}
			}
		}

		/// <summary>
		/// Only these four exact, case-sensitive commands count as plate movements. A null Command
		/// returns false, and a null objMove throws.
		/// </summary>
		public static bool IsPlateMovement(Movements objMove)
		{
			if (objMove.Command != "PLATE.OUT" &&
				objMove.Command != "PLATE.IN" &&
				objMove.Command != "PLATE.HEATING" &&
				objMove.Command != "PLATE.HOME")
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Creates a new measurement value from this data.
		/// </summary>
		/// <returns>Generated measurement object list.</returns>
		protected override ObjectDescriptor GetFileData()
		{
			Movements objMovements = new Movements();
			objMovements.ID = GetNextNodeID(true);
			objMovements.Command = m_strMovement;

			return new ObjectDescriptor(objMovements);
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			Movements objMovements = (Movements)objNode.Root;
			m_strMovement = objMovements.Command;
		}

		#endregion
	}
}
