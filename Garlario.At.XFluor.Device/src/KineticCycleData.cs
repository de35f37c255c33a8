#region using
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Runtime.Serialization;
using System.Xml.Serialization;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Connect.Reader;
using MC = Garlario.At.Measurement.Common;
#endregion using

namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// Implements the kinetic cycle stripe.
	/// </summary>
	[Serializable]
	public class KineticCycleData : XFluorStripeData, ISerializable
	{
		public const string DefStripeKey = "idKineticCycle";
		public const string DefGroupKey = "grpKinetic";

		// Stripe status
		protected GarlarioDecimal m_oCycles = new GarlarioDecimal(2);
		protected TimeSpan m_objWaitTime = new TimeSpan(0, 1, 0); // 1 Minute
		protected bool m_bUseWaitTime;
		protected bool m_bInWell;
        protected bool m_bUseDuration;
		protected TimeSpan m_objDuration = new TimeSpan(0, 1, 0); // 1 Minute

		/// <summary>
		/// Gets/Sets the kinetic cycles.
		/// </summary>
		public GarlarioDecimal Cycles
		{
			get { return m_oCycles; }
			set
			{
				UndoHandler();
				m_oCycles = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// Gets/Sets the wait time between the kinetic cycles.
		/// </summary>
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

		/// <summary>
		/// Gets/Sets if the wait time between the cycles should be used.
		/// </summary>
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

		/// <summary>
		/// Gets if the kinetic is used inside a well.
		/// </summary>
		public bool InWell
		{
			get { return m_bInWell; }
		}

		/// <summary>
		/// Gets/Sets if the duration should be used.
		/// </summary>
		public bool UseDuration
		{
			get { return m_bUseDuration; }
			set 
			{
				UndoHandler();
				m_bUseDuration = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// Gets/Sets the duration.
		/// </summary>
		public TimeSpan Duration
		{
			get { return m_objDuration; }
			set
			{
				UndoHandler();
				m_objDuration = value;
				StripeChanged();
			}
		}

		/// <summary>
		/// Creates a new kinetic cycle stripe.
		/// </summary>
		public KineticCycleData()
		{
			// initialize the base class
			StripeTitle = Properties.Resources.StripNameKineticCycle;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Properties.Resources.iconStripeKineticCycle.ToBitmap();
			IsActionStripe = true;
			ChildStripes = true;
		}

		/// <summary>
		/// Deserializes a stripe.
		/// </summary>
		/// <param name="objInfo">The serialization info.</param>
		/// <param name="objContext">The stream context.</param>
		public KineticCycleData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Gets the data to serialize.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Gets the data to serialize.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);

			// Time spans are stored as text from TimeSpan.ToString() and read back with
			// TimeSpan.TryParse, so both sides must keep using that same format.
			objInfo.AddValue("WaitTime", m_objWaitTime.ToString());
			objInfo.AddValue("Cycles", (decimal) m_oCycles);
            objInfo.AddValue("UseWaitTime", m_bUseWaitTime);
            objInfo.AddValue("UseDuration", m_bUseDuration);
            objInfo.AddValue("Duration", m_objDuration.ToString());
		}

		/// <summary>
		/// Retrieves the serialized data.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);

	        // TryParse leaves TimeSpan.Zero in the field when the stored text does not parse, so a
	        // damaged entry loads as a zero interval and no exception is thrown.
	        TimeSpan.TryParse(objInfo.GetString("WaitTime"), out m_objWaitTime);
			m_oCycles = (GarlarioDecimal) objInfo.GetDecimal("Cycles");
			m_bUseWaitTime = objInfo.GetBoolean("UseWaitTime");
			m_bUseDuration = objInfo.GetBoolean("UseDuration");
			// Same fallback as the wait time: text that does not parse gives a zero duration.
			TimeSpan.TryParse (objInfo.GetString("Duration"), out m_objDuration);
		}


		#region Stripe
		/// <summary>
		/// Initializes the stripe data.
		/// </summary>
		protected override void InitStripeData()
		{
		}

		/// <summary>
		/// Cleans the stripe data.
		/// </summary>
		public override void CleanStripeData()
		{
			// no data to clean
		}

		/// <summary>
		/// Called when a stripe in the sequence has changed.
		/// </summary>
		protected override void StripeNotification(StripeAction eAction, StripeData objData)
		{
			// Copy notifications are ignored so a drag-drop copy does not recompute the well
			// placement. For any other action the in-well flag is refreshed, and ValidateStripe
			// and GetStripeInfo rely on that flag.
			if (eAction != StripeAction.DragDropCopy) //ignore copy notifications
			{
				// update the info about the kinetic a well is used or measured
				m_bInWell = List.FindParentStripe(this, "idWell") != null;

				// update the visual stripe
				if (Stripe != null)
				{
					Stripe.UpdateData();
				}
			}
		}

		/// <summary>
		/// Clones the object data from the given stripe.
		/// </summary>
		/// <param name="objReference">Stripe to clone from.</param>
		public override void CloneData(StripeData objReference)
		{
			// The reference must be a KineticCycleData or the cast throws. Values are copied
			// through the setters, so each one records undo and raises a change.
			KineticCycleData objData = (KineticCycleData) objReference;

			Cycles = objData.Cycles;
			UseWaitTime = objData.UseWaitTime;
			WaitTime = objData.WaitTime;
			UseDuration = objData.UseDuration;
			Duration = objData.Duration;
		}

		/// <summary>
		/// Creates a new XFluor data stripe.
		/// </summary>
		/// <returns>Returns the new stripe.</returns>
		protected override StripesBar MakeNewStripe()
		{
			return new KineticCycleStripe();
		}

		/// <summary>
		/// Gets the additional stripe info.
		/// </summary>
		/// <returns>Returns the additional info for the stripe.</returns>
		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> lstInfo = new List<StripeInfo>();

		    // Milliseconds is only the sub-second part. Whole seconds show as "00:01:00", but
		    // 00:00:01.500 shows as "1500 ms" and 00:01:00.250 as "60250 ms".
		    string strInterval = m_objWaitTime.Milliseconds == 0 ? m_objWaitTime.ToString() : m_objWaitTime.TotalMilliseconds + " " + Properties.Resources.Unit_ms;
            
		    // Only the setting that drives the loop is shown: the cycle count, or the duration
		    // when UseDuration is set.
		    if (!UseDuration)
			    lstInfo.Add(new StripeInfo(Properties.Resources.NumberOfCycles, m_oCycles.IntValue.ToString()));
            else
                lstInfo.Add(new StripeInfo(Properties.Resources.Duration, m_objDuration.ToString()));

			if (m_bUseWaitTime)
				lstInfo.Add(new StripeInfo(Properties.Resources.KineticInterval, strInterval, true));

			return lstInfo;
		}

		/// <summary>
		/// Validates the minimum and maximum indent for the stripe.
		/// </summary>
		protected override void ValidateMinMaxIndent()
		{
			// The kinetic must be indented at least one level under the nearest preceding plate.
			PlateData objParent = (PlateData) List.FindPrevStripe(this, "idPlate");
			if (objParent != null)
			{
				MinIndent = objParent.Indent + 1;
			}
		}

		/// <summary>
		/// Validates the stripe.
		/// </summary>
		protected override void ValidateStripe()
		{
			// cycles
		    if (m_bUseDuration)
		    {
		        CheckTime(m_objDuration, XFluorSettings.MinKineticDuration, XFluorSettings.MaxKineticDuration,
		            Properties.Resources.KineticDuration);
		        if (m_bUseWaitTime)
		        {
		            // In duration mode the interval may not exceed the duration. The plate or well
		            // limits below are checked as well, so both ranges apply.
		            CheckTime(m_objWaitTime, TimeSpan.Zero ,m_objDuration, 
                        Properties.Resources.KineticInterval);
		        }
		    }
		    else
		    {
		        // The cycle count is checked only when the loop is not driven by a duration.
		        CheckRange(m_oCycles, XFluorSettings.MinKineticCycles, XFluorSettings.MaxKineticCycles, 
                    Properties.Resources.NumberOfCycles);
		    }
		        
			// time
			if (m_bUseWaitTime)
			{
				// The allowed interval depends on whether the kinetic sits in a well or on the
				// plate. This uses the flag cached by StripeNotification, not a fresh lookup.
				if (!m_bInWell)
				{
					CheckTime(m_objWaitTime, XFluorSettings.MinKineticIntervalPlate, XFluorSettings.MaxKineticIntervalPlate,
						Properties.Resources.KineticInterval);
				}
				else
				{
					CheckTime(m_objWaitTime, XFluorSettings.MinKineticIntervalWell, XFluorSettings.MaxKineticIntervalWell,
						Properties.Resources.KineticInterval);
				}
			}

			// check if we are in a plate
			if (List.FindParentStripe(this, "idPlate") == null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticWithoutPlate));
			}

			// check the nesting
			if (List.FindParentStripe(this, DefStripeKey) != null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticCantBeNested));
			}

			// check if we have action stripes or the injector in a well
			if (!List.StripeHasAction(this) &&	//has the stripe any child action stripes?
				List.FindParentStripe(this, "idWell") == null)	//is the stripe inside a well?
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticWithoutAction));
			}

			// measurements required?
			if (m_bInWell && List.CountMeasurements(this) == 0)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_RatioKineticWithoutMeasurement));
			}

			if (!IsPlateIn)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PlateMovedOut));
			}

			// only one kinetic allowed in a well
			if (m_bInWell)
			{
				// Looks for the first kinetic after this stripe's parent. If that kinetic is not
				// this one, there is a second kinetic in the same well, which is an error.
				StripeData oCurrent = List.FindParentStripe(this);
				StripeData oNext = List.FindNextStripe(oCurrent, DefStripeKey);

				if (oNext != null && oNext != this)
				{
					SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticOnlyOneAllowed));
				}
			}
		}

		/// <summary>
		/// Gets a file line describing the data.
		/// </summary>
		protected override ObjectDescriptor GetFileData()
		{
			ObjectDescriptor ret = null;
			// The placement is looked up again here rather than read from m_bInWell, so the
			// written entry type follows the current tree.
			if (List.FindParentStripe(this, "idWell") != null)
			{
				ret = GetFileWellKinetic();
			}
			else
			{
				ret = GetFilePlateKinetic();
			}

			return ret;
		}

		/// <summary>
		/// Create a File-Line of a normal PlateKinetic.		
		/// </summary>
		/// <returns></returns>
		protected ObjectDescriptor GetFilePlateKinetic()
		{
            MeasurementKinetic objKinetic = new MeasurementKinetic();
		    var objRet = new ObjectDescriptor(objKinetic);

			objKinetic.ID = GetNextNodeID();

            // Loop count and duration are both written whatever the mode; UseDuration tells the
            // reader which one applies.
            objKinetic.NrOfLoops = m_oCycles.IntValue;
		    objKinetic.Duration = m_objDuration;
		    objKinetic.UseDuration = m_bUseDuration;

			// The interval is written only when it is enabled. On reading, a positive interval is
			// what switches UseWaitTime back on.
			if (m_bUseWaitTime)
			{
				objKinetic.TimeSpan = m_objWaitTime;
				// MaxDeviation is set to TimeSpan.MaxValue whenever an interval is written.
				objKinetic.MaxDeviation = TimeSpan.MaxValue;
			}

			return objRet;
		}

		/// <summary>
		/// Create a File-Line of a normal WellKinetic.
		/// </summary>
		/// <returns></returns>
		protected ObjectDescriptor GetFileWellKinetic()
		{
            MeasurementWellKinetic objWellKinetic = new MeasurementWellKinetic();
		    ObjectDescriptor objRet = new ObjectDescriptor(objWellKinetic);

			objWellKinetic.ID = GetNextNodeID();

			objWellKinetic.NrOfLoops = m_oCycles.IntValue;
			objWellKinetic.Duration = m_objDuration;
		    objWellKinetic.UseDuration = m_bUseDuration;

			if (m_bUseWaitTime)
			{
				objWellKinetic.TimeSpan = m_objWaitTime;
				objWellKinetic.MaxDeviation = TimeSpan.MaxValue;
			}

			// The well entry passes through PrepareInjector so subclasses can add injector data.
			// The base version returns the entry unchanged.
			objRet = PrepareInjector(objRet);
			return objRet;
		}

		/// <summary>
		/// Extends with infos needed for injector.
		/// </summary>
		/// <param name="objKinetic"></param>
		/// <returns></returns>
		protected virtual ObjectDescriptor PrepareInjector(ObjectDescriptor objKinetic)
		{
			return objKinetic;
		}

		/// <summary>
		/// Sets the file data to the stripe.
		/// </summary>
		/// <param name="objNode">File node with data.</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
            // Any root that is not exactly a MeasurementKinetic is cast to MeasurementWellKinetic,
            // so an unrelated type throws InvalidCastException.
            if (objNode.Root.GetType() == typeof(MeasurementKinetic))
				SetFilePlateKinetic((MeasurementKinetic) objNode.Root);
			else
				SetFileWellKinetic((MeasurementWellKinetic) objNode.Root);
		}

		/// <summary>
		/// Reads the Plate-Kinetic File data.
		/// </summary>
		/// <param name="objKinetic"></param>
		protected void SetFilePlateKinetic(MeasurementKinetic objKinetic)
		{
			// File reads assign the fields directly, bypassing UndoHandler and StripeChanged, so
			// loading creates no undo steps.
			m_oCycles = objKinetic.NrOfLoops;
			m_objDuration = objKinetic.Duration;
			m_bUseDuration = objKinetic.UseDuration;
			// A zero interval cannot be told apart from "no interval": it loads with UseWaitTime
			// off and the wait time reset to zero.
			if( objKinetic.TimeSpan.Ticks > 0 )
			{
				m_objWaitTime =	(TimeSpan) objKinetic.TimeSpan;
				m_bUseWaitTime = true;
			}
			else
			{
				m_objWaitTime = new TimeSpan();
				m_bUseWaitTime = false;
			}
		}

		/// <summary>
		/// Reads the Well-Kinetic File data.
		/// </summary>
		/// <param name="objKinetic"></param>
		protected void SetFileWellKinetic(MeasurementWellKinetic objKinetic)
		{	
			// Same mapping as the plate kinetic, including turning a zero interval into
			// UseWaitTime off.
			m_oCycles = objKinetic.NrOfLoops;
			m_objDuration = objKinetic.Duration;
			m_bUseDuration = objKinetic.UseDuration;
			if(objKinetic.TimeSpan.Ticks > 0 )
			{
				m_objWaitTime =	(TimeSpan) objKinetic.TimeSpan;
				m_bUseWaitTime = true;
			}
			else
			{
				m_objWaitTime = new TimeSpan();
				m_bUseWaitTime = false;
			}
		}
		#endregion Stripe
	}
}
