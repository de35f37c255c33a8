/*
 * A shared fixture connects a simulated reader and runs two scripts on it: an endpoint and a
 * kinetic of 2 cycles. Each run writes through a MultipleOutput into a workbook, an XML file and a
 * text file, and the endpoint run also feeds a CompareOutput. During each run, the OD values the
 * message bus publishes are recorded by "well/cycle". The output tests read each file back and
 * check its cells or values against those recorded values. The other classes write XML section
 * headers under a German culture, map points through the reduced and view-mode mappers, and run
 * CompareOutput against changed copies and a late kinetic. The fixture's temporary folder holds
 * every file and is deleted on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Connect.Reader;
using Xunit;

namespace Garlario.At.XFluor.ExcelOutput.Tests
{
	/// <summary>
	/// What one run on the simulated Sunrise Mini left: the values the measurement server sent (well/cycle) and
	/// the files of the outputs.
	/// </summary>
	public class RunResult
	{
		/// <summary>
		/// Keys look like "B2/1"; the bus handler fills the dictionary, so writes are locked.
		/// </summary>
		public readonly Dictionary<string, double> Sent = new Dictionary<string, double>();
		public string Workbook;
		public string Xml;
		public string Text;
		public CompareOutput Compare;
	}

	/// <summary>
	/// Two short runs of A1:B3 at 405 nm, an endpoint and a kinetic of 2 cycles, each through ConnectReader into
	/// the outputs joined by a MultipleOutput as the program joins them (the endpoint also into a CompareOutput).
	/// </summary>
	public class RunFixture : IDisposable
	{
		/// <summary>
		/// Every fixture instance gets its own folder under the temp path.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "ExcelOutputTests_" + Guid.NewGuid().ToString("N"));
		public readonly RunResult Endpoint;
		public readonly RunResult Kinetic;
		/// <summary>
		/// A running counter for Item, so IDs stay distinct across every script this fixture
		/// builds, including those the compare tests request.
		/// </summary>
		private int m_nID;

		/// <summary>
		/// The Excel output whose workbook is saved when it closes (before the CompareOutput quits Excel).
		/// </summary>
		internal class SavedExcelOutput : ExcelOutput
		{
			private readonly string m_sFile;

			public SavedExcelOutput(string sFile)
			{
				m_sFile = sFile;
			}

			protected override void SpecificClose()
			{
				// The base close runs first, then the workbook is saved to the run's file.
				base.SpecificClose();
				excelapp.SaveWorkbook(m_sFile);
			}
		}

		public RunFixture()
		{
			Directory.CreateDirectory(Folder);
			ConnectReader oReader = new ConnectReader();
			// A failed connect throws before any run starts.
			if (!oReader.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect, null))
			{
				throw new InvalidOperationException("The simulated reader did not connect");
			}
			// The finally block disconnects the reader even when a run throws.
			try
			{
				// Both runs use the same connected reader, one after the other.
				Endpoint = Run(oReader, "endpoint", 0);
				Kinetic = Run(oReader, "kinetic", 2);
			}
			finally
			{
				oReader.Disconnect();
			}
		}

		public void Dispose()
		{
			// The folder is deleted recursively, together with the text files moved into it.
			Directory.Delete(Folder, true);
		}

		private RunResult Run(ConnectReader oReader, string sName, int nCycles)
		{
			RunResult oResult = new RunResult();
			oResult.Workbook = Path.Combine(Folder, sName + ".xls");
			oResult.Xml = Path.Combine(Folder, sName + ".xml");
			MultipleOutput oOutput = new MultipleOutput();
			oOutput.OutputList.Add(new SavedExcelOutput(oResult.Workbook));
			oOutput.OutputList.Add(new XmlOutput(oResult.Xml));
			oOutput.OutputList.Add(new TextfileOutput());
			// Only the endpoint run gets a CompareOutput; Compare stays null for the kinetic run.
			if (nCycles == 0)
			{
				oResult.Compare = new CompareOutput();
				oOutput.OutputList.Add(oResult.Compare);
			}

			MCS oBus = new MCS();
			// The log-on name is unique, so concurrent runs do not share a bus identity.
			oBus.LogOn("ExcelOutputTest_" + Guid.NewGuid());
			oBus.Subscribe("ReaderData", "", "", "", "", "", 0);
			oBus.MessageReceivedEvent += delegate(object sender, MessageReceivedEventArgs e)
			{
				// Only payloads beginning with "<WellData" are parsed; every other message is
				// ignored.
				if (e.MsgValue.TrimStart().StartsWith("<WellData"))
				{
					// a packet holds the wells of a plate column
					WellData oWell = WellData.ParseXml(e.MsgValue);
					object oOD;
					// Packets without the OD entry are skipped.
					if (oWell.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.OD", out oOD))
					{
						double[] dValues = (double[])oOD;
						lock (oResult.Sent)
						{
							for (int i = 0; i < dValues.Length; i++)
							{
								// Rows, columns and values are read by the same index; a later
								// packet for the same well and cycle overwrites the earlier value.
								oResult.Sent[GridPositionName.NumericsToAlphaNumericString((int)oWell.Rows[i], (int)oWell.Columns[i]) + "/" + Connect.Label.DetermineCycle(oWell.CycleInfo, false)] = dValues[i];
							}
						}
					}
				}
			};

			// The text-file filter below keeps files written from one second before the run.
			DateTime oStart = DateTime.Now.AddSeconds(-1);
			ManualResetEvent oStopped = new ManualResetEvent(false);
			List<Exception> oErrors = new List<Exception>();
			// Both handlers are registered before StartScript, so an early stop or exception is
			// not missed.
			oReader.SetScriptStoppedHandler(delegate(string s) { oStopped.Set(); });
			oReader.SetOutputExceptionListener(delegate(object sender, Exception e) { oErrors.Add(e); });
			oReader.StartScript(Script(nCycles), sName, new DeviceCapabilities(), null, oOutput);
			// The wait is 180000 ms, three minutes; a run that outlasts it throws
			// TimeoutException.
			if (!oStopped.WaitOne(180000))
			{
				throw new TimeoutException("The " + sName + " run did not end");
			}
			// The bus is closed after the run ends; output exceptions collected during the run are
			// then rethrown together.
			oBus.Dispose();
			if (oErrors.Count > 0)
			{
				throw new AggregateException(oErrors);
			}

			// the text file goes to the documents folder, named after the time it was written
			System.IO.FileInfo oText = new DirectoryInfo(Garlario.At.Win32.Folder.GetMyDocumentsFolder("", "")).GetFiles("*.txt")
				.Where(f => f.LastWriteTime >= oStart).OrderBy(f => f.LastWriteTime).Last();
			oResult.Text = Path.Combine(Folder, sName + ".txt");
			// The newest text file since oStart is moved into the folder; Last throws if none was
			// written.
			oText.MoveTo(oResult.Text);
			return oResult;
		}

		/// <summary>
		/// Each item gets the next ID before it is linked into the tree.
		/// </summary>
		private T Item<T>(T oItem) where T : Base
		{
			oItem.ID = ++m_nID;
			return oItem;
		}

		/// <summary>
		/// Plate, range A1:B3, an absorbance at 405 nm (inside a kinetic of nCycles cycles when nCycles &gt; 0).
		/// </summary>
		internal GarlarioFile Script(int nCycles)
		{
			// The tree is built from the inside out: label, reading, well, absorbance, then an
			// optional kinetic, range, plate, manual cycle and measurement.
			ReadingLabel oLabel = Item(new ReadingLabel());
			oLabel.Name = "OD405";
			oLabel.ScanType = ScanMode.None;
			oLabel.ExFilter = Item(new ReadingFilter());
			oLabel.ExFilter.Wavelength = "4050";
			oLabel.ExFilter.Bandwidth = "0";
			oLabel.ExFilter.Attenuation = "0";
			oLabel.ExFilter.Usage = "ABS";
			oLabel.Settings = new ReadingSettings();
			oLabel.Settings.Number = 1;
			oLabel.Timing = new ReadingTime();
			MeasurementReading oReading = Item(new MeasurementReading());
			oReading.BeamGridType = BeamGridType.Single;
			oReading.Actions.Add(oLabel);
			Well oWell = Item(new Well());
			oWell.Auto = true;
			oWell.Actions.Add(oReading);
			MeasurementAbsorbance oAbsorbance = Item(new MeasurementAbsorbance());
			oAbsorbance.Name = "ABS";
			oAbsorbance.Actions.Add(oWell);
			PlateRange oRange = Item(new PlateRange());
			oRange.Range = "A1~B3";
			// With nCycles above 0 the absorbance sits inside a kinetic that repeats it nCycles
			// times; with 0 it sits directly under the range.
			if (nCycles > 0)
			{
				MeasurementKinetic oKinetic = Item(new MeasurementKinetic());
				oKinetic.NrOfLoops = nCycles;
				oKinetic.Actions.Add(oAbsorbance);
				oRange.Actions.Add(oKinetic);
			}
			else
			{
				oRange.Actions.Add(oAbsorbance);
			}
			CyclePlate oPlate = Item(new CyclePlate());
			oPlate.PlateName = "Standard96ft";
			oPlate.Actions.Add(oRange);
			MeasurementManualCycle oCycle = Item(new MeasurementManualCycle());
			oCycle.Actions.Add(oPlate);
			GarlarioMeasurement oMeasurement = Item(new GarlarioMeasurement());
			oMeasurement.Actions.Add(oCycle);
			GarlarioFile oFile = new GarlarioFile();
			oFile.FileFormat = "Garlario.At.Measurement";
			oFile.FileVersion = "1.0";
			oFile.DocumentContent = oMeasurement;
			return oFile;
		}
	}

	public class OutputTests : IClassFixture<RunFixture>
	{
		/// <summary>
		/// The six wells of A1:B3, in the form the Sent keys use.
		/// </summary>
		private static readonly string[] s_sWells = { "A1", "A2", "A3", "B1", "B2", "B3" };
		private readonly RunFixture m_oRuns;

		public OutputTests(RunFixture oRuns)
		{
			m_oRuns = oRuns;
		}

		/// <summary>
		/// The cells of the workbook's first sheet, read back through the Excel wrapper.
		/// </summary>
		private static Dictionary<Point, object> ReadWorkbook(string sFile)
		{
			Dictionary<Point, object> oCells = new Dictionary<Point, object>();
			ExcelApplication oExcel = new ExcelApplication(false, true);
			Assert.True(oExcel.OpenWorkbook(sFile, false, false));
			// Only rows 1-150 and columns 1-20 are read; empty cells are left out. Point.X is the
			// column and Point.Y the row, both counted from 1.
			for (int nRow = 1; nRow <= 150; nRow++)
			{
				for (int nCol = 1; nCol <= 20; nCol++)
				{
					object oValue = oExcel.GetPosition(nCol, nRow);
					if (oValue != null)
					{
						oCells[new Point(nCol, nRow)] = oValue;
					}
				}
			}
			oExcel.CloseWorkbook();
			oExcel.CloseOnDispose = true;
			// CloseOnDispose is set before Dispose, so disposing also closes the application.
			oExcel.Dispose();
			return oCells;
		}

		/// <summary>
		/// The cells of a tab-separated text file.
		/// </summary>
		private static Dictionary<Point, object> ReadText(string sFile)
		{
			// The same 1-based column/row layout as ReadWorkbook; empty fields are left out, and
			// values stay strings.
			Dictionary<Point, object> oCells = new Dictionary<Point, object>();
			string[] sLines = File.ReadAllLines(sFile);
			for (int nRow = 0; nRow < sLines.Length; nRow++)
			{
				string[] sFields = sLines[nRow].Split('\t');
				for (int nCol = 0; nCol < sFields.Length; nCol++)
				{
					if (sFields[nCol] != "")
					{
						oCells[new Point(nCol + 1, nRow + 1)] = sFields[nCol];
					}
				}
			}
			return oCells;
		}

		/// <summary>
		/// The position of the table cell in the row whose first cell reads one label and the column whose header
		/// (the nearest row above holding it) reads the other (the table may be turned).
		/// </summary>
		private static Point Find(Dictionary<Point, object> oCells, string sLabel1, string sLabel2)
		{
			// Label1 is first tried as the row label and label2 as the column header, then the
			// other way round. Find(cells, "B", "2") finds a row starting with "B" and the "2"
			// header above it.
			Point? oCell = FindByRowAndColumnLabel(oCells, sLabel1, sLabel2) ?? FindByRowAndColumnLabel(oCells, sLabel2, sLabel1);
			if (oCell == null)
			{
				throw new KeyNotFoundException("No cell at " + sLabel1 + " / " + sLabel2);
			}
			return oCell.Value;
		}

		private static Point? FindByRowAndColumnLabel(Dictionary<Point, object> oCells, string sRowLabel, string sColLabel)
		{
			// Every cell in column 1 reading the row label is tried; above it, the first row
			// holding the column label gives the column, and the first match found is returned.
			foreach (Point oRowCell in oCells.Keys.Where(p => p.X == 1 && Convert.ToString(oCells[p]) == sRowLabel))
			{
				for (int nRow = oRowCell.Y - 1; nRow > 0; nRow--)
				{
					foreach (Point oHeader in oCells.Keys.Where(p => p.Y == nRow && Convert.ToString(oCells[p]) == sColLabel))
					{
						return new Point(oHeader.X, oRowCell.Y);
					}
				}
			}
			return null;
		}

		private static double Number(object oValue)
		{
			// Workbook cells arrive as doubles; text cells are parsed in the current culture, the
			// culture the text file is read in.
			return oValue is double ? (double)oValue : double.Parse((string)oValue, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The values of the XML result file by well/cycle.
		/// </summary>
		private static Dictionary<string, double> ReadXml(string sFile)
		{
			Dictionary<string, double> oValues = new Dictionary<string, double>();
			XmlDocument oDoc = new XmlDocument();
			oDoc.Load(sFile);
			foreach (XmlElement oSingle in oDoc.SelectNodes("/MeasurementResultData/Section/Data/Well/Single"))
			{
				XmlElement oWell = (XmlElement)oSingle.ParentNode;
				// Cycle comes from the Data parent of the Well, so the keys match the Sent format
				// "well/cycle".
				oValues[oWell.GetAttribute("Pos") + "/" + ((XmlElement)oWell.ParentNode).GetAttribute("Cycle")] = double.Parse(oSingle.InnerText, CultureInfo.InvariantCulture);
			}
			return oValues;
		}

		[Fact]
		public void Endpoint_TheWorkbookHoldsTheWellValuesInTheMatrix()
		{
			Dictionary<Point, object> oCells = ReadWorkbook(m_oRuns.Endpoint.Workbook);
			foreach (string sWell in s_sWells)
			{
				// The endpoint table has row letters down the side and column numbers across the
				// top; the values must match exactly.
				Assert.Equal(m_oRuns.Endpoint.Sent[sWell + "/1"], oCells[Find(oCells, sWell.Substring(0, 1), sWell.Substring(1))]);
			}
		}

		[Fact]
		public void Kinetic_TheWorkbookHoldsTheWellValuesOfEachCycleInTheList()
		{
			Dictionary<Point, object> oCells = ReadWorkbook(m_oRuns.Kinetic.Workbook);
			foreach (string sCycle in new[] { "1", "2" })
			{
				foreach (string sWell in s_sWells)
				{
					// In the kinetic list the cycle and the well are the two labels; Find accepts
					// either orientation.
					Assert.Equal(m_oRuns.Kinetic.Sent[sWell + "/" + sCycle], oCells[Find(oCells, sCycle, sWell)]);
				}
			}
		}

		[Fact]
		public void Xml_ValidatesAgainstItsSchemaAndHoldsTheValues()
		{
			foreach (RunResult oRun in new[] { m_oRuns.Endpoint, m_oRuns.Kinetic })
			{
				XmlReaderData oData = new XmlReaderData();
				oData.Load(oRun.Xml);
				Assert.True(oData.Validate(), oData.GetValidationResult());
				Dictionary<string, double> oValues = ReadXml(oRun.Xml);
				// 6 wells × 1 cycle for the endpoint, 6 × 2 for the kinetic.
				Assert.Equal(oRun == m_oRuns.Endpoint ? 6 : 12, oValues.Count);
				foreach (KeyValuePair<string, double> oValue in oValues)
				{
					// Values are compared to 4 decimal places.
					Assert.Equal(oRun.Sent[oValue.Key], oValue.Value, 4);
				}
			}
		}

		[Fact]
		public void Textfile_HoldsTheValuesTabSeparated()
		{
			Dictionary<Point, object> oCells = ReadText(m_oRuns.Kinetic.Text);
			foreach (string sCycle in new[] { "1", "2" })
			{
				foreach (string sWell in s_sWells)
				{
					// Text values are compared to 9 decimal places after parsing.
					Assert.Equal(m_oRuns.Kinetic.Sent[sWell + "/" + sCycle], Number(oCells[Find(oCells, sCycle, sWell)]), 9);
				}
			}
		}

		[Fact]
		public void Compare_ReportsAChangedValueAsDifferent()
		{
			RunResult oRun = m_oRuns.Endpoint;
			string sResult = Path.Combine(m_oRuns.Folder, "compare.txt");
			Assert.True(oRun.Compare.Compare(oRun.Workbook, "Sheet1", oRun.Xml, sResult));
			// An unchanged workbook compares true and writes an empty result file.
			Assert.Empty(File.ReadAllLines(sResult));

			// B2 changed in a copy of the workbook
			Point oB2 = Find(ReadWorkbook(oRun.Workbook), "B", "2");
			string sChanged = Path.Combine(m_oRuns.Folder, "changed.xls");
			ExcelApplication oExcel = new ExcelApplication(false, true);
			oExcel.OpenWorkbook(oRun.Workbook, false, false);
			// Only B2 is raised by 1.0 in the copy; the original workbook is left unchanged.
			oExcel.SetPosition(oB2.X, oB2.Y, oRun.Sent["B2/1"] + 1.0);
			oExcel.SaveWorkbook(sChanged);
			oExcel.CloseWorkbook();

			Assert.False(oRun.Compare.Compare(sChanged, "Sheet1", oRun.Xml, sResult));
			string sCell = "";
			ExcelApplication.ConvertToStringPosition(oB2.X, oB2.Y, ref sCell);
			string[] sLines = File.ReadAllLines(sResult);
			// Exactly one difference line, starting with B2's cell address and a tab and naming
			// B2's XML well.
			Assert.Single(sLines);
			Assert.StartsWith(sCell + "\t", sLines[0]);
			Assert.Contains("@Pos='B2'", sLines[0]);
		}
	}

	/// <summary>
	/// The section header of the XML result file, written through XmlReaderData as XmlOutput writes it.
	/// </summary>
	public class XmlSectionHeaderTests
	{
		[Fact]
		public void Xml_WritesEachSectionsErrorsUnderErrorsAndTheGFactorInvariant()
		{
			CultureInfo oCulture = Thread.CurrentThread.CurrentCulture;
			// In de-DE the decimal separator is a comma, so "1.25" below shows the G-factor is
			// written invariantly.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				XmlReaderData oData = new XmlReaderData();
				oData.WriteHeader("", "Plate1");
				// Two sections, each with one warning, one error and a G-factor parameter of 1.25.
				for (int nSection = 0; nSection < 2; nSection++)
				{
					oData.WriteSectionHeaderParameter("Warnings", 0, "", "Warning" + nSection, "", "");
					oData.WriteSectionHeaderParameter("Errors", 0, "", "Error" + nSection, "", "");
					oData.WriteSectionHeaderParameter("Parameters", 0, "GFactor", "G-Factor", "", "");
					oData.UpdateGFactor(0, 1.25);
					oData.EndSection();
				}

				XmlDocument oDoc = new XmlDocument();
				oDoc.LoadXml(oData.ToXmlString());
				XmlNodeList oSections = oDoc.SelectNodes("/MeasurementResultData/Section");
				// Each section must keep its own warning and error; nothing may leak into the
				// other section.
				Assert.Equal(2, oSections.Count);
				for (int nSection = 0; nSection < 2; nSection++)
				{
					XmlNodeList oWarnings = oSections[nSection].SelectNodes("Warnings/Parameter");
					XmlNodeList oErrors = oSections[nSection].SelectNodes("Errors/Parameter");
					Assert.Single(oWarnings);
					Assert.Equal("Warning" + nSection, ((XmlElement)oWarnings[0]).GetAttribute("Name"));
					Assert.Single(oErrors);
					Assert.Equal("Error" + nSection, ((XmlElement)oErrors[0]).GetAttribute("Name"));
					Assert.Equal("1.25", ((XmlElement)oSections[nSection].SelectSingleNode("Parameters/Parameter")).GetAttribute("Value"));
				}
			}
			finally
			{
				// The thread culture is restored even when an assertion fails.
				Thread.CurrentThread.CurrentCulture = oCulture;
			}
		}
	}

	/// <summary>
	/// Where the mappers put single points of a section A1:B3 (rows A-B, columns 1-3) of a 96-well plate.
	/// </summary>
	public class MapperTests
	{
		private static ExcelPoint Point(ExcelPoint.ContentTypes eType, int nRow, int nCol, int nCycle)
		{
			ExcelPoint oPoint = new ExcelPoint();
			oPoint.ContentType = eType;
			oPoint.Row = nRow;
			oPoint.Col = nCol;
			oPoint.Cycle = nCycle;
			return oPoint;
		}

		[Theory]
		[InlineData("(0,0)-(2,1)")]
		[InlineData("(2,1)-(0,0)")]
		public void ReducedMapper_KeepsTheWellsOfARangeWrittenInEitherCornerOrder(string sRange)
		{
			// The pair (0,0)-(2,1) is read as (column, row) from zero: columns 0-2 and rows 0-1,
			// which is A1:B3. Row 1, column 2 is inside the range; row 2, column 0 is not.
			ExcelDataReducedMapper oMapper = new ExcelDataReducedMapper(sRange, 8, 12, false);
			ExcelPoint oReduced = oMapper.ToReducedPoint(Point(ExcelPoint.ContentTypes.MeanData, 1, 2, 1));
			Assert.NotNull(oReduced);
			Assert.Equal(1, oReduced.Row);
			Assert.Equal(2, oReduced.Col);
			Assert.Null(oMapper.ToReducedPoint(Point(ExcelPoint.ContentTypes.MeanData, 2, 0, 1)));
		}

		/// <summary>
		/// A well kinetic list of A1:B3 that shows the cycles 3 to 5.
		/// </summary>
		private static ExcelViewModeMapper WellKineticMapper(MeasurementSectionSettings.Modes eMode, MeasurementSectionSettings.DisplayTimes eTime)
		{
			Connect.MeasurementSectionImpl oSection = new Connect.MeasurementSectionImpl(null, null, null, false, true);
			oSection.ResultSettings.Mode = eMode;
			oSection.ResultSettings.Kinetic = MeasurementSectionSettings.Kinetics.WellKinetic;
			oSection.ResultSettings.DisplayTime = eTime;
			oSection.ResultSettings.DisplayCycle = MeasurementSectionSettings.DisplayCycles.FromTo;
			oSection.ResultSettings.FromCycle = 3;
			oSection.ResultSettings.ToCycle = 5;
			// The view mapper is built over the same reduced range of A1:B3.
			return ExcelViewModeMapper.CreateViewModeMapper(oSection, new ExcelDataReducedMapper("(0,0)-(2,1)", 8, 12, false), null, false);
		}

		[Theory]
		[InlineData(MeasurementSectionSettings.Modes.Single)]
		[InlineData(MeasurementSectionSettings.Modes.Multilabel)]
		public void WellKineticList_LeavesOutTheCyclesOutsideTheShownRange(MeasurementSectionSettings.Modes eMode)
		{
			ExcelViewModeMapper oMapper = WellKineticMapper(eMode, MeasurementSectionSettings.DisplayTimes.TimePerCycle);
			// With cycles 3 to 5 shown, the first data column's header reads "3".
			Assert.Equal("3", oMapper.GetColHeader(1));
			Assert.Equal(2, oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MeanData, 1, 2, 3)).Col);
			Assert.Equal(2, oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.CycleTime, 0, 0, 3)).Col);
			// Cycles 1 and 6 fall outside 3..5 and map to null.
			Assert.Null(oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MeanData, 1, 2, 1)));
			Assert.Null(oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.CycleTime, 0, 0, 6)));

			oMapper = WellKineticMapper(eMode, MeasurementSectionSettings.DisplayTimes.TimePerWell);
			// With time per well, MeanTime points follow the same cycle filter: cycle 3 is kept
			// and cycle 2 is not.
			Assert.Equal(2, oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MeanTime, 1, 2, 3)).Col);
			Assert.Null(oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MeanTime, 1, 2, 2)));
		}
	}

	/// <summary>
	/// The multiple-reads view of a multilabel kinetic of A1:B3 showing the cycles 3 to 5, where the first label has
	/// one read per well and the second four.
	/// </summary>
	public class MultilabelKineticMRWMapperTests
	{
		private static ExcelPoint Point(ExcelPoint.ContentTypes eType, int nCycle)
		{
			ExcelPoint oPoint = new ExcelPoint();
			oPoint.ContentType = eType;
			oPoint.Row = 1;
			oPoint.Col = 2;
			oPoint.Cycle = nCycle;
			return oPoint;
		}

		[Fact]
		public void OneReadLabel_PutsTheShownCyclesUnderTheirHeadersAndLeavesOutTheOthers()
		{
			Connect.MeasurementSectionImpl oSection = new Connect.MeasurementSectionImpl(null, null, null, false, true);
			oSection.ResultSettings.Mode = MeasurementSectionSettings.Modes.Multilabel;
			oSection.ResultSettings.Kinetic = MeasurementSectionSettings.Kinetics.Kinetic;
			oSection.ResultSettings.View = MeasurementSectionSettings.Views.MultipleReadsPerWell;
			oSection.ResultSettings.DisplayCycle = MeasurementSectionSettings.DisplayCycles.FromTo;
			oSection.ResultSettings.FromCycle = 3;
			oSection.ResultSettings.ToCycle = 5;
			foreach (int nPoints in new int[] { 1, 4 })
			{
				Connect.Label oLabel = new Connect.Label(0);
				// The first label has one read per well, the second four.
				oLabel.MultipleReadsPerWellPoints = nPoints;
				oSection.LabelList.Add(oLabel);
			}
			// the label count that parsing the readings keeps
			typeof(Connect.MeasurementSectionImpl).GetField("m_nLabels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(oSection, 2u);
			ExcelViewModeMapper oMapper = ExcelViewModeMapper.CreateViewModeMapper(oSection, new ExcelDataReducedMapper("(0,0)-(2,1)", 8, 12, false), null, false);

			// Three columns for label 0: one for each of cycles 3, 4 and 5.
			Assert.Equal(3, oMapper.GetColCount(0));
			Assert.Equal("3", oMapper.GetColHeader(0, 0));
			// The column of the header point is where the first shown cycle starts.
			int nFirstCol = oMapper.ToVirtualPoint(new ExcelPoint { ContentType = ExcelPoint.ContentTypes.ColHeader }).Col;
			Assert.Equal(nFirstCol, oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MultipleReadsPerWell, 3)).Col);
			// Cycle 5 is the third shown cycle, two columns after the first.
			Assert.Equal(nFirstCol + 2, oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.CycleTemp, 5)).Col);
			// Cycles 2 and 6 lie outside 3..5 and map to null.
			Assert.Null(oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MultipleReadsPerWell, 2)));
			Assert.Null(oMapper.ToVirtualPoint(Point(ExcelPoint.ContentTypes.MultipleReadsPerWell, 6)));
		}
	}

	/// <summary>
	/// CompareOutput checking the workbook of a run against its XML result, as the program's output "Compare" does.
	/// </summary>
	public class CompareOutputTests : IClassFixture<RunFixture>
	{
		private readonly RunFixture m_oRuns;

		public CompareOutputTests(RunFixture oRuns)
		{
			m_oRuns = oRuns;
		}

		[Fact]
		public void Compare_MatchesAKineticWhoseLateCycleInsertedAWarningRow()
		{
			// the fixture's kinetic of 2 cycles on the whole plate, with an interval the first cycle overruns: the
			// warning of the second cycle is inserted into the section header above the table
			GarlarioFile oScript = m_oRuns.Script(2);
			// The path runs from the measurement to the manual cycle, the plate and then the
			// range, following the order Script builds them in.
			PlateRange oRange = (PlateRange)((CyclePlate)((MeasurementManualCycle)((GarlarioMeasurement)oScript.DocumentContent).Actions[0]).Actions[0]).Actions[0];
			// The whole plate is measured here, not only A1:B3.
			oRange.Range = "A1~H12";
			((MeasurementKinetic)oRange.Actions[0]).TimeSpan = new TimeSpan(1);
			((MeasurementKinetic)oRange.Actions[0]).MaxDeviation = TimeSpan.FromHours(1);
			string sWorkbook = Path.Combine(m_oRuns.Folder, "late.xls");
			string sXml = Path.Combine(m_oRuns.Folder, "late.xml");
			CompareOutput oCompare = new CompareOutput();
			MultipleOutput oOutput = new MultipleOutput();
			oOutput.OutputList.Add(new RunFixture.SavedExcelOutput(sWorkbook));
			oOutput.OutputList.Add(new XmlOutput(sXml));
			oOutput.OutputList.Add(oCompare);

			ConnectReader oReader = new ConnectReader();
			Assert.True(oReader.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect, null));
			ManualResetEvent oStopped = new ManualResetEvent(false);
			oReader.SetScriptStoppedHandler(delegate(string s) { oStopped.Set(); });
			oReader.StartScript(oScript, "late", new DeviceCapabilities(), null, oOutput);
			// Three minutes at most for the run to stop.
			Assert.True(oStopped.WaitOne(180000));
			oReader.Disconnect();

			string sResult = Path.Combine(m_oRuns.Folder, "late.txt");
			// On failure, the result file's lines become the assertion message.
			Assert.True(oCompare.Compare(sWorkbook, "Sheet1", sXml, sResult), string.Join(Environment.NewLine, File.ReadAllLines(sResult)));
		}

		[Fact]
		public void Compare_MatchesTheSameNegativeValueInWorkbookAndXml()
		{
			// the value of B2 (and of the wells that read the same) set to -0.5 in copies of both files
			RunResult oRun = m_oRuns.Endpoint;
			string sWorkbook = Path.Combine(m_oRuns.Folder, "negative.xls");
			string sXml = Path.Combine(m_oRuns.Folder, "negative.xml");
			XmlDocument oDoc = new XmlDocument();
			oDoc.Load(oRun.Xml);
			// B2's XML text is used to find every well that reads the same value.
			string sB2 = oDoc.SelectSingleNode("//Well[@Pos='B2']/Single").InnerText;
			foreach (XmlNode oSingle in oDoc.SelectNodes("//Well/Single"))
			{
				if (oSingle.InnerText == sB2)
				{
					oSingle.InnerText = "-0.5";
				}
			}
			oDoc.Save(sXml);
			ExcelApplication oExcel = new ExcelApplication(false, true);
			oExcel.OpenWorkbook(oRun.Workbook, false, false);
			for (int nRow = 1; nRow <= 150; nRow++)
			{
				for (int nCol = 1; nCol <= 20; nCol++)
				{
					// Only workbook cells equal to B2's sent value, as a boxed double, are
					// changed.
					if (oRun.Sent["B2/1"].Equals(oExcel.GetPosition(nCol, nRow)))
					{
						oExcel.SetPosition(nCol, nRow, -0.5);
					}
				}
			}
			oExcel.SaveWorkbook(sWorkbook);
			oExcel.CloseWorkbook();

			string sResult = Path.Combine(m_oRuns.Folder, "negative.txt");
			// Both copies now read -0.5 in the same wells, so the comparison must report a match.
			Assert.True(oRun.Compare.Compare(sWorkbook, "Sheet1", sXml, sResult), string.Join(Environment.NewLine, File.ReadAllLines(sResult)));
		}
	}
}
