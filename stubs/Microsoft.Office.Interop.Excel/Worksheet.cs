// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): Excel is a host program that cannot run
// here. A worksheet keeps its cells in memory; a Range is a rectangle of it (1-based rows and columns).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Office.Interop.Excel
{
  public enum XlInsertShiftDirection
  {
    xlShiftDown = -4121
  }

  public class Worksheet
  {
    /// <summary>
    /// Fixed at 65536 rows and 256 columns, where an Excel worksheet in the .xlsx format has
    /// 1,048,576 rows and 16,384 columns.
    /// </summary>
    internal const int MaxRows = 65536;
    internal const int MaxColumns = 256;

    internal class Cell
    {
      public object Value;
      public object FontColor;
      public object InteriorColor;
      public string Style;
      public string Comment;

      public Cell Clone()
      {
        return (Cell)MemberwiseClone();
      }
    }

    private Workbook m_oBook;
    internal Dictionary<long, Cell> m_oCells = new Dictionary<long, Cell>();
    private ChartObjects m_oCharts = new ChartObjects();

    internal Worksheet(Workbook oBook, string sName)
    {
      m_oBook = oBook;
      Name = sName;
    }

    public string Name { get; set; }

    public void Activate()
    {
      m_oBook.ActiveSheet = this;
      m_oBook.Activate();
    }

    public Range Cells
    {
      get { return new Range(this, 1, 1, MaxRows, MaxColumns, Range.Kinds.Cells); }
    }

    public Range Rows
    {
      get { return new Range(this, 1, 1, MaxRows, MaxColumns, Range.Kinds.Rows); }
    }

    /// <summary>
    /// The rectangle from A1 to the last row and column holding anything.
    /// </summary>
    public Range UsedRange
    {
      get
      {
        // Unlike Excel, whose UsedRange starts at the first used row and column, this one always
        // starts at A1.
        int nRows = 1;
        int nCols = 1;
        foreach (long nKey in m_oCells.Keys)
        {
          nRows = Math.Max(nRows, (int)(nKey >> 32));
          nCols = Math.Max(nCols, (int)(nKey & 0xFFFFFFFF));
        }
        return new Range(this, 1, 1, nRows, nCols, Range.Kinds.Cells);
      }
    }

    /// <summary>
    /// The rectangle spanned by two ranges.
    /// </summary>
    public Range get_Range(object Cell1, object Cell2)
    {
      // Both arguments must be Range objects: an address string such as "A1", which Excel accepts,
      // fails the cast here.
      Range a = (Range)Cell1;
      Range b = (Range)(Cell2 ?? Cell1);
      return new Range(this, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column), Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn), Range.Kinds.Cells);
    }

    /// <summary>
    /// Index is ignored and the collection always comes back, where Excel returns a single
    /// ChartObject for an index.
    /// </summary>
    public object ChartObjects(object Index)
    {
      return m_oCharts;
    }

    internal static long Key(int nRow, int nCol)
    {
      return ((long)nRow << 32) | (uint)nCol;
    }

    internal Cell GetCell(int nRow, int nCol, bool bCreate)
    {
      Cell oCell;
      if (!m_oCells.TryGetValue(Key(nRow, nCol), out oCell) && bCreate)
      {
        oCell = new Cell();
        m_oCells[Key(nRow, nCol)] = oCell;
      }
      return oCell;
    }

    internal void Write(XmlWriter oWriter)
    {
      oWriter.WriteStartElement("Worksheet");
      oWriter.WriteAttributeString("Name", Name);
      List<long> oKeys = new List<long>(m_oCells.Keys);
      oKeys.Sort();
      foreach (long nKey in oKeys)
      {
        Cell oCell = m_oCells[nKey];
        oWriter.WriteStartElement("Cell");
        oWriter.WriteAttributeString("R", (nKey >> 32).ToString(CultureInfo.InvariantCulture));
        oWriter.WriteAttributeString("C", (nKey & 0xFFFFFFFF).ToString(CultureInfo.InvariantCulture));
        Workbook.WriteColor(oWriter, "Font", oCell.FontColor);
        Workbook.WriteColor(oWriter, "Interior", oCell.InteriorColor);
        if (oCell.Style != null)
        {
          oWriter.WriteAttributeString("Style", oCell.Style);
        }
        if (oCell.Comment != null)
        {
          oWriter.WriteAttributeString("Comment", oCell.Comment);
        }
        if (oCell.Value is double)
        {
          oWriter.WriteAttributeString("T", "n");
          oWriter.WriteString(((double)oCell.Value).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (oCell.Value is bool)
        {
          oWriter.WriteAttributeString("T", "b");
          oWriter.WriteString(XmlConvert.ToString((bool)oCell.Value));
        }
        else if (oCell.Value != null)
        {
          oWriter.WriteAttributeString("T", "s");
          oWriter.WriteString((string)oCell.Value);
        }
        oWriter.WriteEndElement();
      }
      m_oCharts.Write(oWriter);
      oWriter.WriteEndElement();
    }

    internal void Read(XmlElement oElement)
    {
      Name = oElement.GetAttribute("Name");
      foreach (XmlElement oCellElement in oElement.SelectNodes("Cell"))
      {
        Cell oCell = GetCell(int.Parse(oCellElement.GetAttribute("R"), CultureInfo.InvariantCulture), int.Parse(oCellElement.GetAttribute("C"), CultureInfo.InvariantCulture), true);
        oCell.FontColor = Workbook.ReadColor(oCellElement, "Font");
        oCell.InteriorColor = Workbook.ReadColor(oCellElement, "Interior");
        oCell.Style = oCellElement.HasAttribute("Style") ? oCellElement.GetAttribute("Style") : null;
        oCell.Comment = oCellElement.HasAttribute("Comment") ? oCellElement.GetAttribute("Comment") : null;
        switch (oCellElement.GetAttribute("T"))
        {
          case "n":
            oCell.Value = double.Parse(oCellElement.InnerText, CultureInfo.InvariantCulture);
            break;
          case "b":
            oCell.Value = XmlConvert.ToBoolean(oCellElement.InnerText);
            break;
          case "s":
            oCell.Value = oCellElement.InnerText;
            break;
        }
      }
      m_oCharts.Read(oElement);
    }
  }

  public class Range
  {
    internal enum Kinds
    {
      Cells,
      Rows,
      Columns
    }

    private Worksheet m_oSheet;
    private Kinds m_eKind;

    internal Range(Worksheet oSheet, int nRow, int nCol, int nLastRow, int nLastCol, Kinds eKind)
    {
      m_oSheet = oSheet;
      Row = nRow;
      Column = nCol;
      LastRow = nLastRow;
      LastColumn = nLastCol;
      m_eKind = eKind;
    }

    public int Row { get; private set; }

    public int Column { get; private set; }

    internal int LastRow { get; private set; }

    internal int LastColumn { get; private set; }

    public Range Rows
    {
      get { return new Range(m_oSheet, Row, Column, LastRow, LastColumn, Kinds.Rows); }
    }

    public Range Columns
    {
      get { return new Range(m_oSheet, Row, Column, LastRow, LastColumn, Kinds.Columns); }
    }

    /// <summary>
    /// Number of rows, columns or cells, after the collection the range was taken as.
    /// </summary>
    public int Count
    {
      get
      {
        int nRows = LastRow - Row + 1;
        int nCols = LastColumn - Column + 1;
        return m_eKind == Kinds.Rows ? nRows : m_eKind == Kinds.Columns ? nCols : nRows * nCols;
      }
    }

    /// <summary>
    /// The cell at 1-based RowIndex, ColumnIndex of the range; of Rows (Columns) the whole row (column) RowIndex.
    /// </summary>
    public object this[object RowIndex, object ColumnIndex = null]
    {
      get
      {
        int nIndex = Convert.ToInt32(RowIndex);
        if (m_eKind == Kinds.Rows)
        {
          return new Range(m_oSheet, Row + nIndex - 1, Column, Row + nIndex - 1, LastColumn, Kinds.Cells);
        }
        if (m_eKind == Kinds.Columns)
        {
          return new Range(m_oSheet, Row, Column + nIndex - 1, LastRow, Column + nIndex - 1, Kinds.Cells);
        }
        int nRow = Row + nIndex - 1;
        // Without ColumnIndex the column becomes Column - 1, since Convert gives 0 for null. Excel
        // instead counts a single index through the range row by row.
        int nCol = Column + Convert.ToInt32(ColumnIndex) - 1;
        return new Range(m_oSheet, nRow, nCol, nRow, nCol, Kinds.Cells);
      }
    }

    /// <summary>
    /// A single cell's value, or an object[,] (lower bounds 1) for more cells. Set: an object[,] fills the cells
    /// from the top left, anything else goes into every cell. Numbers and dates are held as double, other objects
    /// as their text; null empties the cell.
    /// </summary>
    public object Value2
    {
      get
      {
        if (Row == LastRow && Column == LastColumn)
        {
          Worksheet.Cell oCell = m_oSheet.GetCell(Row, Column, false);
          return oCell == null ? null : oCell.Value;
        }
        object[,] oValues = (object[,])Array.CreateInstance(typeof(object), new int[] { LastRow - Row + 1, LastColumn - Column + 1 }, new int[] { 1, 1 });
        ForEach((r, c, oCell) => oValues[r - Row + 1, c - Column + 1] = oCell.Value, false);
        return oValues;
      }
      set
      {
        Array oArray = value as Array;
        if (oArray != null && oArray.Rank == 2)
        {
          // Cells the array does not reach keep their old values, where Excel fills them with
          // #N/A.
          for (int r = 0; r < oArray.GetLength(0) && Row + r <= LastRow; r++)
          {
            for (int c = 0; c < oArray.GetLength(1) && Column + c <= LastColumn; c++)
            {
              m_oSheet.GetCell(Row + r, Column + c, true).Value = ToCellValue(oArray.GetValue(r + oArray.GetLowerBound(0), c + oArray.GetLowerBound(1)));
            }
          }
        }
        else
        {
          object oValue = ToCellValue(value);
          ForEach((r, c, oCell) => oCell.Value = oValue, true);
        }
      }
    }

    /// <summary>
    /// Style name (a Style or its name).
    /// </summary>
    public object Style
    {
      set
      {
        string sName = value is Style ? ((Style)value).Name : (string)value;
        ForEach((r, c, oCell) => oCell.Style = sName, true);
      }
    }

    public Font Font
    {
      get { return new Font(this); }
    }

    public Interior Interior
    {
      get { return new Interior(this); }
    }

    public Comment AddComment(object Text)
    {
      // A comment already on the cell is overwritten, where Excel's AddComment raises an error.
      m_oSheet.GetCell(Row, Column, true).Comment = Convert.ToString(Text, CultureInfo.InvariantCulture);
      return new Comment();
    }

    public void ClearComments()
    {
      ForEach((r, c, oCell) => oCell.Comment = null, false);
    }

    /// <summary>
    /// Shifts the cells of the range's columns from its first row on down by its number of rows.
    /// </summary>
    public object Insert(object Shift)
    {
      // Shift is ignored and cells always move down; Excel can also shift them right.
      int nCount = LastRow - Row + 1;
      List<long> oKeys = new List<long>(m_oSheet.m_oCells.Keys);
      oKeys.Sort();
      oKeys.Reverse();
      foreach (long nKey in oKeys)
      {
        int nRow = (int)(nKey >> 32);
        int nCol = (int)(nKey & 0xFFFFFFFF);
        if (nRow >= Row && nCol >= Column && nCol <= LastColumn)
        {
          m_oSheet.m_oCells[Worksheet.Key(nRow + nCount, nCol)] = m_oSheet.m_oCells[nKey];
          m_oSheet.m_oCells.Remove(nKey);
        }
      }
      return true;
    }

    /// <summary>
    /// Copies values, colours, styles and comments to Destination (its top left cell), on any sheet.
    /// </summary>
    public object Copy(object Destination)
    {
      // Excel copies to the clipboard when Destination is omitted; here Destination is always
      // taken as the target range.
      Range oTarget = (Range)Destination;
      List<KeyValuePair<long, Worksheet.Cell>> oCopies = new List<KeyValuePair<long, Worksheet.Cell>>();
      ForEach((r, c, oCell) => oCopies.Add(new KeyValuePair<long, Worksheet.Cell>(Worksheet.Key(r - Row + oTarget.Row, c - Column + oTarget.Column), oCell.Clone())), false);
      foreach (KeyValuePair<long, Worksheet.Cell> oCopy in oCopies)
      {
        oTarget.m_oSheet.m_oCells[oCopy.Key] = oCopy.Value;
      }
      return true;
    }

    internal void ForEach(Action<int, int, Worksheet.Cell> oAction, bool bCreate)
    {
      if (bCreate)
      {
        for (int r = Row; r <= LastRow; r++)
        {
          for (int c = Column; c <= LastColumn; c++)
          {
            oAction(r, c, m_oSheet.GetCell(r, c, true));
          }
        }
        return;
      }
      foreach (KeyValuePair<long, Worksheet.Cell> oPair in new List<KeyValuePair<long, Worksheet.Cell>>(m_oSheet.m_oCells))
      {
        int r = (int)(oPair.Key >> 32);
        int c = (int)(oPair.Key & 0xFFFFFFFF);
        if (r >= Row && r <= LastRow && c >= Column && c <= LastColumn)
        {
          oAction(r, c, oPair.Value);
        }
      }
    }

    internal Worksheet.Cell FirstCell
    {
      get { return m_oSheet.GetCell(Row, Column, false); }
    }

    private static object ToCellValue(object oValue)
    {
      // Text stays text, where Excel turns number-like text such as "12" into a number.
      if (oValue == null || oValue is string || oValue is bool || oValue is double)
      {
        return oValue;
      }
      if (oValue is DateTime)
      {
        return ((DateTime)oValue).ToOADate();
      }
      if (oValue is IConvertible && !(oValue is char) && !(oValue is Enum))
      {
        return Convert.ToDouble(oValue, CultureInfo.InvariantCulture);
      }
      return oValue.ToString();
    }
  }

  /// <summary>
  /// Font of a range or a style: the colour as OLE colour (0xBBGGRR).
  /// </summary>
  public class Font
  {
    private Range m_oRange;
    private object m_oColor;

    internal Font(Range oRange)
    {
      m_oRange = oRange;
    }

    public object Color
    {
      get
      {
        if (m_oRange == null)
        {
          return m_oColor;
        }
        // A cell never given a font colour reads null here, where Excel reports 0 (black).
        Worksheet.Cell oCell = m_oRange.FirstCell;
        return oCell == null ? null : oCell.FontColor;
      }
      set
      {
        if (m_oRange == null)
        {
          m_oColor = value;
        }
        else
        {
          m_oRange.ForEach((r, c, oCell) => oCell.FontColor = value, true);
        }
      }
    }
  }

  /// <summary>
  /// Fill of a range or a style: the colour as OLE colour (0xBBGGRR).
  /// </summary>
  public class Interior
  {
    private Range m_oRange;
    private object m_oColor;

    internal Interior(Range oRange)
    {
      m_oRange = oRange;
    }

    public object Color
    {
      get
      {
        if (m_oRange == null)
        {
          return m_oColor;
        }
        // A cell never given a fill reads null here, where Excel reports 16777215 (white) for no
        // fill.
        Worksheet.Cell oCell = m_oRange.FirstCell;
        return oCell == null ? null : oCell.InteriorColor;
      }
      set
      {
        if (m_oRange == null)
        {
          m_oColor = value;
        }
        else
        {
          m_oRange.ForEach((r, c, oCell) => oCell.InteriorColor = value, true);
        }
      }
    }
  }

  public class Comment
  {
  }

  public class Styles
  {
    private List<Style> m_oStyles = new List<Style>();

    internal List<Style> All
    {
      get { return m_oStyles; }
    }

    /// <summary>
    /// Adds a style; an existing one of that name is replaced.
    /// </summary>
    public Style Add(string Name, object BasedOn)
    {
      // BasedOn is ignored, and a name already in use is replaced, where Excel raises an error.
      m_oStyles.RemoveAll(s => s.Name == Name);
      Style oStyle = new Style(Name);
      m_oStyles.Add(oStyle);
      return oStyle;
    }
  }

  public class Style
  {
    private Font m_oFont = new Font(null);
    private Interior m_oInterior = new Interior(null);

    internal Style(string sName)
    {
      Name = sName;
    }

    public string Name { get; private set; }

    public Font Font
    {
      get { return m_oFont; }
    }

    public Interior Interior
    {
      get { return m_oInterior; }
    }
  }
}
