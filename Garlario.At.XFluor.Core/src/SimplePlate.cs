/*
 * Loads a plate definition file, builds its grid of wells, keeps the selection as a list of
 * rectangular well ranges, and mirrors that selection to and from an attached PlateView control.
 * ToWellRanges parses range strings such as "A01:F12|H01" into ranges and also sets each well's
 * Selected flag; SelectedRange writes ranges back in that form. Selections made in the view come
 * in through thePlateRangeChanged, which raises OnSelectionChange. Update pushes state out to the
 * view and needs PlateView assigned first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Garlario.At.Common.Controls;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;

namespace Garlario.At.XFluor.Core
{
	public class SimplePlate
	{
		#region Events
		public delegate void SelectionChangeHandler(object sender, SimpleWell[] newRange);
		public event SelectionChangeHandler OnSelectionChange;
		#endregion

		#region Constants
		private const string cPlateEnding = ".pdfx";
		#endregion

		#region Members
		#region Read only members
		readonly int m_iOutsideX;
		readonly int m_iOutsideY;
		readonly int m_iFirstColDistX;
		readonly int m_iFirstColDistY;
		readonly int m_iLastColDistX;
		readonly int m_iLastColDistY;
		readonly int m_iNrOfRows;
		readonly int m_iNrOfCols;
		readonly string m_sColor;
		readonly int m_iWellDimensionX;
		readonly int m_iWellDimensionY;
		readonly PlateWellTopShape m_eWellShape;
		readonly string m_sShortFilenname;
		readonly string m_sPlateName;
		readonly string m_sManufacturer;
		readonly string m_sDescription;
		readonly int m_iSize;
		readonly PlateWellBottomShape m_eBottomShape;
		/// <summary>
		/// Filled row by row, so the well at row r, column c sits at index NrOfCols * r + c; the
		/// row/column indexer relies on this order.
		/// </summary>
		readonly List<SimpleWell> m_oWells = new List<SimpleWell>(); // Full List, All wells added
		#endregion
		/// <summary>
		/// List which contains the selection. 
		/// Selections are assumed to start from the upper left corner until lower right (no wells selected on all.)
		/// each selection has a lowerLeft(x1,y1) and an upper right (x2,y2)
		/// 
		/// </summary>
		private List<List<SimpleWell>> m_oSelectedWells = new List<List<SimpleWell>>();
		private bool m_bLocked;
		private PlateView m_oPlateView;
		private Color m_oColor;
		#endregion

		#region Constructors
		/// <summary>
		/// If the loaded content is not a GarlarioPlateDefinition, ShortName is empty and the plate
		/// has no wells and no ranges.
		/// </summary>
		public SimplePlate(string platePathName)
		{
			var fileHandling = new FileHandling();
			GarlarioFile tf = FileHandling.Load(System.IO.Path.Combine(fileHandling.PlateDefinitionFolder, platePathName + cPlateEnding));
			if (tf.DocumentContent is GarlarioPlateDefinition plateDef)
			{
				m_oColor = plateDef.Color;
				m_sColor = plateDef.ColorDescription;
				m_iFirstColDistX = plateDef.RectangleBaseDimensions.FirstColumnDistanceX;
				m_iFirstColDistY = plateDef.RectangleBaseDimensions.FirstColumnDistanceY;
				m_iLastColDistX = plateDef.RectangleBaseDimensions.LastColumnDistanceX;
				m_iLastColDistY = plateDef.RectangleBaseDimensions.LastColumnDistanceY;
				m_iNrOfCols = plateDef.RectangleBaseDimensions.NROfColumns;
				m_iNrOfRows = plateDef.RectangleBaseDimensions.NROfRows;
				// Zero rows or columns give -1 rather than 0, and ToString prints this value.
				// Example: 8 rows by 12 columns give 96.
				m_iSize = (m_iNrOfCols * m_iNrOfRows == 0) ? -1 : m_iNrOfCols * m_iNrOfRows;
				m_iOutsideX = plateDef.RectangleBaseDimensions.OutsideX;
				m_iOutsideY = plateDef.RectangleBaseDimensions.OutsideY;
				m_sManufacturer = plateDef.Manufacturer;
				m_eBottomShape = plateDef.WellBaseDimensions.BottomShape;
				m_sPlateName = plateDef.Name;
				m_iWellDimensionX = plateDef.WellBaseDimensions.X;
				m_iWellDimensionY = plateDef.WellBaseDimensions.Y;
				m_eWellShape = plateDef.WellBaseDimensions.TopShape;

				#region Running through the wells
				for (int i = 0; i < NrOfRows; i++)
				{
					for (int t = 0; t < NrOfCols; t++)
					{
						m_oWells.Add(new SimpleWell(i, t));
					}
				}
				#endregion

				// Starting with one empty range makes SelectedRange read as an empty string.
				m_oSelectedWells.Add(new List<SimpleWell>());
				m_sShortFilenname = System.IO.Path.GetFileNameWithoutExtension(platePathName);
				m_sDescription = tf.GarlarioFileInfo.InfoDescription;
			}
			else
			{
				m_sShortFilenname = String.Empty;
			}
		}
		#endregion

		#region Public members
		public int NrOfRows
		{
			get { return m_iNrOfRows; }
		}
		public int NrOfCols
		{
			get { return m_iNrOfCols; }
		}
		/// <summary>
		/// Returns all wells, even the unselected ones
		/// </summary>
		public SimpleWell[] Wells
		{
			get { return m_oWells.ToArray(); }
		}

		public SimpleWell[] SelectedWells
		{
			get { return ToWellArray(m_oSelectedWells); }
		}

		/// <summary>
		/// Row and column are not checked separately. On a 12-column plate, row 0, column 12 gives
		/// index 12, which is the well at row 1, column 0.
		/// </summary>
		public SimpleWell this[int row, int col]
		{
			get { return m_oWells[NrOfCols * row + col]; }
		}

		/// <summary>
		/// Reading this indexer parses through ToWellRanges, so a non-empty string also changes the
		/// wells' Selected flags, while the stored selection stays as it was.
		/// </summary>
		public SimpleWell[] this[string range]
		{
			get { return ToWellArray(ToWellRanges(range)); }
		}

		public string ShortName
		{
			get { return m_sShortFilenname; }
		}

		public bool Locked
		{
			get { return m_bLocked; }
			set { m_bLocked = value; }
		}

		// return format is "A01:F12|H01|J01:P24 "
		public string SelectedRange
		{
			// Each range yields its first and last well joined by ':', or only its first well if
			// it holds just one, and ranges are joined by '|'. Ranges are kept in row-major order,
			// so a rectangle from A01 to B02 comes back as "A01:B02".
			get
			{
				string returnvalue = string.Empty;
				for (int j = 0; j < m_oSelectedWells.Count; j++)
				{
					if (returnvalue != string.Empty)
					{
						returnvalue += "|";
					}
					if (m_oSelectedWells[j].Count > 0)
					{
						returnvalue += m_oSelectedWells[j][0].Name;
					}
					if (m_oSelectedWells[j].Count > 1)
					{
						returnvalue += ":" + m_oSelectedWells[j][m_oSelectedWells[j].Count - 1].Name;
					}
				}
				return returnvalue;
			}
			set { m_oSelectedWells = ToWellRanges(value); }
		}

		public PlateView PlateView
		{
			get => m_oPlateView;
			// Round and Angular top shapes are both drawn as round wells, and all other shapes as
			// rectangles. The range-changed hook registered at the end feeds view selections back
			// into this plate. A null value throws before anything is stored.
			set
			{
				value.ColumnCaption = eCaptionType.Number;
				value.RowCaption = eCaptionType.Capital;
				value.ResetPreSelection();
				value.Columns = m_iNrOfCols;
				value.Rows = m_iNrOfRows;
				value.DistancesFirstWell_MueM = new Point(m_iFirstColDistX, m_iFirstColDistY);
				value.DistancesLastWell_MueM = new Point(m_iLastColDistX, m_iLastColDistY);
				value.WellSizeMueM = new Size(m_iWellDimensionX, m_iWellDimensionY);
				switch (m_eWellShape)
				{
					case PlateWellTopShape.Round:
					case PlateWellTopShape.Angular:
						value.WellForm = eWellForm.Round;
						break;
					default:
						value.WellForm = eWellForm.Rectangle;
						break;
				}
				value.WellPreInterestetIn = eWellPreSelection.WellCorner;
				value.SetRangeChangedHandler(thePlateRangeChanged);

				m_oPlateView = value;
			}
		}
		#endregion

		#region Public methods
		public override string ToString()
		{
			string returnvalue = String.Empty;

			returnvalue += "[" + m_sShortFilenname + "] - ";
			returnvalue += m_sManufacturer + " ";
			returnvalue += m_iSize + " ";
			switch (m_eBottomShape)
			{
				case PlateWellBottomShape.Flat:
					returnvalue += "Flat ";
					break;
				case PlateWellBottomShape.Round:
					returnvalue += "Round ";
					break;
				case PlateWellBottomShape.Special:
					returnvalue += "Special ";
					break;
				case PlateWellBottomShape.Undefined:
					returnvalue += "Unknown ";
					break;
				case PlateWellBottomShape.V_Shape:
					returnvalue += "V ";
					break;
			}
			returnvalue += m_sColor + " ";
			returnvalue += m_sDescription;

			return returnvalue;
		}

		/// <summary>
		/// Update after a change has been delivered from inside. - synchronizes outside with inside!!
		/// </summary>
		public void Update()
		{
			// Copies each well's Selected flag and colors into the view, then passes the names of
			// wells found in any stored range to the view as one '|' separated string. Every well
			// is compared with every selected well, so the cost grows with both counts.
			int i;
			Well o;
			SimpleWell mySW;
			string withCommas = String.Empty;
			for (i = 0; i < m_oWells.Count; i++)
			{
				mySW = m_oWells[i];
				o = m_oPlateView.GetWell(mySW.Name);
				o.Selected = mySW.Selected;
				o.ColorSelected = mySW.ColorSelected;
				o.ColorUnSelected = mySW.ColorUnselected;
				foreach (List<SimpleWell> myArray in m_oSelectedWells)
				{
					foreach (SimpleWell selectedWell in myArray)
					{
						if (selectedWell.Name == mySW.Name)
						{
							withCommas += mySW.Name + "|";
						}
					}
				}
			}
			m_oPlateView.Invalidate();
			withCommas = withCommas.TrimEnd('|');
			m_oPlateView.SetSelectedPlateRange(withCommas, false);
			m_oPlateView.Update();

			// This only switches Selectable off; it is not switched back on when Locked is false.
			if (Locked)
			{
				m_oPlateView.Selectable = false;
			}
		}
		/// <summary>
		/// Make clear before calling this method it will rewrite the list
		/// </summary>
		public void SelectAll()
		{
			m_oSelectedWells.Clear();
			m_oSelectedWells.Add(new List<SimpleWell>(m_oWells));
		}

		public void setSelection(List<SimpleWell> theRange)
		{
			// The caller's list itself becomes the only range, so later changes to that list
			// change the selection.
			m_oSelectedWells.Clear();
			m_oSelectedWells.Add(theRange);
		}

		/// <summary>
		/// Not allowed for NQ machines with autoBlank
		/// </summary>
		public bool SelectionInverted()
		{
			// With NQIndividualBlanking set, nothing changes and the result only reports whether
			// any range is stored.
			if (!XFluorSettings.NQIndividualBlanking)
			{
				SimpleWell[] lastSelection = SelectedWells;
				m_oSelectedWells.Clear();
				List<SimpleWell> tmpList = new List<SimpleWell>();
				// Each well missing from the old selection becomes its own single-well range,
				// because tmpList is copied and cleared right after each add. For example, 10
				// selected wells on a 96-well plate leave 86 one-well ranges. The wells' Selected
				// flags are not touched.
				for (int i = 0; i < m_oWells.Count; i++)
				{
					if (Array.IndexOf(lastSelection, m_oWells[i]) == -1)
					{
						tmpList.Add(m_oWells[i]);
						m_oSelectedWells.Add(new List<SimpleWell>(tmpList));
						tmpList.Clear();
					}
					else
					{
						if (tmpList.Count > 0)
						{
							m_oSelectedWells.Add(new List<SimpleWell>(tmpList));
							tmpList.Clear();
						}
					}
				}
				if (tmpList.Count > 0)
				{
					m_oSelectedWells.Add(new List<SimpleWell>(tmpList));
				}
			}
			return (m_oSelectedWells.Count > 0);
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Input a "A1:A4|A10:A12|F01" string and it will convert all A1..A12 to wells including the names given
		/// </summary>
		private List<List<SimpleWell>> ToWellRanges(string range)
		{
			// Each non-empty '|' piece becomes one range. The names on either side of ':' are
			// looked up, and a missing end name makes a one-well range. Every well whose row and
			// column lie inclusively between start and end is added in row-major order and marked
			// Selected. A start at row 0, column 0 and an end at row 1, column 2 give 6 wells.
			List<List<SimpleWell>> returnvalue = new List<List<SimpleWell>>();
			if (!string.IsNullOrEmpty(range))
			{
				string[] ranges = range.Split('|');
				for (int i = 0; i < ranges.Length; i++)
				{
					if (!string.IsNullOrEmpty(ranges[i]))
					{
						returnvalue.Add(new List<SimpleWell>());
						string[] parts = ranges[i].Split(':');
						SimpleWell mySW1 = null;
						SimpleWell mySW2 = null;
						foreach (SimpleWell well in m_oWells)
						{
							// Every well is deselected while the first range is parsed, so the wells
							// of all parsed ranges stay marked Selected.
							if (returnvalue.Count == 1)
							{
								well.Selected = false;
							}
							if (well.Name == parts[0])
							{
								mySW1 = well;
							}
							if (parts.Length > 1 && well.Name == parts[1])
							{
								mySW2 = well;
							}
						}
						if (mySW2 == null)
						{
							mySW2 = mySW1;
						}
						// A start name that matches no well leaves mySW1 null and throws here. An
						// end above or to the left of the start yields an empty range.
						int columnStart = mySW1.Column;
						int columnEnd = mySW2.Column;
						int rowStart = mySW1.Row;
						int rowEnd = mySW2.Row;
						for (int j = 0; j < m_oWells.Count; j++)
						{
							if (m_oWells[j].Row >= rowStart && m_oWells[j].Row <= rowEnd &&
								m_oWells[j].Column >= columnStart && m_oWells[j].Column <= columnEnd)
							{
								m_oWells[j].Selected = true;
								returnvalue[returnvalue.Count - 1].Add(m_oWells[j]);
							}
						}
					}
				}
			}
			return returnvalue;
		}

		private SimpleWell[] ToWellArray(List<List<SimpleWell>> myList)
		{

			// Ranges are flattened in order into one array, so a well that appears in two ranges
			// appears twice.
			int totalWell = 0;
			foreach (List<SimpleWell> listElement in myList)
			{
				totalWell += listElement.Count;
			}
			SimpleWell[] someWells = new SimpleWell[totalWell];
			int index = 0;
			for (int i = 0; i < myList.Count; i++)
			{
				myList[i].ToArray().CopyTo(someWells, index);
				index += myList[i].Count;
			}
			return someWells;
		}

		#endregion

		#region Private eventhandler
		private void thePlateRangeChanged(object objSender, EventArgs e)
		{
			// Reparsing the view's string updates the stored ranges and the Selected flags before
			// listeners are told.
			SelectedRange = m_oPlateView.SelectedPlateRanges;

			SelectionChangeHandler handler = OnSelectionChange;
			if (handler != null) handler(this, SelectedWells);
		}
		#endregion
	}
}
