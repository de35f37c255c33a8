using System;
using Garlario.At.Common.Results;

namespace Garlario.At.Common.Results
{
	/// <summary>
    /// This interface defines a collection of measurement parameters belonging to
	/// one section.
	///
	/// Do not expect IPrintParamList to have any default implementation or
	/// backwards-compatibility from one version to another or even within a release!
	/// </summary>
	public interface IMeasurementSection
	{
		/// <summary>
		/// Returns the current measurement setting for this section
		/// </summary>
		MeasurementSectionSettings GetSettings();

		/// <summary>
		/// Returns the name of this measuremnt section
		/// </summary>
		string GetName();

		/// <summary>
		/// Returns the unit of this measuremnt section
		/// </summary>
		string GetUnit();

		/// <summary>
		/// Returns the number of measurement parameters belonging to this section
		/// </summary>
		int GetParameterCount();

		/// <summary>
		/// Returns the name of this parameter by using index
		/// </summary>
		/// <param name="index">see GetParameterCount for boundaries</param>
		string GetParameterName(int index);

		/// <summary>
		/// Returns the value of this parameter by using index
		/// </summary>
		/// <param name="index">see GetParameterCount for boundaries</param>
		string GetParameterValue(int index);

		/// <summary>
		/// Returns the unit of this parameter by using index
		/// </summary>
		/// <param name="index">see GetParameterCount for boundaries</param>
		string GetParameterUnit(int index);

		/// <summary>
		/// Returns the key of this parameter by using index
		/// </summary>
		/// <param name="index">see GetParameterCount for boundaries</param>
		string GetParameterKey(int index);

		/// <summary>
		/// Retrieves (if section measurment was already started)
		/// the start time of this measurement section
		/// </summary>
		System.DateTime GetStartTime();

		/// <summary>
		/// Retrieves (if section measurment was already started)
		/// the end time of this measurement section.
		/// </summary>
		System.DateTime GetEndTime();

		/// <summary>
		/// Retrieves the time in ms of the choosen measurement section
		/// </summary>
		int GetTime(UInt32 cycle);

		/// <summary>
		/// Retrieves the time in ms of the choosen measurement section depending
		/// on a cycle and label.
		/// </summary>
		/// <param name="cycle">Cycle for which the measurement time should be ecplicitly
		/// be given. Otherwise the update function would be called.</param>
		int GetTime(UInt32 cycle, UInt32 label);

		/// <summary>
		/// Retrieves the temperature of the choosen measurement section
		/// </summary>
		/// <param name="cycle">Cycle for which the measurement time should be ecplicitly
		/// be given. Otherwise the update function would be called.</param>
		/// <returns>Temperature in °C x 100 or empty string in case of no temperature</returns>
		string GetTemperature(UInt32 cycle);

		/// <summary>
		/// Retrieves the temperature of the choosen measurement section depending
		/// on a cycle & label.
		/// </summary>
		/// <param name="cycle">Cycle for which the measurement time should be ecplicitly
		/// be given. Otherwise the update function would be called.</param>
		/// <param name="label">Label (Datensammelmesspunkt) for which the measurement time should be ecplicitly
		/// be given. Otherwise the update function would be called.</param>
		/// <returns>Temperature in °C x 100 or empty string in case of no temperature</returns>
		string GetTemperature(UInt32 cycle, UInt32 label);

		/// <summary>
		/// Returns the (first) temperature of the section, empty string in case of an error 
		/// or unset temperature
		/// </summary>
		/// <returns>Temperature in °C x 100 or empty string in case of no temperature</returns>
		string GetTemperature();

		/// <summary>
		/// Returns the warning by index (first error is 0)
		/// </summary>
		/// <param name="index">Index of warnings (zero based)</param>
		string GetWarning(int index);

		/// <summary>
		/// Returns the error by index (first error is 0)
		/// </summary>
		/// <param name="index">Index of errors (zero based)</param>
		string GetError(int index);

		/// <summary>
		/// Returns the overall number of cycles of this section.
		/// </summary>
		/// <returns>Number of cycles</returns>
		int GetNumberOfCycles();

		/// <summary>
		/// Returns the number of cycles of the choosen measurement section
		/// </summary>
		/// <returns>Number of cycles</returns>
		int GetNumberOfLabelCycles(int labelID);

		/// <summary>
		/// Returns the overall number of labels (measurement points) 
		/// </summary>
		/// <returns>Number of labels</returns>
		int GetNumberOfLabels();

