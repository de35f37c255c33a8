/*
 * Lays out a kinetic result with several reads per well for one label. Every cell gets its own
 * sub-section, with cycles across the columns and scans, temperature and time down the rows. Init
 * must run first to size the per-cell extra column counts. Row headers, row counts and
 * ToVirtualPoint share one row layout, chosen by whether time is shown per well, and
 * ToVirtualPoint also sets each point's sub-section to its cell index.
 */
namespace Garlario.At.XFluor.ExcelOutput
{
  using Garlario.At.Common.Results;

  public class ExcelSingleKineticMRWMapper : ExcelViewModeMapper
  {
    #region data
    /// <summary>
    /// When true, one time row follows each scan row; when false, a shared time-per-cycle row comes
    /// first.
    /// </summary>
    private bool m_bTimePerWell;

    /// <summary>
    /// Holds one extra column count per cell, sized in Init.
    /// </summary>
    private int[] m_iAdditionalHeader;
    #endregion

    #region views

    public override void Init()
    {
      m_bTimePerWell = Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.PerWell ? true : false;
      m_iAdditionalHeader = new int[DataReducedMapper.GetCellCount()];
      for (int i = 0; i < m_iAdditionalHeader.Length; ++i)
      {
        m_iAdditionalHeader[i] = 0;
      }
    }

    public override int GetFixHeaderCount(int iSubSectionIndex)
    {
      return GetRowCount(iSubSectionIndex);
    }

    public override string GetFixHeader(int iSubSectionIndex, int iIndex)
    {
      return GetRowHeader(iSubSectionIndex, iIndex);
    }

    public override ExcelPoint.ContentTypes GetFixHeaderTag()
    {
      return ExcelPoint.ContentTypes.RowHeader;
    }


    /// <summary>
    /// Four cell headers give 4*2-1 = 7 rows with per-well time (temperature, then headers
    /// interleaved with time rows), or 4+2 = 6 rows otherwise.
    /// </summary>
    public override int GetRowCount()
    {
      int iRowCount = Section.GetCellHeaderCount();
      if (!m_bTimePerWell)
      {
        iRowCount += 2;
      }
      else
      {
        iRowCount *= 2;
        iRowCount -= 1;
      }
      return iRowCount;
    }

    /// <summary>
    /// Columns are every cycle plus the extra count stored for cell 0.
    /// </summary>
    public override int GetColCount()
    {
      int iColCount = Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
      return iColCount;
    }

    public override int GetInfoColCount()
    {
      return 1;
    }

    public override int GetInfoRowCount()
    {
      if (m_bTimePerWell)
      {
        return 2;
      }
      return 3;
    }

    /// <summary>
    /// One sub-section per cell.
    /// </summary>
    public override int GetSubSectionCount()
    {
      int iSubSectionCount = DataReducedMapper.GetCellCount();
      return iSubSectionCount;
    }

    public override bool HasSubSection()
    {
      return true;
    }

    /// <summary>
    /// The header names the sub-section's well. ToRedColRow's second output is the well column and
    /// its third the well row, and a negative value gives an empty string.
    /// </summary>
    public override string GetTabelHeader(int index)
    {
      int iInd = 0;
      iInd = index;
      int iCol = 0;
      int iRow = 0;
      ToRedColRow(iInd, ref iCol, ref iRow);
      int nRow = iRow;
      int nCol = iCol;
      if (nRow < 0 || nCol < 0)
      {
        return "";
      }
      return Section.GetWellName((uint) nRow, (uint) nCol);
    }

    /// <summary>
    /// With per-well time, row 0 is temperature and rows 1 and 2 name cell headers 0 and 1. After
    /// that, odd rows are cell headers (row 3 gives 4/2 = 2) and even rows are time rows. Otherwise
    /// rows 0 and 1 are time per cycle and temperature, and row n names cell header n - 2.
    /// </summary>
    public override string GetRowHeader(int index)
    {
      int iInd = 0;
      if (m_bTimePerWell)
      {
        if (index == 0)
        {
          return DataProvider.GetText("Temp");
        }
        if (index > 2 && index % 2 == 0)
        {
          return DataProvider.GetText("TimePerWell");
        }
        if (index > 2)
        {
          index++;
        }
        iInd = index/2;
      }
      else
      {
        if (index == 0)
        {
          return DataProvider.GetText("TimePerCycle");
        }
        if (index == 1)
        {
          return DataProvider.GetText("Temp");
        }
        iInd = index - 2;
      }
      int iCol = 0;
      int iRow = 0;
      ToRedColRow(iInd, ref iCol, ref iRow);

      var header = Section.GetCellHeader(iInd);
      return header;
    }

    /// <summary>
    /// Cycle columns are numbered from 1.
    /// </summary>
    public override string GetColHeader(int index)
    {
      return (index + 1).ToString();
    }

    public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
    {
      return 1;
    }

