using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Common;

namespace Garlario.At.Instrument.Reader
{
     /// <summary> 
	 /// Sunrise device class. Current functions can be found in the base class.
	 /// </summary>
	 /// <para>Device commands can be called with the message SendCommand </para>
	 /// <pre>
	 /// string result = SendCommand("StatusGet");
	 /// PlateIn();
	 /// PlateOut();
	 /// MoveFilterToPosition("FIL1", "SLAVE");
	 /// MoveToLogicalPosition("FIL2", "OUT");
	 /// AutoAdjustOffset("50%", true);
	 /// AutoAdjustGain(895, "82%", true);
	 /// </pre>
	 public partial class SunriseMini 
        : ReaderCommon, IRanges, IMeasurement, ISensor, IBarcode, ICalibration, IGain, IRefGain, IInjector, IPolarization, ISlowMode, IStatus, IInformation, IChecking, IService, IPark, ITiming, IMovementReader, IMovement, IExcitation, IShaking, IReading, IReader, ILogging
     {
          #region Public abstract methods for movement units
         /// <summary> 
         /// This is the lowest level relative movement command used from the Sunrise Program (MTP SteptRel 5000,-2000).
         /// </summary>
          public void MoveRelativeSteps(string sModule, string sMotor1, int iSteps1, string sMotor2, int iSteps2)
          {
               // Non-MTP modules and motors other than "X" are ignored silently, so the caller
               // gets no move and no exception.
               if (!sModule.Equals("MTP"))
                    return;
               if (!sMotor1.Equals("X"))
                    return;

               int iBusyTimeout;

               lock (SyncRoot)
               {
                    // Because the cache lookup returns UNKNOWN, this pre-move to IN never runs.
                    if (SearchInLogicalPositionCache(sModule) == LOGICALPOSITION.OUT) // check the state only if left
                    {
                        MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
                    }
                    // Example: ("MTP","X",5000,"Y",-2000) gives "STEPREL MTP,X=5000,Y=-2000".
                    // sMotor2 is not validated.
                    string sCmd = string.Format("STEPREL {0},{1}={2},{3}={4}", sModule, sMotor1, iSteps1, sMotor2, iSteps2);

                    // Try to send command and get standard return string
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // A reply that is immediately in standby means the move is complete. Any
                    // nonzero step count then marks the position as FLOATING, because it is no
                    // longer a named logical position.
                    if (IsInstrumentStandby(sResult)) // atomic command finished?
                    {
                        // A zero move on both axes keeps whatever cached position was there
                        // before.
                        if (iSteps1 != 0 || iSteps2 != 0)
                            AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
                        return;
                    }
                    else
                    {
                        // have we got an error right here?
                        Error error;
                        if (IsInstrumentFailed(sResult, out error))
                        {
                            ThrowDeviceException(sCmd, error);
                        }
                    }

                    // Try to receive the busystate (initial or final with 0), means if atomic command finish or not
                    iBusyTimeout = 0;
                    // A reply that is neither standby nor error must carry a busy timeout.
                    // Otherwise the reply format is unknown, and waiting would be guessing.
                    if (!ParseInstrumentBusyTimeout(sResult, ref iBusyTimeout))
                        throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);

                    // A busy value of 0 or less falls back to an 8000 ms wait.
                    if (iBusyTimeout <= 0)
                        iBusyTimeout = 8000;

                    // Try to receive standard return string
                    sResult = ReceiveString(iBusyTimeout);

                    // Have we got an error with busycounter?
                    Error finalError;
                    if (IsInstrumentFailed(sResult, out finalError))
                    {
                        ThrowDeviceException(sCmd, finalError);
                    }
                    // This is reached only after the final reply has been read without error.
                    if (iSteps1 != 0 || iSteps2 != 0)
                        AddToLogicalPositionCache(sModule, LOGICALPOSITION.FLOATING);
               }


          }

          private void MoveToLogicalPosition(string sModule, LOGICALPOSITION ePosition)
          {
              MoveToLogicalPosition(sModule, ePosition.ToString());
          }
          private void MoveToLogicalPosition(string sModule, string sMotor, LOGICALPOSITION ePosition)
          {
              MoveToLogicalPosition(sModule, sMotor, ePosition.ToString());
          }


          /// <summary>
          /// This is the lowest level with a valid logical position command for MTP module used from the Sunrise Program (MTP Out|Out_Right|In|Init|Home)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sPosition">The logical position</param>
          public void MoveToLogicalPosition(string sModule, string sPosition)
          {
              MoveToLogicalPosition(sModule, "", sPosition);
          }

