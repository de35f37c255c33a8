/*
 * Turns the items of a reader measurement tree into localized, display-ready parameter lists.
 * ExtractParam(TreeItem) picks a typed ExtractParam overload by the runtime type of the item's
 * Data. Each overload builds MeasurementParam entries (a name, a value, an optional unit or extra
 * text, and a tree level) and wraps them in a MeasurementParams; a null result means the item
 * shows nothing. Three fields carry state from one call to the next and are never reset, so the
 * order in which items are passed changes the output. A well that counts as well-wise turns on
 * later ReadingLabel entries, and a range measurement with labels suppresses its own heading and
 * names the type on each label. The chosen culture is written to the static
 * ParamLocalization.Culture.
 */
namespace Garlario.At.XFluor.Connect
{
	using System;
	using System.Globalization;
	using Garlario.At.Common.Results;
	using Garlario.At.DocumentManagement;
	using Garlario.At.DocumentManagement.Reader;
	
	using System.Threading;

	/// <summary>
	/// Summary description for ParamExtractor.
	/// </summary>
	public class ParamExtractor
	{
        #region fields

		/// <summary>
		/// Read once, when the instance is created, from the thread's UI culture. The
		/// UseInvariantCulture setter goes back to this value when switched off, not to whatever
		/// culture the thread has at that later moment.
		/// </summary>
		private CultureInfo m_oCurrentCultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
		
        /// <summary>
        /// Stays false after the parameterless constructor, which still assigns the thread's UI
        /// culture to ParamLocalization.
        /// </summary>
        private bool m_bUseInvariantCulture;
        /// <summary>
        /// Set to true only by the Well overload when a well counts as well-wise. It is never
        /// cleared, so every later ReadingLabel passed through the dispatcher produces a parameter,
        /// unless a polarization item was seen first.
        /// </summary>
        private bool m_bAddLabels = false;
		/// <summary>
		/// Set to true by a FluoPolGFactor or MeasurementFluoPol item and never cleared. Once it is
		/// true, ReadingLabel items yield null in the dispatcher, even when m_bAddLabels is set.
		/// </summary>
		private bool m_bPolMeasurement = false;

		/// <summary>
		/// Holds the Data of the last tree item that reported HasMoreLabels. While it is non-null,
		/// the absorbance, fluorescence intensity and luminescence overloads return null, and the
		/// ReadingLabel overload uses the measurement type as the label's name.
		/// </summary>
		private RangeMeasurement m_oMeasurement;
        
        #endregion
		
		/// <summary>
		/// Constructor, set the default translation to the current translation.
		/// </summary>
		public ParamExtractor()
		{
			// ParamLocalization.Culture is static, so this assignment changes the culture seen by
			// every other ParamExtractor instance and every other user of ParamLocalization.
			ParamLocalization.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;			
		}

		/// <summary>
		/// Constructor, set the default translation to the current translation.
		/// </summary>
		/// <param name="bUseInvariantCulture"></param>
		public ParamExtractor(bool bUseInvariantCulture)
		{
            // Stores the flag so the property getter reports the constructor's choice.
            this.m_bUseInvariantCulture = bUseInvariantCulture;

			if (bUseInvariantCulture)
			{
				ParamLocalization.Culture = System.Globalization.CultureInfo.InvariantCulture;
			}
			else
			{
				ParamLocalization.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			}
		}

        #region Properties

		/// <summary>
		/// set/get the culture for the parameters
		/// non culture sensitive: English + dot for numbers
		/// culture sensitive: current user setting
		/// </summary>
		public bool UseInvariantCulture
		{
			get{return m_bUseInvariantCulture; }
			set
			{
				// The culture is pushed to ParamLocalization right away, so strings fetched after
				// this point follow the new setting.
				m_bUseInvariantCulture = value;
				if (m_bUseInvariantCulture)
				{
					ParamLocalization.Culture = System.Globalization.CultureInfo.InvariantCulture;
				}
				else
				{
					// Restores the culture captured in m_oCurrentCultureInfo when this instance
					// was created.
					ParamLocalization.Culture = m_oCurrentCultureInfo;
				}
			}
		}
        #endregion

        #region ExtractParam methods

