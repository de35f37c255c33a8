using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Garlario.At.Instrument.Common;
using Garlario.At.Settings;
using Garlario.At.XFluor;
using Garlario.At.XFluor.Core;
using Xunit;

namespace Garlario.At.XFluor.Start.Tests
{
	/// <summary>
	/// The start's path through its own classes (needs an X display, e.g. xvfb-run, for the simulator).
	/// </summary>
	public class StartTests
	{
		/// <summary>
		/// The window connects to the simulated Sunrise Mini, a script of plate + range + absorbance +
		/// shaking is built from the toolbox, saved, opened again and run; the results reach the
		/// workbook, XML and text outputs.
		/// </summary>
		[Fact]
		public void ScriptBuiltInTheWindowIsSavedOpenedAndRun()
		{
			XFluorSettings.LoadSettings(new AppSettings(), new AppSettings());
			XFluorSettings.DefaultPlate = "Standard96ft";
			XFluorSettings.OutputDest = XFluorSettings.OutputDestination.Excel | XFluorSettings.OutputDestination.Xml | XFluorSettings.OutputDestination.TextFile | XFluorSettings.OutputDestination.Compare;
			string strFolder = Path.Combine(Path.GetTempPath(), "xfluor-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strFolder);
			string strScript = Path.Combine(strFolder, "Plate" + ScriptFile.Extension);

			string strText = null;
			try
			{
				AppSettings objAppl = new AppSettings();
				using (MainForm objForm = new MainForm(objAppl, new AppSettings()))
				{
					IntPtr hWnd = objForm.Handle;
					Assert.True(objForm.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect), objForm.Messages);

					List<StripeData> lstToolbox = objForm.ToolboxEntries;
					foreach (string strKey in new[] { "idPlate", "idPlateRange", "idAbsorbanceSingle", "idShaking" })
					{
						objForm.Pane.AddStripe(lstToolbox.First(d => d.StripeKey == strKey));
					}
					// the shaking step (added inside the range) goes up to the plate level
					objForm.Pane.ChangeIndent(objForm.Pane.SelectedData, -1);
					string strLayout = Layout(objForm.Pane.List);
					Assert.Equal("idPlate:0 idPlateRange:1 idAbsorbanceSingle:2 idShaking:1", strLayout);

					objForm.SaveScript(strScript);
					objForm.NewScript();
					Assert.Equal(0, objForm.Pane.List.Count);
					objForm.OpenScript(strScript);
					Assert.Equal(strLayout, Layout(objForm.Pane.List));

					bool bFinished = false;
					objForm.RunFinished += delegate { bFinished = true; };
					Assert.True(objForm.StartMeasurement(), objForm.Messages);
					DateTime dtEnd = DateTime.Now.AddMinutes(3);
					while (!bFinished && DateTime.Now < dtEnd)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(20);
					}
					Assert.True(bFinished, objForm.Messages);

					// the 96 optical densities of A1:H12 in each output
					string strWorkbook = ResultFile(objForm.Messages, "Excel workbook: ");
					string strXml = ResultFile(objForm.Messages, "XML results: ");
					strText = ResultFile(objForm.Messages, "Text results: ");
					Assert.Equal(strFolder, Path.GetDirectoryName(strWorkbook));
					Assert.Equal(96, Regex.Matches(File.ReadAllText(strWorkbook), "T=\"n\">0\\.\\d+<").Count);
					Assert.Equal(96, Regex.Matches(File.ReadAllText(strXml), "<Well Pos=\"[A-H]\\d+\"").Count);
					Assert.Equal(96, Regex.Matches(File.ReadAllText(strText), "\t0\\.\\d+").Count);
					Assert.Contains("Compare: the workbook matches", objForm.Messages);

					// the disconnect keeps the connection in the start's store; the last connection connects it again
					Assert.True(objForm.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.LastConnection), objForm.Messages);
					Assert.Equal(1, (int)objAppl.GetVal("Connection", "Instrument.Count", 0));
				}
			}
			finally
			{
				Directory.Delete(strFolder, true);
				if (strText != null)
				{
					File.Delete(strText);
				}
			}
		}

		/// <summary>
		/// A step is nested only under a step that takes children: the wait after an incubation moved
		/// up to the top level stays at the incubation's level.
		/// </summary>
		[Fact]
		public void StepIsNeverNestedUnderAStepWithoutChildren()
		{
			XFluorSettings.LoadSettings(new AppSettings(), new AppSettings());
			XFluorSettings.DefaultPlate = "Standard96ft";
			using (MainForm objForm = new MainForm(new AppSettings(), new AppSettings()))
			{
				IntPtr hWnd = objForm.Handle;
				Assert.True(objForm.Connect("PORTTYPE=SIM, NAME=SU", InstrumentConnectionMethod.SearchAndConnect), objForm.Messages);
				foreach (string strKey in new[] { "idPlate", "idPlateRange", "idAbsorbanceSingle", "idIncubation", "idWaitTimer" })
				{
					objForm.Pane.AddStripe(objForm.ToolboxEntries.First(d => d.StripeKey == strKey));
				}
				objForm.Pane.ChangeIndent(objForm.Pane.List.Items[3], -2);
				Assert.Equal("idPlate:0 idPlateRange:1 idAbsorbanceSingle:2 idIncubation:0 idWaitTimer:0", Layout(objForm.Pane.List));
			}
		}

		private static string Layout(StripeList objList)
		{
			return string.Join(" ", objList.Items.Select(d => d.StripeKey + ":" + d.Indent));
		}

		private static string ResultFile(string strMessages, string strLabel)
		{
			string strLine = strMessages.Split('\n').FirstOrDefault(l => l.Contains(strLabel));
			Assert.True(strLine != null, strMessages);
			string strFile = strLine.Substring(strLine.IndexOf(strLabel) + strLabel.Length).Trim();
			Assert.True(File.Exists(strFile), strFile);
			return strFile;
		}
	}
}
