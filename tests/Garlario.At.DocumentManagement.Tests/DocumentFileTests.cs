/*
 * Builds measurement document trees in code, gives every node a distinct ID, saves and reloads
 * them, and checks that the reloaded tree serializes to the same XML. It also checks that selected
 * nodes keep their types, values and ID lookup. Separate tests load the shipped plate definition
 * and expect damaged files to raise an XmlException or a subclass of it.
 */
using System;
using System.IO;
using System.Xml;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Xunit;

namespace Garlario.At.DocumentManagement.Tests
{
	public class DocumentFileTests
	{
		/// <summary>
		/// The counter shared by every Item call is never reset, so IDs keep rising across calls
		/// and tests. Within one tree each node built through Item still gets a distinct ID.
		/// </summary>
		private static int s_nId;

		private static T Item<T>(T item) where T : Base
		{
			item.ID = ++s_nId;
			return item;
		}

		/// <summary>
		/// Builds an absorbance measurement, then a well with Auto set, then a reading with two
		/// labels, one per wavelength in argument order. Each wavelength is stored as text, so 6200
		/// becomes "6200".
		/// </summary>
		private static MeasurementAbsorbance Absorbance(int wavelength, int referenceWavelength)
		{
			MeasurementAbsorbance oAbsorbance = Item(new MeasurementAbsorbance());
			oAbsorbance.Name = "ABS";
			Well oWell = Item(new Well());
			oWell.Auto = true;
			MeasurementReading oReading = Item(new MeasurementReading());
			foreach (int nWavelength in new int[] { wavelength, referenceWavelength })
			{
				ReadingLabel oLabel = Item(new ReadingLabel());
				oLabel.Name = "Label" + nWavelength;
				oLabel.ScanType = ScanMode.None;
				oLabel.ExFilter = Item(new ReadingFilter());
				oLabel.ExFilter.Wavelength = nWavelength.ToString();
				oLabel.ExFilter.Usage = "ABS";
				oLabel.Timing = Item(new ReadingTime());
				oLabel.Timing.ReadDelay = 100;
				oLabel.Settings = Item(new ReadingSettings());
				oLabel.Settings.Number = 5;
				oReading.Actions.Add(oLabel);
			}
			oWell.Actions.Add(oReading);
			oAbsorbance.Actions.Add(oWell);
			return oAbsorbance;
		}

		/// <summary>
		/// A script with every step the Sunrise Mini offers, as its stripes build it.
		/// </summary>
		private static GarlarioFile SunriseMiniScript()
		{
			CyclePlate oPlate = Item(new CyclePlate());
			oPlate.PlateName = "Standard96ft";
			PlateRange oRange = Item(new PlateRange());
			oRange.Range = "A1~H12";
			// The range actions end up in this order: absorbance 0, shaking 1, move 2, kinetic 3,
			// comment 4, request 5, wait 6, incubation 7. The loaded-tree assertions index by
			// these positions.
			oRange.Actions.Add(Absorbance(4050, 6200));

			Shaking oShaking = Item(new Shaking());
			oShaking.Mode = ShakingMode.LINEAR;
			oShaking.Time = TimeSpan.FromSeconds(10);
			oShaking.Amplitude = 2;
			oRange.Actions.Add(oShaking);

			Movements oMove = Item(new Movements());
			oMove.Command = "PLATE.OUT";
			oRange.Actions.Add(oMove);

			MeasurementKinetic oKinetic = Item(new MeasurementKinetic());
			oKinetic.NrOfLoops = 5;
			oKinetic.TimeSpan = TimeSpan.FromMinutes(1);
			Condition oCondition = Item(new Condition());
			// The condition names the kinetic step by its ID, so it must be built after Item has
			// assigned that ID. If the kinetic got ID 40, the expression would read
			// CYCLE.CURRENT.40==3.
			oCondition.Expression = "CYCLE.CURRENT." + oKinetic.ID + "==3";
			oCondition.Actions.Add(Absorbance(4500, 6200));
			oKinetic.Actions.Add(Absorbance(4050, 6200));
			oKinetic.Actions.Add(oCondition);
			oRange.Actions.Add(oKinetic);

			CustomAction oComment = Item(new CustomAction());
			oComment.Description = "a comment";
			oRange.Actions.Add(oComment);

			CustomAction oRequest = Item(new CustomAction());
			oRequest.Description = "Add the reagent";
			oRequest.Data = Item(new CustomData());
			oRange.Actions.Add(oRequest);

			WaitTime oWait = Item(new WaitTime());
			oWait.TimeSpan = new TimeSpan(0, 2, 30);
			oRange.Actions.Add(oWait);

			Incubation oIncubation = Item(new Incubation());
			oIncubation.TimeSpan = TimeSpan.FromMinutes(10);
			oIncubation.MinTimeSpan = TimeSpan.FromMinutes(9);
			Shaking oIncubationShaking = Item(new Shaking());
			oIncubationShaking.Mode = ShakingMode.ROTATIONAL;
			oIncubationShaking.Time = TimeSpan.FromSeconds(5);
			oIncubation.Actions.Add(oIncubationShaking);
			// A WaitTime with only its default values, so the round trip also covers unset fields.
			oIncubation.Actions.Add(Item(new WaitTime()));
			oRange.Actions.Add(oIncubation);

			oPlate.Actions.Add(oRange);
			MeasurementManualCycle oCycle = Item(new MeasurementManualCycle());
			oCycle.Actions.Add(oPlate);
			// The root measurement gets its ID set directly rather than through Item.
			GarlarioMeasurement oMeasurement = new GarlarioMeasurement();
			oMeasurement.ID = 1;
			oMeasurement.Actions.Add(oCycle);

			GarlarioFile oFile = new GarlarioFile();
			oFile.FileFormat = "Garlario.At.Measurement";
			oFile.FileVersion = "1.0";
			oFile.GarlarioFileInfo = new FileInfo();
			oFile.GarlarioFileInfo.InfoCreatedAt = new DateTime(2024, 1, 31, 10, 0, 0);
			oFile.DocumentContent = oMeasurement;
			return oFile;
		}