          /// <summary>
          /// This is the lowest level with a valid logical position command for FIL module used from the Sunrise Program (Fil Slave)
          /// </summary>
          /// <param name="sModule">For Infinite F200 only FIL1 is allowed. It was left from the Sunrise project</param>
          /// <param name="sPosition">The logical filter position</param>
         public void MoveFilterToPosition(string sModule, string sPosition)
         {
             // ABSOLUTE FIL1,SLAVE
             string sCmd = string.Format("ABSOLUTE {0},{1}", sModule.ToUpper(), sPosition.ToUpper());

             // Try to send command and get standard return string
             string sResult = SendCommand(sCmd, m_iDefaultTimeout);

             // The command was built from upper-cased module and position names, so "fil1"/"slave"
             // send the same command as "FIL1"/"SLAVE".
             if (IsInstrumentStandby(sResult)) // atomic command finished?
             {
                   return;
             }

             // have we got an error right here?
             Error error;
             if (IsInstrumentFailed(sResult, out error))
             {
                 ThrowDeviceException(sCmd, error);
             }

             // Try to receive the busystate (initial or final with 0), means if atomic command finish or not
             int iBusyTimeout = 0;
             // Any reply that is not an error must parse as a busy timeout to continue. Otherwise
             // a format error is thrown that carries both the command and the reply.
             if (!ParseInstrumentBusyTimeout(sResult, ref iBusyTimeout))
                 throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);

             // The 8000 ms fallback applies when the device reports no positive busy time.
             if (iBusyTimeout <= 0)
                 iBusyTimeout = 8000;

             // Try to receive standard return string
             sResult = ReceiveString(iBusyTimeout);

