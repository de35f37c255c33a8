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
	/// </summary>
	public class RunOutput
	{
		private IMeasurementDataOutput m_objOutput;
		private bool m_bExcel;
		private bool m_bText;
		private string m_strWorkbookFile;
		private string m_strXmlFile;
		private DateTime m_dtStart = DateTime.Now;

		public RunOutput(XFluorSettings.OutputDestination eDestination, IWin32Window wndParent, string strScriptFile)
		{
			string strBase = Path.Combine(Path.GetDirectoryName(strScriptFile), Path.GetFileNameWithoutExtension(strScriptFile))
				+ "_" + m_dtStart.ToString("yyyyMMdd_HHmmss");
			m_strWorkbookFile = strBase + ".xls";
			m_strXmlFile = strBase + ".xml";
			m_bExcel = (eDestination & XFluorSettings.OutputDestination.Excel) != 0;
			m_bText = (eDestination & XFluorSettings.OutputDestination.TextFile) != 0;

			List<IMeasurementDataOutput> lstOutputs = new List<IMeasurementDataOutput>();
			if (m_bExcel)
			{
				lstOutputs.Add(new global::Garlario.At.XFluor.ExcelOutput.ExcelOutput(wndParent));
			}
			if ((eDestination & XFluorSettings.OutputDestination.Xml) != 0)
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
		/// after the run: saves the Excel workbook and tells where the results went
		/// </summary>
		/// <returns>one line per result file</returns>
		public List<string> Finish()
		{
			List<string> lstLines = new List<string>();
			if (m_bExcel)
			{
				ExcelApplication objExcel = new ExcelApplication(true, false);
				if (objExcel.OpenActiveWorkbook())
				{
					objExcel.SaveWorkbook(m_strWorkbookFile);
					lstLines.Add("Excel workbook: " + m_strWorkbookFile);
				}
				objExcel.Dispose();
			}
			if (m_strXmlFile != null && File.Exists(m_strXmlFile))
			{
				lstLines.Add("XML results: " + m_strXmlFile);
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