		[Fact]
		public void SunriseMiniScript_SurvivesSaveAndLoad()
		{
			GarlarioFile oFile = SunriseMiniScript();
			string sPath = Path.Combine(Path.GetTempPath(), "dm-roundtrip-" + Guid.NewGuid() + ".xml");
			try
			{
				FileHandling.Save(oFile, sPath);
				GarlarioFile oLoaded = FileHandling.Load(sPath);

				// Serializing both the original and the reloaded file and comparing the text
				// checks the whole tree at once, without comparing field by field.
				Assert.Equal(FileHandling.SaveXml(oFile), FileHandling.SaveXml(oLoaded));

				// The path goes from the document content through the manual cycle and the plate
				// cycle to the plate range.
				PlateRange oRange = (PlateRange) ((CyclePlate) ((MeasurementManualCycle) ((GarlarioMeasurement) oLoaded.DocumentContent).Actions[0]).Actions[0]).Actions[0];
				Assert.Equal(typeof(MeasurementKinetic), oRange.Actions[3].GetType());
				// The shaking was created as ROTATIONAL, but after loading it is expected to read
				// as Orbital.
				Assert.Equal(ShakingMode.Orbital, ((Shaking) ((Incubation) oRange.Actions[7]).Actions[0]).Mode);
				MeasurementReading oReading = (MeasurementReading) ((Well) ((MeasurementAbsorbance) oRange.Actions[0]).Actions[0]).Actions[0];
				ReadingLabel oReference = (ReadingLabel) oReading.Actions[1];
				Assert.Equal("6200", oReference.ExFilter.Wavelength);
				// GetObjectById must return the very instance that sits in the loaded tree.
				Assert.Same(oReference, oLoaded.GetObjectById(oReference.ID));
			}
			finally
			{
				File.Delete(sPath);
			}
		}

		[Fact]
		public void StandardPlateDefinition_LoadsWithItsWells()
		{
			// The plate file is taken from the folder the FileHandling instance reports, so the
			// shipped Standard96ft.pdfx must be present there.
			string sPath = Path.Combine(new FileHandling().PlateDefinitionFolder, "Standard96ft.pdfx");

			GarlarioPlateDefinition oPlate = FileHandling.LoadPlateDefinition(sPath);

			Assert.Equal(8, oPlate.RectangleBaseDimensions.NROfRows);
			Assert.Equal(12, oPlate.RectangleBaseDimensions.NROfColumns);
			// Only an upper bound is checked for the height, and the well sizes only need to be
			// positive.
			Assert.True(oPlate.RectangleBaseDimensions.Height <= 15500);
			Assert.Equal(PlateWellTopShape.round, oPlate.WellBaseDimensions.TopShape);
			Assert.True(oPlate.WellBaseDimensions.X > 0 && oPlate.WellBaseDimensions.Y > 0);
		}

		/// <summary>
		/// The three inputs are truncated XML, a non-numeric row count, and a misspelled element
		/// name. Each must surface as an XmlException or a subclass of it.
		/// </summary>
		[Theory]
		[InlineData("<GarlarioFile FileVersion=\"1.0\"><DocumentContent><GarlarioPlateDefinition Name=\"x\">")]
		[InlineData("<GarlarioFile><DocumentContent><GarlarioPlateDefinition><RectangleBaseDimensions><DefinitionRectanglePlateBaseDimensions NROfRows=\"eight\" /></RectangleBaseDimensions></GarlarioPlateDefinition></DocumentContent></GarlarioFile>")]
		[InlineData("<GarlarioFile><DocumentContent><GarlarioPlateDefinitio /></DocumentContent></GarlarioFile>")]
		public void DamagedFile_IsReported(string content)
		{
			string sPath = Path.Combine(Path.GetTempPath(), "dm-damaged-" + Guid.NewGuid() + ".pdfx");
			File.WriteAllText(sPath, content);
			try
			{
				Assert.ThrowsAny<XmlException>(() => FileHandling.Load(sPath));
			}
			finally
			{
				File.Delete(sPath);
			}
		}
	}
}
