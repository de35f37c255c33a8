/*
 * Tests the parts the result output rests on directly, with no reader connected. The queue tests
 * put WellData and ActivityNotification XML on a synchronized Queue and start a QueueProcessor's
 * listen thread. They record what its delegates receive, where a well delegate returning false
 * stands for an output that can't take the well yet. Other tests check what a MeasurementCellImpl
 * reports from a WellData, the labels and parameters of a MeasurementSectionImpl, and which items
 * a MeasurementTree hands out before, with and after a measurement action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Connect;
using Xunit;

namespace Garlario.At.XFluor.Tests
{
	/// <summary>
	/// Rules the result output rests on: the queue of result messages, what a cell reports of its
	/// well, which script items are reported with an action.
	/// </summary>
	public class ResultRulesTests
	{
		/// <summary>
		/// Only the run and the well name are set, which is all the queue tests look at.
		/// </summary>
		private static string WellXml(Guid oRun, string sWell)
		{
			WellData oWell = new WellData(oRun);
			oWell.WellIdentifier = sWell;
			return oWell.GetXml();
		}

		[Fact]
		public void Queue_KeepsTheOrderOfWells_AlsoWhenTheOutputCannotTakeOneYet()
		{
			Guid oRun = Guid.NewGuid();
			// The queue is shared with the processor's listen thread.
			Queue oQueue = Queue.Synchronized(new Queue());
			// The processor is tied to one run, and the tests check how it treats wells of other
			// runs.
			QueueProcessor oProcessor = new QueueProcessor(oQueue, oRun);
			List<string> oSeen = new List<string>();
			ManualResetEvent oLast = new ManualResetEvent(false);
			bool bBusy = true;
			oProcessor.WellDataArrivedDelegate = delegate(WellData oWell, DataTypeMeaning eMeaning)
			{
				oSeen.Add(oWell.WellIdentifier);
				if (oWell.WellIdentifier == "A2" && bBusy)
				{
					// A2 is refused only the first time.
					bBusy = false;      // the output is busy once: the well must come again, before A3
					return false;
				}
				if (oWell.WellIdentifier == "A3")
				{
					oLast.Set();
				}
				return true;
			};

			// H12 belongs to a different run and never reaches the delegate, as the expected list
			// shows.
			oQueue.Enqueue(WellXml(Guid.NewGuid(), "H12"));     // another run's well
			foreach (string sWell in new[] { "A1", "A2", "A3" })
			{
				oQueue.Enqueue(WellXml(oRun, sWell));
			}
			oProcessor.StartListenThread();
			Assert.True(oLast.WaitOne(10000));
			oProcessor.StopListenThread();

			// A2 appears twice and still comes before A3: a refused well is offered again before
			// the next one.
			Assert.Equal(new[] { "A1", "A2", "A2", "A3" }, oSeen);
		}

		[Fact]
		public void Queue_GoesOnWithOtherMessages_WhileTheOutputCannotTakeAWellYet()
		{
			Guid oRun = Guid.NewGuid();
			Queue oQueue = Queue.Synchronized(new Queue());
			QueueProcessor oProcessor = new QueueProcessor(oQueue, oRun);
			List<string> oSeen = new List<string>();
			ManualResetEvent oTaken = new ManualResetEvent(false);
			bool bBusy = true;
			oProcessor.ActivityDelegate = delegate(ActivityNotification oActivity)
			{
				oSeen.Add(oActivity.GetFirstKey());
				// Frees the output only once the progress message has been handled, so A1 can get
				// through only if the processor moved on past it.
				bBusy = false;          // the output is free again after the progress message
			};
			oProcessor.WellDataArrivedDelegate = delegate(WellData oWell, DataTypeMeaning eMeaning)
			{
				if (bBusy)
				{
					return false;
				}
				oSeen.Add(oWell.WellIdentifier);
				oTaken.Set();
				return true;
			};

			ActivityNotification oProgress = new ActivityNotification(oRun);
			oProgress.ActivityDictionary.Add("Percent_Completed", 50);
			// The well is queued before the progress message.
			oQueue.Enqueue(WellXml(oRun, "A1"));
			oQueue.Enqueue(oProgress.GetXml());
			oProcessor.StartListenThread();
			try
			{
				Assert.True(oTaken.WaitOne(10000));
			}
			finally
			{
				// Set in finally so the listen thread is not left retrying A1 when the wait times
				// out.
				bBusy = false;
				oProcessor.StopListenThread();
			}

			// The progress message is seen first although it was queued second, so the processor
			// handled it while A1 was waiting.
			Assert.Equal(new[] { "Percent_Completed", "A1" }, oSeen);
		}

		[Fact]
		public void Queue_GoesOnWithTheNextWells_AfterTheOutputFailedOnOne()
		{
			Guid oRun = Guid.NewGuid();
			Queue oQueue = Queue.Synchronized(new Queue());
			QueueProcessor oProcessor = new QueueProcessor(oQueue, oRun);
			List<string> oSeen = new List<string>();
			List<Exception> oErrors = new List<Exception>();
			ManualResetEvent oLast = new ManualResetEvent(false);
			// Exceptions thrown by the well delegate reach this listener.
			oProcessor.AddExceptionListener(delegate(object oSender, Exception e) { oErrors.Add(e); });
			oProcessor.WellDataArrivedDelegate = delegate(WellData oWell, DataTypeMeaning eMeaning)
			{
				oSeen.Add(oWell.WellIdentifier);
				if (oWell.WellIdentifier == "A1")
				{
					// The delegate throws on A1 to stand in for an output failing on one well.
					throw new InvalidOperationException("output failed");
				}
				oLast.Set();
				return true;
			};

			oQueue.Enqueue(WellXml(oRun, "A1"));
			oQueue.Enqueue(WellXml(oRun, "A2"));
			oProcessor.StartListenThread();
			bool bLast = oLast.WaitOne(10000);
			oProcessor.StopListenThread();

			Assert.True(bLast);
			// A2 still arrives after A1 threw, and the exception for A1 is reported exactly once.
			Assert.Equal(new[] { "A1", "A2" }, oSeen);
			Assert.Equal("output failed", Assert.Single(oErrors).Message);
		}

		[Fact]
		public void Cell_ReportsLabelCycleAndWhyAWellHasNoValidValue()
		{
			WellData oWell = new WellData(Guid.NewGuid());
			oWell.WellIdentifier = "B3";
			oWell.Row = 1;
			oWell.Col = 2;
			// MeasurementNumber is one-based, and the cell's label id is zero-based: 2 gives label
			// id 1.
			oWell.MeasurementNumber = 2;                 // second label of the section
			// "7=3:5" gives cycle 3.
			oWell.CycleInfo = "7=3:5";                   // cycle 3 of 5
			MeasurementCellImpl oCell = new MeasurementCellImpl();
			oCell.WellData = oWell;

			Assert.Equal(1, oCell.GetLabelId());
			Assert.Equal(3u, oCell.GetCycle());
			Assert.Equal(0, oCell.GetDataLength());      // no value measured
			// Without a validation entry, the cell counts as valid even though it holds no value.
			Assert.True(oCell.IsValid(0));               // no validation given counts as valid

			oWell.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", 1234.5);
			oWell.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", "INVALID");
			Assert.False(oCell.IsValid(0));
			// Without details, the invalid tag is the validation text itself.
			Assert.Equal("INVALID", oCell.InvalidTag(0));

			// With details, the tag is the text after "|", so "VALID|SIGNAL OVER" gives "SIGNAL
			// OVER".
			oWell.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", new[] { "VALID|SIGNAL OVER" });
			Assert.Equal("SIGNAL OVER", oCell.InvalidTag(0));
			Assert.Equal(1234.5, oCell.GetMeanValue());
		}

		/// <summary>
		/// Sets the ID given, so items can be found again by known IDs.
		/// </summary>
		private static T Item<T>(T oItem, int nID) where T : Base
		{
			oItem.ID = nID;
			return oItem;
		}

		/// <summary>
		/// The reading gets nID, its label nID + 1 and the label's filter nID + 2. Callers space
		/// their nID values apart so the IDs don't overlap.
		/// </summary>
		private static MeasurementReading LumiReading(int nID, string sLabel, int nReadDelay, int nIntegrationTime)
		{
			ReadingLabel oLabel = Item(new ReadingLabel(), nID + 1);
			oLabel.Name = sLabel;
			oLabel.EmFilter = Item(new ReadingFilter(), nID + 2);
			oLabel.Timing = new ReadingTime();
			oLabel.Timing.ReadDelay = nReadDelay;
			// The test below expects integration time 1000000 to be listed as 1000 and read delay
			// 2000 as a settle time of 2.
			oLabel.Timing.IntegrationTime = nIntegrationTime;
			MeasurementReading oReading = Item(new MeasurementReading(), nID);
			oReading.Actions.Add(oLabel);
			return oReading;
		}

		[Fact]
		public void Section_OfAWellWithAReadingAndAnInjectionReading_HasTheLabelOfEachReading()
		{
			Well oWell = Item(new Well(), 3);
			oWell.Actions.Add(LumiReading(10, "Lum", 2000, 1000000));
			InjectionReading oInjection = Item(new InjectionReading(), 20);
			oInjection.Actions.Add(LumiReading(30, "Lum after injection", 2000, 500000));
			oWell.Actions.Add(oInjection);
			MeasurementLuminescence oLumi = Item(new MeasurementLuminescence(), 2);
			oLumi.Actions.Add(oWell);
			PlateRange oRange = Item(new PlateRange(), 1);
			oRange.Range = "A1~H12";
			oRange.Actions.Add(oLumi);
			CyclePlate oPlate = Item(new CyclePlate(), 5);
			oPlate.Actions.Add(oRange);
			MeasurementManualCycle oCycle = Item(new MeasurementManualCycle(), 6);
			oCycle.Actions.Add(oPlate);
			GarlarioMeasurement oMeasurement = Item(new GarlarioMeasurement(), 7);
			oMeasurement.Actions.Add(oCycle);
			GarlarioFile oFile = new GarlarioFile();
			oFile.DocumentContent = oMeasurement;
			GarlarioReaderDefinition oDefinitions = new GarlarioReaderDefinition();
			oDefinitions.MeasurementLuminescenceDefCol = new MeasurementDefCollection();
			// The only luminescence definition available is "LUM.FIXED".
			oDefinitions.MeasurementLuminescenceDefCol.DefCollection.Add("LUM.FIXED", new MeasurementLuminescenceDef());

			MeasurementSectionImpl oSection = new MeasurementSectionImpl(null, oFile, oDefinitions, false, false);
			MeasurementData oData = new MeasurementData(Guid.NewGuid());
			// ID 2 is the same ID as the luminescence action in the script.
			oData.ID = 2;
			oSection.MeasurementData = oData;

			// the second reading of the well is reported as label 2
			oSection.CurrentLabelNr = 1;
			Assert.Equal("Lum after injection", oSection.CurrentLabel.Name);
			// One plain reading plus one injection reading give two labels.
			Assert.Equal(2, oSection.LabelCounterUpperLimit);

			// each reading lists its integration time once and its settle time
			string[] sParams = ((MeasurementParams)oSection.MeasurementParamList).ParamList.Cast<MeasurementParam>()
				.Select(p => p.Name + "=" + p.Value).Where(s => s.Contains("TIME") || s.StartsWith("Settle")).ToArray();
			Assert.Equal(new[] { "Lum: INTEGRATION TIME=1000", "Settle time before well=2",
				"Lum after injection: INTEGRATION TIME=500", "Settle time before well=2" }, sParams);
		}

		[Fact]
		public void Tree_ReportsTheActionsBeforeAMeasurementOnce()
		{
			Shaking oShaking = Item(new Shaking(), 4);
			MeasurementAbsorbance oAbsorbance = Item(new MeasurementAbsorbance(), 5);
			Well oWell = Item(new Well(), 6);
			MeasurementReading oReading = Item(new MeasurementReading(), 7);
			oReading.Actions.Add(Item(new ReadingLabel(), 8));
			oWell.Actions.Add(oReading);
			oAbsorbance.Actions.Add(oWell);
			WaitTime oWait = Item(new WaitTime(), 9);
			PlateRange oRange = Item(new PlateRange(), 3);
			oRange.Actions.Add(oShaking);
			oRange.Actions.Add(oAbsorbance);
			oRange.Actions.Add(oWait);
			CyclePlate oPlate = Item(new CyclePlate(), 2);
			oPlate.Actions.Add(oRange);
			MeasurementManualCycle oCycle = Item(new MeasurementManualCycle(), 1);
			oCycle.Actions.Add(oPlate);
			GarlarioMeasurement oMeasurement = new GarlarioMeasurement();
			oMeasurement.Actions.Add(oCycle);

			// The top measurement keeps its default ID, and every other item has a distinct ID.
			MeasurementTree oTree = new MeasurementTree(oMeasurement);

			// ID 5 is the absorbance. Its pre-actions are the items above it and the shaking
			// before it in the range, in tree order.
			List<MeasurementTree.TreeItem> oPre = oTree.DeterminePreActionsForID(5, false);
			Assert.Equal(new object[] { oCycle, oPlate, oRange, oShaking }, oPre.Select(i => i.Data).ToArray());
			Assert.Equal(3, oPre[3].Level);
			// Asked again for ID 5, nothing is returned: pre-actions are handed out only once.
			Assert.Empty(oTree.DeterminePreActionsForID(5, false));

			// an action reported by the server comes with its items, also when reported before
			List<MeasurementTree.TreeItem> oActions = oTree.DetermineActionsForID(5, true);
			// ID 5 has four items under and including it: the absorbance, well, reading and label.
			Assert.Equal(4, oActions.Count);
			Assert.True(oActions[0].HasMoreLabels);
			// With true, the shaking is returned again even though it came earlier as a
			// pre-action.
			Assert.Equal(new object[] { oShaking }, oTree.DetermineActionsForID(4, true).Select(i => i.Data).ToArray());

			// at the end only what was never reported
			Assert.Equal(new object[] { oWait }, oTree.DetermineUnprocessedActions().Select(i => i.Data).ToArray());
		}
	}
}