		/// <summary>
		/// Returns the name of the label by specifying the label ID
		/// </summary>
		/// <param name="labelid">Label ID - must be index of [0..GetNumberOfLabels()[</param>
		string GetLabelName(int labelid);

		/// <summary>
		/// Returns the token of the label by specifying the label ID
		/// </summary>
		/// <param name="labelid">Label ID - must be index of [0..GetNumberOfLabels()[</param>
		string GetLabelToken(int labelid);

		/// <summary>
		/// Returns overall number of rows of this measuremnt section
		/// </summary>
		int GetRowCount();

		/// <summary>
		/// Returns overall number of columns of this measuremnt section
		/// </summary>
		int GetColCount();

		/// <summary>
		/// Returns a description of the measurement range of this section
		/// </summary>
		string GetRange();

		/// <summary>
		/// Returns the name of the cell from given section
		/// </summary>
		/// <returns>Name of cell</returns>
		string GetWellName(UInt32 row, UInt32 col);

		/// <summary>
		/// Returns the name of the row from given section
		/// </summary>
		/// <returns>Name of row</returns>
		string GetRowWellName(UInt32 row);

		/// <summary>
		/// Returns the name of the column from given section
		/// </summary>
		/// <returns>Name of column</returns>
		string GetColumnWellName(UInt32 col);

		/// <summary>
		/// Returns the number of supported cell headers
		/// </summary>
		int GetCellHeaderCount();

		/// <summary>
		/// Returns the number of supported cell headers
		/// </summary>
		int GetCellHeaderCount(int nLabelId);

		/// <summary>
		/// Returns the cell header (index) for this Section
		/// </summary>
		string GetCellHeader(int listindex);

		/// <summary>
		/// Returns the cell header (index) for this Section and given LabelId
		/// </summary>
		string GetCellHeader(int listindex, int nLabelId);

		/// <summary>
		/// Retrieves the expected number of spectral measurement points.
		/// </summary>
		/// <returns>Number of points or 0 if non spectral section</returns>
		int GetNumberOfMRWPoints(int labelid);

		/// <summary>
		/// Retrieves the expected number of wavelengths.
		/// </summary>
		/// <param name="labelid">Number of LIHA for which count shall be retrieved</param>
		/// <returns>Number of points or 0 if non spectral section</returns>
		int GetNumberOfExWavelengths(int labelid);

		/// <summary>
		/// Retrieves the expected number of wavelengths.
		/// </summary>
		/// <param name="labelid">Number of LIHA for which count shall be retrieved</param>
		/// <returns>Number of points or 0 if non spectral section</returns>
		int GetNumberOfEmWavelengths(int labelid);

		/// <summary>
		/// The current state describes the number of the data collection point, if a measurement section
		/// has more than one datacollection by an interrupted kinetic.
		/// </summary>
		UInt32 CurrentLabelNr 
		{ 
			get;
			// Both settable and gettable, so consumers can move the section to another data
			// collection point during an interrupted kinetic.
			set;
		}

		/// <summary>
		/// If true the measurements in this section can be sent to a cuvette
		/// </summary>
		bool IsCuvette 
		{
			// Gates the SectionCuvetteStart, SectionCuvetteEnd and SectionCuvetteContinue calls on
			// the output side.
			get;
		}

		/// <summary>
		/// Will be true if the section scan was started after the cuvette to measure blank
		/// </summary>
		bool HasCuvetteBlanks 
		{ 
			// True when blanks were measured after the cuvette, which affects how the cuvette
			// blank and difference meanings are reported.
			get;
		}

		/// <summary>
		/// Will be true if the section scan was started to measure blank
		/// </summary>
		bool IsCuvetteBlankMeasurement
		{
			// Distinguishes the blank scan from the sample scan of the same cuvette section.
			get;
		}


		/// <summary>
		/// List of additional unstructured measurement parameters
		/// </summary>
		IMeasurementParamList MeasurementParamList 
		{ 
			// Extra parameters, not counted by GetParameterCount.
			get;
		}

		/// <summary>
		/// Returns if is time kinetic or not
		/// </summary>
		bool IsTimeKinetic
		{
			// True when cycles are separated in time, so GetTime and GetNumberOfCycles carry
			// meaning.
			get;
		}

		/// <summary>
		/// Creates a copy of this section for further processing (e.g. Cycle time correction).
		/// The Iterator of the output copy will not be set.
		/// </summary>
		/// <returns>A copy of the instance</returns>
		IMeasurementSection Copy();
	}
}
