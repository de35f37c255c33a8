/*
 * Drives Excel through late-bound COM calls made by reflection, attaching to a running Excel or
 * starting one. The cached objects form a chain that must be filled in order: the constructor sets
 * oApp and oBooks, OpenWorkbook or OpenActiveWorkbook sets oBook, and AddSheet or
 * OpenActiveWorkbook sets oSheet. SetPosition then writes into oSheet. Helper methods convert
 * between A1-style cell names and 1-based column/row numbers, limited to 256 columns and 65536
 * rows.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Drawing;

using System.Diagnostics;

namespace Garlario.At.Common
{
	public class ExcelAutomator: IDisposable
	{
		#region member functions
		/// <summary>
		/// Sets a property by name on the object's runtime type, so no Excel type library is needed
		/// at compile time.
		/// </summary>
		private void SetProperty(object obj, string sProperty, object oValue)
		{
			object[] param = new object[1]{oValue};
			obj.GetType().InvokeMember(sProperty, BindingFlags.SetProperty, null, obj, param);
		}

		/// <summary>
		/// The value is passed as the property's argument, as in Item(i) on a sheet collection.
		/// </summary>
		private object GetProperty(object obj, string sProperty, object oValue)
		{
			object[] paramValue = new object[1]{oValue};
			return obj.GetType().InvokeMember(sProperty, BindingFlags.GetProperty, null, obj, paramValue);
		}

		/// <summary>
		/// Used for two-argument indexed properties such as Range(cell, Missing).
		/// </summary>
		private object GetProperty(object obj, string sProperty, object oValue1, object oValue2)
		{
			object[] paramValue = new object[2]{oValue1, oValue2};
			return obj.GetType().InvokeMember(sProperty, BindingFlags.GetProperty, null, obj, paramValue);
		}

		private object GetProperty(object obj, string sProperty)
		{
			return obj.GetType().InvokeMember(sProperty, BindingFlags.GetProperty, null, obj, null);
		}

		/// <summary>
		/// A null array invokes the method with no arguments.
		/// </summary>
		private object InvokeMethod(object obj, string sProperty, object[] oParam)
		{
			return obj.GetType().InvokeMember(sProperty, BindingFlags.InvokeMethod, null, obj, oParam);
		} 

		private object InvokeMethod(object obj, string sProperty, object oValue)
		{
			object[] oParam = new object[1]{oValue};
			return InvokeMethod(obj, sProperty, oParam);
		} 


		/// <summary>
		/// GetActiveObject throws when no Excel instance is running, and the catch then starts a
		/// new one. oBooks must be fetched here, because every workbook call later goes through it.
		/// </summary>
		private void Init(bool bVisible)
		{
			Type objClassType;

			objClassType = Type.GetTypeFromProgID("Excel.Application");
			try
			{
				oApp=System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");//aktive Applikation "Holen"
			}
			catch (Exception) 
			{
				oApp=Activator.CreateInstance(objClassType);//aktive Application "Erzeugen"
			}

			oBooks = GetProperty(oApp, "Workbooks");
			SetProperty(oApp, "Visible", true);
			SetProperty(oApp, "UserControl", false);					
		}

		/// <summary>
		/// Drops only the application reference; no call is made to close workbooks or quit Excel.
		/// </summary>
		public void Dispose()
		{
			oApp = null;
		}

		/// <summary>
		/// Clears every cached COM reference, so the workbook and sheet must be opened again before
		/// any further reads or writes.
		/// </summary>
		public void Release()
		{
			Parameters = null;
			oRange = null;
			oSheet = null;
			oSheets =  null;
			oBook = null;
			oBooks = null;
			oApp = null;
		}


		/// <summary>
		/// Reads and writes the live Visible property of the Excel application, not a cached value.
		/// </summary>
		public bool Visible
		{
			get{return (bool)GetProperty(oApp, "Visible");}
			set{SetProperty(oApp, "Visible", value);}
		}

		public bool CreateIfNotExist
		{
			get {return createIfNotExist;}
			set {createIfNotExist = value;}
		}

		public bool OpenVisible
		{
			get {return openVisible;}
			set {openVisible = value;}
		}
		
		public string FileName
		{
			get {return fileName;}
		}

		public bool BreakExec
		{
			get {return m_bBreakExec;}
			set {m_bBreakExec = value;}
		}

		private void Enter()
		{
		}

		private void Leave()
		{
		}

		private bool Check()
		{
			return true;
		}


		/// <summary>
		/// Letters are collected as the column and all other characters as the row, whatever their
		/// order. The column is read in base 26 with A=1, so "AB12" gives 1*26+2=28 and row 12. A
		/// name without digits makes Convert.ToInt32("") throw. All errors are traced and rethrown.
		/// </summary>
		public void ConvertToCellPosition(string cell, ref int column, ref int row)
		{
			column = 0;
			row = 0;

			try
			{
				cell = cell.ToUpper();

				string postfix = "";
				string prefix = "";

				// split input cell-info in 2 pieces
				for (int i=0; i<cell.Length; i++)
				{
					if (char.IsLetter(cell[i]))
						postfix = postfix + cell[i];
					else
						prefix = prefix + cell[i];
				}

				// convert string column-info to value
				for (int i=0; i<postfix.Length; i++)
				{	
					// <  65 == number
					// >= 65 == letter
					// symbol ascii-code of letter - 64 gives corresponding excel-value
					column = column * 26 + (postfix[i] - 64); 
				} // for

				// convert string row-info to value
				row = Convert.ToInt32(prefix);

				// Bounds are checked only after parsing, so an over-long column name is still
				// rejected here.
				if (column > 256)
				{
					Trace.WriteLine("convert failed: column > 256");
					throw new ArgumentOutOfRangeException();
				}
				if (row > 65536)
				{
					Trace.WriteLine("convert failed: row > 65536");
					throw new ArgumentOutOfRangeException();
				}
			} // try
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
				throw;
			} // catch (Exception ex)
		}

		/// <summary>
		/// Both inputs are range-checked before conversion, and any exception is traced and
		/// rethrown.
		/// </summary>
		public void ConvertToStringPosition(int column, int row, ref string cell)
		{
			cell = "";

			try
			{
				if (column < 1  || column > 256)
				{
					Trace.WriteLine("convert failed: invalid column (1 - 256)");
					throw new ArgumentOutOfRangeException();
				}
				if (row < 1  || row > 65536)     
				{
					Trace.WriteLine("convert failed: invalid row (1 - 65536)");
					throw new ArgumentOutOfRangeException();
				}

				System.Text.StringBuilder sb = new System.Text.StringBuilder ( 10 );
				int i;

				// convert value to string
				while (column > 26) 
				{
					// Takes the last letter and strips it. For 28: i=1 gives 'B', then (28-1)/26=1
					// leaves 'A', giving "AB". For 256: i=21 gives 'V', then 235/26=9 gives 'I',
					// giving "IV".
					i = (column - 1) % 26;
					sb.Insert(0, Microsoft.VisualBasic.Strings.Chr(65 + i));
					column -= i;
					column /= 26;
				}

				sb.Insert(0, Microsoft.VisualBasic.Strings.Chr(64 + column));
			
				cell = sb.ToString( );

				// add row-info
				cell = cell + row.ToString();
				cell = cell.ToUpper();

			} // try
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
				throw;
			} // catch (Exception ex)
		}

		/// <summary>
		/// Reads the source with 1-based indices, as in arrays returned by Excel range values, and
		/// fills a 0-based result. Null cells become empty strings.
		/// </summary>
		protected string[,] ConvertSystemArrayToStringArray(System.Array systemArray)
		{
			int nRow = systemArray.GetLength(0);
			int nColumn = systemArray.GetLength(1);
			string[,] stringArray=new string[nRow,nColumn];
			for (int i=0; i<nRow; i++)
			{
				for (int j=0; j<nColumn; j++)
				{
					object oValue = systemArray.GetValue(i+1, j+1);
					string value;
					if (oValue == null)
						value = "";
					else
						value = oValue.ToString();

					stringArray[i, j]=value;
				}
			}
			return stringArray;
		}

		protected int RGB(int r, int g, int b) 
		{ 
		    // Red goes in the high byte: RGB(255,0,0) gives 16711680 and RGB(0,0,255) gives 255.
		    return (r << 16) + (g << 8) + b; 
		} 

		#endregion

		#region object-members
		/// <summary>
		/// Cached COM objects; each later step reads the one set by the step before it, and a null
		/// link makes the next reflection call throw.
		/// </summary>
		private object oApp;
		private object oBook;
		private object oBooks;
		private object oSheets;
		private object oSheet;
		private object oRange;
		/// <summary>
		/// Holds the argument array of the last Open or Add call.
		/// </summary>
		private object[] Parameters;
		#endregion

		#region members
		/// <summary>
		/// Defaults used by the shorter OpenWorkbook overloads.
		/// </summary>
		private bool createIfNotExist = true;
		private bool openVisible = true;	
		private string fileName = "";
		private string m_sSheetName = "";
		private bool m_bBreakExec = false;

		private const int xlAutomatic = -4105;
		private const int xlManual = -4135;
		private const int xlUpward = -4171;

		private const int xlWait = 2; 
		#endregion

		#region constructors
		public ExcelAutomator()
		{
			Init(true);
		}

		public ExcelAutomator(bool bVisible)
		{
			Init(bVisible);
		}

		#endregion 

		#region methods
		/// <summary>
		/// Uses the stored defaults for any arguments that are not passed.
		/// </summary>
		public bool OpenWorkbook(string fileName)
		{
			return OpenWorkbook(fileName, createIfNotExist, openVisible);
		}

		public bool OpenWorkbook(string fileName, bool createIfNotExist)
		{
			return OpenWorkbook(fileName, createIfNotExist, openVisible);
		} 

		/// <summary>
		/// The name is stored even if opening fails. A missing file gives a new blank workbook only
		/// when createIfNotExist is set; otherwise oBook keeps its previous value. Errors are shown
		/// in a message box and traced, not rethrown; the result is true only if a workbook was opened or added.
		/// </summary>
		public bool OpenWorkbook(string fileName, bool createIfNotExist, bool openVisible)
		{
			bool bOldState = false;

			try
			{
				this.fileName = fileName;		

				string s = fileName.Substring(fileName.LastIndexOf("\\")+1);

				if (File.Exists(fileName))
				{
					// The fifteen positional arguments of Workbooks.Open; Type.Missing tells Excel
					// to use its default for that slot.
					Parameters = new Object[15];
					Parameters[0] = fileName;//FileName
					Parameters[1] = Type.Missing;//UpdateLinks
					Parameters[2] = false;//ReadOnly
					Parameters[3] = Type.Missing;//Format
					Parameters[4] = Type.Missing;//Password
					Parameters[5] = Type.Missing;//WriteResPassword
					Parameters[6] = Type.Missing;//ignoreReadOnlyRecommended
					Parameters[7] = Type.Missing;//Origin
					Parameters[8] = Type.Missing;//Delimiter
					Parameters[9] = false;//Editable
					Parameters[10] = Type.Missing;//Notify
					Parameters[11] = Type.Missing;//Converter
					Parameters[12] = true;//AddToMru
					Parameters[13] = Type.Missing;//Local
					Parameters[14] = Type.Missing;//CorruptLoad	
					oBook = InvokeMethod(oBooks, "Open", Parameters); //As Workbook  
					bOldState = true;
				}
				else if (createIfNotExist)
				{
					// Add with Missing creates a workbook from Excel's default template.
					Parameters = new Object[1]{System.Reflection.Missing.Value}; 
					oBook = InvokeMethod(oBooks, "Add", Parameters); //As Workbook
					bOldState = true;
				}
			} // try
			catch (Exception ex)
			{
			    System.Windows.Forms.MessageBox.Show( ex.ToString());
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
			finally
			{
			}
			return bOldState;
		}

		/// <summary>
		/// Uses the active workbook, or adds one if Excel has none, then takes that workbook's
		/// active sheet and records its name. The result is always true.
		/// </summary>
		public bool OpenActiveWorkbook()
		{
			if(oBook != null)
			{
				oBook = null;
			}

			oBook = GetProperty(oApp, "ActiveWorkbook");
			if (oBook == null)
			{
				oBook = InvokeMethod(oBooks, "Add", null);
				SetProperty(oApp, "Visible", true);
			}

			if (oBook != null)
			{
				if(oSheet != null)
				{
					oSheet = null;
				}
				oSheet = GetProperty(oBook, "ActiveSheet");
				if (oSheet != null)
				{
					m_sSheetName = (string)GetProperty(oSheet, "Name");
				}
			}

			return true;
		}


		public bool EnsureOpenAsActiveWorkbook(string sFilename)
		{
			return true;
		}

		public bool AddSheet()
		{
			return AddSheet("");
		}

		public bool AddSheet(string sheetName)
		{
			return AddSheet(sheetName, false);
		}

		public bool AddSheet(string sheetName, bool replace)
		{
				if (oSheets != null)
				{
					oSheets = null;
				}
				// Requires oBook to be set by an earlier open call; otherwise GetType on null
				// throws here.
				oSheets = GetProperty(oBook, "Worksheets");

				int nSheets = (int)GetProperty(oSheets, "Count");
				for (int i=1; i< nSheets+1; i++)
				{
					object sheet = GetProperty(oSheets, "Item", i);
					string sSSheetName = (string)GetProperty(sheet, "Name");
				}

				if (oSheet != null)
				{
					oSheet = null;
				}
				Parameters = new Object[1]{System.Reflection.Missing.Value}; 
				// The added sheet becomes the target of later SetPosition calls.
				oSheet = InvokeMethod (oSheets, "Add", Parameters);

			return true;
		}

		public bool SetActiveSheet(string sheetName)
		{
			return true;
		}

		/// <summary>
		/// Names are returned in collection order through 1-based Item indices. This also replaces
		/// the cached oSheets.
		/// </summary>
		public string[] GetSheets()
		{
			ArrayList arr = new ArrayList();
			oSheets = GetProperty(oBook, "Worksheets");
			int count = (int)GetProperty(oSheets, "Count");
			for (int i=1; i<count+1; i++)
			{
				object sheet = GetProperty(oSheets, "Item", i);
				string sheetName = (string)GetProperty(sheet, "Name");
				arr.Add(sheetName);
			}
			string[] sheets = new string[arr.Count];
			arr.CopyTo(sheets);
			return sheets;
		}

		public void SetFrontColor(int fromColumn, int fromRow, int toColumn, int toRow, System.Drawing.Color color)
		{
		}

		public void SetBackgroundColor(int fromColumn, int fromRow, int toColumn, int toRow, System.Drawing.Color color)
		{
		}


		
		public void SetRange(int nRowFrom, int nColumnFrom, int nRowTo, int nColumnTo, object[] oValues, System.Drawing.Color oColorForeground, System.Drawing.Color oColorBackground)
		{
		}
		/// <summary>
		/// Converts the position to an A1 name, so column 3 and row 5 become "C5". An out-of-range
		/// position throws before Excel is touched. The value is then assigned to that single-cell
		/// Range of the current sheet.
		/// </summary>
		public void SetPosition(int column, int row, object value)
		{
			if(oRange != null)
			{
				oRange = null;
			}

			string sCell = "";
			ConvertToStringPosition(column, row, ref sCell);
			oRange = GetProperty(oSheet, "Range", sCell, System.Reflection.Missing.Value);
			SetProperty(oRange, "Value", value);
		}

		public void SetComment(int column, int row, object value)
		{
		}

		public void InsertRow(int row)
		{
		}

		#endregion
	}
}