    public override string GetAdditionalHeader(int i)
    {
      return i.ToString();
    }

    /// <summary>
    /// Adds one extra column for the given cell.
    /// </summary>
    public override void AddAdditionalHeader(int iSubSectionIndex)
    {
      m_iAdditionalHeader[iSubSectionIndex]++;
    }

    /// <summary>
    /// Sets every cell's extra column count to iLastCycle, replacing earlier increments.
    /// </summary>
    public override void UpdateAdditionalHeader(int iLastCycle)
    {
      for (int i = 0; i < m_iAdditionalHeader.Length; ++i)
      {
        m_iAdditionalHeader[i] = iLastCycle;
      }
    }

    public override string GetSubSectionHeader(int index)
    {
      return DataProvider.GetText("Cycles/Well");
    }
    #endregion

    #region alignment
    /// <summary>
    /// The row math mirrors the row headers. Without per-well time, scan s goes to row s+4, which
    /// is header row s+2. With per-well time, scans 0 to 2 go to rows 3 to 5 and scan 3 goes to row
    /// 7. The cell index, clamped at 0, becomes the sub-section.
    /// </summary>
    public override ExcelPoint ToVirtualPoint(ExcelPoint point)
    {
      ExcelPoint result = null;
      switch (point.ContentType)
      {
        case ExcelPoint.ContentTypes.MeanData:
          return null;
        case ExcelPoint.ContentTypes.MeanTime:
          return null;
        case ExcelPoint.ContentTypes.MultipleReadsPerWell:
          result = new ExcelPoint(point);
          result.Col = CycleToColumn(point.Cycle);
          if (!m_bTimePerWell)
          {
            result.Row = point.Scan + 4;
          }
          else
          {
            result.Row = point.Scan;
            if (result.Row > 2)
            {
              result.Row *= 2;
              result.Row += 1;
            }
            else
            {
              result.Row += 3;
            }
          }
          int i = ToIndex(point.Col, point.Row);
          result.SubSection = System.Math.Max(0, i);
          break;
        // Time rows exist only with per-well time and only from scan 2 on; scan 2 lands on row 6,
        // which is header row 4, a TimePerWell caption.
        case ExcelPoint.ContentTypes.MultipleReadsPerWellTime:
          if (!m_bTimePerWell)
          {
            return null;
          }
          result = new ExcelPoint(point);
          result.Col = CycleToColumn(point.Cycle);
          result.Row = point.Scan;
          if (result.Row > 1)
          {
            result.Row *= 2;
            result.Row += 2;
          }
          else
          {
            return null;
          }
          int i2 = ToIndex(point.Col, point.Row);
          result.SubSection = System.Math.Max(0, i2);
          break;
        // The shared time-per-cycle row is row 2, which is header row 0, so it is dropped when
        // time is shown per well.
        case ExcelPoint.ContentTypes.CycleTime:
          if (m_bTimePerWell)
          {
            return null;
          }
          result = new ExcelPoint(point);
          result.Row = 2;
          result.Col = CycleToColumn(point.Cycle);
          int i1 = ToIndex(point.Col, point.Row);
          // The cell index is added to the sub-section copied from the point, not assigned.
          result.SubSection += System.Math.Max(0, i1);
          break;
        case ExcelPoint.ContentTypes.CycleTemp:
          result = new ExcelPoint(point);
          if (m_bTimePerWell)
          {
            result.Row = 2;
          }
          else
          {
            result.Row = 3;
          }
          result.Col = CycleToColumn(point.Cycle);
          int i3 = ToIndex(point.Col, point.Row);
          result.SubSection += System.Math.Max(0, i3);
          break;
        case ExcelPoint.ContentTypes.AdditionalHeader:
          result = new ExcelPoint(point);
          result.Col = point.Cycle;
          result.Row = 1;
          break;
        case ExcelPoint.ContentTypes.ColHeader:
          result = new ExcelPoint(point);
          result.Col = point.Col + 1;
          result.Row = 1;
          break;
        case ExcelPoint.ContentTypes.RowHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = point.Row + 2;
          break;
        case ExcelPoint.ContentTypes.SubSectionHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = 0;
          break;
        case ExcelPoint.ContentTypes.TableHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = 1;
          break;
        default:
          return null;
      }

      if (result != null)
      {
        // A negative position drops the point; every point kept gets FixRow 1.
        if ((result.Col < 0) || (result.Row < 0))
        {
          return null;
        }
        result.FixRow = 1;
      }

      return result;
    }
    #endregion

    #region private helpers
    private int CycleOffset(int cycle)
    {
      if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
      {
        return (cycle - 1);
      }
      return (cycle - Section.GetSettings().FromCycle);
    }

    /// <summary>
    /// The column is the cycle number itself, so cycle 1 lands in column 1, beside row header
    /// column 0.
    /// </summary>
    private int CycleToColumn(int cycle)
    {
      return (cycle);
    }
    #endregion
  }
}
