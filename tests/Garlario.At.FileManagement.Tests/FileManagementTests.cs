/*
 * Tests file handling and settings. The plate list is read from the shipped definitions, and a
 * damaged plate file yields null. AppSettings writes values of several types to an ini file and
 * reads them back typed, and it accepts a loosely formed or missing ini file.
 * ConcentrationParameters and ApplicationConfig XML is read and written back unchanged. A
 * reading's labels are loaded from both its label list and its actions. Reader filter slots keep
 * their order through a FileHandling save and load.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using Garlario.At.Common;
using Garlario.At.Common.Xml;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Garlario.At.Settings;
using Xunit;

namespace Garlario.At.FileManagement.Tests
{
	public class FileManagementTests
	{
		/// <summary>
		/// Each call returns a fresh unique name in the temp folder, and each test deletes its own
		/// file in a finally block.
		/// </summary>
		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), "fm-test-" + Guid.NewGuid() + extension);
		}

		[Fact]
		public void PlateList_OffersTheShippedPlate_AndSkipsADamagedFile()
		{
			FileHandling oFileHandling = new FileHandling();

			// Single also checks that the list holds exactly one plate with this file name.
			PlateListItem oPlate = oFileHandling.PlateDecriptionList().Single(p => p.FilenameWithoutExtension == "Standard96ft");

			// The size is rows times columns, 8 × 12 = 96.
			Assert.Equal(96, oPlate.Size);
			Assert.Equal(12, oPlate.PlateSizeCols);
			Assert.Equal(8, oPlate.PlateSizeRows);
			Assert.InRange(oPlate.PlateHeight, 1, 15500);
			Assert.True(oPlate.PlateListItemValue.RectWell.Width > 0);
			Assert.Equal(PlateWellTopShape.round, oPlate.PlateListItemValue.Topshape);
			Assert.Equal(Path.Combine(oFileHandling.PlateDefinitionFolder, "Standard96ft.pdfx"), oPlate.FullPath);

			string sDamaged = TempFile(".pdfx");
			File.WriteAllText(sDamaged, "<GarlarioFile><DocumentContent>");
			try
			{
				// GetPlateDescription gives null for a damaged file. FileHandling.Load throws an
				// XmlException for such files instead.
				Assert.Null(oFileHandling.GetPlateDescription(sDamaged));
			}
			finally
			{
				File.Delete(sDamaged);
			}
		}

		[Fact]
		public void AppSettings_SavedAndLoaded_GiveBackTheTypedValues()
		{
			AppSettings oSettings = new AppSettings();
			oSettings.SetVal("General", "DefaultPlate", "Standard96ft");
			oSettings.SetVal("General", "TestMode", true);
			oSettings.SetVal("General", "NrOfFavoritePlates", 7);
			oSettings.SetVal("NanoQuant", "CVlimit", 12.5);
			// The list holds text with quotes and angle brackets, so the ini format must store and
			// restore such characters intact.
			oSettings.SetVal("General", "MRUFiles", new ArrayList { "a.xml", "<x a=\"1\" />" });
			ResultPresentationSettings oResult = new ResultPresentationSettings();
			oResult.GeneralDestination = ResultPresentationSettings.ResultDestination.PreviousWorksheet;
			oResult.KinRangeTo = 9;
			// ResultPresentationSettings writes into the same AppSettings object, so its values
			// are saved to the same file.
			oResult.SaveSettings(oSettings);
			string sFile = TempFile(".ini");
			try
			{
				oSettings.Save(sFile);
				AppSettings oLoaded = new AppSettings();
				oLoaded.Load(sFile);

				// Each cast assumes the value comes back in the type it was stored with. A string
				// where an int was stored would make the cast throw.
				Assert.Equal("Standard96ft", (string) oLoaded.GetVal("General", "DefaultPlate", ""));
				Assert.True((bool) oLoaded.GetVal("General", "TestMode", false));
				Assert.Equal(7, (int) oLoaded.GetVal("General", "NrOfFavoritePlates", 4));
				Assert.Equal(12.5, (double) oLoaded.GetVal("NanoQuant", "CVlimit", 10.0));
				Assert.Equal(new ArrayList { "a.xml", "<x a=\"1\" />" }, (ArrayList) oLoaded.GetVal("General", "MRUFiles", new ArrayList()));
				// A missing key returns the given default. The two-argument overload returns null
				// when the key is missing.
				Assert.Equal(4, (int) oLoaded.GetVal("General", "Missing", 4));
				Assert.Null(oLoaded.GetVal("Connection", "Instrument.0"));
				ResultPresentationSettings oResultLoaded = new ResultPresentationSettings();
				oResultLoaded.LoadSettings(oLoaded);
				Assert.Equal(ResultPresentationSettings.ResultDestination.PreviousWorksheet, oResultLoaded.GeneralDestination);
				Assert.Equal(9, oResultLoaded.KinRangeTo);
			}
			finally
			{
				File.Delete(sFile);
			}
		}

		[Fact]
		public void AppSettings_ReadsAnIniFile_AndToleratesAMissingOne()
		{
			string sFile = TempFile(".ini");
			// The file mixes a ';' comment, sections, spaces around '=', a value containing ':'
			// and a line with no '='. Loading is expected to skip what it cannot parse.
			File.WriteAllText(sFile, "; customization\n[Customization]\nApplicationName = Reader Control\nProductName_1=A:B\n[General]\nTabOrientation=2\nbroken line\n");
			try
			{
				AppSettings oSettings = new AppSettings();
				oSettings.Load(sFile);
				// Loading a file that does not exist does not throw and keeps the values already
				// loaded.
				oSettings.Load(sFile + ".missing");

				Assert.Equal("Reader Control", oSettings.GetVal("Customization", "ApplicationName", ""));
				Assert.Equal("A:B", oSettings.GetVal("Customization", "ProductName_1", ""));
				// The stored text "2" comes back as an int here, and the default 3 is not used.
				Assert.Equal(2, (int) oSettings.GetVal("General", "TabOrientation", 3));
				Assert.Equal("", oSettings.GetVal("Customization", "ProductName_2", ""));
			}
			finally
			{
				File.Delete(sFile);
			}
		}

		[Fact]
		public void ConcentrationParameters_StoredText_IsReadAndWrittenBackUnchanged()
		{
			string sMarker = "<ConcentrationParameters type=\"MarkerTypeAny\" name=\"Cy3\" xmlns=\"garlario.at.schema.documents\"><ExtinctionCoefficient wavelength=\"5500\" absorbance=\"150000\" /><ExtinctionCoefficient wavelength=\"2600\" absorbance=\"0.08\" /><ExtinctionCoefficient wavelength=\"2800\" absorbance=\"0.05\" /><ExtinctionCoefficient wavelength=\"3100\" absorbance=\"1\" /></ConcentrationParameters>";
			string sSample = "<ConcentrationParameters type=\"SampleType\" name=\"dsDNA\" xmlns=\"garlario.at.schema.documents\"><ExtinctionCoefficient wavelength=\"2600\" absorbance=\"50\" /><ExtinctionCoefficient wavelength=\"2800\" absorbance=\"1\" /><ExtinctionCoefficient wavelength=\"3400\" absorbance=\"1\" /></ConcentrationParameters>";
			XmlDocument oXml = new XmlDocument();
			oXml.LoadXml(sMarker);
			ConcentrationParameters oMarker = new ConcentrationParameters(oXml.FirstChild);
			oXml.LoadXml(sSample);
			ConcentrationParameters oSample = new ConcentrationParameters(oXml.FirstChild);

			// The indexer picks a coefficient by NqValue. For the marker, Dye1 is the entry with
			// wavelength 5500, and for the sample, AbsRef is the one with 3400.
			Assert.Equal(5500, oMarker[NqValue.Dye1].Wavelength);
			Assert.Equal(3400, oSample[NqValue.AbsRef].Wavelength);
			Document oDoc = new Document();
			oDoc.AddXmlNode(oMarker.GetXmlNode(oDoc));
			// The spacing before "/>" is normalized on both sides. Apart from that, namespace,
			// attribute order and entry order must match the input exactly.
			Assert.Equal(sMarker.Replace(" />", "/>"), oDoc.XmlDocumentAsString().Replace(" />", "/>"));

			ApplicationConfig oConfig = new ApplicationConfig();
			oConfig.Type = NqType.labeling;
			oConfig.Configs = new NqConfig[] { oSample, oMarker };
			oDoc = new Document();
			oDoc.AddXmlNode(oConfig.GetXmlNode(oDoc));
			oXml.LoadXml(oDoc.XmlDocumentAsString());
			ApplicationConfig oLoaded = new ApplicationConfig(oXml.FirstChild);

			Assert.Equal(NqType.labeling, oLoaded.Type);
			// The loaded configs are new objects, so this array comparison passes only if NqConfig
			// compares by value. The order sample, marker must also be kept.
			Assert.Equal(new NqConfig[] { oSample, oMarker }, oLoaded.Configs);
			// Configs[1] is the marker, and Abs1 reads its 0.08 absorbance as a float.
			Assert.Equal(0.08f, oLoaded.Configs[1][NqValue.Abs1].Absorbtion);
		}

		[Fact]
		public void ReadingLabels_AreTheLabelsOfActions_AndLoadOnce()
		{
			MeasurementReading oReading = new MeasurementReading();
			oReading.ID = 2;
			ReadingLabel oLabel = new ReadingLabel();
			oLabel.ID = 3;
			oLabel.Name = "Label1";
			oLabel.ExFilter = new ReadingFilter();
			oLabel.ExFilter.Wavelength = "4050";
			// Before saving, the label sits in ReadingLabels and a clone sits in Actions. After
			// loading, each list holds two labels, all with wavelength 4050.
			oReading.ReadingLabels.Add(oLabel);
			oReading.Actions.Add(oLabel.Clone());
			GarlarioFile oFile = new GarlarioFile();
			oFile.DocumentContent = oReading;

			GarlarioFile oLoaded = (GarlarioFile) FileHandling.LoadXml(FileHandling.SaveXml(oFile));

			ReadingLabel[] arrLabels = ((MeasurementReading) oLoaded.DocumentContent).ReadingLabels.ToArray();
			Assert.Equal(2, arrLabels.Length);
			Assert.Equal(2, ((MeasurementReading) oLoaded.DocumentContent).Actions.Count);
			Assert.All(arrLabels, l => Assert.Equal("4050", l.ExFilter.Wavelength));
			// The two loaded labels must not share one filter object.
			Assert.NotSame(arrLabels[0].ExFilter, arrLabels[1].ExFilter);
		}

		[Fact]
		public void ReaderDefinition_FilterSlots_KeepTheirOrderThroughXml()
		{
			MeasurementAbsorbanceDef oAbsorbance = new MeasurementAbsorbanceDef();
			// Each slot list is a '|' string with four entries, placeholders 0 and EMPTY included.
			// The positions must stay aligned across wavelength, usage and bandwidth.
			oAbsorbance.FilterDef.WavelengthRange.Add("EX", "4050|4500|0|6200");
			oAbsorbance.FilterDef.WavelengthUsage.Add("EX", "ABS|ABS|EMPTY|ABS");
			oAbsorbance.FilterDef.BandwidthRange.Add("EX", "0|0|0|0");
			oAbsorbance.TimeDef.Ranges.Add("READDELAY", "0~10000:1000");
			GarlarioReaderDefinition oDefinition = new GarlarioReaderDefinition();
			oDefinition.MeasurementAbsorbanceDefCol = new MeasurementDefCollection();
			oDefinition.MeasurementAbsorbanceDefCol.DefCollection.Add("ABS.FIXED", oAbsorbance);
			// A null definition is stored and must come back as null under its key.
			oDefinition.MeasurementAbsorbanceDefCol.DefCollection.Add("ABS.SCAN", null);
			GarlarioFile oFile = new GarlarioFile();
			oFile.DocumentContent = oDefinition;

			GarlarioReaderDefinition oLoaded = (GarlarioReaderDefinition) ((GarlarioFile) FileHandling.LoadXml(FileHandling.SaveXml(oFile))).DocumentContent;

			Assert.Null(oLoaded.MeasurementAbsorbanceDefCol.DefCollection["ABS.SCAN"]);
			ReadingFilterDef oFilter = ((MeasurementAbsorbanceDef) oLoaded.MeasurementAbsorbanceDefCol.DefCollection["ABS.FIXED"]).FilterDef;
			// The wavelength list comes back in slot order with the 0 placeholder in place, just
			// as a '|' NumRange keeps its order.
			Assert.Equal(new[] { 4050, 4500, 0, 6200 }, oFilter.GetWavelengthRange("EX").ToArray());
			Assert.Equal(new[] { "ABS", "ABS", "EMPTY", "ABS" }, oFilter.GetWavelengthUsage("EX").ToArray());
			Assert.Equal(4, oFilter.GetBandwidthRange("EX").ToArray().Length);
			// No attenuation was added, so its range is empty.
			Assert.Empty(oFilter.GetAttenuation("EX").ToArray());
		}
	}
}
