using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.ExcelOutput;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// The output of one run, chosen by XFluorSettings.OutputDest (several destinations: a
	/// MultipleOutput), and where its results went. Result files are named after the script and
	/// the start of the run and lie beside the script: the Excel workbook (saved when the run
	/// ends) and the XML result; the text output writes its own file into the documents folder.
	/// Compare needs the workbook and the XML result of the run, which it checks against each
	/// other when the run ends, and writes the cells that differ to a file beside them.
	/// </summary>
	public class RunOutput
	{
		private IMeasurementDataOutput m_objOutput;
		private bool m_bExcel;
		private bool m_bText;
		private string m_strWorkbookFile;
		private string m_strXmlFile;
		private SavedExcelOutput m_objExcel;
		private CompareOutput m_objCompare;
		private DateTime m_dtStart = DateTime.Now;

		/// <summary>
		/// The Excel output that saves its workbook when it closes (a CompareOutput closed after it
		/// quits Excel).
		/// </summary>
		private class SavedExcelOutput : global::Garlario.At.XFluor.ExcelOutput.ExcelOutput
		{
			private string m_strFile;

			/// <summary>the sheet the results were written to</summary>
			public string Sheet;

			public SavedExcelOutput(IWin32Window wndParent, string strFile) : base(wndParent)
			{
				m_strFile = strFile;
			}

			protected override void SpecificClose()
			{
				base.SpecificClose();
				Sheet = GetActiveSheet();
				excelapp.SaveWorkbook(m_strFile);
			}
		}

		public RunOutput(XFluorSettings.OutputDestination eDestination, IWin32Window wndParent, string strScriptFile)
		{
			string strBase = Path.Combine(Path.GetDirectoryName(strScriptFile), Path.GetFileNameWithoutExtension(strScriptFile))
				+ "_" + m_dtStart.ToString("yyyyMMdd_HHmmss");
			m_strWorkbookFile = strBase + ".xls";
			m_strXmlFile = strBase + ".xml";
			bool bCompare = (eDestination & XFluorSettings.OutputDestination.Compare) != 0;
			m_bExcel = bCompare || (eDestination & XFluorSettings.OutputDestination.Excel) != 0;
			m_bText = (eDestination & XFluorSettings.OutputDestination.TextFile) != 0;

			List<IMeasurementDataOutput> lstOutputs = new List<IMeasurementDataOutput>();
			if (m_bExcel)
			{
				m_objExcel = new SavedExcelOutput(wndParent, m_strWorkbookFile);
				lstOutputs.Add(m_objExcel);
			}
			if (bCompare || (eDestination & XFluorSettings.OutputDestination.Xml) != 0)
			{
				lstOutputs.Add(new XmlOutput(m_strXmlFile));
			}
			else
			{
				m_strXmlFile = null;
			}
			if (m_bText)
			{
				lstOutputs.Add(new TextfileOutput());
			}
			if (bCompare)
			{
				m_objCompare = new CompareOutput();
				lstOutputs.Add(m_objCompare);
			}
			if (lstOutputs.Count == 0)
			{
				m_objOutput = new DummyOutput();
			}
			else if (lstOutputs.Count == 1)
			{
				m_objOutput = lstOutputs[0];
			}
			else
			{
				MultipleOutput objMultiple = new MultipleOutput();
				objMultiple.OutputList.AddRange(lstOutputs);
				m_objOutput = objMultiple;
			}
		}

		/// <summary>the output handed to the reader connection</summary>
		public IMeasurementDataOutput Output
		{
			get { return m_objOutput; }
		}

		/// <summary>
		/// after the run: compares the saved workbook with the XML results and tells where the results went
		/// </summary>
		/// <returns>one line per result file</returns>
		public List<string> Finish()
		{
			List<string> lstLines = new List<string>();
			if (m_bExcel && File.Exists(m_strWorkbookFile))
			{
				lstLines.Add("Excel workbook: " + m_strWorkbookFile);
			}
			if (m_strXmlFile != null && File.Exists(m_strXmlFile))
			{
				lstLines.Add("XML results: " + m_strXmlFile);
			}
			if (m_objCompare != null)
			{
				string strResult = Path.ChangeExtension(m_strXmlFile, null) + "_compare.txt";
				bool bSame = m_objCompare.Compare(m_strWorkbookFile, m_objExcel.Sheet, m_strXmlFile, strResult);
				lstLines.Add("Compare: the workbook " + (bSame ? "matches" : "differs from") + " the XML results, result file: " + strResult);
			}
			if (m_bText)
			{
				// TextfileOutput names its file after the time it closes: Y_M_D_h.m.s.txt
				DirectoryInfo objFolder = new DirectoryInfo(Garlario.At.Win32.Folder.GetMyDocumentsFolder("", ""));
				foreach (System.IO.FileInfo objText in objFolder.GetFiles("*_*_*_*.*.*.txt"))
				{
					if (objText.LastWriteTime >= m_dtStart.AddSeconds(-1))
					{
						lstLines.Add("Text results: " + objText.FullName);
					}
				}
			}
			return lstLines;
		}
	}
}
