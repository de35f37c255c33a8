/*
 * Records what a result output is handed, for tests to inspect afterward. Section, cycle, stop,
 * close and error calls append their names, in order, to Calls. SectionStart keeps each section.
 * CellChanged copies what the cell reports at that moment into a CellRecord, resolving the label
 * name through the last section started. Init and SetProvider store the provider. Every other
 * member does nothing and returns 0, so the output never signals a problem to its caller.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.Tests
{
	/// <summary>
	/// An output that records what the result output hands it: the order of the calls, the
	/// sections and, for each cell, what it reports at the time it is given.
	/// </summary>
	public class RecordingOutput : IMeasurementDataOutput
	{
		/// <summary>
		/// A snapshot of one CellChanged call. Its fields are plain copies, so later changes to the
		/// cell don't alter them.
		/// </summary>
		public class CellRecord
		{
			public string Name;
			public string Well;
			public int Row;
			public int Col;
			public int Label;
			public string LabelName;
			public uint Cycle;
			public double Value;
			public bool Valid;
		}

		/// <summary>
		/// Call names such as "SectionStart" or "CycleStart 2", in the order they arrived.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public readonly List<IMeasurementSection> Sections = new List<IMeasurementSection>();
		public readonly List<CellRecord> Cells = new List<CellRecord>();
		private IMeasurementDataProvider m_oProvider;

		/// <summary>
		/// Always reports not blocked and ignores any setting, so the caller never has to hold
		/// cells back for this output.
		/// </summary>
		public bool OutputBlocked { get { return false; } set { } }
		public bool Rowwise { get; set; }
		public bool IsMonochromator { get; set; }

		public IMeasurementDataProvider GetProvider() { return m_oProvider; }
		public void SetProvider(IMeasurementDataProvider provider) { m_oProvider = provider; }
		/// <summary>
		/// Unlike SetProvider, Init is also logged as a call.
		/// </summary>
		public void Init(IMeasurementDataProvider provider) { m_oProvider = provider; Calls.Add("Init"); }
		public void StartOutput() { Calls.Add("StartOutput"); }
		public void StopOutput() { Calls.Add("StopOutput"); }
		public void Close() { Calls.Add("Close"); }

		public int SectionStart(IMeasurementSection section)
		{
			Calls.Add("SectionStart");
			Sections.Add(section);
			return 0;
		}

		public int SectionEnd() { Calls.Add("SectionEnd"); return 0; }
		public int SectionCuvetteStart(IMeasurementSection section) { Calls.Add("SectionCuvetteStart"); return 0; }
		public int SectionCuvetteEnd() { Calls.Add("SectionCuvetteEnd"); return 0; }
		public int SectionCuvetteContinue() { return 0; }
		public int ActionStart(IMeasurementSection section) { return 0; }
		public int ActionEnd() { return 0; }
		/// <summary>
		/// The cycle number is part of the entry, e.g. "CycleStart 1".
		/// </summary>
		public int CycleStart(uint cyclenr) { Calls.Add("CycleStart " + cyclenr); return 0; }
		public int CycleTemperatureChanged(uint cyclenr, int nSubSection) { return 0; }
		public int CycleStartTimeChanged(uint cyclenr, int nSubSection) { return 0; }

		public int CellChanged(IMeasurementCell cell)
		{
			CellRecord oRecord = new CellRecord();
			oRecord.Name = cell.GetDataName();
			// Row and column are zero-based: row 1, column 2 gives "B3".
			oRecord.Well = GridPositionName.NumericsToAlphaNumericString(cell.GetRow(), cell.GetCol(), GridBasedTo.Zero);
			oRecord.Row = cell.GetRow();
			oRecord.Col = cell.GetCol();
			oRecord.Label = cell.GetLabelId();
			// The name comes from the latest section. It is null when no section has started yet
			// or the label id is past that section's label count.
			oRecord.LabelName = Sections.Count > 0 && oRecord.Label < Sections[Sections.Count - 1].GetNumberOfLabels()
				? Sections[Sections.Count - 1].GetLabelName(oRecord.Label) : null;
			oRecord.Cycle = cell.GetCycle();
			oRecord.Value = cell.GetMeanValue();
			// Validity is read at the cell's own current data index.
			oRecord.Valid = cell.IsValid(cell.GetDataIndex());
			Cells.Add(oRecord);
			return 0;
		}

		public int CellStartTimeChanged(uint row, uint col, DateTime oTime) { return 0; }
		public int WellTemperatureChanged(IMeasurementCell cell) { return 0; }
		public int Error(int errindex) { Calls.Add("Error"); return 0; }
		/// <summary>
		/// Logged with its text, as "Error " followed by the message.
		/// </summary>
		public void AddError(string sError) { Calls.Add("Error " + sError); }
		public int Warning(int warningindex) { return 0; }
		public void AddWarning(string sError) { }
		public int Info(int infoindex) { return 0; }
		public void AddInfo(string sError) { }
		public int SetGainValue(int nGain, int nLabel) { return 0; }
		public int GetQueueLength() { return 0; }
		public int SetGFactorValue(double fGFactor, int nLabel) { return 0; }
		public int SetZPositionValue(int nZPosition, int nLabel) { return 0; }
		public int SetMirrorValue(string sMirrorValue, int nLabel) { return 0; }
		public int ZOptimizationStart(int nLabel, string strWell) { return 0; }
		public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps) { return 0; }
		public int ZOptimizationScanEnd(int nLabel) { return 0; }
		public int SetBarcode(string sBarcode, string sFrom) { return 0; }
		public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection) { }
		public void GetOutputSettings(ref PlateSettings oPlateSettings) { }
	}
}
