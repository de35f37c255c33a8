using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Xunit;

namespace Garlario.At.Common.Tests
{
	public class ResultsTests
	{
		[Fact]
		public void WellDataXmlRoundTrip()
		{
			Guid guid = Guid.NewGuid();
			WellData well = new WellData(guid);
			well.WellIdentifiers = new[] { "B3" };
			well.Rows = new uint[] { 1 };
			well.Columns = new uint[] { 2 };
			well.CycleInfo = "2";
			well.LabelId = 1;
			well.MeasurementNumber = 5;
			well.DataName = "Label1";
			well.DataDictionary.Add(WellData.m_sTagVALUE, new[] { 1234, -5 });
			well.DataDictionary.Add(WellData.m_sTagVALIDATION, new[] { "", "Err" });

			WellData back = WellData.ParseXml(well.GetXml());

			Assert.Equal(guid, back.Guid);
			Assert.Equal(new[] { "B3" }, back.WellIdentifiers);
			Assert.Equal(new uint[] { 1 }, back.Rows);
			Assert.Equal(new uint[] { 2 }, back.Columns);
			Assert.Equal("2", back.CycleInfo);
			Assert.Equal(1, back.LabelId);
			Assert.Equal(5u, back.MeasurementNumber);
			Assert.Equal("Label1", back.DataName);
			Assert.Equal(new[] { 1234, -5 }, back.DataArray);
			Assert.Equal(new[] { "", "Err" }, back.ValidationArray);
			// The sequence number is written too, so a parsed well keeps it.
			Assert.Equal(well.SequenceNumber, back.SequenceNumber);
		}

		[Fact]
		public void MeasurementDataXmlRoundTrip()
		{
			Guid guid = Guid.NewGuid();
			MeasurementData data = new MeasurementData(guid);
			data.Label = "Label1";
			data.Number = 3;
			data.Cycles = 2;
			data.Unit = "OD";
			data.Temperature = 250;
			DateTime start = data.StartTime;

			MeasurementData back = MeasurementData.ParseXml(data.GetXml());

			Assert.Equal(guid, back.Guid);
			Assert.Equal("Label1", back.Label);
			Assert.Equal(3u, back.Number);
			Assert.Equal(2, back.Cycles);
			Assert.Equal("OD", back.Unit);
			Assert.Equal(250, back.Temperature);
			// The times are compared in whole UTC seconds, so finer ticks and the local offset do
			// not count.
			Assert.Equal(start.ToUniversalTime().Ticks / TimeSpan.TicksPerSecond, back.StartTime.ToUniversalTime().Ticks / TimeSpan.TicksPerSecond);
		}

		[Fact]
		public void MessageSentThroughMcsReachesSubscriberInOrder()
		{
			MCS receiver = new MCS();
			Assert.True(receiver.LogOn("Receiver_" + Guid.NewGuid()));
			Assert.True(receiver.Subscribe("ReaderData", "", "", "", "", "", 0));
			List<string> received = new List<string>();
			receiver.MessageReceivedEvent += (sender, e) => received.Add(e.MsgType + ":" + e.MsgValue);

			MCS sender1 = new MCS();
			Assert.True(sender1.LogOn("Sender_" + Guid.NewGuid()));
			List<MCS.AckResult> acks = new List<MCS.AckResult>();
			sender1.AcknowledgeEvent += (sender, e) => acks.Add(e.AckResult);

			// An empty target reaches every subscriber of the type, and a named target reaches
			// only that client. OtherType is not subscribed and Nobody is not the receiver, so
			// three of the five messages arrive.
			sender1.SendMessage("", "ReaderData", "<first/>", "", "", 0, 2);
			sender1.PostMessage("", "OtherType", "<ignored/>", "", "", false, 0, 2);
			sender1.PostMessage("", "ReaderData", "<second/>", "", "", true, 0, 2);
			sender1.PostMessage(receiver.LogOnName, "ReaderData", "<third/>", "", "", false, 0, 2);
			sender1.PostMessage("Nobody", "ReaderData", "<not for us/>", "", "", false, 0, 2);

			// Nothing waits here, so the messages must have arrived by the time the calls return.
			Assert.Equal(new[] { "ReaderData:<first/>", "ReaderData:<second/>", "ReaderData:<third/>" }, received);
			// Exactly one acknowledgement comes back for the five messages, and it is OK.
			Assert.Equal(MCS.AckResult.OK, Assert.Single(acks));
			sender1.Dispose();
			receiver.Dispose();
		}