        /// <summary>
        /// extract parameters out of documentobjects 
        /// </summary>
        /// <param name="oTreeItem"></param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementTree.TreeItem oTreeItem)
        {
            // The "as" cast gives null when the Data is not a RangeMeasurement. A later labelled
            // item of another type therefore clears a measurement stored earlier.
            if(oTreeItem.HasMoreLabels)
            {
                m_oMeasurement = oTreeItem.Data as RangeMeasurement;
            }
            
            object obj = oTreeItem.Data;

			// This uses "is", so subclasses count too. An item whose exact type is FluoPolGFactor
			// matches none of the exact-type branches below, and the ReadingLabel branch is
			// blocked by this flag, so the call returns null after setting it.
			if (obj is FluoPolGFactor)
			{
				m_bPolMeasurement = true;
			}

            // The branches compare exact runtime types, so a subclass of any listed type falls
            // through to null. If Data is null, GetType throws a NullReferenceException here.
            if (obj.GetType() == typeof(Well))
            {
                return ExtractParam((Well)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(CustomAction))
            {
                return ExtractParam((CustomAction)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Movements))
            {
                return ExtractParam((Movements)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Shaking))
            {
                return ExtractParam((Shaking)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(WaitTime))
            {
                return ExtractParam((WaitTime)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(WaitTemperature))
            {
                return ExtractParam((WaitTemperature)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Temperature))
            {
                return ExtractParam((Temperature)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Garlario.At.DocumentManagement.Reader.Injection))
            {
                return ExtractParam((Garlario.At.DocumentManagement.Reader.Injection)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(DocumentManagement.Condition))
            {
                return ExtractParam((DocumentManagement.Condition)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(MeasurementKinetic))
            {
                return ExtractParam((MeasurementKinetic)obj, oTreeItem.Level);
            }

                // measurements
            else if (obj.GetType() == typeof(MeasurementAbsorbance))
            {
                return ExtractParam((MeasurementAbsorbance)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(MeasurementFluoInt))
            {
                return ExtractParam((MeasurementFluoInt)obj, oTreeItem.Level);
            }
			else if (obj.GetType() == typeof(MeasurementFluoPol)) 
			{
				// The flag is set before delegating, so ReadingLabel items that come after this
				// one are suppressed.
				m_bPolMeasurement = true;
				return ExtractParam((MeasurementFluoPol)obj, oTreeItem.Level);
			}
            else if (obj.GetType() == typeof(MeasurementLuminescence))
            {
                return ExtractParam((MeasurementLuminescence)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(MeasurementWellKinetic))
            {
                return ExtractParam((MeasurementWellKinetic)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Incubation))
            {
                return ExtractParam((Incubation)obj, oTreeItem.Level);
            }
            else if (obj.GetType() == typeof(Barcode))
            {
                return ExtractParam((Barcode)obj, oTreeItem.Level);
            }
            else if (obj is ReadingLabel && m_bAddLabels && !m_bPolMeasurement)
            {
                return ExtractParam((ReadingLabel)obj, oTreeItem.Level);
            }

            // Any type not handled above yields null. The InjectionCollection overload is not
            // reached from this dispatcher.
            return null;
        }

        /// <summary>
        /// Create a parameter list out of a reading label object
        /// </summary>
        /// <param name="oLabel">The reading label object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(ReadingLabel oLabel, int nLevel)
        {
            // Only one of these exact-type checks can match, so the name gets at most one prefix.
            // It stays empty when no range measurement is stored or the stored type is none of
            // these three.
            string sMeasurementType = "";
            if(m_oMeasurement != null)
            {
                if (m_oMeasurement.GetType() == typeof(MeasurementAbsorbance))
                {
                    sMeasurementType += ParamLocalization.PARAM_ABSO;
                }
                if (m_oMeasurement.GetType() == typeof(MeasurementFluoInt))
                {
                    sMeasurementType += ParamLocalization.PARAM_FLUO;
                }
                if (m_oMeasurement.GetType() == typeof(MeasurementLuminescence))
                {
                    sMeasurementType += ParamLocalization.PARAM_LUMI;
                }
            }

            // The label is placed one level above its tree item; a label at level 3 is shown at
            // level 2. The measurement type is the name and the label's name is the value.
            MeasurementParam oParamLabel = new MeasurementParam(sMeasurementType, oLabel.Name, nLevel - 1);

            return new MeasurementParams(oParamLabel);
        }

        /// <summary>
        /// Create a parameter list out of a custom action object
        /// </summary>
        /// <param name="oAction">The custom action object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(CustomAction oAction, int nLevel)
        {
            // There are three outcomes. With no Data the action is shown as a comment, with Data
            // holding an empty inner collection it is shown as a custom action, and otherwise an
            // empty list (not null) is returned.
            string sItem = "";
            if (oAction.Data == null)
                sItem = ParamLocalization.PARAM_COMMENT;
            else if (oAction.Data.Data.Count == 0)
                sItem = ParamLocalization.PARAM_CUSTOM_ACTION;
            else
                return new MeasurementParams();


            MeasurementParam oParamAction = new MeasurementParam(sItem, oAction.Description, nLevel);

            return new MeasurementParams(oParamAction);
        }

        /// <summary>
        /// Create a parameter list out of a movements object
        /// </summary>
        /// <param name="oMovements">The movements object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Movements oMovements, int nLevel)
        {
            string sItem = "";
            // The string switch is case-sensitive. A command other than these four leaves the
            // value empty, but a movement parameter is still returned.
            switch (oMovements.Command)
            {
                case "PLATE.IN":
                    sItem = ParamLocalization.PARAM_MOVE_PLATE_IN;
                    break;
                case "PLATE.OUT":
                    sItem = ParamLocalization.PARAM_MOVE_PLATE_OUT;
                    break;
                case "CUVETTE.IN":
                    sItem = ParamLocalization.PARAM_MOVE_CUVETTE_IN;
                    break;
                case "CUVETTE.OUT":
                    sItem = ParamLocalization.PARAM_MOVE_CUVETTE_OUT;
                    break;
            }
                
            string sMovement = ParamLocalization.PARAM_MOVEMENT;
            MeasurementParam oParamMovements = new MeasurementParam(sMovement, sItem, nLevel);

            return new MeasurementParams(oParamMovements);
        }
		
        /// <summary>
        /// Create a parameter list out of a shaking object
        /// </summary>
        /// <param name="oShaking">The shaking object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Shaking oShaking, int nLevel)
        {
            string sItem = "";

            // A mode other than Linear or Orbital leaves the text empty, so the names read like
            // "Shake () Duration:".
            switch (oShaking.Mode)
			    {
                case ShakingMode.Linear :
                    sItem = ParamLocalization.PARAM_SHAKE_MODE_LINEAR;
                    break;
                case ShakingMode.Orbital :
                    sItem = ParamLocalization.PARAM_SHAKE_MODE_ORBITAL;
                    break;
			    }

            TimeSpan ts = oShaking.Time;
            // The "#" format rounds TotalSeconds to a whole number with no decimals, so 90.6 s
            // gives "91". A zero duration gives an empty string, because "#" writes no digit for
            // zero.
            string sTime = ts.TotalSeconds.ToString("#", 
                System.Globalization.NumberFormatInfo.InvariantInfo);

            string sName = ParamLocalization.PARAM_SHAKE + " (" + sItem 
                + ") " + ParamLocalization.PARAM_SHAKE_DURATION + ":" ;
            MeasurementParam oParamTime = new MeasurementParam(sName, sTime, ParamLocalization.PARAM_SECOND, nLevel);

            

            // Amplitude is divided by 1000 to give millimetres; 2500 gives 2.5, shown as "2.5",
            // and 3000 gives "3". With "#.#", an amplitude of 0 formats as an empty string.
            double dAmpl = (double)oShaking.Amplitude / 1000.0;

            sName = ParamLocalization.PARAM_SHAKE + " (" + sItem 
                + ") " + ParamLocalization.PARAM_SHAKE_AMPLITUDE + ":" ;
            string sAmpl = dAmpl.ToString("#.#", 
                System.Globalization.NumberFormatInfo.InvariantInfo);
            
            MeasurementParam oParamAmpl = new MeasurementParam(sName, sAmpl, ParamLocalization.PARAM_MILLIMETER, nLevel);
            
            // A zero frequency leaves out the frequency entry, so the list has two entries instead
            // of three.
            if (oShaking.Frequency != 0)
            {
                // Frequency is divided by 10, so 123 becomes 12.3 and is shown as "12.3" in Hz.
                double dFreq = (double)oShaking.Frequency / 10.0;
                
                sName = ParamLocalization.PARAM_SHAKE + " (" + sItem 
                    + ") " + ParamLocalization.PARAM_SHAKE_FREQUENCY + ":" ;
                string sFreq = dFreq.ToString("#.#", 
                    System.Globalization.NumberFormatInfo.InvariantInfo);

                // Unlike the time and amplitude entries, this one is built without the nLevel
                // argument.
                MeasurementParam oParamFreq = new MeasurementParam(sName, sFreq, ParamLocalization.PARAM_HZ);

                return new MeasurementParams(oParamTime, oParamAmpl, oParamFreq);
            }   
            else
            {
                return new MeasurementParams(oParamTime, oParamAmpl);
            }        
        }

        /// <summary>
        /// Create a parameter list out of a waittime object
        /// </summary>
        /// <param name="oWait">The waittime object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(WaitTime oWait, int nLevel)
        {
            // The components are joined without zero padding, so 1 h 5 min 3 s gives "1:5:3".
            // TimeSpan.Hours holds only the hour part (0 to 23), so whole days are dropped.
            string sTime = oWait.TimeSpan.Hours + ":" 
                  + oWait.TimeSpan.Minutes + ":" 
                      + oWait.TimeSpan.Seconds;

            string sName = "";
            // A RefTimeID of zero is a plain wait. Any other value picks the wait-after-injection
            // caption.
            if (0 == oWait.RefTimeID)
            {
                sName = ParamLocalization.PARAM_WAIT_TIME;
            }
            else
            {
                sName = ParamLocalization.PARAM_WAIT_TIME_INJECTION;
            }
            MeasurementParam oParamTime = new MeasurementParam(sName, sTime, nLevel);
            return new MeasurementParams(oParamTime);
        }

        /// <summary>
        /// Create a parameter list out of a wait for temperature object
        /// </summary>
        /// <param name="oWait">The wait for temperature object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(WaitTemperature oWait, int nLevel)
        {
            // The temperatures are stored in tenths of a degree: 370 becomes "37" and 375 becomes
            // "37.5". They are written with invariant formatting whatever the culture.
            string sMin = ((float)oWait.MinTemperature / 10.0f).ToString(NumberFormatInfo.InvariantInfo);
            string sMax = ((float)oWait.MaxTemperature / 10.0f).ToString(NumberFormatInfo.InvariantInfo);
            string sItem = ParamLocalization.PARAM_WAIT_TEMP_VALID + ": " 
                + sMin + " - " 
                + sMax + " "+ ParamLocalization.PARAM_CELSIUS;

            string sModule = "";
            // Only the exact string "PLATE" is recognized. Any other module leaves a blank before
            // the temperature word inside the parentheses.
            if (oWait.Module == "PLATE")
            {
                sModule = ParamLocalization.PARAM_WAIT_TEMP_PLATE;
            }

            string sName = ParamLocalization.PARAM_WAIT_TEMP_WAIT + " ("
                + sModule + " " + ParamLocalization.PARAM_WAIT_TEMP_TEMPERATURE + ")";
            MeasurementParam oParamWait = new MeasurementParam(sName, sItem, nLevel);

            return new MeasurementParams(oParamWait);
        }

        /// <summary>
        /// Create a parameter list out of a temperature object
        /// </summary>
        /// <param name="oTemperature">The temperature object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Temperature oTemperature, int nLevel)
        {
            string sSwitch="";
            // A switch value other than "ON" or "OFF" leaves the switch text empty.
            if (oTemperature.Switch == "ON")
            {
                sSwitch = ParamLocalization.PARAM_TEMP_SWITCH_ON;
            }
            else if (oTemperature.Switch == "OFF")
            {
                sSwitch = ParamLocalization.PARAM_TEMP_SWITCH_OFF;
            }

            string sModule="";
            if (oTemperature.Module == "PLATE")
            {
                sModule = ParamLocalization.PARAM_WAIT_TEMP_PLATE;
            }
            
            // Same tenths-of-a-degree scale as the wait overload: 300 gives "30".
            string sTemp = ((float)oTemperature.Value / 10.0f).ToString(NumberFormatInfo.InvariantInfo);

            string sName = ParamLocalization.PARAM_WAIT_TEMP_WAIT + " ("
                + sModule + ")";
            string sItem = ParamLocalization.PARAM_TEMP_TARGET + ": " + sTemp 
                + " " + ParamLocalization.PARAM_CELSIUS;
            // The four-argument form carries the name, the on/off state as the value, the target
            // text as the third part, and the level.
            MeasurementParam oParamWait = new MeasurementParam(sName, sSwitch, sItem, nLevel);

            return new MeasurementParams(oParamWait);
        }

        /// <summary>
        /// Create a parameter list out of a injection object
        /// </summary>
        /// <param name="oInjection">The injection object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Garlario.At.DocumentManagement.Reader.Injection oInjection, int nLevel)
        {
			// A refill injection yields null straight away, before any of the text below is built.
			if (oInjection.InjetionType == InjectionType.Refill)
			{
				return null;
			}
            string sChannel = oInjection.InjectionChannels;
            // Channel strings "1" and "3" both show as channel A and "2" as channel B. Any other
            // string is shown as it is.
            if ((sChannel == "1") || (sChannel == "3"))
            {
                sChannel = ParamLocalization.PARAM_INJECT_CHANNEL_A;
            }
            else if (sChannel == "2")
            {
                sChannel = ParamLocalization.PARAM_INJECT_CHANNEL_B;
            }
           
            
            string sItem = "";
            if (oInjection.InjetionType == InjectionType.Dispense)
            {
                sItem = ParamLocalization.PARAM_DISPENSE;
            }
            else if (oInjection.InjetionType == InjectionType.Standard)
            {
               sItem = ParamLocalization.PARAM_INJECT;
            }
			else if (oInjection.InjetionType == InjectionType.Refill)
			{
                sItem = ParamLocalization.PARAM_INJECT_REFILL;
			}

			string sMode = "";
			if (oInjection.InjetionType != InjectionType.Refill)
			{
				// Any mode other than Standard or KineticEveryWell falls to the per-well text. For
				// KineticEveryWell, the text depends on whether this is a dispense or an
				// injection.
				switch (oInjection.InjectionMode)
				{
					case InjectionMode.Standard: 
						sMode = ParamLocalization.PARAM_INJECT_MODE_STD;
						break;
					case InjectionMode.KineticEveryWell:
                        if (oInjection.InjetionType == InjectionType.Dispense)
                        {
                            sMode = ParamLocalization.PARAM_DISPENSE_MODE_EVERY;
                        }
                        else
                        {
                            sMode = ParamLocalization.PARAM_INJECT_MODE_EVERY;
                        }
						break;
					default: 
						sMode = ParamLocalization.PARAM_INJECT_MODE_WELL;
						break;
				}	
			}
            
            // Channel, injection type and mode are combined into a single heading entry.
            MeasurementParam oParamInjection = new MeasurementParam(sChannel, sItem, sMode, nLevel);
            
            // Volumes and speeds are passed on as strings from the injection object, without
            // parsing or unit conversion.
            string sVol = oInjection.InjectionVolumes;
            string sSpeed = oInjection.InjectionSpeeds;
			string sSpeedRefill = oInjection.InjectionRefillSpeeds;
            
			MeasurementParam oParamVol = null;
			MeasurementParam oParamSpeed = null;
			if (oInjection.InjetionType != InjectionType.Refill)
			{
				 oParamVol = new MeasurementParam(ParamLocalization.PARAM_INJECT_VOLUME, sVol,
					ParamLocalization.PARAM_MICROLITER , nLevel);
           
				oParamSpeed = new MeasurementParam(ParamLocalization.PARAM_INJECT_SPEED, sSpeed,
					ParamLocalization.PARAM_MICROLITER_PER_SECOND , nLevel);
			}
			MeasurementParam oParamSpeedRefill = new MeasurementParam(ParamLocalization.PARAM_INJECT_SPEED_REFILL, sSpeedRefill,
                            ParamLocalization.PARAM_MICROLITER_PER_SECOND, nLevel);

			// The refill volume is added only when it is non-null. The order is heading, volume,
			// speed, refill speed, then refill volume.
			if (oInjection.InjectionRefillVolumes != null)
			{
                MeasurementParam oParamRefillVol = new MeasurementParam(ParamLocalization.PARAM_INJECT_VOLUME_REFILL, oInjection.InjectionRefillVolumes,
                            ParamLocalization.PARAM_MICROLITER, nLevel);
				return new MeasurementParams(oParamInjection, oParamVol, oParamSpeed, oParamSpeedRefill, oParamRefillVol);
			}

            return new MeasurementParams(oParamInjection, oParamVol, oParamSpeed , oParamSpeedRefill); 
        }

        /// <summary>
        /// Create a parameter list out of a injection collection object
        /// </summary>
        /// <param name="oInjectionColl">The injection collection object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(InjectionCollection oInjectionColl, int nLevel)
        {
            // The result stays null unless at least one action yields parameters. The entries of
            // every injection are flattened into one list in the order of the actions.
            MeasurementParams oParams = null;
            foreach (object oAction in oInjectionColl.Actions)
            {
                // The exact-type check skips subclasses of Injection and every other kind of
                // action.
                if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.Injection))
                {
                    MeasurementParams oTemp = ExtractParam((Garlario.At.DocumentManagement.Reader.Injection)oAction, nLevel);

                    // Refill injections return null from the single-injection overload and are
                    // skipped here.
                    if(oTemp != null && oTemp.ParamList.Count > 0)
                    {
                        if (oParams == null)
                            oParams = new MeasurementParams();

                        for (int i = 0; i < oTemp.ParamList.Count; i++)
                        {
                            oParams.AddParam((MeasurementParam)oTemp.ParamList[i]);
                        }
                    }
                }
            }

            return oParams;

        }

        /// <summary>
        /// Create a parameter list out of a conditon object
        /// </summary>
        /// <param name="oCondition">The condition object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(DocumentManagement.Condition oCondition, int nLevel)
        {
            string sCondition =  oCondition.Expression;

            // Only expressions starting with "CYCLE.CURRENT" produce a parameter; all others
            // return null. A null Expression throws at StartsWith.
            if (sCondition.StartsWith("CYCLE.CURRENT"))
            {
                string sName = ParamLocalization.PARAM_COND + ": " 
                    + ParamLocalization.PARAM_COND_CYCLE_CURRENT + ":";
                string sSubExpr = sCondition;

                // The value is the text after the last '=': "CYCLE.CURRENT=5" gives "5". An
                // expression without '=' gives the whole expression back.
                string[] rgsArray = sSubExpr.Split('=');
                string sValue = rgsArray[rgsArray.Length-1];
                
                MeasurementParam oParamCond = new MeasurementParam(sName, sValue, nLevel);

                return new MeasurementParams(oParamCond);
            }
            return null;
        }

        /// <summary>
        /// Create a parameter list out of a mesurement kinetic object
        /// </summary>
        /// <param name="oKinetic">The mesurement kinetic object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementKinetic oKinetic, int nLevel)
        {
            MeasurementParam oParamKinetic = new MeasurementParam(ParamLocalization.PARAM_KINETIC, nLevel);

            return new MeasurementParams(oParamKinetic);
        }
		
        /// <summary>
        /// Create a parameter list out of a measurement absorbance object
        /// </summary>
        /// <param name="oAbs">The measurement absorbance object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementAbsorbance oAbs, int nLevel)
		{
            // Inside a labelled range measurement the labels carry the type, so the heading is
            // suppressed and null is returned.
            if (m_oMeasurement == null)
            {
                MeasurementParam oParamAbs = new MeasurementParam(ParamLocalization.PARAM_ABSO, nLevel);

                return new MeasurementParams(oParamAbs);
            }
            return null;
        }

        /// <summary>
        /// Create a parameter list out of a measurement fluo int object
        /// </summary>
        /// <param name="oFluo">The measurement fluo int object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementFluoInt oFluo, int nLevel)
        {
            // Suppressed for the same reason as absorbance when a range measurement is stored.
            if (m_oMeasurement == null)
            {
                MeasurementParam oParamFluo = new MeasurementParam(ParamLocalization.PARAM_FLUO, nLevel);

                return new MeasurementParams(oParamFluo);
            }
            return null;
        }

        /// <summary>
        /// Create a parameter list out of a measurement fluo pol object
        /// </summary>
        /// <param name="oFP">The measurement fluo pol object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementFluoPol oFP, int nLevel)
        {
            MeasurementParam oParamFluo = new MeasurementParam(ParamLocalization.PARAM_FP, nLevel);

			// Counts only actions that are Wells, including Well subclasses, because of the "as"
			// cast. A count above one adds a plate-wise entry after the polarization heading.
			int nWellCount = 0;
			foreach (object oAction in oFP.MeasurementActions)
			{
                Well oWell = oAction as Well;
                if (oWell != null)
				{
					nWellCount++;
				}
					
			}
			MeasurementParam oParamPlate = null;
			if (nWellCount > 1)
			{
                oParamPlate = new MeasurementParam(ParamLocalization.PARAM_PLATE_WISE, nLevel);
			}

			return new MeasurementParams(oParamFluo, oParamPlate);
		}

        /// <summary>
        /// Create a parameter list out of a measurement Luminescence object
        /// </summary>
        /// <param name="oLumi">The measurement Luminescence object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementLuminescence oLumi, int nLevel)
		{
            // Suppressed for the same reason as absorbance when a range measurement is stored.
            if (m_oMeasurement == null)
            {
                MeasurementParam oParamLumi = new MeasurementParam(ParamLocalization.PARAM_LUMI, nLevel);
            
                return new MeasurementParams(oParamLumi);
            }
            return null;
        }

        /// <summary>
        /// Create a parameter list out of a mesurement well kinetic object
        /// </summary>
        /// <param name="oWellKinetic">The mesurement well kinetic object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(MeasurementWellKinetic oWellKinetic, int nLevel)
		{
			MeasurementParam oParamKin = new MeasurementParam(ParamLocalization.PARAM_KINETIC_WELL, nLevel);
            
			return new MeasurementParams(oParamKin);
		}

        /// <summary>
        /// Create a parameter list out of a well object
        /// </summary>
        /// <param name="oWell">The well object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Well oWell, int nLevel)
        {
            // A weighted count decides whether the well is well-wise. Shaking, WaitTime and
            // Incubation count 1 each, a well kinetic counts 2, a reading counts each ReadingLabel
            // it holds, and an InjectionReading counts 1 plus its nested readings, shakes and
            // waits. A well with one reading of two labels counts 2, so it is well-wise; one
            // reading with one label counts 1, so it returns null.
            int nDocObjCount = 0;
            foreach (object oDocObj in oWell.Actions)
            {
                if (oDocObj.GetType() == typeof(Shaking))
                {
                    nDocObjCount++;
                }
                else if (oDocObj.GetType() == typeof(WaitTime))
                {
                    nDocObjCount++;
                }
                else if (oDocObj.GetType() == typeof(Incubation))
                {
                    nDocObjCount++;
                }
				else if (oDocObj.GetType() == typeof(MeasurementWellKinetic))
				{
					nDocObjCount += 2;
				}
                else if (oDocObj.GetType() == typeof(MeasurementReading))
                {
                    // A reading adds nothing by itself; only the ReadingLabels directly inside it
                    // are counted.
                    MeasurementReading oRead = (MeasurementReading)oDocObj;
                    foreach (object oObj in oRead.Actions)
                    {
                        if (oObj.GetType() == typeof(ReadingLabel))
                            nDocObjCount++;
                    }
                }
                else if (oDocObj.GetType() == typeof(InjectionReading))
                {
                    nDocObjCount++;
                    InjectionReading oInjRead = (InjectionReading)oDocObj;
                    foreach (object oObj in oInjRead.Actions)
                    {
                        if (oObj.GetType() == typeof(MeasurementReading))
                            nDocObjCount++;
                        else if (oObj.GetType() == typeof(Shaking))
                            nDocObjCount++;
                        else if (oObj.GetType() == typeof(WaitTime))
                            nDocObjCount++;
                    }
                }
                
            }

            // A count of exactly one, or zero, returns null and leaves m_bAddLabels unchanged.
            if(nDocObjCount > 1)
            {
                MeasurementParam oParamWell = new MeasurementParam(ParamLocalization.PARAM_WELL_WISE, nLevel);

                // The flag stays set for the life of this instance, so labels from later items in
                // the tree are shown too.
                m_bAddLabels = true;

                return new MeasurementParams(oParamWell);
            }
            return null;
        }

        /// <summary>
        /// get a description of the document objects
        /// </summary>
        /// <returns></returns>
		public MeasurementParams	GetActionDescription()
		{
			// The heading entry is built with only a caption, no value or level.
			MeasurementParam pParamAction = new MeasurementParam(ParamLocalization.PARAM_MEASUREMENT_FLOW);
			return new MeasurementParams(pParamAction);
		}

		/// <summary>
		/// add a leading zero to integers &lt; 10
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string FormatInteger(int i)
		{
			string result = "";
			// Pads values below ten to two digits: 5 gives "05" and 12 gives "12".
			if (i < 10)
			{
				result += "0" + i.ToString();
			}
			else
			{
				result += i.ToString();
			}
			return result;
		}

		/// <summary>
		/// Builds an "hh:mm:ss" string from the hour, minute and second parts; 1 h 5 min 3 s gives
		/// "01:05:03". Days are left out because Hours only runs from 0 to 23.
		/// </summary>
		private string FormatTimeStamp(TimeSpan oTimeSpan)
		{
			string result = "";
			int i = oTimeSpan.Hours;
			result += FormatInteger(i) + ":";

			i = oTimeSpan.Minutes;
			result += FormatInteger(i) + ":";

			i = oTimeSpan.Seconds;
			result += FormatInteger(i);

			return result;
		}

        /// <summary>
        /// Create a parameter list out of a incubation object
        /// </summary>
        /// <param name="oIncubation">The incubation object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Incubation oIncubation, int nLevel)
        {
			// Each Shaking, WaitTime and RemainingWaitTime action adds one entry with an empty
			// name, in action order. These entries come after the incubation heading in the
			// result.
			int nShakeCount = 0;
			int nWaitCount = 0;
			string sShakeAddInfo = "";
			MeasurementParams oParams = new MeasurementParams();
			foreach (object oObj in oIncubation.Actions)
			{
                Shaking oShaking = oObj as Shaking;
                if (oShaking != null)
				{
					nShakeCount += 1;

					// The amplitude is converted to millimetres and the total seconds are passed
					// unrounded, so the localized format string decides how they are printed.
					double ampl = (double)oShaking.Amplitude / 1000.0;

					sShakeAddInfo = string.Format(ParamLocalization.PARAM_SHAKE_ADDINFO,
						oShaking.TimeSpan.TotalSeconds, ampl, oShaking.Mode.ToString());
					
					
					oParams.AddParam(new MeasurementParam("", sShakeAddInfo, nLevel));
				}

                WaitTime oWait = oObj as WaitTime;
                if (oWait != null)
				{
					// Unlike the WaitTime overload, the wait here is zero-padded through
					// FormatTimeStamp.
					string sWaitAddInfo = FormatTimeStamp(oWait.TimeSpan);
					sShakeAddInfo = string.Format(ParamLocalization.PARAM_WAIT_ADDINFO, sWaitAddInfo);
					oParams.AddParam(new MeasurementParam("", sShakeAddInfo, nLevel));
					nWaitCount += 1;
				}
				RemainingWaitTime oRemWait = oObj as RemainingWaitTime;
				if (oRemWait != null)
				{
					// A remaining wait adds an entry but is not included in the wait count shown
					// in the heading.
					sShakeAddInfo = string.Format(ParamLocalization.PARAM_REMAININGWAIT_ADDINFO);
					oParams.AddParam(new MeasurementParam("", sShakeAddInfo, nLevel));
				}
			}
			if (!string.IsNullOrEmpty(sShakeAddInfo))
			{
				sShakeAddInfo = sShakeAddInfo.TrimEnd(',');
			}
			// The heading value is the padded incubation duration followed by the localized text
			// giving the shake and wait counts; two shakes and one wait are passed as 2 and 1.
			string sInforAboutTime = FormatTimeStamp(oIncubation.TimeSpan);

			string scHandels = string.Format(ParamLocalization.PARAM_INCUBATION_HANDELS, nShakeCount, nWaitCount);
			sInforAboutTime += scHandels; 
			
            MeasurementParam oParamInc = new MeasurementParam(ParamLocalization.PARAM_INCUBATION, sInforAboutTime, nLevel);
            
			// The heading comes first and the per-action entries from oParams are appended after
			// it.
			MeasurementParams oRes = new MeasurementParams(oParamInc);
			if (oParams.ParamList.Count > 0)
			{
				foreach (MeasurementParam oParam in oParams.ParamList)
				{
                    oRes.AddParam(oParam);
				}
			}

            return oRes;
        }

        /// <summary>
        /// Create a parameter list out of a barcode object
        /// </summary>
        /// <param name="oBarcode">The barcode object</param>
        /// <param name="nLevel">The level of the document object</param>
        /// <returns></returns>
        public MeasurementParams ExtractParam(Barcode oBarcode, int nLevel)
        {
            // Only a barcode read from "ALL" is shown, with an empty value. Any other ReadingFrom
            // value returns null.
            if (oBarcode.ReadingFrom == "ALL")
            {
                MeasurementParam oParamBarcode = new MeasurementParam(ParamLocalization.PARAM_BARCODE, "", nLevel);

                return new MeasurementParams(oParamBarcode);
            }
            return null;
        }

        #endregion
      }
}