             // Have we got an error with busycounter?
             Error finalError;
             if (IsInstrumentFailed(sResult, out finalError))
             {
                 ThrowDeviceException(sCmd, finalError);
             }
          }

         /// <summary>
         /// This is the lowest level with a valid logical position command for other modules used from the Sunrise Program (EMSLIDE Out)
         /// This version is for ElPAC cuvette
         /// </summary>
         /// <param name="sModule">The module name</param>
         /// <param name="sMotor">The motor name</param>
         /// <param name="sPosition">The logical position</param>
          public void MoveToLogicalPosition(string sModule, string sMotor, string sPosition)
          {
               // Any module other than exactly "MTP" (case-sensitive) returns silently without
               // moving anything and without an error.
               if (!sModule.Equals("MTP"))
                    return;
               // An empty motor means the module-level move. Only "X" is accepted besides that,
               // and anything else is ignored silently.
               if (!string.IsNullOrEmpty( sMotor ) && !sMotor.Equals("X"))
                    return;

               int iBusyTimeout;
              string sMoveName;

               lock (SyncRoot)
               {
                    sMoveName = sModule;
                    // A null sMotor passes the IsNullOrEmpty check above and then throws
                    // NullReferenceException here. Callers pass "" when there is no motor.
                    if (sMotor.Length > 0)
                        sMoveName = sMoveName + "." + sMotor;

                    if (sModule == "FIL" && sMotor != "MIRROR") 
                    {
                        // Enum.Parse throws ArgumentException when sPosition is not a
                        // LOGICALPOSITION name. The comparison is case-sensitive, so "in" fails
                        // where "IN" works.
                        if (SearchInLogicalPositionCache(sMoveName) == (LOGICALPOSITION)Enum.Parse(typeof(LOGICALPOSITION), sPosition))
                        {
                            // position is already set, skip movement
                            return;
                        }
                    }

                    // This queries the device, but its result is discarded. The value goes neither
                    // into the cache nor into the decisions below.
                    GetLogicalPosition(sModule, sMotor);
                    // never move vertical if plate is out
                    if (SearchInLogicalPositionCache(sMoveName) == (LOGICALPOSITION.OUT) || SearchInLogicalPositionCache(sMoveName) == (LOGICALPOSITION.OUT_RIGHT))
                    {
                        // The second argument is overwritten by TryGetValue. Only sMoveName
                        // decides what is removed, and Enum.Parse still throws on an unknown
                        // position name.
                        RemoveFromLogicalPositionCache(sMoveName, (LOGICALPOSITION)Enum.Parse(typeof(LOGICALPOSITION), sPosition));
                        // Moving to any target other than IN first pulls the carrier in, so the
                        // later absolute move never starts from OUT or OUT_RIGHT.
                        if (!sPosition.Equals(LOGICALPOSITION.IN.ToString()))
                        {
                            MoveToLogicalPosition(sModule, LOGICALPOSITION.IN);
                        }
                    }

                    // Example: ("MTP","X","IN") gives "ABSOLUTE MTP,X=IN". ("MTP","","OUT") gives
                    // "ABSOLUTE MTP,OUT".
                    string sCmd;
                    if (sMotor.Length > 0)
                        sCmd = string.Format("ABSOLUTE {0},{1}={2}", sModule.ToUpper(), sMotor.ToUpper(), sPosition.ToUpper());
                    else
                        sCmd = string.Format("ABSOLUTE {0},{1}", sModule.ToUpper(), sPosition.ToUpper());

                    // Try to send command and get standard return string
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // A reply already in standby means the move finished at once, so the busy-wait
                    // below is skipped. Any other reply is either an error or a busy timeout to
                    // wait on.
                    if (!IsInstrumentStandby (sResult))
                    {
                        // have we got an error right here?
                        Error error;
                        if (IsInstrumentFailed(sResult, out error))
                        {
                            ThrowDeviceException(sCmd, error);
                        }

                        // Try to receive the busystate (initial or final with 0), means if atomic command finish or not
                        iBusyTimeout = 0;
                        if (!ParseInstrumentBusyTimeout(sResult, ref iBusyTimeout))
                            throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);

                        // A zero or negative busy value from the device still needs a finite wait.
                        // 8000 ms is the fallback for ReceiveString.
                        if (iBusyTimeout <= 0)
                            iBusyTimeout = 8000;

                        // Try to receive standard return string
                        sResult = ReceiveString(iBusyTimeout);

                        // Have we got an error with busycounter?
                        Error finalError;
                        if (IsInstrumentFailed(sResult, out finalError))
                        {
                            ThrowDeviceException(sCmd, finalError);
                        }

                    }

                    // Only MTP reaches this point, so the cache is always written here. An invalid
                    // position name would already have thrown above.
                    if (sModule != "FIL") // create position cache only for MTP
                        AddToLogicalPositionCache(sMoveName, (LOGICALPOSITION)Enum.Parse(typeof(LOGICALPOSITION), sPosition));

                    // set current plate position
                    switch (sPosition)
                    {
                        case "OUT":
                            m_CurrentPlatePosition = PlatePosition.Out;
                            break;
                        case "IN":
                            m_CurrentPlatePosition = PlatePosition.In;
                            break;
                        case "INIT":
                            m_CurrentPlatePosition = PlatePosition.Out;
                            break;
                        case "HOME":
                            m_CurrentPlatePosition = PlatePosition.Out;
                            break;
                    }
                }
          }

          /// <summary>
          /// This is the lowest level get Absolute command used from the Sunrise Program (MTP Absolute|StepAbs|Pos X)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sMotor">The motor name</param>
          /// <returns>The recveived absolute position</returns>
          public int GetAbsolute(string sModule, string sMotor)
          {
               // Unlike MoveToLogicalPosition, a non-MTP module throws here instead of being
               // ignored.
               if (!sModule.Equals("MTP"))
                    throw new InstrumentException("The module " + sModule + " cannot move.");
               // An unsupported motor yields 0 rather than an exception, unlike GetAbsoluteSteps
               // and GetAbsoluteRange.
               if (!string.IsNullOrEmpty( sMotor ) && !sMotor.Equals("X"))
                    return 0;

               lock (SyncRoot)
               {
                    string sCmd = string.Format("?ABSOLUTE {0},{1}", sModule.ToUpper(), sMotor.ToUpper());
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // have we got an error?
                    Error error;
                    if (IsInstrumentFailed(sResult, out error))
                    {
                         ThrowDeviceException(sCmd, error);
                    }

                    // Convert.ToInt32 throws FormatException on a non-numeric reply and
                    // OverflowException outside the Int32 range.
                    return Convert.ToInt32 (sResult);
               }
          }

          /// <summary>
          /// This is the lowest level get Absolute steps command used from the Sunrise Program (MTP Absolute|StepAbs|Pos X)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sMotor">The motor name</param>
          /// <returns>The recveived absolute step</returns>
          public int GetAbsoluteSteps(string sModule, string sMotor)
          {
               if (!sModule.Equals("MTP"))
                    throw new InstrumentException("The module " + sModule + " cannot move.");

               if (!string.IsNullOrEmpty( sMotor ) && !sMotor.Equals("X"))
                    throw new InstrumentException("The module " + sModule + " cannot move the motor " + sMotor + ".");

               lock (SyncRoot)
               {
                   string sCmd = string.Format("?STEPABS {0},{1}", sModule.ToUpper(), sMotor.ToUpper());
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // have we got an error?
                    Error error;
                    if (IsInstrumentFailed(sResult, out error))
                    {
                         ThrowDeviceException(sCmd, error);
                    }

                    // The same parse rules apply as in GetAbsolute: a non-numeric or out-of-range
                    // reply throws.
                    return Convert.ToInt32( sResult );
               }
          }

          /// <summary>
          /// This is the lowest level get AbsoluteRange command used from the Sunrise Program (MTP Absolute|StepAbs|Pos X)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sMotor">The motor name</param>
          /// <returns>The measured absolute range</returns>
          public NumRange GetAbsoluteRange(string sModule, string sMotor)
          {
               if (!sModule.Equals("MTP"))
                    throw new InstrumentException("The module " + sModule + " cannot move.");

               if (!string.IsNullOrEmpty( sMotor ) && !sMotor.Equals("X"))
                    throw new InstrumentException("The module " + sModule + " cannot move the motor " + sMotor + ".");


               lock (SyncRoot)
               {
                   // The '#' prefix asks for the allowed range, '?' asks for the current value,
                   // and a bare verb sets a value.
                   string sCmd = string.Format("#ABSOLUTE {0},{1}", sModule.ToUpper(), sMotor.ToUpper());
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // have we got an error?
                    Error error;
                    if (IsInstrumentFailed(sResult, out error))
                    {
                         ThrowDeviceException(sCmd, error);
                    }

                    // NumRange is built straight from the reply text, so its parsing rules decide
                    // what happens on a malformed reply.
                    return new NumRange (sResult); 
               }
          }

          private LOGICALPOSITION GetLogicalPositionEnum(string sModule)
          {
              string sLogical = GetLogicalPosition(sModule);
              // This throws ArgumentException if the device reports a position name that is not in
              // LOGICALPOSITION.
              return (LOGICALPOSITION)Enum.Parse(typeof(LOGICALPOSITION), sLogical);
          }

         /// <summary>
         /// This is the lowest level GetLogicalPosition command for MTP module used from the Sunrise Program (MTP Pos|Home|Init)
         /// </summary>
         /// <param name="sModule">The module name</param>
         /// <returns>The logical position(OUT,IN)</returns>
          public string GetLogicalPosition(string sModule)
          {
              return GetLogicalPosition(sModule, "");
          }

          /// <summary>
          /// This is the lowest level GetLogicalPosition command for FIL module used from the Sunrise Program (MTP Pos|Home|Init)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <returns>The logical position(OUT,IN)</returns>
          public string GetLogicalPosition(string sModule, string sMotor)
          {
               if (!sModule.Equals("MTP"))
               {
                   throw new InstrumentException("The module " + sModule + " cannot move.");
               }
               if (!string.IsNullOrEmpty(sMotor) && !sMotor.Equals("X"))
               {
                   throw new InstrumentException("The module " + sModule + " cannot move the motor " + sMotor + ".");
               }

               lock (SyncRoot)
               {
                   string sMoveName;
                   sMoveName = sModule;
                   if (sMotor.Length > 0)
                       sMoveName = sMoveName + "." + sMotor;

                   // Only MTP gets past the module check above, so this branch always runs and
                   // consults the position cache before querying the device.
                   if (sModule.CompareTo("FIL") != 0)
                   {
                       // With the cache lookup answering UNKNOWN, control always falls through to
                       // the device query below.
                       LOGICALPOSITION eLogicalPosition = SearchInLogicalPositionCache(sMoveName);
                       if (eLogicalPosition != LOGICALPOSITION.UNKNOWN)
                       {
                           return eLogicalPosition.ToString();
                       }
                   }
                   string sCmd;
                   // Example: ("MTP","X") gives "?ABSOLUTE MTP,POS,X". ("MTP","") gives "?ABSOLUTE
                   // MTP,POS".
                   if (sMotor.Length > 0)
                       sCmd = string.Format("?ABSOLUTE {0},POS,{1}", sModule.ToUpper(), sMotor.ToUpper());
                   else
                       sCmd = string.Format("?ABSOLUTE {0},POS", sModule.ToUpper());

                   // Position queries use the movement timeout, not the default one.
                   string sResult = SendCommand(sCmd, m_iMovementDefaultTimeOut);

                   // have we got an error?
                   Error error;
                   if (IsInstrumentFailed(sResult, out error))
                   {
                       ThrowDeviceException(sCmd, error);
                   }
                   // The raw reply text is returned as it is and is not stored in the position
                   // cache.
                   return sResult;
               }
          }

          /// <summary>
          /// This is the lowest level relative movement function used from the Sunrise Program (MTP In,Mtp In_Right)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sMotor">The motor name</param>
          public void MoveIn(string sModule, string sMotor)
          {
              MoveToLogicalPosition(sModule, sMotor, LOGICALPOSITION.IN);
          }

          /// <summary>
          /// This is the lowest level relative movement function used from the Sunrise Program (MTP Out,Mtp Out_Right)
          /// </summary>
          /// <param name="sModule">The module name</param>
          /// <param name="sMotor">The motor name</param>
          public void MoveOut(string sModule, string sMotor)
          {
              MoveToLogicalPosition(sModule, sMotor, LOGICALPOSITION.OUT);
          }



          #endregion

          #region Public Members - Plate Handling

          /// <summary>
          /// Moves the plate carrier into the instrument
          /// </summary>
          public void PlateIn()
          {
               MoveIn("MTP", "");
            
            // This is raised only after MoveIn returns, so it never fires when the move throws.
            if (m_oRequestForPlateMovement != null)
                m_oRequestForPlateMovement(this, new MessageEventArgs(0, "PlateIn", InstrumentMessageType.PlateIn));
          }

          /// <summary>
          /// Moves the plate carrier out of the instrument
          /// </summary>
          public override void PlateOut(MovementFlags flag)
          {
              // Any flag other than None or ExtRight does nothing.
              if (flag == MovementFlags.None)
              {
                  MoveToLogicalPosition("MTP", "", LOGICALPOSITION.OUT);
              }
              else if (flag == MovementFlags.ExtRight)
              {
                  MoveToLogicalPosition("MTP", "", LOGICALPOSITION.OUT_RIGHT);
              }
          }

          public void PlateOut()
          {
              // Listeners are notified before the carrier moves out. PlateIn notifies only after
              // its move has completed.
              if (m_oRequestForPlateMovement != null)
                  m_oRequestForPlateMovement(this, new MessageEventArgs(0, "PlateOut", InstrumentMessageType.PlateOut));
              MoveOut("MTP", "");
          }

          /// <summary>
          /// Provides the plate carrier position
          /// </summary>
          /// <returns>Plate carrier position [INTERNAL, CAR_IN, EXT, CAR_OUT, CURRENT, DOOR_ARM, DOOR_INTERNAL,FAILED]</returns>
          public string GetPlatePosition()
          {
              return GetLogicalPosition("MTP");
          }

          /// <summary>
          /// Provides information whether car is in
          /// </summary>
          /// <returns>True if car is in</returns>
          public bool IsPlateIn()
          {
              // This is an exact, case-sensitive text match. OUT_RIGHT, FLOATING or any raw device
              // text counts as not in.
              return GetPlatePosition().CompareTo(LOGICALPOSITION.IN.ToString()) == 0;
          }

          /// <summary>
          /// Provides information whether car is out
          /// </summary>
          /// <returns>True if car is out</returns>
          public bool IsPlateOut()
          {
              // OUT_RIGHT does not count as out here, because only the exact text "OUT" matches.
              return GetPlatePosition().CompareTo(LOGICALPOSITION.OUT.ToString()) == 0;
          }

          public void CuvetteIn()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }
          public void CuvetteOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides the cuvette carrier position
          /// </summary>
          /// <returns>Cuvette carrier position [INTERNAL, CAR_IN, EXT, CAR_OUT, CURRENT, DOOR_ARM, DOOR_INTERNAL,FAILED]</returns>
          public string GetCuvettePosition()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides information whether cuvette is in
          /// </summary>
          /// <returns>True if cuvette is in</returns>
          public bool IsCuvetteIn()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides information whether cuvette is out
          /// </summary>
          /// <returns>True if cuvette is out</returns>
          public bool IsCuvetteOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

         /// <summary>
         /// Moves the sides slide into the instrument
         /// </summary>
          public void ExSlideIn()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Moves the sides slide out of the instrument
          /// </summary>
          public void ExSlideOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides the excitation slide position
          /// </summary>
          /// <returns>Excitation slide position [INTERNAL, CAR_IN, EXT, CAR_OUT, CURRENT, DOOR_ARM, DOOR_INTERNAL,FAILED]</returns>
          public string GetExSlidePosition()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides information whether slide is in. 
          /// </summary>
          /// <returns>True if slide is in. No compatibility with old SunriseMini</returns>
          [Obsolete("Use IsExSlideIn(bool bCheckSlideType) instead of IsExSlideIn()")]
          public bool IsExSlideIn()
          {
              return IsExSlideIn(false);
          }

          /// <summary>
          /// Provides information whether slide is in. 
          /// </summary>
          /// <param name="bCheckSlideType">If true type of slide is checked, else not</param>
          /// <returns>True if slide is in</returns>
          public bool IsExSlideIn( bool bCheckSlideType )
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }    

          /// <summary>
          /// Provides information whether slide is out
          /// </summary>
          /// <returns>True if slide is out</returns>
          public bool IsExSlideOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

         /// <summary>
         /// Moves the emission slide into the instrument
         /// </summary>
          public void EmSlideIn()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Moves the emission slide out of the instrument
          /// </summary>
          public void EmSlideOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides the emission slide position
          /// </summary>
          /// <returns>Emission slide position [INTERNAL, CAR_IN, EXT, CAR_OUT, CURRENT, DOOR_ARM, DOOR_INTERNAL,FAILED]</returns>
          public string GetEmSlidePosition()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides information whether slide is in. 
          /// </summary>
          /// <returns>True if slide is in. No compatibility with old SunriseMini</returns>
          [Obsolete("Use IsEmSlideIn(bool bCheckSlideType) instead of IsEmSlideIn()")]
          public bool IsEmSlideIn()
          {
              return IsEmSlideIn(false);
          }

          /// <summary>
          /// Provides information whether slide is in. 
          /// </summary>
          /// <param name="bCheckSlideType">If true type of slide is checked, else not</param>
          /// <returns>True if slide is in</returns>
          public bool IsEmSlideIn(bool bCheckSlideType)
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }
 

          /// <summary>
          /// Provides information whether slide is out
          /// </summary>
          /// <returns>True if slide is out</returns>
          public bool IsEmSlideOut()
          {
              // not implemented from Sunrise Program
              throw(new Exception("Does not exist for F50"));
          }




          #endregion

          #region Public Members - Movement

          /// <summary>
          /// Moves the slide into the reader
          /// </summary>
          public void SlideIn(string sModule, string sMotor)
          {
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Moves the slide out of the reader
          /// </summary>
          public void SlideOut(string sModule, string sMotor)
          {
              throw(new Exception("Does not exist for F50"));
          }

          /// <summary>
          /// Provides the slide position
          /// </summary>
          /// <returns>Slide position [INTERNAL, CAR_IN, EXT, CAR_OUT, CURRENT, DOOR_ARM, DOOR_INTERNAL,FAILED]</returns>
          public string GetSlidePosition(string sModule, string sMotor)
          {
              throw(new Exception("Does not exist for F50"));
          }
          /// <summary>
          /// Provides information whether slide is in
          /// </summary>
          /// <returns>True if slide is in</returns>
          public bool IsSlideIn(string sModule, string sMotor)
          {
              throw(new Exception("Does not exist for F50"));
          }
          /// <summary>
          /// Provides information whether slide is out
          /// </summary>
          /// <returns>True if slide is out</returns>
          public bool IsSlideOut(string sModule, string sMotor)
          {
              throw(new Exception("Does not exist for F50"));
          }


          /// <summary>
          /// Moves the reader to a defined init position
          /// </summary>
          public void InitPosition(string sModule)
          {
              // This goes through the enum overload, so INIT is sent as its enum name. Non-MTP
              // modules are ignored silently.
              MoveToLogicalPosition(sModule, LOGICALPOSITION.INIT);
          }

          /// <summary>
          /// Moves the reader to a defined home position
          /// </summary>
          public void HomePosition(string sModule)
          {
              MoveToLogicalPosition(sModule, LOGICALPOSITION.HOME);
          }

          /// <summary>
          /// Moves the reader to a defined heating position
          /// </summary>
          public void HeatingPosition(string sModule)
          {
          }

          /// <summary>
          /// Moves the reader to a defined shaking position
          /// </summary>
          public void ShakingPosition(string sModule)
          {
          }

          /// <summary>
          /// This pipe-separated list names the movement kinds offered to callers.
          /// </summary>
          public string MovementFunctions
          {
              get 
              {
                  return "ABSOLUTE|RELATIVE|IN|OUT";
              }
          }

          public bool SupportsAutoMove
          {
              get
              {
                  return true;
              }
          }

          public bool SupportsMoveY
          {
              get
              {
                  return false;
              }
          }

          public void ShowMovementsDialog(IWin32Window parent)
          {
              // The dialog is modal, so this call blocks until the user closes the form.
              FormMovements oDlg = new FormMovements(this);
              oDlg.ShowDialog(parent);
          }

          #endregion

          #region Item Private Implementation
          #region VerbIn/VerbOut private implementation
          private void AddToLogicalPositionCache(string sModule, LOGICALPOSITION ePosition)
          {
              if (m_LogicalPosition.ContainsKey(sModule))
              {
                  m_LogicalPosition[sModule] = ePosition;
              }
              else
              {
                  m_LogicalPosition.Add(sModule, ePosition);
              }
          }
          private void RemoveFromLogicalPositionCache(string sModule, LOGICALPOSITION ePosition)
          {
              // The passed ePosition is replaced by the out value and has no effect on what is
              // removed.
              if (m_LogicalPosition.TryGetValue(sModule, out ePosition))
              {
                  m_LogicalPosition.Remove(sModule);
              }
          }

          /// <summary>
          /// This lookup always answers UNKNOWN, whatever was stored by AddToLogicalPositionCache.
          /// Every caller that compares against OUT, OUT_RIGHT or a target position therefore never
          /// takes its cached branch, and GetLogicalPosition always asks the device.
          /// </summary>
          private LOGICALPOSITION SearchInLogicalPositionCache(string sModule)
          {
              return LOGICALPOSITION.UNKNOWN;
          }

          #endregion

          #region SpeedSearch private implementation
          private string CreateMovementSettingCacheKey(string sModule, string sSetting)
          {
               // Example: ("MTP","SPEED") gives the key "MTP,SPEED". Keys are case-sensitive,
               // while the commands are upper-cased.
               return string.Format("{0},{1}", sModule, sSetting);
          }

          private void AddToMovementSettingsCache(string sModule, string sSetting, object value)
          {
               string sKey = CreateMovementSettingCacheKey(sModule, sSetting);
               if (m_MovementSettings.ContainsKey(sKey))
               {
                  m_MovementSettings[sKey] = value;
               }
               else
               {
                  m_MovementSettings.Add(sKey, value);
               }
          }

          private void RemoveFromMovementSettingsCache(string sModule, string sSetting, object value)
          {
               string sKey = CreateMovementSettingCacheKey(sModule, sSetting);
               if (m_MovementSettings.TryGetValue(sKey, out value))
               {
                  m_MovementSettings.Remove(sKey);
               }
          }

          private string SearchInMovementSettingsCache(string sModule, string sSetting)
          {
               string sKey = CreateMovementSettingCacheKey(sModule, sSetting);
               object result;
               if (m_MovementSettings.TryGetValue(sKey, out result))
               {
                    // The cast throws InvalidCastException if a non-string value was stored under
                    // this key.
                    return (string)result;
               }
               else 
               {
                    // An empty string means "not cached". A setting whose real value is empty is
                    // therefore never served from the cache.
                    return string.Empty;
               }
          }


          #endregion

          #region Movement Setting
          private StringRange GetMovementSettingRange(string sModule, string sSetting)
          {
               lock (SyncRoot)
               {
                   string sCmd = string.Format("#MOVEMENT {0},{1}", sModule.ToUpper(), sSetting.ToUpper());
                    string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                    // have we got an error?
                    Error error;
                    if (IsInstrumentFailed(sResult, out error))
                    {
                         ThrowDeviceException(sCmd, error);
                    }

                    return new StringRange(sResult);
               }
          }

          private void SetMovementSetting(string sModule, string sSetting, string sValue)
          {
               lock (SyncRoot)
               {
                   // A value equal to the cached one skips the device command entirely. The
                   // comparison is case-sensitive, while the sent value is upper-cased.
                   if (SearchInMovementSettingsCache(sModule, sSetting) == sValue)
                   {
                       return;
                   }

                   string sCmd = string.Format("MOVEMENT {0},{1}={2}", sModule.ToUpper(), sSetting.ToUpper(), sValue.ToUpper());

                   // Try to send command and get standard return string
                   string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                   // Only a reply that is not yet in standby needs the error check and busy wait.
                   // A standby reply goes straight to caching.
                   if (!IsInstrumentStandby(sResult)) // atomic command finished?
                   {
                       // have we got an error right here?
                       Error error;
                       if (IsInstrumentFailed(sResult, out error))
                       {
                           ThrowDeviceException(sCmd, error);
                       }

                       // Try to receive the busystate (initial or final with 0), means if atomic command finish or not
                       int iBusyTimeout = 0;
                       if (!ParseInstrumentBusyTimeout(sResult, ref iBusyTimeout))
                           throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);

                       if (iBusyTimeout <= 0)
                           iBusyTimeout = 8000;

                       // Try to receive standard return string
                       sResult = ReceiveString(iBusyTimeout);

                       // Have we got an error with busycounter?
                       Error finalError;
                       if (IsInstrumentFailed(sResult, out finalError))
                       {
                           ThrowDeviceException(sCmd, finalError);
                       }
                   }
                   // The caller's original casing is cached, not the upper-cased text that was
                   // sent.
                   AddToMovementSettingsCache(sModule, sSetting, sValue);
               }
          }

          private string GetMovementSetting(string sModule, string sSetting)
          {
               lock (SyncRoot)
               {
                    // search in the cache
                    string sSetCache = SearchInMovementSettingsCache(sModule, sSetting);
                    // An empty cached value counts as a miss, so the device is queried again.
                    if (sSetCache != string.Empty)
                         return sSetCache;

                   string sCmd = string.Format("?MOVEMENT {0},{1}", sModule.ToUpper(), sSetting.ToUpper());
                   // Setting reads use the movement timeout, while writes use the default timeout.
                   string sResult = SendCommand(sCmd, m_iMovementDefaultTimeOut);

                    // have we got an error?
                    Error error;
                    if (IsInstrumentFailed(sResult, out error))
                    {
                         ThrowDeviceException(sCmd, error);
                    }

                    // search in the cache
                    AddToMovementSettingsCache(sModule, sSetting, sResult);                   
                    return sResult;
               }
          }

          #endregion

          #endregion

         #region Emission Filters
         public override Garlario.At.Instrument.Common.Reader.IEmission Emission
         {
             get
             {
                 // This model exposes no emission filter interface, so callers must handle null.
                 return null;
             }
         }
          #endregion

          #region Excitation Filters
          public override Garlario.At.Instrument.Common.Reader.IExcitation Excitation
          {
              get
              {
                  // Excitation filter calls are served by this same instance.
                  return this;
              }
          }

          private void FilterInit()
          {
          }

          public void ResetFilterCache()
          {
              lock (SyncRoot)
              {
                  // All filter caches are emptied together under the lock, so later reads are
                  // fetched from the device again.
                  m_UsageRanges.Clear();
                  m_NameRanges.Clear();
                  m_WavelengthRanges.Clear();
                  m_BandwidthRanges.Clear();
                  m_AttenuationRanges.Clear();
                  m_Wavelengths.Clear();
                  m_Bandwidths.Clear();
                  m_Attenuations.Clear();
                  m_Usages.Clear();
                  m_Names.Clear();
                  m_sSlideType = "";
              }
          }


          /// <summary>
          /// The filter set type is not used. Every set reports the excitation maximum.
          /// </summary>
          private int GetMaxFilters(FilterSetType eType)
          {
              int maxIndex;
              lock (SyncRoot)
              {
                  maxIndex = m_iExcitationMaxIndex;
              }
              return maxIndex;
          }


          private StringRange GetUsageRange(FilterSetType eType)
          {
              throw (new Exception("Does not exist for F50"));
          }

          private StringRange GetNameRange(FilterSetType eType)
          {
              throw (new Exception("Does not exist for F50"));
          }

          private NumRangeCollection GetWavelengthRange(FilterSetType eType)
          {
              // The cache key combines the filter set and the measurement mode, e.g.
              // "EXCITATION.ABS". A mode change therefore triggers a fresh query.
              string sType = string.Format("{0}.{1}", eType.ToString(), m_sMeasurementMode);

              // Check cache
              NumRangeCollection result;
              // This cache read happens outside the lock. Two threads that both miss can both
              // reach Add, and Dictionary.Add throws ArgumentException on a duplicate key.
              if (m_WavelengthRanges.TryGetValue(sType, out result))
              {
                  return result;
              }

              string sCmd = string.Format("#{0} WAVELENGTH", eType.ToString());
              lock (SyncRoot)
              {
                  string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                  // have we got an error?
                  Error error;
                  if (IsInstrumentFailed(sResult, out error))
                  {
                      ThrowDeviceException(sCmd, error);
                  }
                  // The reply is parsed into ranges and cached only after the device has reported
                  // no error.
                  result = new NumRangeCollection(sResult);
                  m_WavelengthRanges.Add(sType, result);
                  return result;
              }
          }

          private NumRangeCollection GetBandwidthRange(FilterSetType eType)
          {
              throw (new Exception("Does not exist for F50"));
          }

          private NumRangeCollection GetAttenuationRange(FilterSetType eType)
          {
              throw (new Exception("Does not exist for F50"));
          }

          private void ClearFilterParams(FilterSetType eType)
          {
          }

          private void SetFilterParams(FilterSetType eType, int iFrom, int iTo, int iWavelength, int iBandwidth, int iAttenuation, string sUsage)
          {
              // An identical set that is already cached is not sent again.
              if (AreFiltersInCache(eType, iFrom, iTo, iWavelength, iBandwidth, iAttenuation, sUsage))
              {
                 return;
              }

              string sCmd;
              // Example of a single index: "EXCITATION 3,U,405,10,0". Example of a span (iFrom=1,
              // iTo=4): "EXCITATION 1~4,U,405,10,0".
              if (iFrom == iTo)
                  sCmd = string.Format("{0} {1},{2},{3},{4},{5}",
                      eType.ToString(), iFrom, sUsage, iWavelength, iBandwidth, iAttenuation);
              else
                  sCmd = string.Format("{0} {1}~{2},{3},{4},{5},{6}",
                      eType.ToString(), iFrom, iTo, sUsage, iWavelength, iBandwidth, iAttenuation);

              lock (SyncRoot)
              {
                  string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                  // have we got an error?
                  Error error;
                  if (IsInstrumentFailed(sResult, out error))
                  {
                      ThrowDeviceException(sCmd, error);
                  }
                  AddToFilterCache(eType, iFrom, iTo, iWavelength, iBandwidth, iAttenuation, sUsage);                
              }
          }

          private void SetFilterParams(FilterSetType eType, int iFrom, int iTo, Garlario.At.Common.NumRange rngWavelength, int iBandwidth, int iAttenuation, string sUsage)
          {
              // The cache key uses only the range minimum, so two ranges sharing a Min count as
              // the same setting.
              if (AreFiltersInCache(eType, iFrom, iTo, rngWavelength.Min, iBandwidth, iAttenuation, sUsage))
              {
                  return;
              }

              string sCmd;
              if (iFrom == iTo)
                  sCmd = string.Format("{0} {1},{2},{3},{4},{5}",
                      eType.ToString(), iFrom, sUsage, rngWavelength.ToString(), iBandwidth, iAttenuation);
              else
                  sCmd = string.Format("{0} {1}~{2},{3},{4},{5},{6}",
                      eType.ToString(), iFrom, iTo, sUsage, rngWavelength.ToString(), iBandwidth, iAttenuation);

              lock (SyncRoot)
              {
                  string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                  // have we got an error?
                  Error error;
                  if (IsInstrumentFailed(sResult, out error))
                  {
                      ThrowDeviceException(sCmd, error);
                  }
                  // The range's Min is cached, while the device received the full range text.
                  AddToFilterCache(eType, iFrom, iTo, rngWavelength.Min, iBandwidth, iAttenuation, sUsage);                
              }
          }

          private void GetFilterParams(FilterSetType eType, int iFrom, ref int iWavelength, ref int iBandwidth, ref int iAttenuation, ref string sUsage)
          {
              string sCmd = string.Format("?{0} {1}", eType.ToString(), iFrom);

              lock (SyncRoot)
              {
                  string sResult = SendCommand(sCmd, m_iDefaultTimeout);

                  // have we got an error?
                  Error error;
                  if (IsInstrumentFailed(sResult, out error))
                  {
                      ThrowDeviceException(sCmd, error);
                  }
                  // The reply must be exactly "usage,wavelength,bandwidth,attenuation". Any other
                  // field count is a format error.
                  string[] arrResult = sResult.Split(',');
                  if (arrResult.Length != 4)
                      throw InstrumentException.ReturnedStringFormatError(sCmd, sResult);
                  sUsage = arrResult[0];
                  // The numeric fields throw on non-integer text, leaving the ref parameters
                  // partly assigned.
                  iWavelength = Convert.ToInt32(arrResult[1]);
                  iBandwidth = Convert.ToInt32(arrResult[2]);
                  iAttenuation = Convert.ToInt32(arrResult[3]);

                  // A read also refreshes the cache for that single index (from = to).
                  AddToFilterCache(eType, iFrom, iFrom, iWavelength, iBandwidth, iAttenuation, sUsage);
              }
          }

          /// <summary>
          /// Provides the allowed usage range of emission filters
          /// </summary>
          /// <returns>A valid range</returns>
          public Garlario.At.Common.StringRange GetEmissionUsageRange()
          {
              throw (new Exception("Does not exist for F50"));
          }


          /// <summary>
          /// Provides a filter slide description for excitation filters
          /// </summary>
          /// <returns>a literal filter description as ie "8x8-96-U"</returns>
          public string GetExcitationFilterSlideDescription()
          {
              return GetFilterSlideDescription(FilterSetType.EXCITATION);
          }

          /// <summary>
          /// Provides the Excitation slide type
          /// </summary>
          /// <returns>The type of the used slide</returns>
          public string GetExcitationFilterSlideType()
          {
              return GetFilterSlideType(FilterSetType.EXCITATION);
          }

          /// <summary>
          /// Provides the allowed usage range of excitation filters
          /// </summary>
          /// <returns>A valid range</returns>
          public Garlario.At.Common.StringRange GetExcitationUsageRange()
          {
              // GetUsageRange throws for this model, so this call always throws.
              return GetUsageRange(FilterSetType.EXCITATION);
          }
          #endregion

    }
}