		[Fact]
		public void ParsedMeasurementDataKeepsWarningsAndErrorsAndCanBeWrittenAgain()
		{
			MeasurementData data = new MeasurementData(Guid.NewGuid());
			data.Warnings.Add("Plate too warm");
			data.Warnings.Add("Lid open");
			data.Errors.Add("Lamp failure");

			MeasurementData back = MeasurementData.ParseXml(data.GetXml());

			Assert.Equal(new object[] { "Plate too warm", "Lid open" }, back.Warnings.ToArray());
			Assert.Equal(new object[] { "Lamp failure" }, back.Errors.ToArray());
			// A clone that is written and parsed again still carries the Guid and the warnings.
			MeasurementData again = MeasurementData.ParseXml(((MeasurementData)back.Clone()).GetXml());
			Assert.Equal(data.Guid, again.Guid);
			Assert.Equal(new object[] { "Plate too warm", "Lid open" }, again.Warnings.ToArray());
		}

		[Fact]
		public void ParamsWithoutWhitespaceBetweenThemAreAllRead()
		{
			// The elements touch with no whitespace between them, and every one must still be
			// read.
			MeasurementParams back = MeasurementParams.ParseXml(
				"<MeasParam Name=\"Wavelength\" Value=\"405\" Unit=\"nm\" Key=\"\" />" +
				"<MeasParam Name=\"Flashes\" Value=\"25\" Unit=\"\" Key=\"\" />" +
				"<MeasParam Name=\"Settle time\" Value=\"0\" Unit=\"ms\" Key=\"\" />");

			Assert.Equal(3, back.ParamList.Count);
			Assert.Equal("Flashes", back[1].Name);
			Assert.Equal("ms", back[2].Unit);
		}

		[Fact]
		public void ResultWithDataRightAfterLabwareIsReadWholeAndWrittenOnce()
		{
			MeasurementResults results = new MeasurementResults(Guid.NewGuid());
			results.PlateName = "Plate1";
			results.Device = "SU/1";
			results.MeasurementData.Label = "Label1";
			// Removing the whitespace after </Labware> puts the next element right behind it; the
			// parser must not swallow that element.
			string compact = System.Text.RegularExpressions.Regex.Replace(results.GetXml(), "</Labware>\\s+", "</Labware>");

			MeasurementResults back = MeasurementResults.ParseXml(compact);

			Assert.Equal("Plate1", back.PlateName);
			Assert.Equal("SU/1", back.Device);
			Assert.Equal("Label1", back.MeasurementData.Label);
			string xml = back.GetXml();
			// Writing again gives the same text, so a second GetXml adds nothing.
			Assert.Equal(xml, back.GetXml());
			Assert.Equal("Label1", MeasurementResults.ParseXml(xml).MeasurementData.Label);
		}

		[Fact]
		public void WellWithoutIdentifierIsWritten()
		{
			WellData well = new WellData(Guid.NewGuid());
			// No WellIdentifiers are set, yet the well is still written and read back.
			well.DataDictionary.Add(WellData.m_sTagVALUE, new[] { 7 });

			WellData back = WellData.ParseXml(well.GetXml());

			Assert.Equal(new[] { 7 }, back.DataArray);
		}

		[Fact]
		public void MeasurementDataWrittenTwiceGivesOneElement()
		{
			MeasurementData data = new MeasurementData(Guid.NewGuid());
			data.Warnings.Add("Lid open");

			string xml = data.GetXml();

			// A second GetXml gives the same text, and the warning is written only once.
			Assert.Equal(xml, data.GetXml());
			Assert.Single(MeasurementData.ParseXml(data.GetXml()).Warnings);
		}

		[Fact]
		public void MeasurementDataWithTemperatureRightAfterParamsIsReadWhole()
		{
			MeasurementData data = new MeasurementData(Guid.NewGuid());
			data.MeasParams.AddParam(new MeasurementParam("Wavelength"));
			data.Temperature = 250;
			// Temperature placed directly after </MeasParams> must still be read.
			string compact = System.Text.RegularExpressions.Regex.Replace(data.GetXml(), "</MeasParams>\\s+", "</MeasParams>");

			MeasurementData back = MeasurementData.ParseXml(compact);

			Assert.Equal("Wavelength", back.MeasParams[0].Name);
			Assert.Equal(250, back.Temperature);
		}
	}
}
