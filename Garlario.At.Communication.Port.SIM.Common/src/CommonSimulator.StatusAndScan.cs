/*
 * Implements the simulator's text-command handlers for the wavelength setting, instrument status,
 * scanning, reading settings, the last-error buffer and injector range queries. Each handler
 * splits its argument with GetParams, checks the parameter count and keywords, and replies through
 * SetAnswer, SetOkAnswer or SetErrorAnswer. Most handlers mark the instrument Busy while they work
 * and return it to StandyBy afterwards, so StatusAsString reports progress in between. Scan
 * commands need m_bMeasurementPrepared to be set by an earlier PREPARE, and then dispatch on
 * m_eReadMode to the mode-specific scan routine. Errors go into a bounded queue that is read back
 * by index, oldest entry first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.VisualBasic;

using Garlario.At.Common;
using Garlario.At.Communication.Common;

using Garlario.At.Communication.Port.SIM.Common.Properties;

namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// Implementation of the ASCII simulator with common functionality.
    /// </summary>
    public abstract partial class CommonSimulator : ISimulator
    {
        #region Methods
        #region Commands

        /// <summary>
        /// Expects exactly one parameter of the form "key=range". The key picks a measurement
        /// setting and a wavelength entry inside it, and the part after '=' becomes that entry's
        /// new NumRange value.
        /// </summary>
        private void ProcessCommandWavelength( object param )
        {
        string[] aParams;

            GetParams( param, out aParams );
            // The count check runs before the instrument is marked Busy, so a wrong count leaves
            // the status unchanged.
            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
                return;
            }
        try
        {
        string   s = aParams[ 0 ];
        // The parameter must hold exactly one '='. Both "A" (one part) and "A=1=2" (three parts)
        // fail the check below.
        string[] a = s.Split( '=' );

            if ( a.Length != 2 )
            {   // No "MTP=" found
                SetErrorAnswer( 3, "Wrong number of parameters." );
                return;
            }

            // Busy is set only after the format checks pass. The StandyBy call after the catch
            // blocks undoes it.
            SetStatus( InstrumentStatus.Status.Busy );

			// Adjust short indexes
		string	sIndex = a[ 0 ].ToUpper( );
			// A key that does not end in a digit gets the suffix "1", so "abc" becomes "ABC1". An
			// empty key also gets it, because the right-hand character of "" is "" and that is not
			// numeric, so "=5" gives the key "1".
			if ( !Information.IsNumeric( Strings.Right( sIndex, 1 ) ) )
			{
				sIndex += "1";
			}

		string sLumiDichIdx = "";

            // SplitParameterPath writes the key for m_MeasurementSetttings back into sIndex and
            // the key for Wavelengths into sLumiDichIdx. Both lookups below depend on this split.
            SplitParameterPath( sIndex, 3, out sIndex, 0, out sLumiDichIdx );

        // Either indexer throws KeyNotFoundException for an unknown key, which is answered as
        // "Wrong parameter." and leaves the stored ranges untouched.
        MeasurementSetting ms = m_MeasurementSetttings[ sIndex ];
        NumRangeValue      nr = ms.Wavelengths[ sLumiDichIdx ];

            // The old range is replaced only when the NumRange constructor returns. If it throws,
            // nr.Value keeps its previous value.
            nr.Value = new NumRange( a[ 1 ] );

            SetOkAnswer( );
        }
        catch( KeyNotFoundException )
        {
            SetErrorAnswer( 0, "Wrong parameter." );
        }
        catch( ArgumentOutOfRangeException )
        {
            SetErrorAnswer( 0, "Wrong parameter." );
        }
        catch( ArgumentException )
        {
            // ArgumentOutOfRangeException derives from ArgumentException, so its catch has to stay
            // above this one. Both give the same answer.
            SetErrorAnswer( 0, "Wrong parameter." );
        }
            // Runs after success and after the three caught exception types. Any other exception
            // type leaves this method before the status is restored.
            SetStatus( InstrumentStatus.Status.StandyBy );
        }

        /// <summary>
        /// Sets the status with no progress information. StatusAsString then prints plain "BY" for
        /// Busy, or "ST" for StandyBy.
        /// </summary>
        public void SetStatus( InstrumentStatus.Status eStatus )
        {
            m_Status.Set( eStatus );
        }

        /// <summary>
        /// The Busy setters attach a progress kind and number that StatusAsString turns into a
        /// suffix. A counter of 5 is reported as "BY#C5" and a time of 30 as "BY#T30".
        /// </summary>
        protected void SetBusyCounter( int iCounter )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .Busy, 
                InstrumentStatus.ProgressInfoType   .Counter, 
                iCounter 
            );
        }

        public void SetBusyTime( int iTime )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .Busy, 
                InstrumentStatus.ProgressInfoType   .Time, 
                iTime 
            );
        }

        /// <summary>
        /// Always stores Busy with a percentage, whatever eStatus holds. A value of 40 is reported
        /// as "BY%40".
        /// </summary>
        protected void SetBusyPercentage( InstrumentStatus.Status eStatus, int iPercentage )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .Busy, 
                InstrumentStatus.ProgressInfoType   .Percentage, 
                iPercentage 
            );
        }

        /// <summary>
        /// The background variants store BusyInBackground, which StatusAsString prefixes with '+'.
        /// A counter of 3 is reported as "+BY#C3".
        /// </summary>
        protected void SetBusyInBackgroundCounter( int iCounter )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .BusyInBackground, 
                InstrumentStatus.ProgressInfoType   .Counter, 
                iCounter 
            );
        }

        protected void SetBusyInBackgroundTime( int iTime )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .BusyInBackground, 
                InstrumentStatus.ProgressInfoType   .Time, 
                iTime 
            );
        }

        /// <summary>
        /// Always stores BusyInBackground with a percentage, whatever eStatus holds. A value of 75
        /// is reported as "+BY%75".
        /// </summary>
        protected void SetBusyInBackgroundPercentage( InstrumentStatus.Status eStatus, int iPercentage )
        {
            m_Status.Set
            ( 
                InstrumentStatus.Status             .BusyInBackground, 
                InstrumentStatus.ProgressInfoType   .Percentage, 
                iPercentage 
            );
        }

        public bool IsCanceled( )
        {
            return ( m_Status.Value == InstrumentStatus.Status.Cancel );
        }

        /// <summary>
        /// True only for Busy. BusyInBackground and Cancel both return false here, even though
        /// StatusAsString prints them as busy.
        /// </summary>
        public bool IsBusy( )
        {
            return ( m_Status.Value == InstrumentStatus.Status.Busy );
        }

        public bool IsPowerDown( )
        {
            return ( m_Status.Value == InstrumentStatus.Status.PowerDown );
        }

        public bool IsPowerUp( )
        {
            return ( m_Status.Value == InstrumentStatus.Status.PowerUp );
        }

        /// <summary>
        /// The number is padded to at least three digits: (7, "Bad") gives "ERR007: Bad", and 1234
        /// prints all four digits. StatusMessageAsString uses the same layout with "MSG".
        /// </summary>
        public string StatusErrorAsString( int iNumber, string sText )
        {
            return ( String.Format( "ERR{0:000}: {1}", iNumber, sText ) );
        }

        public string StatusMessageAsString( int iNumber, string sText )
        {
            return ( String.Format( "MSG{0:000}: {1}", iNumber, sText ) );
        }

        /// <summary>
        /// Maps the current status to its short reply text. Reading an Error status also resets it
        /// to StandyBy, so this getter has a side effect.
        /// </summary>
        public string StatusAsString( )
        {
            switch ( m_Status.Value )
            {
                case InstrumentStatus.Status.Undefined:
                {
                    return ( "Null" );
                }
                // This 2 commands are for system internal usage
                case InstrumentStatus.Status.PowerDown:
                {
                    return ( "PD" );
                }
                case InstrumentStatus.Status.PowerUp:
                {
                    return ( "PU" );
                }
                // Instrument status types
                case InstrumentStatus.Status.StandyBy:
                {
                    return ( "ST" );
                }
                case InstrumentStatus.Status.Parked:
                {
                    return ( "PA" );
                }
                // Cancel shares the busy text, so a canceled operation still reports "BY" until
                // its status changes.
                case InstrumentStatus.Status.Cancel:
                case InstrumentStatus.Status.Busy:
                case InstrumentStatus.Status.BusyInBackground:
                {
                string sString = "";
                    // Only BusyInBackground gets the '+'. The suffix that follows depends only on
                    // InfoType, so Busy with Text info "Moving" gives "BY$Moving".
                    if ( m_Status.Value == InstrumentStatus.Status.BusyInBackground )
                        sString += "+";
                    switch ( m_Status.InfoType )
                    {
                        case InstrumentStatus.ProgressInfoType.None:
                        {
                            sString += "BY";
                            break;
                        }
                        case InstrumentStatus.ProgressInfoType.Counter:
                        {
                            sString += String.Format( "BY#C{0}", m_Status.InfoNum );
                            break;
                        }
                        case InstrumentStatus.ProgressInfoType.Time:
                        {
                            sString += String.Format( "BY#T{0}", m_Status.InfoNum );
                            break;
                        }
                        case InstrumentStatus.ProgressInfoType.Percentage:
                        {
                            sString += String.Format( "BY%{0}", m_Status.InfoNum );
                            break;
                        }
                        case InstrumentStatus.ProgressInfoType.Text:
                        {
                            sString += String.Format( "BY${0}", m_Status.InfoText );
                            break;
                        }
                        default:
                        {
                            sString += "BY";
                            break;
                        }
                    }
                    return ( sString );
                }
                case InstrumentStatus.Status.Error:
                {
                    // The error text is returned once and the status goes back to StandyBy, so a
                    // second status query right after it answers "ST".
                    m_Status.Set( InstrumentStatus.Status.StandyBy );
                    return ( m_Status.InfoText );
                }
                case InstrumentStatus.Status.Message:
                {
                    return ( m_Status.InfoText );
                }
            }
            // Reached for any status value that has no case above.
            return ( "No status text available" );
        }

        /// <summary>
        /// Parameters are parsed but ignored, so a STATUS request with any arguments returns the
        /// same reply text as one without.
        /// </summary>
        public void ProcessCommandStatus( object param )
        {
        string[] aParams;

            GetParams( param, out aParams );
            SetAnswer( StatusAsString( ) );
        }

        /// <summary>
        /// Only the DIRECTION keyword is recognised. It answers with the allowed range of
        /// m_ScanDirection, not its current value.
        /// </summary>
        private void ProcessCommandScanRange( object param )
        {
        	string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
            }
            else
            {
                SetStatus( InstrumentStatus.Status.Busy );
                // The keyword is upper-cased first, so "direction" and "Direction" are accepted
                // too.
                switch ( aParams[ 0 ].ToUpper( ) )
                {
                    case "DIRECTION":
                    {
                        SetAnswer( m_ScanDirection.Range.ToString( ) );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 0, "Wrong parameter." );
                        break;
                    }
                }
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }

        /// <summary>
        /// Same layout as ProcessCommandScanRange, but it answers with the direction currently
        /// stored in m_ScanDirection.Value.
        /// </summary>
        private void ProcessCommandScanRequest( object param )
        {
            string [] aParams;

            GetParams( param, out aParams );

            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
            }
            else
            {
                SetStatus( InstrumentStatus.Status.Busy );
                switch ( aParams[ 0 ].ToUpper( ) )
                {
                    case "DIRECTION":
                    {
                        SetAnswer( m_ScanDirection.Value );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 0, "Wrong parameter." );
                        break;
                    }
                }
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }

        /// <summary>
        /// Scans along the X motor of the module found under "MTP". It takes three integer
        /// parameters, start, end and resolution, and passes them to the scan routine for the
        /// current read mode.
        /// </summary>
        private void ProcessCommandScanX( object param )
        {
            // A scan is refused until a measurement has been prepared. This check comes before any
            // parameter parsing.
            if ( !m_bMeasurementPrepared )
            {
                SetErrorAnswer( 0, "Send PREPARE measurement before scan." );
            }
            else
            {
                string[] aParams;

                GetParams( param, out aParams );
                // Exactly three parameters are needed. "100,2000,50" gives start 100, end 2000 and
                // resolution 50.
                if ( aParams.Length != 3 )
                {
                    SetErrorAnswer( 3, "Wrong number of parameters." );
                }
                else
                {
                    int iStartPos;
                    int iEndPos;
                    int iResolution;
                    try
                    {
                        // Convert.ToInt32 throws FormatException for non-numeric text and
                        // OverflowException for values outside int. The catch below answers both
                        // as a format error.
                        iStartPos = Convert.ToInt32( aParams[ 0 ] );
                        iEndPos = Convert.ToInt32( aParams[ 1 ] );
                        iResolution = Convert.ToInt32( aParams[ 2 ] );

                        // FindModuleID returns a negative value when no module of that name
                        // exists, and indexing m_Moduls with it would fail. Only start and end are
                        // checked against the motor range below, not the resolution.
                        int iTransport = FindModuleID( "MTP" );
                        if ( iTransport < 0 )
                        {
                            SetErrorAnswer( 0, "Transport module name available." );
                            return;
                        }

                        // Both endpoints must lie inside the X motor's position range. The start
                        // is tested first, so when both are outside, only the start error is
                        // reported.
                        if ( !m_Moduls[ iTransport ].GetMotor( "X" ).Position.Range.Exists( iStartPos ) )
                        {
                            SetErrorAnswer( 0, "Module X motor start position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                        else if ( !m_Moduls[ iTransport ].GetMotor( "X" ).Position.Range.Exists( iEndPos ) )
                        {
                            SetErrorAnswer( 0, "Module X motor end position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                    }
                    catch ( Exception )
                    {
                        // Catches every exception from the block above, including any from
                        // GetMotor or the range lookup, and answers all of them as a format error.
                        SetErrorAnswer( 0, "Wrong parameter format." );
                        return;
                    }

                    // The status turns Busy only after validation has passed. The finally block
                    // below returns it to StandyBy even if the scan routine throws.
                    SetStatus( InstrumentStatus.Status.Busy );

                    try
                    {
                        // The LUM, FI, ABS and FP read modes each have their own scan routine,
                        // which gets the axis letter and the checked positions. Any other mode
                        // gets an error answer while still Busy, and then StandyBy in finally.
                        switch ( m_eReadMode )
                        {
                            case READMODE.LUM:
                                ProcessCommandScanForLumi( "X", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FI:
                                ProcessCommandScanForFluorescence( "X", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.ABS:
                                ProcessCommandScanForAbsorbance( "X", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FP:
                                ProcessCommandScanForPolarization( "X", iStartPos, iEndPos, iResolution );
                                break;
                            default:
                                SetErrorAnswer( 0, "No scan implemented for the selected measurement mode." );
                                break;
                        }
                    }
                    finally
                    {
                        SetStatus( InstrumentStatus.Status.StandyBy );
                    }
                }
            }
        }

        /// <summary>
        /// Works step by step like ProcessCommandScanX, except that it checks and scans the Y motor
        /// of the "MTP" module.
        /// </summary>
        private void ProcessCommandScanY( object param )
        {
            if ( !m_bMeasurementPrepared )
            {
                SetErrorAnswer( 0, "Send PREPARE measurement before scan." );
            }
            else
            {
                string[] aParams;

                GetParams( param, out aParams );
                if ( aParams.Length != 3 )
                {
                    SetErrorAnswer( 3, "Wrong number of parameters." );
                }
                else
                {
                    int iStartPos;
                    int iEndPos;
                    int iResolution;
                    try
                    {
                        iStartPos = Convert.ToInt32( aParams[ 0 ] );
                        iEndPos = Convert.ToInt32( aParams[ 1 ] );
                        iResolution = Convert.ToInt32( aParams[ 2 ] );

                        int iTransport = FindModuleID( "MTP" );
                        if ( iTransport < 0 )
                        {
                            SetErrorAnswer( 0, "Transport module name available." );
                            return;
                        }

                        if ( !m_Moduls[ iTransport ].GetMotor( "Y" ).Position.Range.Exists( iStartPos ) )
                        {
                            SetErrorAnswer( 0, "Module Y motor start position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                        else if ( !m_Moduls[ iTransport ].GetMotor( "Y" ).Position.Range.Exists( iEndPos ) )
                        {
                            SetErrorAnswer( 0, "Module Y motor end position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                    }
                    catch ( Exception )
                    {
                        SetErrorAnswer( 0, "Wrong parameter format." );
                        return;
                    }

                    SetStatus( InstrumentStatus.Status.Busy );

                    try
                    {
                        switch ( m_eReadMode )
                        {
                            case READMODE.LUM:
                                ProcessCommandScanForLumi( "Y", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FI:
                                ProcessCommandScanForFluorescence( "Y", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.ABS:
                                ProcessCommandScanForAbsorbance( "Y", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FP:
                                ProcessCommandScanForPolarization( "Y", iStartPos, iEndPos, iResolution );
                                break;
                            default:
                                SetErrorAnswer( 0, "No scan implemented for the selected measurement mode." );
                                break;
                        }
                    }
                    finally
                    {
                        SetStatus( InstrumentStatus.Status.StandyBy );
                }
            }
        }
        }

        /// <summary>
        /// Works step by step like ProcessCommandScanX, except that it checks and scans the Z motor
        /// of the "MTP" module.
        /// </summary>
        private void ProcessCommandScanZ( object param )
        {
            if ( !m_bMeasurementPrepared )
            {
                SetErrorAnswer( 0, "Send PREPARE measurement before scan." );
            }
            else
            {
                string[] aParams;

                GetParams( param, out aParams );
                if ( aParams.Length != 3 )
                {
                    SetErrorAnswer( 3, "Wrong number of parameters." );
                }
                else
                {
                    int iStartPos;
                    int iEndPos;
                    int iResolution;
                    try
                    {
                        iStartPos = Convert.ToInt32( aParams[ 0 ] );
                        iEndPos = Convert.ToInt32( aParams[ 1 ] );
                        iResolution = Convert.ToInt32( aParams[ 2 ] );

                        int iTransport = FindModuleID( "MTP" );
                        if ( iTransport < 0 )
                        {
                            SetErrorAnswer( 0, "Transport module name available." );
                            return;
                        }

                        if ( !m_Moduls[ iTransport ].GetMotor( "Z" ).Position.Range.Exists( iStartPos ) )
                        {
                            SetErrorAnswer( 0, "Module Z motor start position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                        else if ( !m_Moduls[ iTransport ].GetMotor( "Z" ).Position.Range.Exists( iEndPos ) )
                        {
                            SetErrorAnswer( 0, "Module Z motor end position out of range" );
                            SetStatus( InstrumentStatus.Status.StandyBy );
                            return;
                        }
                    }
                    catch ( Exception )
                    {
                        SetErrorAnswer( 0, "Wrong parameter format." );
                        return;
                    }

                    SetStatus( InstrumentStatus.Status.Busy );

                    try
                    {
                        switch ( m_eReadMode )
                        {
                            case READMODE.LUM:
                                ProcessCommandScanForLumi( "Z", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FI:
                                ProcessCommandScanForFluorescence( "Z", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.ABS:
                                ProcessCommandScanForAbsorbance( "Z", iStartPos, iEndPos, iResolution );
                                break;
                            case READMODE.FP:
                                ProcessCommandScanForPolarization( "Z", iStartPos, iEndPos, iResolution );
                                break;
                            default:
                                SetErrorAnswer( 0, "No scan implemented for the selected measurement mode." );
                                break;
                        }
                    }
                    finally
                    {
                        SetStatus( InstrumentStatus.Status.StandyBy );
                }
            }
        }
        }

        /// <summary>
        /// Time scan on axis "T". It accepts four or five parameters, but the values passed to the
        /// scan routine do not come from them.
        /// </summary>
        private void ProcessCommandScanT( object param )
        {
            if ( !m_bMeasurementPrepared )
            {
                SetErrorAnswer( 0, "Send PREPARE measurement before scan." );
            }
            else
            {
                string[] aParams;

                GetParams( param, out aParams );
                // Any count other than 4 or 5 is rejected before the status changes.
                if ( aParams.Length < 4 || aParams.Length > 5 )
                {
                    SetErrorAnswer( 3, "Wrong number of parameters." );
                }
                else
                {
                    SetStatus( InstrumentStatus.Status.Busy );
                    // With five parameters, the whole original parameter object is first given to
                    // ProcessCommandInjector, and the time scan starts after that call returns.
                    if ( aParams.Length == 5 )
                            ProcessCommandInjector( param );

                    // Fixed values: the scan always runs from time 0 to 10 with step 1, whatever
                    // the request contained.
                    int iStartTime = 0, iEndTime = 10, iResolution = 1;

                    try
                    {
                        switch ( m_eReadMode )
                        {
                            case READMODE.LUM:
                                ProcessCommandScanForLumi( "T", iStartTime, iEndTime, iResolution );
                                break;
                            case READMODE.FI:
                                ProcessCommandScanForFluorescence( "T", iStartTime, iEndTime, iResolution );
                                break;
                            case READMODE.ABS:
                                ProcessCommandScanForAbsorbance( "T", iStartTime, iEndTime, iResolution );
                                break;
                            case READMODE.FP:
                                ProcessCommandScanForPolarization( "T", iStartTime, iEndTime, iResolution );
                                break;
                            default:
                                SetErrorAnswer( 0, "No scan implemented for the selected measurement mode." );
                                break;
                        }
                    }
                    finally
                    {
                        SetStatus( InstrumentStatus.Status.StandyBy );
                }
                // StandyBy is set a second time here, after the finally block has already set it.
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }
        }

        /// <summary>
        /// Does two jobs. With a parameter it sets the scan direction from "DIRECTION=value". With
        /// no parameters it starts a scan that has no axis and no positions.
        /// </summary>
        private void ProcessCommandScan( object param )
        {
            string[] aParams;

            GetParams( param, out aParams );

            if ( aParams.Length != 0 )
            {
                // scan direction
                try
                {
                    string[] aDirection;
                    string s = aParams[ 0 ];

                    aDirection = s.Split( '=' );
                    // Unlike ScanRange and ScanRequest, neither the keyword nor the direction
                    // value is upper-cased here, so "direction=up" is answered with "Wrong
                    // direction type.".
                    switch ( aDirection[ 0 ] )
                    {
                        case "DIRECTION":
                        {
                            // The four accepted values UP, ALTUP, DOWN and ALTDOWN are stored as
                            // sent. The up and down cases currently do the same thing.
                            switch ( aDirection[ 1 ] )
                            {
                                case "UP":
                                case "ALTUP":
                                {
                                    m_ScanDirection.Value = aDirection[ 1 ];
                                    SetStatus( InstrumentStatus.Status.StandyBy );
                                    SetOkAnswer( );
                                    break;
                                }
                                case "DOWN":
                                case "ALTDOWN":
                                {
                                    m_ScanDirection.Value = aDirection[ 1 ];
                                    SetStatus( InstrumentStatus.Status.StandyBy );
                                    SetOkAnswer( );
                                    break;
                                }
                                default:
                                {
                                    SetErrorAnswer( 3, "Wrong direction type." );
                                    break;
                                }
                            }
                            break;
                        }
                        default:
                        {
                            SetErrorAnswer( 3, "Wrong direction type." );
                            break;
                        }
                    }
                }
                catch ( Exception )
                {
                    // "DIRECTION" with no '=' fails when aDirection[1] is read, because Split then
                    // returns a single element. That IndexOutOfRangeException ends up here as a
                    // format error.
                    SetErrorAnswer( 0, "Wrong parameter format." );
                }
            }
            else
            {
                // The prepared check applies only to the scan path. Setting the direction works
                // before PREPARE.
                if ( !m_bMeasurementPrepared )
                {
                    SetErrorAnswer( 0, "Send PREPARE measurement before scan." );
                }
                else
                {
                    SetStatus( InstrumentStatus.Status.Busy );
                    try
                    {
                        switch ( m_eReadMode )
                        {
                            case READMODE.LUM:
                                // An empty axis with 0, 0, 1 is what the mode routines receive for
                                // a plain scan without motion.
                                ProcessCommandScanForLumi( "", 0, 0, 1 );
                                break;
                            case READMODE.FI:
                                ProcessCommandScanForFluorescence( "", 0, 0, 1 );
                                break;
                            case READMODE.ABS:
                                ProcessCommandScanForAbsorbance( "", 0, 0, 1 );
                                break;
                            case READMODE.FP:
                                ProcessCommandScanForPolarization( "", 0, 0, 1 );
                                break;
                            default:
                                SetErrorAnswer( 0, "No scan implemented for the selected measurement mode." );
                                break;
                        }
                    }
                    finally
                    {
                        SetStatus( InstrumentStatus.Status.StandyBy );
                    }
                }
            }
        }

        #region Reading command functions

        /// <summary>
        /// Creates the limit objects that ProcessCommandReadingRange reports and that
        /// ProcessCommandReading assigns to before storing values. It is virtual so that a derived
        /// simulator can install its own limits.
        /// </summary>
        protected virtual void InitializeRead( )
        {
            m_NumberOfReadsLimit = new NumValue( 1,     1, 100, 1 );
            m_ReadingSpeedLimit  = new NumValue( 25000, new int [ 2 ] { 25000, 25000 } );
        }

        /// <summary>
        /// Answers one of three keywords, compared as sent without upper-casing. MAXINDEX gives the
        /// highest valid reading index, while NUMBER and SPEED give the range text of the matching
        /// limit.
        /// </summary>
        protected virtual void ProcessCommandReadingRange( object param )
        {
            string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
            }
            else
            {
            string sParam;

                switch ( aParams[ 0 ] )
                {
                    case "MAXINDEX":
                    {
                        // MAXINDEX comes from the current array length, so an array of 8 entries
                        // answers "7".
                        sParam = ( m_iNumberOfReads.Length - 1 ).ToString( );
                        break;
                    }
                    case "NUMBER":
                    {
                        sParam = ( m_NumberOfReadsLimit.Range ).ToString( );
                        break;
                    }
                    case "SPEED":
                    {
                        sParam = ( m_ReadingSpeedLimit.Range ).ToString( );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 0, "Wrong parameter name" );
                        // Returns straight away, so an unknown name leaves the status as it was
                        // and skips the StandyBy below.
                        return;
                    }
                }
                SetAnswer( sParam );
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }

        /// <summary>
        /// With one parameter, NUMBER or SPEED answers the setting at index 0. Otherwise the first
        /// parameter selects an index range (SCAN means index 0), the second names the setting, and
        /// the values are joined with '|'.
        /// </summary>
        private void ProcessCommandReadingRequest( object param )
        {
            string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 && aParams.Length != 2 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
            }
            else
            {
            NumRange nrIndex = new NumRange( 0, 0, 0 );
            string   sParams;

                switch ( aParams[ 0 ] )
                {
                    case "SCAN":
                    {
                        nrIndex.Init( 0, 0, 0 );
                        break;
                    }
                    // These single-keyword forms return before the second-parameter check, so they
                    // work with one parameter.
                    case "NUMBER":
                    {
                        SetAnswer( m_iNumberOfReads[ 0 ].ToString( ) );
                        return;
                    }
                    case "SPEED":
                    {
                        SetAnswer( m_iReadingSpeed[ 0 ].ToString( ) );
                        return;
                    }
                    default:
                    {
                        try
                        {
                            // The range is parsed with NumRange. Both ends must lie between 0 and
                            // m_iMaxReadingSettings - 1, and a parse failure is answered as an
                            // index format error.
                            nrIndex = new NumRange( aParams[ 0 ] );
                            if ( nrIndex.Min < 0 || nrIndex.Max > m_iMaxReadingSettings - 1 )
                            {
                                SetErrorAnswer( 0, "Index out of range" );
                                return;
                            }
                        }
                        catch ( Exception )
                        {
                            SetErrorAnswer( 0, "Index format error" );
                            return;
                        }
                        break;
                    }
                }
                sParams = "";
                // SCAN and explicit index ranges need the setting name as a second parameter. With
                // only one parameter they end here.
                if ( aParams.Length != 2 )
                {
                    SetErrorAnswer( 3, "Wrong number of parameters." );
                    return;
                }
                // For indexes 0 to 2 with NUMBER values 1, 3 and 5, the answer is "1|3|5". An
                // unknown setting name is rejected on the first pass through the loop.
                for ( int i = nrIndex.Min; i <= nrIndex.Max; i++ )
                {
                    if ( sParams.Length > 0 )
                        sParams += "|";
                    switch ( aParams[ 1 ] )
                    {
                        case "NUMBER":
                        {
                            sParams += m_iNumberOfReads[ i ].ToString( );
                            break;
                        }
                        case "SPEED":
                        {
                            sParams += m_iReadingSpeed[ i ].ToString( );
                            break;
                        }
                        default:
                        {
                            SetErrorAnswer( 0, "Wrong parameter" );
                            return;
                        }
                    }
                }
                SetAnswer( sParams );
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }

        /// <summary>
        /// Writes NUMBER or SPEED values into the per-index arrays, or clears the read counts. The
        /// first parameter decides which indexes are written and where the "name=value" pair is
        /// read from.
        /// </summary>
        protected virtual void ProcessCommandReading( object param )
        {
        string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 && aParams.Length != 2 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
                return;
            }

        // The first parameter is split right away, so "NUMBER=5" is both the selector and the
        // value pair.
        string []aValues = aParams[ 0 ].Split( '=' );
        NumRange nrIndex = new NumRange( 0, 0, 0 );
        int      iValue;
        int      iIndex;

            switch ( aValues[ 0 ] )
            {
                // Needs exactly one parameter. It replaces m_iNumberOfReads with a new all-zero
                // array of m_iMaxReadingSettings entries and leaves m_iReadingSpeed unchanged.
                // "CLEAR=x" is handled the same way, because only the part before '=' is compared.
                case "CLEAR":
                {
                    if ( aParams.Length != 1 )
                    {
                        SetErrorAnswer( 3, "Wrong number of parameters for CLEAR." );
                        return;
                    }
                    m_iNumberOfReads = new int [ m_iMaxReadingSettings ];
                    SetOkAnswer( );
                    SetStatus( InstrumentStatus.Status.StandyBy );
                    return;
                }
                // SCAN targets index 0 only and takes its "name=value" pair from the second
                // parameter, for example "SCAN" followed by "SPEED=25000".
                case "SCAN":
                {
                    nrIndex.Init( 0, 0, 0 );
                    if ( aParams.Length != 2 )
                    {
                        SetErrorAnswer( 3, "Wrong number of parameters." );
                        return;
                    }
                    aValues = aParams[ 1 ].Split( '=' );
                    break;
                }
                // NUMBER or SPEED alone in the first parameter applies to every index. With
                // m_iMaxReadingSettings of 4, "NUMBER=5" writes 5 into indexes 0 to 3, and any
                // second parameter is ignored.
                case "NUMBER":
                {
                    nrIndex.Init( 0, m_iMaxReadingSettings - 1 , 0 );
                    break;
                }
                case "SPEED":
                {
                    nrIndex.Init( 0, m_iMaxReadingSettings - 1 , 0 );
                    break;
                }
                // Any other first parameter is read as an index range, checked like in
                // ProcessCommandReadingRequest, and the pair comes from the second parameter.
                default:
                {
                    try
                    {
                        nrIndex = new NumRange( aParams[ 0 ] );
                        if ( nrIndex.Min < 0 || nrIndex.Max > m_iMaxReadingSettings - 1 )
                        {
                            SetErrorAnswer( 0, "Index out of range" );
                            return;
                        }
                    }
                    catch ( Exception )
                    {
                            SetErrorAnswer( 0, "Index format error" );
                            return;
                    }
                    if ( aParams.Length != 2 )
                    {
                        SetErrorAnswer( 3, "Wrong number of parameters." );
                        return;
                    }
                    aValues = aParams[ 1 ].Split( '=' );
                    break;
                }
            }
            // The pair must split into exactly two parts. A bare "NUMBER" after SCAN or an index
            // range therefore fails here.
            if ( aValues.Length != 2 )
            {
                SetErrorAnswer( 3, "Wrong number of parameters." );
                return;
            }
            try
            {
                iValue = Convert.ToInt32( aValues[ 1 ] );
            }
            catch ( Exception )
            {
                SetErrorAnswer( 0, "Value format error" );
                return;
            }
            try
            {
                for ( iIndex = nrIndex.Min; iIndex <= nrIndex.Max; iIndex++ )
                {
                    // The limit's Value is assigned before the array entry, so a value the limit
                    // rejects by throwing leaves that index unchanged. Indexes written earlier in
                    // the same loop keep their new values.
                    switch ( aValues[ 0 ] )
                    {
                        case "NUMBER":
                        {
                            m_NumberOfReadsLimit.Value = iValue;
                            m_iNumberOfReads[ iIndex ] = iValue;
                            break;
                        }
                        case "SPEED":
                        {
                            m_ReadingSpeedLimit.Value = iValue;
                            m_iReadingSpeed   [ iIndex ] = iValue;
                            break;
                        }
                        default:
                        {
                            SetErrorAnswer( 0, "Wrong parameter" );
                            return;
                        }
                    }
                }
            }
            catch ( Exception )
            {
                // Covers exceptions from the limit setters and from indexes beyond an array's
                // length. Both are reported as an illegal value.
                SetErrorAnswer( 0, "Illegal rvalue for the specified value name." );
                return;
            }

            SetOkAnswer( );
            SetStatus( InstrumentStatus.Status.StandyBy );
        }

        #endregion Reading command functions

        #region Last Error command functions

        /// <summary>
        /// Only MAXINDEX is understood, compared after upper-casing. An unknown name returns
        /// without restoring StandyBy.
        /// </summary>
        private void ProcessCommandLastErrorRange( object param )
        {
            string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 0, "Wrong parameters" );
            }
            else
            {
                switch ( aParams[ 0 ].ToUpper( ) )
                {
                    case "MAXINDEX":
                    {
                        // Answers the buffer capacity m_iMaxErrors itself.
                        // ProcessCommandLastErrorRequest accepts indexes from 0 to this value
                        // minus 1.
                        SetAnswer( m_iMaxErrors.ToString( ) );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 0, "Wrong parameter" );
                        return;
                    }
                }
                SetStatus( InstrumentStatus.Status.StandyBy );
            }
        }

        /// <summary>
        /// With no parameters it answers "count,capacity", for example "2,10". With an index it
        /// answers the stored entry at that position, where 0 is the oldest.
        /// </summary>
        private void ProcessCommandLastErrorRequest( object param )
        {
        string[] aParams;
        string   sErrorString;

            GetParams( param, out aParams );
            SetStatus( InstrumentStatus.Status.Busy );
            if ( aParams.Length == 0 )
            {
                SetAnswer( CountLastErrors.ToString( ) + "," + MaxLastErrors.ToString( ) );
            }
            else
            {
            int iErrorIndex;

                // A non-numeric index throws here and is answered as a format error.
                try
                {
                    iErrorIndex = Convert.ToInt32( aParams[ 0 ] );
                }
                catch ( Exception )
                {
                    // The NoSave variant of the error answer is used for every failure in this
                    // request. The status is restored before the early return.
                    SetErrorAnswerNoSave( 0, "Wrong parameter format." );
                    SetStatus( InstrumentStatus.Status.StandyBy );
                    return;
                }

                // This check uses the capacity. An index below the capacity but not below the
                // current count passes here and is caught by the empty string from GetError.
                if ( iErrorIndex < 0 || iErrorIndex > MaxLastErrors - 1 )
                {
                    SetErrorAnswerNoSave( 0, "Error index out of range." );
                }
                else
                {
                    sErrorString = GetError( iErrorIndex );
                    if ( sErrorString.Length > 0 )
                    {
                        SetAnswer( sErrorString );
                    }
                    else
                    {
                        // GetError returns an empty string for an index past the entries currently
                        // stored, which is turned into this answer.
                        SetErrorAnswerNoSave( 0, "No more error information." );
                    }
                }
            }
            SetStatus( InstrumentStatus.Status.StandyBy );
        }

        /// <summary>
        /// The only accepted keyword is RESET, in any letter case. It empties the error buffer and
        /// then answers OK.
        /// </summary>
        private void ProcessCommandLastError( object param )
        {
        string[] aParams;

            GetParams( param, out aParams );
            if ( aParams.Length != 1 )
            {
                SetErrorAnswer( 0, "Wrong parameters" );
            }
            else
            {
                switch ( aParams[ 0 ].ToUpper( ) )
                {
                    case "RESET":
                    {
                        ClearLastErrors( );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 0, "Wrong parameter" );
                        return;
                    }
                }

                SetStatus( InstrumentStatus.Status.StandyBy );
                SetOkAnswer( );
            }
        }

        /// <summary>
        /// Allow user to clear all available error messages
        /// </summary>
        private void ClearLastErrors( )
        {
            // After this, CountLastErrors is 0 and every GetError index returns an empty string.
            m_queueLastErrors.Clear( );
        }

        /// <summary>
        /// Add a new error message to the buffer. If the buffer is full the oldest error message is canceled
        /// </summary>
        private string LastError
        {
            // Peek gives the entry at the head of the queue, which is the oldest one still kept,
            // not the most recent. It throws InvalidOperationException when the queue is empty.
            get
            {
                return m_queueLastErrors.Peek( );
            }
            set
            {
            string sError;

                // Each entry is stored as "tickcount,text". With a capacity of 3, a fourth entry
                // pushes the count to 4 and the oldest one is dequeued, leaving 3.
                sError = Environment.TickCount.ToString( ) + ',' + value;
                m_queueLastErrors.Enqueue( sError );
                if ( m_queueLastErrors.Count > m_iMaxErrors )
                {
                    m_queueLastErrors.Dequeue( );
                }
            }
        }

        /// <summary>
        /// Returns the detailed error information defined by an index
        /// </summary>
        /// <param name="iErrorNr">the error index</param>
        /// <returns>the error information or an empty string if the error not exists</returns>
        private string GetError( int iErrorNr )
        {
        string[] aErrors;

            // An index beyond the current count returns an empty string instead of throwing.
            // Otherwise the queue is copied into an array in head-first order and indexed, so
            // index 0 is the oldest entry.
            if ( iErrorNr > m_queueLastErrors.Count - 1 )
            {
                return ( "" );
            }
            aErrors = m_queueLastErrors.ToArray( );
            return ( aErrors[ iErrorNr ] );
        }

        /// <summary>
        /// Returns the maximum number of errors which can be stored
        /// </summary>
        private int MaxLastErrors
        {
            get
            {
                return ( m_iMaxErrors );
            }
        }

        /// <summary>
        /// Returns the current number of errors in the buffer.
        /// </summary>
        private int CountLastErrors
        {
            get
            {
                return ( m_queueLastErrors.Count );
            }
        }

        #endregion Last Error command functions

        #region Command Inject / Aspire 

        /// <summary>
        /// These properties and the injector helpers below read and write through
        /// m_InjectorConfiguration and do no checks of their own.
        /// </summary>
        public int MaxWasteTubVolume
        {
            set
            {
                m_InjectorConfiguration.MaxWasteTubVolume = value;
            }

            get
            {
                return ( m_InjectorConfiguration.MaxWasteTubVolume );
            }
        }

        public int CurrentWasteTubVolume
        {
            set
            {
                m_InjectorConfiguration.CurrentWasteTubVolume = value;
            }

            get
            {
                return ( m_InjectorConfiguration.CurrentWasteTubVolume );
            }
        }

        /// <summary>
        /// The array sized from InstalledInjectors is replaced by the configuration's own
        /// InjectorNames array, so that array is what gets returned.
        /// </summary>
        public string[] InjectorNames
        {
            get
            {
            string[] aInjectors = new string[ m_InjectorConfiguration.InstalledInjectors ];

                aInjectors = m_InjectorConfiguration.InjectorNames;

                return ( aInjectors );
            }
        }

        public string[] InjectorChannels( string sInjectorName )
        {
            return ( m_InjectorConfiguration.supportedChannelsArray( sInjectorName ) );
        }

        /// <summary>
        /// Wraps the single channel in an array for ChannelsPrimed. It returns true only when the
        /// answer equals PRIMED_ANSWER_YES exactly, because string.Equals compares ordinally and
        /// with case.
        /// </summary>
        public bool Primed( string sChannel )
        {
        string[] aSupportedChannels = new string [ 1 ] { sChannel };
        string   sAnswer;

            sAnswer = m_InjectorConfiguration.ChannelsPrimed( aSupportedChannels );

            return ( sAnswer.Equals( PRIMED_ANSWER_YES ) );
        }

        public void PrimeChannels( string[] sChannel, bool[] bPrime )
        {
            m_InjectorConfiguration.PrimeChannels( sChannel, bPrime );
        }

        /// <summary>
        /// Answers injector range queries by parameter count. No parameters lists the injectors.
        /// One parameter is either STRING_ASK_AVAILABLECHANNELS or an injector name. Two parameters
        /// (range command and injector) give the injector volume. Three parameters (injector, SPEED
        /// or VOL, injection type) give the supported speeds or volumes.
        /// </summary>
        private void ProcessCommandInjectorRange( object param )
        {
        string[] aParams;
        bool     bSupportedAnswer = false;

            GetParams( param, out aParams );
            if ( aParams.Length < 0 || aParams.Length > 3 )
            {
                SetErrorAnswer( 0, "Wrong number of parameters." );
                return;
            }

            // With no parameters the supported injector list comes back directly and the method
            // returns here.
            if ( aParams.Length == 0 )
            {
                SetStatus( InstrumentStatus.Status.Busy );
                SetAnswer( m_InjectorConfiguration.supportedInjectors );
                SetStatus( InstrumentStatus.Status.StandyBy );
                return;
            }

            bool bAskAvailableChannels = false;
            bool bIfNameParameter      = false;

            if ( aParams.Length == 1 )
            {
                // A single parameter must either equal STRING_ASK_AVAILABLECHANNELS exactly or be
                // a supported injector name. Anything else is answered with error 1 before the
                // status changes.
                bAskAvailableChannels = aParams[ 0 ].Equals( STRING_ASK_AVAILABLECHANNELS );
                if ( !bAskAvailableChannels )
                {
                    if ( !IsInjectorNameSupported( aParams[ 0 ] ) )
                    {
                        SetErrorAnswer( 1, "Not supported parameter: " + aParams[ 0 ] );
                        return;
                    }
                    bIfNameParameter = true;
                }
            }

            if ( aParams.Length == 1 )
            {
                if ( !bAskAvailableChannels && !bIfNameParameter )
                {
                    if ( bSupportedAnswer )
                    {
                        SetStatus( InstrumentStatus.Status.Busy );
                        SetAnswer( m_InjectorConfiguration.supportedInjectorModes( ) );
                    }
                    else
                    {
                        SetStatus( InstrumentStatus.Status.Busy );
                        SetAnswer( m_InjectorConfiguration.SupportedChannelCombinations( aParams[ 0 ] ) );
                    }
                }
                else
                {
                    if ( bIfNameParameter )
                    {
                        SetStatus( InstrumentStatus.Status.Busy );
                        SetAnswer( m_InjectorConfiguration.supportedChannels( aParams[ 0 ] ) );
                    }

                    if ( bAskAvailableChannels )
                    {
                        SetStatus( InstrumentStatus.Status.Busy );
                        SetAnswer( m_InjectorConfiguration.AllSupportedChannels );
                    }
                }
            }

            // For two parameters, the range command is checked first and then the injector name,
            // which here is the second parameter.
            if ( aParams.Length == 2 )
            {
                if ( !IsRangeCommandSupported( aParams[ 0 ] ) )
                {
                    SetErrorAnswer( 2, "Not supported command:" + aParams[ 0 ] );
                    return;
                }

                if ( !m_InjectorConfiguration.IsInjectorSupported( aParams[ 1 ] ) )
                {
                    SetErrorAnswer( 2, "Not supported Injector Name:" + aParams[ 1 ] );
                    return;
                }

                SetStatus( InstrumentStatus.Status.Busy );

                // Return the volume of the requested injector
                int iVol = m_InjectorConfiguration.InjectorVolume( aParams[ 1 ] );

                SetAnswer( iVol.ToString( ) );
            }

            // For three parameters, the order is injector name, range command, injection type. The
            // four checks run in turn and stop at the first failure, all before the status turns
            // Busy.
            if ( aParams.Length == 3 )
            {
                if ( !IsInjectorNameSupported( aParams[ 0 ] ) )
                {
                    SetErrorAnswer( 2, "Not supported command:" + aParams[ 0 ] );
                    return;
                }

                if ( !IsRangeCommandSupported( aParams[ 1 ] ) )
                {
                    SetErrorAnswer( 2, "Not supported command:" + aParams[ 1 ] );
                    return;
                }

                if ( !IsInjectionTypeSupported( aParams[ 2 ] ) )
                {
                    SetErrorAnswer( 2, "Injection Type not supported:" + aParams[ 2 ] );
                    return;
                }

                if ( !IsInjectionParameterCombinationSupported( aParams[ 1 ], aParams[ 2 ] ) )
                {
                    SetErrorAnswer( 2, "Not supported command:" + aParams[ 1 ] );
                    return;
                }

                SetStatus( InstrumentStatus.Status.Busy );
                // The range command has already passed IsRangeCommandSupported, but only SPEED and
                // VOL are answered here. Anything else gets error 3 and returns while still Busy.
                switch ( aParams[ 1 ] )
                {
                    case "SPEED":
                    {
                        // Return supported SPEED range for channel combination per injector
                        SetAnswer( m_InjectorConfiguration.SupportedSpeeds( aParams[ 0 ], aParams[ 2 ] ) );
                        break;
                    }
                    case "VOL":
                    {
                        // Return supported VOLUME range for channel combination per injector
                        if ( !IsInjectionParameterVolumeRequestSupported( aParams[ 2 ] ) )
                        {
                            // This failure leaves the switch with break instead of return, so
                            // unlike the other three-parameter errors it still reaches the
                            // StandyBy call below.
                            SetErrorAnswer( 2, "Injection Type not supported vor volume request:" + aParams[ 2 ] );
                            break;
                        }

                        SetAnswer( m_InjectorConfiguration.SupportedVolumes( aParams[ 0 ], aParams[ 2 ] ) );
                        break;
                    }
                    default:
                    {
                        SetErrorAnswer( 3, "Not supported parameters:" + aParams[ 0 ] + ", " + aParams[ 1 ] + ", " + aParams[ 2 ] );
                        return;
                    }
                }
            }
            // Reached by every path that completed an answer, returning the status set to Busy
            // above to StandyBy.
            SetStatus( InstrumentStatus.Status.StandyBy );
        }

        #endregion Command Inject / Aspire 
        #endregion Commands
        #endregion
    }
}
