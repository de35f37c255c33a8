/*
 * Declares the interfaces through which callers drive a reader instrument. IReader gathers one
 * property for each subsystem, such as service, movement, measurement, timing and temperature, and
 * each of those interfaces groups the calls for that subsystem. Most settings are addressed by
 * string keys for module, motor, type or mode. Their allowed values are reported through NumRange
 * or StringRange queries placed next to the matching getters and setters. Per-channel settings in
 * reading, timing and position come in measurement and prepare sets that share one overload
 * pattern: a single value, a value at an index, and a value over an index range.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garlario.At.Instrument;
using Garlario.At.Common;

namespace Garlario.At.Instrument.Common.Reader {

	#region Misc Delegates

	/// <summary>
	/// Progress callback passed to the long-running IService operations: firmware download and
	/// upload, memory write and read, and EEPROM backup and restore. It receives an int progress
	/// value and two strings. The meaning of its bool result is set by the implementing service.
	/// </summary>
	public delegate bool ProgressDelegate( int iProgress, string sInfo, string sMessage );

	#endregion

	#region Reader Type	

	/// <summary>
	/// Module type held by the LumiModuleType variables below. Unknown is declared first, so it has
	/// the value 0, and default(ReaderModuleType) and any unassigned field of this type read as
	/// Unknown. LumiBasic is 1 and LumiStandard is 2, so inserting a member ahead of them would
	/// shift any stored numeric values.
	/// </summary>
	public enum ReaderModuleType
	{
		Unknown, LumiBasic, LumiStandard		
	}

	#endregion

	#region IReader

	/// <summary>
	/// Root object for one reader. Each property hands out the interface for one subsystem, so
	/// callers reach everything through a single IReader, for example
	/// reader.Temperature.TemperatureOn(module).
	/// </summary>
	public interface IReader {

		#region Properties

		IReaderCapabilities ReaderCapabilities { get; }
		IInformation Information { get; }
		IStatus Status { get; }
		IService Service { get; }
		IMovementReader Movement { get; }
		IMeasurement Measurement { get; }
		IShaking Shaking { get; }
		ITemperature Temperature { get; }
		ITiming Timing { get; }
		IChecking Checking { get; }
		IInjector Injector { get; }
		IGain Gain { get; }
		IRefGain RefGain { get; }		
		IExcitation Excitation { get; }
		IEmission Emission { get; }
		IReading Reading { get; }
		IVariables Variables { get; }
		ISensor Sensor { get; }		
		ICalibration Calibration { get; }
		IBeam Beam { get; }
		IPolarization Polarization { get; }
		IPosition Position { get; }
		IMirror Mirror { get; }
		IRanges Ranges { get; }
		IBarcode Barcode { get; }
		ISlowMode SlowMode { get; }
		IFlash Flash { get; }

		/// <summary>
		/// The property is named Logger although its type is ILogging.
		/// </summary>
		ILogging Logger { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Declared as a before/after pair around a script. The interface itself checks no call
		/// order, so any pairing rule comes from the implementations.
		/// </summary>
		void PerformBeforeScript(); 
		void PerformAfterScript();

		#endregion


	}

	#endregion

	#region InstrumentBase sub classes

	#region Capabilities

	/// <summary>
	/// Fifteen parameterless bool queries that describe the reader's hardware. Callers can consult
	/// them before using the matching subsystem, for example HasShaking before IShaking, or
	/// HasCuvette before the cuvette moves in IMovementReader.
	/// </summary>
	public interface IReaderCapabilities {

		bool HasLuminescenceFixed();
		bool HasLuminescenceMultiColor();
		bool HasAbsorbanceFixed();
		bool HasAbsorbanceScan();
		bool HasCuvette();
		bool HasFluoresenceFixed();
		bool HasFluoresenceScan();
		bool HasFluorescencePolarization();
		bool HasStacker();
		bool HasHeating();
		bool HasShaking();
		bool HasInjection();
		bool IsMonochromator();
		bool HasBarcode();
		bool HasFilterSlide();
	}

	#endregion

	#region Service

	/// <summary>
	/// Low-level service access. It extends IPark, so every service object also provides the
	/// members declared there. On top of those it adds raw commands, firmware and memory transfer,
	/// EEPROM backup, configuration, init, validation mode and setup dialogs.
	/// </summary>
	public interface IService : IPark {

		#region Properties

		/// <summary>
		/// Exposes the underlying IInstrumentCom object, a channel beside the typed methods of this
		/// interface.
		/// </summary>
		IInstrumentCom PassThrough { get; }

		#endregion

		#region Methods

		#region Command

		/// <summary>
		/// Sends a raw command string and returns the reply as a string. The second overload adds
		/// an int timeout, whose unit the signature does not fix.
		/// </summary>
		string			SendCommand( string command ) ;
		string			SendCommand( string command, int timeout ) ;

		#endregion

		#region Firmware

		/// <summary>
		/// Download writes arrMemory to the module starting at iOffset; upload reads iCount bytes
		/// from iOffset and returns them. Both take a location string and report through the
		/// ProgressDelegate. FirmwareDownloadFinished is a separate call that takes only the module
		/// name.
		/// </summary>
		void			FirmwareDownload( string constModule, byte[] arrMemory, int iOffset, string sLocation, ProgressDelegate progressDelegate ) ;
		byte[]			FirmwareUpload( string constModule, int iOffset, int iCount, string sLocation, ProgressDelegate progressDelegate ) ;
		void			FirmwareDownloadFinished( string module ) ;

		#endregion

		#region Memory

		/// <summary>
		/// Same offset and length scheme as the firmware calls, but without a location string.
		/// MemoryWrite places arrMemory at iOffset, and MemoryRead returns iCount bytes starting at
		/// iOffset.
		/// </summary>
		void			MemoryWrite( string constModule, byte[] arrMemory, int iOffset, ProgressDelegate progressDelegate ) ;
		byte[]			MemoryRead( string constModule, int iOffset, int iCount, ProgressDelegate progressDelegate ) ;

		#endregion

		#region BackupEEPROM

		/// <summary>
		/// RestoreEEPROM takes neither data nor a module name. Within this interface, this settable
		/// byte array and BackupModulName are the only members that can carry those values to a
		/// restore.
		/// </summary>
		byte[] EEPROM_Data {
			get;
			set;
		}
		string BackupModulName {
			get;
			set;
		}
		void BackupEEPROM( string constModule, ProgressDelegate delegateProgress );
		void RestoreEEPROM( ProgressDelegate delegateProgress );
	
		#endregion

		#region Config

		/// <summary>
		/// Configuration entries are keyed by type, module and name. FlushConfig takes only type
		/// and module, so it addresses one type of one module rather than a single named entry.
		/// </summary>
		void			SetConfig(string type, string module, string name, string config) ;
		string			GetConfig(string type, string module, string name) ;
		void			FlushConfig(string type, string module) ;

		#endregion

		#region Init

		void			Reset( ) ;
		void			Init( string sOption ) ;

		#endregion

		#region Validation

		/// <summary>
		/// The validation mode is exchanged as a plain string in both directions.
		/// </summary>
		string			GetValidationMode() ;
		void			SetValidationMode( string mode ) ;

		#endregion

		#region ShowDialog

		/// <summary>
		/// Every dialog takes an IWin32Window as its owner window. The second filter overload adds
		/// a flag for ejecting wrong filter slides; the first overload leaves that choice to the
		/// implementation.
		/// </summary>
		void			ShowDefineFilterDialog( IWin32Window parent );
		void			ShowDefineFilterDialog( IWin32Window parent, bool bEjectWrongFilterSlides );		
		void			ShowUserSettingDialog( IWin32Window parent );

		#endregion



		#endregion

	}

	#endregion

	#region Status

	/// <summary>
	/// Status and error handling. StatusRange is a StringRange kept beside the string returned by
	/// GetStatus. Abort, SendExceptionSequence and GetLastErrors handle stopping and error
	/// reporting.
	/// </summary>
	public interface IStatus {

		#region Properties

		StringRange StatusRange { get; }

		#endregion

		#region Methods

		string GetStatus();	
		void Abort();
		/// <summary>
		/// Takes the exception handling type as a string and reports the outcome as a bool.
		/// </summary>
		bool SendExceptionSequence( string sExceptionHandlingType );
		string[] GetLastErrors( string futureUse );

		#endregion

	}

	#endregion

	#region Movement

	/// <summary>
	/// Movement interface that extends IMovement. Moves address a module string plus one or two
	/// motor strings, and come in two units: steps (the methods ending in Steps) and coordinates
	/// (the others). GetAbsoluteSteps and GetAbsolute read back each unit separately. A value read
	/// in one unit belongs only in methods of that same unit.
	/// </summary>
	public interface IMovementReader : IMovement {

		#region Strings

		string MovementFunctions { get; }

		#endregion

		#region Bools

		/// <summary>
		/// Read-only flags that callers can test before relying on automatic moves or Y movement.
		/// </summary>
		bool SupportsAutoMove { get; }
        bool SupportsMoveY { get; }

		#endregion

		#region Methods

		#region Position Switch
		
		/// <summary>
		/// Two-state switch for one motor of a module.
		/// </summary>
		void MoveIn( string sModule, string sMotor );
		void MoveOut( string sModule, string sMotor );

		#endregion

		#region MoveTo Absolute Steps


		void MoveToAbsoluteSteps( string sModule, string sMotor1, int iSteps1 );
		/// <summary>
		/// The two-motor overloads take both targets in one call instead of two separate
		/// single-motor moves.
		/// </summary>
		void MoveToAbsoluteSteps( string sModule, string sMotor1, int iSteps1, string sMotor2, int iSteps2 );
		void MoveToAbsolute( string sModule, string sMotor1, int iCoordinate1 );
		void MoveToAbsolute( string sModule, string sMotor1, int iCoordinate1, string sMotor2, int iCoordinate2 );
		/// <summary>
		/// Widest overload. It adds a sub-module name and a string of sub-module values in front of
		/// the two motor coordinates.
		/// </summary>
		void MoveToAbsolute( string sModule, string sSubModule, string sSubModulValues, string sMotor1, int iCoordinate1, string sMotor2, int iCoordinate2 );

		#endregion


		#region MoveTo Relative


		/// <summary>
		/// Relative moves give the amount in coordinate units. MoveRelativeSteps below takes the
		/// amount in steps.
		/// </summary>
		void MoveRelative( string sModule, string sMotor1, int iMovement1 );
		void MoveRelative( string sModule, string sMotor1, int iMovement1, string sMotor2, int iMovement2 );

		#endregion


		#region MoveTo Relative Steps

		void MoveRelativeSteps( string sModule, string sMotor1, int iSteps1 );
		void MoveRelativeSteps( string sModule, string sMotor1, int iSteps1, string sMotor2, int iSteps2 );

		#endregion


		#region Position Query

		int GetAbsolute( string sModule, string sMotor );
		int GetAbsoluteSteps( string sModule, string sMotor );

		#endregion


		#region Range

		/// <summary>
		/// Returns a NumRange for a motor's absolute coordinates, against which a target for
		/// MoveToAbsolute can be checked.
		/// </summary>
		NumRange GetAbsoluteRange( string sModule, string sMotor ) ;

		#endregion


		#region Logical Position

		/// <summary>
		/// Logical positions are named strings. The overloads without a motor address the module as
		/// a whole; the others address one motor of it.
		/// </summary>
		void MoveToLogicalPosition( string sModule, string sPosition );
		string GetLogicalPosition( string sModule );

		void MoveToLogicalPosition( string sModule, string sMotor, string sPosition );
		string GetLogicalPosition( string sModule, string sMotor );

		#endregion


		#region Module Position

		/// <summary>
		/// Each method moves a whole module to a named kind of position and takes only the module
		/// string.
		/// </summary>
		void InitPosition( string sModule );
		void HomePosition( string sModule );
		void HeatingPosition( string sModule );
		void ShakingPosition( string sModule );

		#endregion


		#region Cuvette

		/// <summary>
		/// Shortcuts with a fixed target for the cuvette. The ExSlide, EmSlide and general Slide
		/// groups below follow the same pattern: In, Out, Get…Position, Is…In and Is…Out.
		/// </summary>
		void CuvetteIn();
		void CuvetteOut();
		string GetCuvettePosition();
		bool IsCuvetteIn();
		bool IsCuvetteOut();

		#endregion


		#region Front Slide

		void ExSlideIn();
		void ExSlideOut();
		string GetExSlidePosition();
		bool IsExSlideIn();
		/// <summary>
		/// Overload with bCheckSlideType. The parameterless IsExSlideIn leaves that choice to the
		/// implementation, and IsEmSlideIn has the same pair.
		/// </summary>
		bool IsExSlideIn( bool bCheckSlideType );
		bool IsExSlideOut();

		#endregion


		#region Back Slide

		void EmSlideIn();
		void EmSlideOut();
		string GetEmSlidePosition();
		bool IsEmSlideIn();
		bool IsEmSlideOut();
		bool IsEmSlideIn( bool bCheckSlideType );

		#endregion


		#region General

		/// <summary>
		/// General form of the slide calls, taking module and motor explicitly instead of a fixed
		/// target.
		/// </summary>
		void SlideIn( string sModule, string sMotor1 );
		void SlideOut( string sModule, string sMotor1 );
		string GetSlidePosition( string sModule, string sMotor1 );
		bool IsSlideIn( string sModule, string sMotor1 );
		bool IsSlideOut( string sModule, string sMotor1 );

		#endregion


		#endregion

	}

	#endregion

	#region Measurement

	/// <summary>
	/// Measurement control. Prepare and every Scan overload take an IHandleMeasurementData, so data
	/// reach the caller through that handler rather than through return values. The Scan overloads
	/// describe either a range by start, end and count, or a timed run by absolute time, scan
	/// counts, time after injection and time between scans. One timed overload also names
	/// injectors.
	/// </summary>
	public interface IMeasurement {

		#region Properties

		/// <summary>
		/// These feature flags are settable, unlike the read-only Supports flags of the other
		/// interfaces.
		/// </summary>
		bool	SupportsDelayedPrepareRef { get; set; }
		bool	SupportsAbsorbanceMultiMeasurementsWithSinglePrepareWavelength { get; set; }
		int		CurrentCycle { get;	set; }

		#endregion

		#region Methods

		#region Range

		StringRange GetMeasurementModeRange() ;

		#endregion

		#region Mode / Options

		string	GetMeasurementMode() ;
		string	GetMeasurementOptions() ;
		void	SetMeasurementMode( string mode, string options ) ;

		#endregion

		#region Labels

		/// <summary>
		/// GetMaxNumberOfLabels returns the allowed label count as a NumRange, beside the int
		/// getter and setter.
		/// </summary>
		NumRange GetMaxNumberOfLabels() ;
		int		GetNumberOfLabels() ;
		void	SetNumberOfLabels( int iLabels ) ;

		#endregion

		#region Scan Settings

		void	ResetScanSettings() ;
		string	GetScanDirection() ;
		void	SetScanDirection( string constScanDirection ) ;

		#endregion

		#region Measurement

		void Prepare( string prepareOption, IHandleMeasurementData dataHandler );
		void Scan( IHandleMeasurementData dataHandler ) ;
		void Scan( string scanMode, int start, int end, int count, IHandleMeasurementData dataHandler );
		void Scan( string scanMode, string sInjectorNames, int iTimeAbsolute, int iScanCounts, int iTimeAfterInjection, int iTimeBetweenScans, IHandleMeasurementData dataHandler );
		void Scan( string scanMode, int iTimeAbsolute, int iScanCounts, int iTimeAfterInjection, int iTimeBetweenScans, IHandleMeasurementData dataHandler );
		void Terminate();

		#endregion

		#region Prepare& ReInit

		void PrepareForPlateOut();
		void PrepareAfterPlateIn();

		#endregion

		#region State

		/// <summary>
		/// ReceiveState returns a byte array and RestoreState accepts one, forming a pair for
		/// saving measurement state and putting it back.
		/// </summary>
		byte[]	ReceiveState( ) ;
		void	RestoreState( byte[] savedMemory ) ;

		#endregion

		#endregion

	}

	#endregion

	#region MemoryAccess (as sub class of Readerservice)

	/// <summary>
	/// Lifecycle calls shared by every variables interface below.
	/// </summary>
	public interface IVariablesBase {

		#region Methods

		void	InitVariables();
		void	FlushVariables();
		void	InitWithDefaults();

		#endregion
	}

	#region IVariablesMain

	#region IVariablesModuleMain

	/// <summary>
	/// Variables of the main module in the Module family. Compared with IVariablesMain, it also has
	/// LumiSecurityHeight and FIDarkMax; the other family keeps these in IVariablesLumi and
	/// IVariablesFI.
	/// </summary>
	public interface IVariablesModuleMain : IVariablesBase {

		#region Instance Variables

		ushort	VersionMain {
			get;
			set;
		}
		ushort	SubversionMain {
			get;
			set;
		}
		string	SerialNrMain {
			get;
			set;
		}
		string	SerialNrInjector {
			get;
			set;
		}
		string	SerialNrInjector2 {
			get;
			set;
		}
		string	SerialNrMeasHead {
			get;
			set;
		}
		string	SerialNrAbsorbanceModule {
			get;
			set;
		}
		string	SerialNrPolarizationModule {
			get;
			set;
		}
		string	SerialNrStackerModule {
			get;
			set;
		}
		ushort	LumiSecurityHeight {
			get;
			set;
		}
		short	TestSpotX {
			get;
			set;
		}
		short	TestSpotY {
			get;
			set;
		}
		uint	MainCPUFrequency {
			get;
			set;
		}
		uint	MainCPUFrequencyDiff {
			get;
			set;
		}
		uint	FIDarkMax {
			get;
			set;
		}
		/// <summary>
		/// Calibration values are exposed as whole float arrays, and the signature does not fix
		/// their length.
		/// </summary>
		float[]	ExcitationCalibration {
			get;
			set;
		}
		float[]	EmissionCalibration {
			get;
			set;
		}
		string	SerialNrPlateTransport {
			get;
			set;
		}
		uint	SWCompatibilityNumber {
			get;
			set;
		}
		uint	XSWCompatibilityNumber {
			get;
			set;
		}
		uint	HWCompatibilityNumber {
			get;
			set;
		}

		#endregion
	}

	#endregion
	#region IVariablesModuleLumi

	/// <summary>
	/// Lumi variables of the Module family. Unlike IVariablesLumi, it has no LumiSecurityHeight,
	/// which this family keeps in IVariablesModuleMain.
	/// </summary>
	public interface IVariablesModuleLumi : IVariablesBase {

		#region Instance Variables

		ushort	VersionLumi {
			get;
			set;
		}
		ushort	SubversionLumi {
			get;
			set;
		}
		string	SerialNrLumi {
			get;
			set;
		}
		uint	LumDeadTime {
			get;
			set;
		}
		uint	LumDarkMax {
			get;
			set;
		}
		ReaderModuleType LumiModuleType {
			get;
			set;
		}

		#endregion
	}

	#endregion
	#region IVariablesModuleMonoEm

	/// <summary>
	/// Like the MonoEx and Filter interfaces, this holds only a version, a subversion and a serial
	/// number.
	/// </summary>
	public interface IVariablesModuleMonoEm : IVariablesBase {
		ushort	VersionMonoEm {
			get;
			set;
		}
		ushort	SubversionMonoEm {
			get;
			set;
		}
		string	SerialNrMonoEm {
			get;
			set;
		}
	}

	#endregion
	#region IVariablesModuleMonoEx

	public interface IVariablesModuleMonoEx : IVariablesBase {
		ushort	VersionMonoEx {
			get;
			set;
		}
		ushort	SubversionMonoEx {
			get;
			set;
		}
		string	SerialNrMonoEx {
			get;
			set;
		}
	}

	#endregion
	#region IVariablesModuleFilter

	public interface IVariablesModuleFilter : IVariablesBase {
		

		#region Instance Variables

		ushort	VersionFilter {
			get;
			set;
		}
		ushort	SubversionFilter {
			get;
			set;
		}
		string	SerialNrFilter {
			get;
			set;
		}

		#endregion
	}

	#endregion


	/// <summary>
	/// Second family of variables interfaces, with the same members as the Module family apart from
	/// the placement noted above. The two families share only IVariablesBase, so an object typed as
	/// one family cannot be used where the other is expected.
	/// </summary>
	public interface IVariablesMain : IVariablesBase {

		#region Instance Variables

		ushort	VersionMain {
			get;
			set;
		}
		ushort	SubversionMain {
			get;
			set;
		}
		string	SerialNrMain {
			get;
			set;
		}
		string	SerialNrInjector {
			get;
			set;
		}
		string	SerialNrInjector2 {
			get;
			set;
		}
		string	SerialNrMeasHead {
			get;
			set;
		}
		string	SerialNrPlateTransport {
			get;
			set;
		}
		string	SerialNrAbsorbanceModule {
			get;
			set;
		}
		string	SerialNrPolarizationModule {
			get;
			set;
		}
		string	SerialNrStackerModule {
			get;
			set;
		}
		short	TestSpotX {
			get;
			set;
		}
		short	TestSpotY {
			get;
			set;
		}
		uint	MainCPUFrequency {
			get;
			set;
		}
		uint	MainCPUFrequencyDiff {
			get;
			set;
		}
		float[]	ExcitationCalibration {
			get;
			set;
		}
		float[]	EmissionCalibration {
			get;
			set;
		}
		uint	SWCompatibilityNumber {
			get;
			set;
		}
		uint	XSWCompatibilityNumber {
			get;
			set;
		}
		uint	HWCompatibilityNumber {
			get;
			set;
		}

		#endregion
	}

	#endregion

	#region IVariablesLumi

	public interface IVariablesLumi : IVariablesBase {

		#region Instance Variables

		ushort	VersionLumi {
			get;
			set;
		}
		ushort	SubversionLumi {
			get;
			set;
		}
		string	SerialNrLumi {
			get;
			set;
		}
		uint	LumDeadTime {
			get;
			set;
		}
		uint	LumDarkMax {
			get;
			set;
		}
		ushort	LumiSecurityHeight {
			get;
			set;
		}
		ReaderModuleType LumiModuleType {
			get;
			set;
		}

		#endregion
	}



	#endregion
	#region IVariablesMonoEm

	public interface IVariablesMonoEm : IVariablesBase {
		ushort	VersionMonoEm {
			get;
			set;
		}
		ushort	SubversionMonoEm {
			get;
			set;
		}
		string	SerialNrMonoEm {
			get;
			set;
		}
	}

	#endregion
	#region IVariablesMonoEx
	
	public interface IVariablesMonoEx : IVariablesBase {
		ushort	VersionMonoEx {
			get;
			set;
		}
		ushort	SubversionMonoEx {
			get;
			set;
		}
		string	SerialNrMonoEx {
			get;
			set;
		}
	}

	#endregion
	#region IVariablesFilter

	public interface IVariablesFilter : IVariablesBase {
		#region Instance Variables

		ushort	VersionFilter {
			get;
			set;
		}
		ushort	SubversionFilter {
			get;
			set;
		}
		string	SerialNrFilter {
			get;
			set;
		}

		#endregion
		
	}
	#endregion
	#region IVariablesFI

	/// <summary>
	/// Holds only FIDarkMax, which the Module family keeps inside IVariablesModuleMain.
	/// </summary>
	public interface IVariablesFI : IVariablesBase {

		#region Instance Variables
		
		uint	FIDarkMax {
			get;
			set;
		}

		#endregion
	}

	#endregion

	#endregion

	#region Gain

	#region Referenz Gain

	/// <summary>
	/// Reference gain keyed by a type string, as a range query plus a getter and setter.
	/// </summary>
	public interface IRefGain {

		#region Methods

		NumRange GetReferenceGainRange( string sType ) ;
		int		GetReferenceGain( string sType ) ;
		void	SetReferenceGain( string sType, int iGain ) ;

		#endregion

	}

	#endregion

	#endregion

	#region Reading

	/// <summary>
	/// Per-channel read settings. The measurement and prepare halves share one pattern: a single
	/// value for a type, a value at index iFrom, an array starting at iFrom, or one value over
	/// iFrom to iTo. For example, SetMeasurementReads(2, 5, type, 10) and GetMeasurementReads(2, 5,
	/// type) address the same index pair; whether iTo is inclusive is not fixed here.
	/// </summary>
	public interface IReading {

		#region Properties

		StringRange MeasurementReadTypeRange { get; }
		StringRange PrepareReadTypeRange { get; }

		#endregion


		#region Methods

		#region Common

		/// <summary>
		/// Channel count and the distance between channels are plain ints that take no type
		/// argument.
		/// </summary>
		int		GetNumberOfReadingChannels() ;

		int		GetDistanceBetweenChannels() ;
		#endregion

		#region Measurement

		#region Channel Dependent

		void		ClearReads() ;
		NumRange	GetMeasurementReadRange( string sType ) ;
		void		SetMeasurementRead( string sType, int iValue ) ;
		void		SetMeasurementRead( int iFrom, string sType, int iValue ) ;
		void		SetMeasurementReads( int iFrom, string sType, int[] iValues ) ;
		void		SetMeasurementReads( int iFrom, int iTo, string sType, int iValue ) ;
		int			GetMeasurementRead( int iFrom, string sType ) ;
		int			GetMeasurementRead( string sType ) ;
		int[]		GetMeasurementReads( int iFrom, int iTo, string sType ) ;
		
		#endregion

		#endregion

		#region Prepare

		#region Channel Dependent

		NumRange	GetPrepareReadRange( string sType ) ;
		void		SetPrepareRead( string sType, int iValue ) ;
		void		SetPrepareRead( int iFrom, string sType, int iValue ) ;
		void		SetPrepareReads( int iFrom, string sType, int[] iValues ) ;
		void		SetPrepareReads( int iFrom, int iTo, string sType, int iValue ) ;
		int			GetPrepareRead( int iFrom, string sType ) ;
		int			GetPrepareRead( string sType ) ;
		int[]		GetPrepareReads( int iFrom, int iTo, string sType ) ;
		
		#endregion

		#endregion

		#endregion
		
		#region Properties
		/// <summary>
		/// Despite the region name, this group mixes read-only properties with parameterless
		/// methods.
		/// </summary>
		bool InverseReadingDirection { get; }
		int GetPreferredChannel();
		int GetMaxYPosForFirstChannel();

		bool SupportsVariableBandwidths 
		{
			get;
		}

		int ReferenceWavelength
		{
			get;
		}

		#endregion
	}

	#endregion

	#region Shaking

	/// <summary>
	/// Shaking settings with mode-dependent ranges. The range getters take a mode string, while the
	/// plain getters and setters do not. To stay within range, check values for the mode chosen
	/// with SetShakingMode before setting time, frequency or amplitude.
	/// </summary>
	public interface IShaking
	{
		#region Position Query

		StringRange GetShakingModeRange();
		string GetShakingMode();
		void SetShakingMode( string mode );
		NumRange GetShakingTimeRange( string mode ) ;
		int GetShakingTime();
		void SetShakingTime( int time );
		NumRange GetShakingFrequencyRange( string mode ) ;
		int GetShakingFrequency();
		void SetShakingFrequency( int frequency );
		NumRange GetShakingAmplitudeRange( string mode ) ;
		int GetShakingAmplitude();
		void SetShakingAmplitude( int amplitude );
		/// <summary>
		/// Start and stop are separate calls without parameters.
		/// </summary>
		void ShakingStart();
		void ShakingStop();
		NumRange GetShakingConstants( string mode );
		string ShakingFunctions
		{
			get;
		}
		StringRange GetShakingNamesRange( string mode );
		#endregion
	}

	#endregion

	#region Temperature

	/// <summary>
	/// Temperature is controlled per module string. The target range is queried with a parameter
	/// named target, while the other calls take module.
	/// </summary>
	public interface ITemperature {

		#region Properties

		string TemperatureFunctions { get; }

		#endregion

		#region Methods

		NumRange	GetTemperatureTargetRange( string target ) ;
		int			GetTemperatureTarget( string module ) ;
		void		SetTemperatureTarget( string module, int temperature ) ;
		int			GetTemperatureCurrent( string module ) ;
		/// <summary>
		/// Obsolete without its error flag only raises a compiler warning, so existing callers of
		/// TemperatureStartStop still build.
		/// </summary>
		[Obsolete ("Use TemperatureOn(string module) or TemperatureOff(string module) instead.")]
		void		TemperatureStartStop( string module, string mode ) ;
		void		TemperatureOn( string module ) ;
		void		TemperatureOff( string module ) ;
		string		GetTemperatureStatus( string module ) ;

		/// <summary>
		/// Two variants of the control dialog, the second named as modal. Both take an owner
		/// window.
		/// </summary>
		void		ShowTemperatureControlDialog( IWin32Window parent );
		void		ShowTemperatureControlDialogModal( IWin32Window parent );
		#endregion
	}
	#endregion
	#region Ranges

	/// <summary>
	/// Range lookups keyed by a type string and an option string.
	/// </summary>
	public interface IRanges {


		#region Methods
		void ClearRanges();
		NumRange	GetNumRange( string sType, string sOption );	// Options 0=absolute, 1=steps
		StringRange	GetStringRange( string sType, string sOption );	// Options 0=absolute, 1=steps
		#endregion
	}
	#endregion

	#region Sensor

	/// <summary>
	/// The sensor checks return strings, and InjectorModuleConnected is a read-only bool.
	/// </summary>
	public interface ISensor {

		#region Methods
		string	CheckPlate() ;
		string CheckInjectorCarrier();

		#endregion

		#region Properties
		bool InjectorModuleConnected
		{			
			get;
			}
		#endregion
	}
	#endregion

	#region Polarization

	/// <summary>
	/// The G factor and the parallel and perpendicular blanks are doubles, each with a get and set
	/// pair.
	/// </summary>
	public interface IPolarization {
		#region Properties
		bool SupportsFPFiltersEx { get; }
		bool SupportsOneLabelOnly { get; }
		#endregion
		#region Methods

		#region Common

		void	SetGFactor( double factor ) ; 
		double	GetGFactor( ) ; 
		void	SetParallelBlank( double value ) ; 
		double	GetParallelBlank( ) ; 
		void	SetPerpendicularBlank( double value ) ; 
		double	GetPerpendicularBlank( ) ;

		#endregion

		#region Calculation

		/// <summary>
		/// CalculateGFactor works from raw int arrays for the parallel and perpendicular readings
		/// and their blanks, plus an int value. CalculatePolarization combines two measurement
		/// dictionaries into a result dictionary.
		/// </summary>
		double	CalculateGFactor( int[] rawPar, int[] rawPerp, int[] rawBlankPar, int[] rawBlankPerp, int iPolValue ) ;
		Dictionary<string, object> CalculatePolarization( Dictionary<string, object> measData1, Dictionary<string, object> measData2 ) ;

		#endregion

		#region Data Base Persistency

		/// <summary>
		/// Persistence is keyed by a string dictionary. Because factor and addInfo are out
		/// parameters, any normal return assigns them, so callers should test the bool result
		/// before using them.
		/// </summary>
		void	SaveGFactor( Dictionary<string, string> keyDictionary, double factor, DateTime calculatedAt, Dictionary<string, string> addInfo ) ;
		bool	LoadRecommendedGFactor( Dictionary<string, string> keyDictionary, out double factor, out Dictionary<string, string> addInfo ) ;

		#endregion

		#endregion

	}

	#endregion

	#region Position

	/// <summary>
	/// Positions are keyed by module and position type. The measurement and prepare groups follow
	/// IReading's index scheme: a single value, iFrom, an array from iFrom, or iFrom to iTo.
	/// </summary>
	public interface IPosition {

		#region Methods

		#region Common

		StringRange GetPositions( string sModule ) ;
		NumRange GetPositionRange( string sModule, string sPosType );
		int		GetPosition( string sModule, string sPosType ) ;
		void	SetPosition( string sModule, string sPosType, int iCoordinate ) ;
		void	SetPosition( string sModule, string sPosType1, int iCoordinate1, string sPosType2, int iCoordinate2 ) ;
		void	ClearPositions ();

		#endregion

		#region Measurment

		NumRange	GetMeasurementPositionRange( string sType ) ;
		void		SetMeasurementPosition( string sType, int iGain ) ;
		void		SetMeasurementPosition( int iFrom, string sType, int iGain ) ;
		void		SetMeasurementPositions( int iFrom, string sType, int[] iGains ) ;
		void		SetMeasurementPositions( int iFrom, int iTo, string sType, int iGain ) ;
		int			GetMeasurementPosition( string sType ) ;
		int			GetMeasurementPosition( int iFrom, string sType ) ;
		int[]		GetMeasurementPositions( int iFrom, int iTo, string sType ) ;

		#endregion

		#region Prepare

		NumRange	GetPreparePositionRange( string sType ) ;
		void		SetPreparePosition( string sType, int iGain ) ;
		void		SetPreparePositions( int iFrom, string sType, int[] iGains ) ;
		void		SetPreparePositions( int iFrom, int iTo, string sType, int iGain ) ;
		int			GetPreparePosition( string sType ) ;
		int			GetPreparePosition( int iFrom, string sType ) ;
		int[]		GetPreparePositions( int iFrom, int iTo, string sType ) ;

		#endregion

		#endregion


	}

	#endregion

	#region Mirror

	/// <summary>
	/// Mirrors take string values per type and index, while SupportsMovement is read-only.
	/// </summary>
	public interface IMirror {

		#region Properties

		bool SupportsMovement
		{
			get; 
		}
		
		#endregion

		#region Methods

		void			ClearMirrors();
		int				GetMaxMirrors();
		StringRange		GetMeasurementMirrorRange( string sType ) ;
		void			SetMeasurementMirror( int iFrom, string sType, string sValue ) ;
		void			SetMeasurementMirrors( int iFrom, int iTo, string sType, string sValue ) ;
		string			GetMeasurementMirror( int iFrom, string sType ) ;
		void			SetPrepareMirror( string sType, string sValue ) ;
		string			GetPrepareMirror( string sType ) ;
		#endregion
	}

	#endregion

	#region Timing

	/// <summary>
	/// Tick value whose only exposed operation is conversion to microseconds.
	/// </summary>
	public interface ITimerTicker {

		#region Methods

		ulong ToMicroSeconds();

		#endregion
	}

	/// <summary>
	/// Timing follows IReading's measurement and prepare index scheme. ToMicroSeconds and
	/// ToTimerTicker convert between ulong microseconds and ITimerTicker.
	/// </summary>
	public interface ITiming {

		#region Properties

		StringRange MeasurementTimeTypeRange { get; }
		StringRange PrepareTimeTypeRange { get; }

		#endregion


		#region Methods

		void		ClearTimes() ;

		NumRange	GetMeasurementTimeRange( string sType ) ;
		void		SetMeasurementTime( string sType, int iTime ) ;
		void		SetMeasurementTime( int iFrom, string sType, int iTime ) ;
		void		SetMeasurementTimes( int iFrom, string sType, int[] iTimes ) ;
		void		SetMeasurementTimes( int iFrom, int iTo, string sType, int iTime ) ;
		int			GetMeasurementTime( int iFrom, string sType ) ;
		int[]		GetMeasurementTimes( int iFrom, int iTo, string sType ) ;
		int			GetMeasurementTime( string sType ) ;

		NumRange	GetPrepareTimeRange( string sType ) ;
		void		SetPrepareTime( string sType, int iTime ) ;
		void		SetPrepareTime( int iFrom, string sType, int iTime ) ;
		void		SetPrepareTimes( int iFrom, string sType, int[] iTimes ) ;
		void		SetPrepareTimes( int iFrom, int iTo, string sType, int iTime ) ;
		int			GetPrepareTime( int iFrom, string sType ) ;
		int[]		GetPrepareTimes( int iFrom, int iTo, string sType ) ;
		int			GetPrepareTime( string sType ) ;

		ulong ToMicroSeconds(ITimerTicker ticker);
		ITimerTicker ToTimerTicker(ulong microSeconds);

		#endregion
	}

	#endregion

	#region SlowMode

	/// <summary>
	/// HasSlowModeOption reports whether slow mode is available, SetSlowMode and GetSlowMode handle
	/// a bool, and GetSlowModeDistance returns a NumRange for each mode string.
	/// </summary>
	public interface ISlowMode {

		#region Methods

		bool HasSlowModeOption( );
		void SetSlowMode( bool bSlow ) ;
		bool GetSlowMode() ;
		NumRange GetSlowModeDistance( string sMode );
		#endregion
	}

	#endregion

	#endregion
}
