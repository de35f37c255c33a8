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
			Queue oQueue = Queue.Synchronized(new Queue());
			QueueProcessor oProcessor = new QueueProcessor(oQueue, oRun);
			List<string> oSeen = new List<string>();
			ManualResetEvent oLast = new ManualResetEvent(false);
			bool bBusy = true;
			oProcessor.WellDataArrivedDelegate = delegate(WellData oWell, DataTypeMeaning eMeaning)
			{
				oSeen.Add(oWell.WellIdentifier);
				if (oWell.WellIdentifier == "A2" && bBusy)
				{
					bBusy = false;      // the output is busy once: the well must come again, before A3
					return false;
				}
				if (oWell.WellIdentifier == "A3")
				{
					oLast.Set();
				}
				return true;
			};

			oQueue.Enqueue(WellXml(Guid.NewGuid(), "H12"));     // another run's well
			foreach (string sWell in new[] { "A1", "A2", "A3" })
			{
				oQueue.Enqueue(WellXml(oRun, sWell));
			}
			oProcessor.StartListenThread();
			Assert.True(oLast.WaitOne(10000));
			oProcessor.StopListenThread();

			Assert.Equal(new[] { "A1", "A2", "A2", "A3" }, oSeen);
		}

		[Fact]
		public void Cell_ReportsLabelCycleAndWhyAWellHasNoValidValue()
		{
			WellData oWell = new WellData(Guid.NewGuid());
			oWell.WellIdentifier = "B3";
			oWell.Row = 1;
			oWell.Col = 2;
			oWell.MeasurementNumber = 2;                 // second label of the section
			oWell.CycleInfo = "7=3:5";                   // cycle 3 of 5
			MeasurementCellImpl oCell = new MeasurementCellImpl();
			oCell.WellData = oWell;

			Assert.Equal(1, oCell.GetLabelId());
			Assert.Equal(3u, oCell.GetCycle());
			Assert.Equal(0, oCell.GetDataLength());      // no value measured
			Assert.True(oCell.IsValid(0));               // no validation given counts as valid

			oWell.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", 1234.5);
			oWell.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", "INVALID");
			Assert.False(oCell.IsValid(0));
			Assert.Equal("INVALID", oCell.InvalidTag(0));

			oWell.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", new[] { "VALID|SIGNAL OVER" });
			Assert.Equal("SIGNAL OVER", oCell.InvalidTag(0));
			Assert.Equal(1234.5, oCell.GetMeanValue());
		}

		private static T Item<T>(T oItem, int nID) where T : Base
		{
			oItem.ID = nID;
			return oItem;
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

			MeasurementTree oTree = new MeasurementTree(oMeasurement);

			List<MeasurementTree.TreeItem> oPre = oTree.DeterminePreActionsForID(5, false);
			Assert.Equal(new object[] { oCycle, oPlate, oRange, oShaking }, oPre.Select(i => i.Data).ToArray());
			Assert.Equal(3, oPre[3].Level);
			Assert.Empty(oTree.DeterminePreActionsForID(5, false));

			// an action reported by the server comes with its items, also when reported before
			List<MeasurementTree.TreeItem> oActions = oTree.DetermineActionsForID(5, true);
			Assert.Equal(4, oActions.Count);
			Assert.True(oActions[0].HasMoreLabels);
			Assert.Equal(new object[] { oShaking }, oTree.DetermineActionsForID(4, true).Select(i => i.Data).ToArray());

			// at the end only what was never reported
			Assert.Equal(new object[] { oWait }, oTree.DetermineUnprocessedActions().Select(i => i.Data).ToArray());
		}
	}
}
