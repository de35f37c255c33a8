using System;
using System.Drawing.Printing;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// DataTypeInfo of the data value
	/// </summary>
	public enum DataTypeInfo
	{
		/// <summary>
		/// No type
		/// </summary>
		None = 0,

		/// <summary>
		/// Polarization
		/// </summary>
		Polarization = 1,

		/// <summary>
		/// Anisotropy
		/// </summary>
		Anisotropy = 2,

		/// <summary>
		/// Intensity value
		/// </summary>
		Intensity_Total = 3,
		
		/// <summary>
		/// Intensity value
		/// </summary>
		Intensity_Parallel = 4,

		/// <summary>
		/// Perpendicular polarization intensity 
		/// </summary>
		Intensity_Perpendicular = 5,

		/// <summary>
		/// Raw data parallel polarization
		/// </summary>
		RawData_Parallel = 6,

		/// <summary>
		/// Raw data perpendicular polarization
		/// </summary>
		RawData_Perpendicular = 7,

		/// <summary>
		/// Injected volume
		/// </summary>
		Inject = 8,

		/// <summary>
		/// Dispensed volume
		/// </summary>
		Dispense = 9,

		/// <summary>
		/// Background of a polarization measurement
		/// </summary>
		FP_BACKGROUND = 10,
		FP_BACKGROUNDTOTAL = 11,
		/// <summary>
		/// Extinction minimum / maximum of a scan
		/// </summary>
		DATATYPEINFO_EXTINCTIONMINIMUM = 12,
		DATATYPEINFO_EXTINCTIONMAXIMUM = 13,

		// Spellings of the labels and the outputs for the values above.
		DATATYPEINFO_SINGLEDATA = None,
		P_MP = Polarization, FP_VALUE = Polarization, DATATYPEINFO_POLARIZATION = Polarization,
		R_MR = Anisotropy, FP_ANISOTROPY = Anisotropy, DATATYPEINFO_ANISOTROPY = Anisotropy,
		IT_IMP = Intensity_Total, FP_INTENSITY_TOTAL = Intensity_Total, DATATYPEINFO_INTENSITY_TOTAL = Intensity_Total,
		I_IPS = Intensity_Parallel, FP_INTENSITY_PARALLEL = Intensity_Parallel, DATATYPEINFO_INTENSITY_PARALLEL = Intensity_Parallel,
		I_IPD = Intensity_Perpendicular, FP_INTENSITY_PERPENDICULAR = Intensity_Perpendicular, DATATYPEINFO_INTENSITY_PERPENDICULAR = Intensity_Perpendicular,
		RD_RDIPS = RawData_Parallel, DATATYPEINFO_RAWDATA_PARALLEL = RawData_Parallel,
		RD_RDIPD = RawData_Perpendicular, DATATYPEINFO_RAWDATA_PERPENDICULAR = RawData_Perpendicular,
		CUSTOM3 = Inject,
		CUSTOM4 = Dispense,
	}

	/// <summary>
	/// Meaning of the column of the data
	/// </summary>
	public enum DataTypeMeaning
	{
		/// <summary>
		/// Sample
		/// </summary>
		Sample = 0,

		/// <summary>
		/// Measurement blank
		/// </summary>
		MeasurementBlank = 1,
		/// <summary>
		/// g-factor, reference
		/// </summary>
		GFactorReference = 2,
		/// <summary>
		/// g-factor, blank
		/// </summary>
		GFactorBlank = 3,
		/// <summary>
		/// Measurement and g-factor, blank
		/// </summary>
		GFactorBlankAndMeasBlank = 4,
		/// <summary>
		/// Preparations
		/// </summary>
		Prepare = 5,
		/// <summary>
		/// Injection
		/// </summary>
		Inject = 6,
		/// <summary>
		/// Dispensation
		/// </summary>
		Dispense = 7,
		/// <summary>
		/// Cuvette, sample
		/// </summary>
		CuvetteSample = 8,
		/// <summary>
		/// Cuvette, blank
		/// </summary>
		CuvetteBlank = 9,
		/// <summary>
		/// Cuvette, minus (differential mode)
		/// </summary>
		CuvetteDiff = 10,

		/// <summary>
		/// Z-Position setting
		/// </summary>
		ZPosition = 11,

		/// <summary>
		/// Marks the end of the corrected values
		/// </summary>
		DATAMEANING_AFTERCORRECTIONTERMINATOR = 12,

		// Spellings of the result collector and the outputs for the values above.
		STANDARD = Sample, MeasurementData = Sample, DATAMEANING_NONE = Sample,
		BLANK = MeasurementBlank, Blank = MeasurementBlank, DATAMEANING_MEASUREMENTBLANK = MeasurementBlank,
		REFERENCE = GFactorReference, DATAMEANING_GFACTORREFERENCE = GFactorReference,
		REFERENCE_BLANK = GFactorBlank, DATAMEANING_GFACTORBLANK = GFactorBlank,
		GFactorBlankAndBlank = GFactorBlankAndMeasBlank, DATAMEANING_GFACTORBLANKANDMEASBLANK = GFactorBlankAndMeasBlank,
		INJECTION_PREPARING = Prepare,
		INJECTION = Inject,
		DISPENSE = Dispense,
		CuvetteData = CuvetteSample, DATAMEANING_CORRECTEDDATA = CuvetteSample,
		DATAMEANING_BLANKMEASUREMENT = CuvetteBlank,
		CuvetteBlankDataCorrected = CuvetteDiff, DATAMEANING_BLANKCORRECTEDDATA = CuvetteDiff,
		Z_OPTIMIZATION = ZPosition
	}

	/// <summary>
	/// This interface is a collection of probably needed info relevant
	/// to print during a MACS measurement.
	/// 
	/// All Get... functions shall return NULL or null if they don't know the answer.
	/// </summary>
	public interface IMeasurementDataOutput
	{
		#region IMeasurementDataOutput interface
		/// <summary>
		/// Output control, set to true to block any driver output
		/// </summary>
		bool OutputBlocked { get; set; }

		/// <summary>
		/// Sets the layout for the individual section outputs.
		/// If set to true, output for one section will contain just one row 
		/// equal to what was measured for this section.
		/// If set to false, output for one section contains complete section 
		/// (across columns) the same way it was defined.
		/// For both section modes, you will have just one section for each measurement section.
		/// </summary>
		bool Rowwise { get; set; }

		/// <summary>
		/// True if connected MS has height precision z
		/// </summary>
		bool IsMonochromator { get; set; }
		#endregion
		/// <summary>
		/// Returns the Provider class which was used during
		/// initialization
		/// </summary>
		IMeasurementDataProvider GetProvider();

		/// <summary>
		/// Sets the data provider e.g. at a third-party driver, when the driver
		/// was not able to get it during Init.
		/// </summary>
		/// <param name="provider">active <see cref="IMeasurementDataProvider"/> class</param>
		void SetProvider(IMeasurementDataProvider provider);

		/// <summary>
		/// This function is supposed to be only called once,
		/// thus after call of CMeasurementDataOutput::InitializeInstance()
		///
		/// After calling CMeasurementDataOutput::Init the methode StartOutput 
		/// shall be used to prepare the output for incoming data.
		/// </summary>
		void Init(IMeasurementDataProvider provider);

		/// <summary>
		/// This function is supposed to be called with every new output file.
		/// Any member created on heap in StartOutput shall be deleted in StopOutput
		/// </summary>
		void StartOutput();

		/// <summary>
		/// This function is supposed to be called with every new output file.
		/// Any member created on heap in StartOutput shall be deleted in StopOutput
		/// </summary>
		void StopOutput();

		/// <summary>
		/// This function is supposed to be only called once,
		/// thus before deleting the singleton CMeasurementDataOutput::FreeInstance()
		/// </summary>
		void Close();

		/// <summary>
		/// Indicates that all available data for one MeasurementSection were output.
		/// The result is dependent from Rowwide.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SectionEnd();

		/// <summary>
		/// Indicates that all available data for one MeasurementSection for one cuvette were output.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SectionCuvetteEnd();

		/// <summary>
		/// Indicates to continue cuvette section for this <see cref="MeasActions.ClscMeasSection"/>
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SectionCuvetteContinue();

		/// <summary>
		/// Indicates the end of the whole Action of the given section to output
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int ActionEnd();

		/// <summary>
		/// Indicates that a defined number of cycles are completed.
		/// Besides the cycle number, the number of the sub section will also be provided.
		/// This is necessary in case of a cuvette kinetic where the cycle number does
		/// not split sections
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int CycleStart(UInt32 cyclenr);

		/// <summary>
		/// The temperature has been changed during the current section.
		/// Besides the cycle number, the number of the sub section will also be provided.
		/// This is necessary in case of a cuvette kinetic where the cycle number does
		/// not split sections
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int CycleTemperatureChanged(UInt32 cyclenr, int nSubSection);

		/// <summary>
		/// The start time has been changed during current section
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int CycleStartTimeChanged(UInt32 cyclenr, int nSubSection);

        /// <summary>
        /// A new well is defined.
        /// </summary>
        /// <returns>0 on success, otherwise > 0</returns>
        int CellChanged(IMeasurementCell cell);

		/// <summary>
		/// A new well is defined.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int CellStartTimeChanged(UInt32 row, UInt32 col, DateTime oTime);

        /// <summary>
        /// A new well is defined.
        /// </summary>
        /// <returns>0 on success, otherwise > 0</returns>
        int WellTemperatureChanged(IMeasurementCell cell);

		/// <summary>
		/// Describes an error.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int Error(Int32 errindex);

		/// <summary>
		/// Describes an error.
		/// </summary>
		void AddError(System.String sError);

		/// <summary>
		/// Describes a warning.
		/// Important: The Tag UseError shall be set corresponding to the present error count, if
		/// UseErrors == true && ErrorCount() > ErrorPrinted() => ERROR is result
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int Warning(Int32 warningindex);

		/// <summary>
		/// Describes a warning.
		/// </summary>
		void AddWarning(System.String sError);

		/// <summary>
		/// Describes an info.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int Info(Int32 infoindex);

		/// <summary>
		/// Describes an info.
		/// </summary>
		void AddInfo(System.String sError);
		
		/// <summary>
		/// Defines the gain value for the oncoming data
		/// 
		/// Will be called one time per ExecuteMeasurementSection is at least one data value is measured
		/// which will be written to output
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SetGainValue(Int32 nGain, Int32 nLabel);

		/// <summary>
		/// returns the length of the queue
		/// </summary>
		int GetQueueLength();

		/// <summary>
		/// Describes a measurement section to follow.
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SectionStart(IMeasurementSection section);

		/// <summary>
		/// Cuvette counterpart of SectionStart, returning 0 on success and a positive value on
		/// failure.
		/// </summary>
		int SectionCuvetteStart(IMeasurementSection section);

		/// <summary>
		/// Indicates the start of a measurement action (section)
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int ActionStart(IMeasurementSection section);

		/// <summary>
		/// Defines the g-factor for the measurement.
		/// 
		/// Will be called one time per ExecuteMeasurementSection is at least one data value is measured
		/// which will be written to output
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SetGFactorValue(double fGFactor, Int32 nLabel);

		/// <summary>
		/// Defines the z-position for the measurement.
		/// 
		/// Will be called one time per ExecuteMeasurementSection is at least one data value is measured
		/// which will be written to output
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SetZPositionValue(Int32 nZPosition, Int32 nLabel);

		/// <summary>
		/// Define the mirror value
		/// 
		/// Will be called one time per ExecuteMeasurementSection
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SetMirrorValue(System.String sMirrorValue, Int32 nLabel);

		/// <summary>
		/// Indicates the start of Z-Position optimization
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int ZOptimizationStart(Int32 nLabel, System.String strWell);

		/// <summary>
		/// Indicates the start of a Z-Position scan
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int ZOptimizationScanStart(Int32 nLabel, Int32 nFromZPos, Int32 nToZPos, Int32 nSteps);

		/// <summary>
		/// Indicates the End of a Z-Position scan
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int ZOptimizationScanEnd(Int32 nLabel);

		/// <summary>
		/// Sets the barcode of the plate
		/// 
		/// Will be called one time per ExecuteMeasurementSection
		/// </summary>
		/// <returns>0 on success, otherwise > 0</returns>
		int SetBarcode(System.String sBarcode, System.String sFrom);

		/// <summary>
		/// Applies the output settings of the given section to the plate settings
		/// </summary>
		void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection);

		/// <summary>
		/// Retrieves the output settings into the plate settings
		/// </summary>
		void GetOutputSettings(ref PlateSettings oPlateSettings);
	}

	/// <summary>
	/// This interface serves the ability to get all needed informations from
	/// a measurement to print it at the measurement result output.
	/// </summary>
	public interface IMeasurementDataProvider
	{
		#region IMeasurementDataProvider Interface
		/// <summary>
		/// Return time when measurement starts
		/// </summary>
		/// <returns>Actual timestamp</returns>
		DateTime GetTime();

		/// <summary>
		/// Get a setting value ( by settingid ) 
		/// </summary>
		/// <param name="setting">setting is e.g. System.Setting.StartTime</param>
		/// <returns>Object depending on setting</returns>
		object GetSetting(string setting);

		/// <summary>
		/// Set a setting value
		/// </summary>
		/// <param name="setting">e.g. System.Setting.Timeout</param>
		/// <param name="value">Value depends on setting</param>
		void SetSetting(string setting, string value);

		/// <summary>
		/// Get a text ( by textid ) 
		/// </summary>
		/// <param name="textid">textid is e.g. SystemText.Comment</param>
		/// <returns>String depending on textid. Empty string if textid not exists</returns>
		string GetText(string textid);

		/// <summary>
		/// Retrieve a formatted string containing instrument specific 
		/// information of a measurement.
		/// </summary>
		/// <returns>String describing instrument</returns>
		string GetApplicationInfo();

		/// <summary>
		/// Retrieve a formatted string containing instrument specific 
		/// informations.
		/// </summary>
		/// <returns>String describing instrument</returns>
		string GetInstrumentInfo();

		/// <summary>
		/// SNR of the reader.
		/// </summary>
		string GetInstrumentSNR();

		/// <summary>
		/// SNR of the stacker.
		/// </summary>
		string GetStackerSNR();

		/// <summary>
		/// Retrieve a formatted string containing version information 
		/// about the software.
		/// </summary>
		string[] GetSWVersionInfo();

		/// <summary>
		/// Retrieve a formatted string containing version information 
		/// about the hardware.
		/// </summary>
		string[] GetHWVersionInfo();

		/// <summary>
		/// Retrieves the comment
		/// </summary>
		/// <returns>String</returns>
		string GetComment();

		/// <summary>
		/// Returns the global parameters count.
		/// </summary>
		int GetGlobalParameterCount();

		/// <summary>
		/// Returns the global parameter name.
		/// </summary>
		/// <param name="index">Index to retrieve param</param>
		/// <returns>Name of param. If index not exists, empty string is returned</returns>
		string GetGlobalParameterName(int index);

		/// <summary>
		/// Returns the global parameter value.
		/// </summary>
		/// <param name="index">Index to retrieve param</param>
		/// <returns>Value of param. If index not exists, empty string is returned</returns>
		string GetGlobalParameterValue(int index);

		/// <summary>
		/// Returns the global parameter value.
		/// </summary>
		/// <param name="index">Index to retrieve param</param>
		/// <returns>Unit of param. If index not exists, empty string is returned</returns>
		string GetGlobalParameterUnit(int index);

		/// <summary>
		/// Returns the number of supported sections
		/// </summary>
		int GetSectionCount();

		/// <summary>
		/// Returns an interface of the measurement section class
		/// </summary>
		/// <return>NULL if provider does not support it</return>
		IMeasurementSection GetSection(int sectionid);
		#endregion
	}

	/// <summary>
	/// One measured cell of a section, holding one or more data points that are selected by index.
	/// </summary>
	public interface IMeasurementCell
	{
		/// <summary>
		/// Kind of the stored value, for example polarization or an intensity channel.
		/// </summary>
		DataTypeInfo TypeInfo { get; }

		/// <summary>
		/// Role of the value, for example sample or one of the blank or reference kinds.
		/// </summary>
		DataTypeMeaning DataMeaning { get; }

		/// <summary>
		/// Cuvette loop counter of the value.
		/// </summary>
		int CuvetteLoop { get; }

		/// <summary>
		/// Name of the measurement data available at GetMeasurementValue
		/// </summary>
		string GetDataName();

		/// <summary>
		/// Returns the section identifier of the stored measurement value.
		/// </summary>
		int GetSectionId();

		/// <summary>
		/// Returns the datacollection point identifier of the stored measurement value.
		/// </summary>
		int GetLabelId();


		/// <summary>
		/// Returns the cycle identifier of the stored measurement value.
		/// </summary>
		UInt32 GetCycle();

		/// <summary>
		/// Returns the 1 based row index of the stored measurement value.
		/// </summary>
		int GetRow();

		/// <summary>
		/// Returns the 1 based col index of the stored measurement value.
		/// </summary>
		int GetCol();


		/// <summary>
		/// Returns the mean value of all GetDataLength() wells
		/// </summary>
		double GetMeanValue();

		/// <summary>
		/// Returns the mean time of all GetDataLength() wells
		/// </summary>
		double GetMeanTime();

		/// <summary>
		/// Returns the mean flash time of all GetDataLength() wells (time-resolved measurements)
		/// </summary>
		double GetMeanFlashTime();


		/// <summary>
		/// Return the number of subvalues within this measurement data. This is 
		/// e.g. the number of wavelengths if GetDataValue provides data of a particular
		/// spectrum point.
		/// </summary>
		int GetDataLength();

		/// <summary>
		/// The value of a subdata point identified by the GetDataIndex.
		/// GetDataValue(int index), where index has a value of 0 to (GetDataLength() - 1).
		/// </summary>
		double GetDataValue(int index);
		
		/// <summary>
		/// The index returned by GetDataValue;
		/// </summary>
		int GetDataIndex();

		/// <summary>
		/// The time of a subdata point identified by the GetDataIndex.
		/// GetDataTime(int index), where index has a value of 0 to (GetDataLength() - 1).
		/// </summary>
		double GetDataTime(int index);

		/// <summary>
		/// Return true if the value at index is valid
		/// </summary>
		bool IsValid(int index);

		/// <summary>
		/// Returns the invalid tag of the value at index
		/// </summary>
		string InvalidTag(int index);


		/// <summary>
		/// Returns all metadata for this cell
		/// </summary>
		Object[] GetMetaData();


		/// <summary>
		/// Prepared for advanced WellhandlerID for remarks
		/// </summary>
		string GetWellIdentifier();

		/// <summary>
		/// Releases resources held by the cell; the interface is not IDisposable, so using blocks
		/// cannot call it.
		/// </summary>
		void Dispose();
	}
}
