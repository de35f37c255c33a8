/*
 * Lays out a scan-kinetic measurement section as worksheet tables. There is one table per reduced
 * cell, one row per cycle below two header rows, and one column per scan point plus time and
 * temperature columns. Init must run first, because it sets the time-per-well flag and sizes the
 * per-subsection counters that GetRowCount and AddAdditionalHeader use. ToVirtualPoint places each
 * incoming point in that grid and GetColHeader labels the same columns, so the two have to change
 * together.
 */
using System;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
  public class ExcelScanKineticMapper : ExcelViewModeMapper
  {
    /// <summary>
    /// True when the section shows a time per well; then each scan column gets its own time column
    /// and the cycle-time column is dropped.
    /// </summary>
    private bool m_bTimePerWell;
    /// <summary>
    /// Extra header rows counted per subsection, one slot per reduced cell, matching
    /// GetSubSectionCount.
    /// </summary>
    private int[] m_iAdditionalHeader;

    public override void Init()
    {
      if (Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.TimePerWell)
        m_bTimePerWell = true;
      else
        m_bTimePerWell = false;

      m_iAdditionalHeader = new int[DataReducedMapper.GetCellCount()];
      for (int i = 0; i < m_iAdditionalHeader.Length; i++)
        m_iAdditionalHeader[i] = 0;
    }

    public override int GetFixHeaderCount(int iSubSectionIndex)
    {
      return (GetColCount(iSubSectionIndex));
    }

    public override string GetFixHeader(int iSubSectionIndex, int iIndex)
    {
      return (GetColHeader(iSubSectionIndex, iIndex));
    }

    public override ExcelPoint.ContentTypes GetFixHeaderTag()
    {
      return ExcelPoint.ContentTypes.ColHeader;
    }

    public override int GetRowCount()
    {
      // Only the first subsection's counter is added, so this assumes every subsection carries the
      // same extra headers and at least one cell exists.
      return (Section.GetNumberOfCycles() + m_iAdditionalHeader[0]);
    }

    public override int GetColCount()
    {
      int result = Section.GetCellHeaderCount();

      // Per-cycle time adds a time and a temperature column; per-well time doubles the headers for
      // a time column beside each one and adds one temperature column. With 3 headers that gives
      // 3+2=5 or 3*2+1=7.
      if (!m_bTimePerWell)
        result += 2;
      else
      {
        result *= 2;
        result += 1;
      }

      return (result);
    }

    public override int GetInfoColCount()
    {
      return (1);
    }

    public override int GetInfoRowCount()
    {
      if (m_bTimePerWell)
        return (2);
      
      return (3);
    }

    public override int GetSubSectionCount()
    {
      int result = DataReducedMapper.GetCellCount();
      return (result);
    }

    public override bool HasSubSection()
    {
      //Workaround für Navigation. In Wirklichkeit gibt es die Subsektionen erst bei den Daten
      return (true);
    }

    /// <summary>
    /// Uses the subsection index as a cell index and looks up the well name at that cell's reduced
    /// row and column.
    /// </summary>
    public override string GetTabelHeader(int index)
    {
      int i = index;
      int row = 0;
      int col = 0;
      // An index at or beyond the cell count gives -1/-1, and any negative value gives an empty
      // header.
      ToRedColRow(i, ref col, ref row);
      int r = row;
      int c = col;

      if (r < 0 || c < 0)
        return "";

      return (Section.GetWellName((UInt32) r, (UInt32) c));
    }

    public override string GetRowHeader(int index)
    {
      return (((int)(index + 1)).ToString());
    }

    public override string GetColHeader(int index)
    {
      int i = 0;

      // Header index k labels virtual column k+1 (see the ColHeader case in ToVirtualPoint). In
      // the per-well layout 0 is temperature, even indexes are time columns and odd index k is
      // cell header k/2, so index 3 gives header 1.
      if (m_bTimePerWell)
      {
        if (index == 0)
          return (DataProvider.GetText("Temp"));

        if (index % 2 == 0)
          return (DataProvider.GetText("TimePerWell"));

        i = index / 2;
      }
      else
      {
        // Per-cycle layout: time, then temperature, then the cell headers shifted by two, so index
        // 4 gives cell header 2.
        if (index == 0)
          return (DataProvider.GetText("TimePerCycle"));

        if (index == 1)
          return (DataProvider.GetText("Temp"));

        i = index - 2;
      }

      int row = 0;
      int col = 0;
      ToRedColRow(i, ref col, ref row);
      string result = Section.GetCellHeader(i);
      return (result);
    }

    public override string GetSubSectionHeader(int index)
    {
      return (DataProvider.GetText("Wavelength/Well"));
    }

    public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
    {
      return (1);
    }

    public override string GetAdditionalHeader(int i)
    {
      return (i.ToString());
    }

    public override void AddAdditionalHeader(int iSubSectionIndex)
    {
      // The index must be below the cell count used in Init, or the array access throws.
      m_iAdditionalHeader[iSubSectionIndex]++;
    }

    public override void UpdateAdditionalHeader(int iLastCycle)
    {
      // Sets every subsection's counter to the last cycle number, so GetRowCount then grows by
      // that number.
      for (int i = 0; i < m_iAdditionalHeader.Length; i++)
        m_iAdditionalHeader[i] = iLastCycle;
    }

    /// <summary>
    /// Returns the virtual grid position of a logical point, or null when this layout has no place
    /// for it. Row 0 holds the subsection header, row 1 the table and column headers, and cycle c
    /// lands on row c+1. Column 0 holds the row headers.
    /// </summary>
    public override ExcelPoint ToVirtualPoint(ExcelPoint point)
    {
      ExcelPoint result = null;

      switch (point.ContentType)
      {
        case ExcelPoint.ContentTypes.MeanData:
          return (null);

        case ExcelPoint.ContentTypes.MeanTime:
          return (null);

        // Scan s goes to column s+3 with per-cycle time (after row header, time and temperature)
        // or to 2s+2 with per-well time, leaving 2s+3 for its time value; scan 2 gives column 5 or
        // 6.
        case ExcelPoint.ContentTypes.ScanData:
          result = new ExcelPoint(point);
          result.Row = (CycleToColumn(point.Cycle));
          result.Row += 2; //als Tabellenkopf kommt noch der ColHeader hinzu!
          if (!m_bTimePerWell)
            result.Col = (point.Scan + 3);
          else
          {
            result.Col = (point.Scan);
            result.Col *= 2;
            result.Col += 2;
          }
          {
            // The subsection comes from the incoming point's own column and row; a column of -1
            // yields the cell count, and a negative index is raised to 0.
            int i = ToIndex(point.Col, point.Row);
            result.SubSection = (Math.Max(0, i));
          }
          break;

        // Time values only get columns in the per-well layout, each right after its scan column.
        case ExcelPoint.ContentTypes.ScanTime:
          if (!m_bTimePerWell)
            return (null);

          result = new ExcelPoint(point);
          result.Row = (CycleToColumn(point.Cycle));
          result.Row += 2; //als Tabellenkopf kommt noch der ColHeader hinzu!
          result.Col = point.Scan;
          result.Col *= 2;
          result.Col += 3;
          {
            int i = ToIndex(point.Col, point.Row);
            result.SubSection = (Math.Max(0, i));
          }
          break;

        // Column 1 is reserved for the cycle time only in the per-cycle layout.
        case ExcelPoint.ContentTypes.CycleTime:
          if (m_bTimePerWell)
            return (null);

          result = new ExcelPoint(point);
          result.Col = 1;
          result.Row = (CycleToColumn(point.Cycle));
          result.Row += 2; //als Tabellenkopf kommt noch der ColHeader hinzu!
          {
            int i = ToIndex(point.Col, point.Row);
            result.SubSection += (Math.Max(0, i));
          }
          break;

        // Temperature sits just before the first scan: column 1 per-well and column 2 per-cycle,
        // matching the Temp header indexes 0 and 1.
        case ExcelPoint.ContentTypes.CycleTemp:
          result = new ExcelPoint(point);
          //Bei timePerCycle Erweiterung um 1 Spalte
          if (m_bTimePerWell)
            result.Col = 1;
          else
            result.Col = 2;

          // The subsection is taken from the incoming point's coordinates, so adding the header
          // rows afterwards does not change it.
          result.Row = CycleToColumn(point.Cycle);
          {
            int i = ToIndex(point.Col, point.Row);
            result.SubSection += (Math.Max(0, i));
          }
          result.Row += 2; //als Tabellenkopf kommt noch der ColHeader hinzu!
          break;

        // Column headers fill row 1, one column right of the header index.
        case ExcelPoint.ContentTypes.ColHeader:
          result = new ExcelPoint(point);
          result.Col = (point.Col + 1); //Linker oberer Kopf
          result.Row = 1;
          break;

        // An additional header becomes the row header of its cycle's row; cycle 3 lands on row 4,
        // column 0.
        case ExcelPoint.ContentTypes.AdditionalHeader:
          result = new ExcelPoint(point);
          result.Row = (point.Cycle + 1);
          result.Col = 0;
          result.ContentType = ExcelPoint.ContentTypes.RowHeader;
          break;

        // Row header index r sits on row r+2 and GetRowHeader labels it r+1, so the label equals
        // the cycle shown on that row.
        case ExcelPoint.ContentTypes.RowHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = (point.Row + 2); //Kopf
          break;

        case ExcelPoint.ContentTypes.SubSectionHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = 0;
          break;

        // The table header shares row 1 with the column headers, in corner column 0.
        case ExcelPoint.ContentTypes.TableHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = 1;
          break;

        default:
          return (null);  
      }

      // Points that fall left of or above the grid are dropped; each kept point gets FixRow 1.
      if (result != null)
      {
        if (result.Col < 0 || result.Row < 0)
          return (null);

        result.FixRow = 1;
      }

      return (result);
    }

    /// <summary>
    /// Zero-based position of a cycle in the displayed range: with all cycles shown, cycle 1 gives
    /// 0; otherwise FromCycle is subtracted, so cycle 7 from cycle 5 gives 2.
    /// </summary>
    private int CycleOffset(int cycle)
    {
      if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.All)
        return (cycle - 1);

      return (cycle - Section.GetSettings().FromCycle);
    }

    /// <summary>
    /// Zero-based cycle position counted from cycle 1, whatever the display settings;
    /// ToVirtualPoint adds the two header rows to it.
    /// </summary>
    private int CycleToColumn(int cycle)
    {
      int i = cycle - 1;
      return (i);
    }
  }
}
