/*
 * Lays out kinetic results for several labels as Excel sub-sections. A label read at more than one
 * point per well gets one sub-section per cell, and any other label gets a single sub-section.
 * Init must run first: it builds the table of each label's first sub-section index, which the
 * per-sub-section overloads use to map a flat index back to its label. The overloads without a
 * sub-section argument, and CycleToColumn, read the level stored by SetSubSectionLevel, so that
 * call must come before them. ToVirtualPoint places data, time, temperature and header points on
 * rows and columns that line up with the headers these methods report.
 */
namespace Garlario.At.XFluor.ExcelOutput
{
  using System.Collections.Generic;

  using Garlario.At.Common.Results;

  internal class ExcelMultilabelKineticMRWMapper : ExcelViewModeMapper
  {
    #region data
    /// <summary>
    /// Set in Init. When true, rows hold one time row per well; when false, a single time-per-cycle
    /// row is shared.
    /// </summary>
    private bool m_bTimePerWell;

    /// <summary>
    /// True when every cycle is shown; otherwise columns cover only FromCycle to ToCycle.
    /// </summary>
    private bool m_bAllCycles;

    /// <summary>
    /// Label level stored by SetSubSectionLevel. It is read by the overloads without a sub-section
    /// index and by CycleToColumn.
    /// </summary>
    private int m_nCurrentSubSectionLevel;

    /// <summary>
    /// Holds each label's first flat sub-section index, in ascending order, as filled by Init.
    /// </summary>
    private int[] m_iSubSectionIndexOffset;

    /// <summary>
    /// Holds one entry per label, starting at 0 and set by SetSubSectionLevelOffset.
    /// GetAdditionalRowCount reports it only for a label's first sub-section.
    /// </summary>
    private readonly List<int> m_oArrMRWOffSet = new List<int>();

    /// <summary>
    /// Holds, for each flat sub-section, the extra columns added to the cycle count.
    /// AddAdditionalHeader raises an entry and UpdateAdditionalHeader overwrites them all.
    /// </summary>
    private int[] m_iAdditionalHeader;

    /// <summary>
    /// Total number of flat sub-sections, which is the running sum reached at the end of Init.
    /// </summary>
    private int m_iSubSectionCount;

    #endregion

    #region views

    /// <summary>
    /// Assigns flat sub-section ranges per label. Example: label 0 has three points per well, the
    /// cell count is 4, and label 1 has one point. The offsets become {0, 4} and the count 5, so
    /// label 0 owns indexes 0 to 3 and label 1 owns index 4.
    /// </summary>
    public override void Init()
    {
      m_bTimePerWell = Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.PerWell ? true : false;
      m_bAllCycles = Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles ? true : false;
      m_iSubSectionIndexOffset = new int[Section.GetNumberOfLabels()];
      int iSCI = 0;
      for (int i = 0; i < Section.GetNumberOfLabels(); ++i)
      {
        m_iSubSectionIndexOffset[i] = iSCI;
        int iMRWCount = Section.GetNumberOfMRWPoints(i);
        if (iMRWCount > 1)
        {
          iSCI += DataReducedMapper.GetCellCount();
        }
        else
        {
          iSCI += 1;
        }
        m_oArrMRWOffSet.Add(0);
      }
      m_iSubSectionCount = iSCI;
      m_iAdditionalHeader = new int[iSCI];
      for (int i = 0; i < m_iAdditionalHeader.Length; ++i)
      {
        m_iAdditionalHeader[i] = 0;
      }
    }

    /// <summary>
    /// Multi-point labels and single-point labels count their rows differently, so sub-section
    /// heights differ.
    /// </summary>
    public override bool HaveAllSubSectionsSameHeight()
    {
      return false;
    }

    /// <summary>
    /// The fix header column is the row header list, so its length equals that sub-section's row
    /// count.
    /// </summary>
    public override int GetFixHeaderCount(int iSubSectionIndex)
    {
      return GetRowCount(iSubSectionIndex);
    }

    public override string GetFixHeader(int iSubSectionIndex, int iIndex)
    {
      return GetRowHeader(iSubSectionIndex, iIndex);
    }

    /// <summary>
    /// returns the type of fix header
    /// </summary>
    public override ExcelPoint.ContentTypes GetFixHeaderTag()
    {
      return ExcelPoint.ContentTypes.RowHeader;
    }

    /// <summary>
    /// Counts rows for the level stored by SetSubSectionLevel. With several points per well, rows
    /// are the cell headers plus a time-per-cycle row and a temperature row; with per-well time
    /// they are a temperature row plus headers interleaved with time rows, so three headers give
    /// 3*2-1 = 5. Otherwise there is one row per cell, plus one when mean values are shown. Four
    /// cells then give 4*2+1 = 9 rows with per-well time, or 4+2 = 6 rows with the shared time and
    /// temperature rows.
    /// </summary>
    public override int GetRowCount()
    {
      int iMRWCount = Section.GetNumberOfMRWPoints(m_nCurrentSubSectionLevel);
      if (iMRWCount > 1)
      {
        // the multiple read per well lines are displayed
        int iRowCount = Section.GetCellHeaderCount(m_nCurrentSubSectionLevel);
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

      // single kinetic mode without mrw -> like prev. version

      int iPlateCount = DataReducedMapper.GetCellCount();
      if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.MeanValues)
      {
        iPlateCount++;
      }

      if (m_bTimePerWell)
      {
        iPlateCount *= 2;
        iPlateCount++;
      }
      else
      {
        iPlateCount += 2;
      }

      return iPlateCount;
    }

    /// <summary>
    /// Counts rows like GetRowCount(), but for the label that owns the given flat sub-section.
    /// </summary>
    public override int GetRowCount(int nSubSectionIndex)
    {
      // Finds the owning label. Any index at or past the last label's first index belongs to the
      // last label; otherwise the scan keeps the last label whose first index does not exceed it.
      // With offsets {0, 4}, index 2 stops at offset 4 and yields level 0.
      int iSubSectionLevel = 0;
      if (nSubSectionIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (nSubSectionIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      // we interpret the cols here as cycles
      int iMRWCount = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      if (iMRWCount > 1)
      {
        // the multiple read per well lines are displayed
        int iRowCount = Section.GetCellHeaderCount(iSubSectionLevel);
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

      // single kinetic mode without mrw -> like prev. version
      int iPlateCount = DataReducedMapper.GetCellCount();
      if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.MeanValues)
      {
        iPlateCount++;
      }

      if (m_bTimePerWell)
      {
        iPlateCount *= 2;
        iPlateCount++;
      }
      else
      {
        iPlateCount += 2;
      }

      return iPlateCount;
    }

    /// <summary>
    /// Only a label's first sub-section reports an extra row count. With offsets {0, 4}, index 4
    /// returns the value set for label 1, and index 2 returns 0 because it matches no label start.
    /// </summary>
    public override int GetAdditionalRowCount(int nSubSectionIndex)
    {
      int iSubSectionLevel = 0;
      bool bFound = false;
      for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
      {
        if (nSubSectionIndex == m_iSubSectionIndexOffset[i])
        {
          iSubSectionLevel = i;
          bFound = true;
          break;
        }
      }

      if (bFound)
      {
        return m_oArrMRWOffSet[iSubSectionLevel];
      }
      return 0;
    }

    /// <summary>
    /// With several points per well, or with all cycles shown, columns are every cycle plus the
    /// extra count stored for sub-section 0. Otherwise they span the chosen range inclusively, so
    /// cycles 3 to 7 give 7 - 3 + 1 = 5 columns.
    /// </summary>
    public override int GetColCount()
    {
      int iMRWCount = Section.GetNumberOfMRWPoints(m_nCurrentSubSectionLevel);
      if (iMRWCount > 1)
      {
        int iColCount = Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
        return iColCount;
      }

      if (m_bAllCycles)
      {
        int iColCount = Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
        return iColCount;
      }

      int iSelectedCols = Section.GetSettings().ToCycle -
                          Section.GetSettings().FromCycle + 1;
      return iSelectedCols;
    }

    public override int GetColCount(int nSubSectionIndex)
    {
      int iSubSectionLevel = 0;
      if (nSubSectionIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (nSubSectionIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      int iMRWCount = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      if (iMRWCount > 1)
      {
        // This overload reads the extra column count for the given flat sub-section, not for
        // sub-section 0.
        int iColCount = Section.GetNumberOfCycles() + m_iAdditionalHeader[nSubSectionIndex];
        return iColCount;
      }
      if (m_bAllCycles)
      {
        int iColCount = Section.GetNumberOfCycles() + m_iAdditionalHeader[nSubSectionIndex];
        return iColCount;
      }

      int iSelectedCols = Section.GetSettings().ToCycle -
                          Section.GetSettings().FromCycle + 1;
      return iSelectedCols;
    }

    public override int GetInfoColCount()
    {
      return 1;
    }

    public override int GetInfoRowCount()
    {
      return 1;
    }

    public override int GetSubSectionCount()
    {
      return m_iSubSectionCount;
    }

    /// <summary>
    /// Every sub-section of a multi-point label shares the localized Cycles/Well caption; a
    /// single-point label shows its label name.
    /// </summary>
    public override string GetSubSectionHeader(int nIndex)
    {
      int iSubSectionLevel = 0;
      if (nIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (nIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      int iMRWCount = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      if (iMRWCount > 1)
      {
        return DataProvider.GetText("Cycles/Well");
      }

      return Section.GetLabelName(iSubSectionLevel);
    }

    public override bool HasSubSection()
    {
      return true;
    }

    /// <summary>
    /// One level per label, matching the length of the offset table built by Init.
    /// </summary>
    public override int GetSubSectionLevels()
    {
      int iLevels = Section.GetNumberOfLabels();
      return iLevels;
    }

    public override void SetSubSectionLevel(int nLevel)
    {
      m_nCurrentSubSectionLevel = nLevel;
    }

    /// <summary>
    /// nLevel indexes the per-label list filled in Init, so it must be below the label count.
    /// </summary>
    public override void SetSubSectionLevelOffset(int nLevel, int nOffset)
    {
      m_oArrMRWOffSet[nLevel] = nOffset;
    }

    /// <summary>
    /// For a multi-point label the header names the sub-section's well. The position inside the
    /// label is computed first: flat index 6 with label start 4 gives cell 2. ToRedColRow's second
    /// output then becomes the well column and its third the well row, and a negative value yields
    /// an empty string. Other labels get the localized CycleNo caption.
    /// </summary>
    public override string GetTabelHeader(int nIndex)
    {
      int iSubSectionLevel = 0;
      if (nIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (nIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      int iMRWCount = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      if (iMRWCount > 1)
      {
        int iInd = 0;
        iInd = nIndex - m_iSubSectionIndexOffset[iSubSectionLevel];

        int iCol = 0;
        int iRow = 0;
        ToRedColRow(iInd, ref iRow, ref iCol);
        int nRow = iCol;
        int nCol = iRow;
        if (nRow < 0 || nCol < 0)
        {
          return "";
        }
        return Section.GetWellName((uint) nRow, (uint) nCol);
      }

      return DataProvider.GetText("CycleNo");
    }

    /// <summary>
    /// The row order here must match GetRowCount and ToVirtualPoint. For a multi-point label with
    /// per-well time, row 0 is temperature and rows 1 and 2 name cell headers 0 and 1. From row 3
    /// on, odd rows are cell headers and even rows are time rows: row 3 becomes 4/2 = 2 and row 5
    /// becomes 6/2 = 3. Without per-well time, rows 0 and 1 are time per cycle and temperature, and
    /// row n names cell header n - 2.
    /// </summary>
    public override string GetRowHeader(int nIndex)
    {
      int iMRWPoints = Section.GetNumberOfMRWPoints(m_nCurrentSubSectionLevel);
      if (iMRWPoints > 1)
      {
        int iIndex = 0;
        if (m_bTimePerWell)
        {
          if (nIndex == 0)
          {
            return DataProvider.GetText("Temp");
          }
          if (nIndex > 2 && nIndex % 2 == 0)
          {
            return DataProvider.GetText("TimePerWell");
          }
          if (nIndex > 2)
          {
            nIndex++;
          }
          iIndex = nIndex / 2;
        }
        else
        {
          if (nIndex == 0)
          {
            return DataProvider.GetText("TimePerCycle");
          }
          if (nIndex == 1)
          {
            return DataProvider.GetText("Temp");
          }
          iIndex = nIndex - 2;
        }
        var header = Section.GetCellHeader(iIndex, m_nCurrentSubSectionLevel);
        return header;
      }

      // For a single-point label with per-well time, temperature is row 0 and a time row follows
      // each well, so odd row n names well (n - 1) / 2 and row 3 gives well 1. Otherwise wells
      // start at row 2 after the time and temperature rows.
      int iInd = 0;
      if (m_bTimePerWell)
      {
        if (nIndex == 0)
        {
          return DataProvider.GetText("Temp");
        }
        if (nIndex % 2 == 0)
        {
          return DataProvider.GetText("TimePerWell");
        }
        iInd = (nIndex - 1) / 2;
      }
      else
      {
        if (nIndex == 0)
        {
          return DataProvider.GetText("TimePerCycle");
        }
        if (nIndex == 1)
        {
          return DataProvider.GetText("Temp");
        }
        iInd = nIndex - 2;
      }
      int iCol = 0;
      int iRow = 0;
      ToRedColRow(iInd, ref iRow, ref iCol);
      int nRow = iCol;
      int nCol = iRow;
      if (nRow < 0 || nCol < 0)
      {
        return "";
      }
      return Section.GetWellName((uint) nRow, (uint) nCol);
    }

    /// <summary>
    /// Uses the same row layout as GetRowHeader(int), resolved for the label that owns the flat
    /// sub-section rather than the current level.
    /// </summary>
    public override string GetRowHeader(int iSubSectionIndex, int nIndex)
    {
      int iSubSectionLevel = 0;
      if (iSubSectionIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (iSubSectionIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      int iMRWPoints = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      if (iMRWPoints > 1)
      {
        int iIndex = 0;
        if (m_bTimePerWell)
        {
          if (nIndex == 0)
          {
            return DataProvider.GetText("Temp");
          }
          if (nIndex > 2 && nIndex % 2 == 0)
          {
            return DataProvider.GetText("TimePerWell");
          }
          if (nIndex > 2)
          {
            nIndex++;
          }
          iIndex = nIndex / 2;
        }
        else
        {
          if (nIndex == 0)
          {
            return DataProvider.GetText("TimePerCycle");
          }
          if (nIndex == 1)
          {
            return DataProvider.GetText("Temp");
          }
          iIndex = nIndex - 2;
        }
        var header = Section.GetCellHeader(iIndex, iSubSectionLevel);
        return header;
      }

      int iInd = 0;
      if (m_bTimePerWell)
      {
        if (nIndex == 0)
        {
          return DataProvider.GetText("Temp");
        }
        if (nIndex % 2 == 0)
        {
          return DataProvider.GetText("TimePerWell");
        }
        iInd = (nIndex - 1) / 2;
      }
      else
      {
        if (nIndex == 0)
        {
          return DataProvider.GetText("TimePerCycle");
        }
        if (nIndex == 1)
        {
          return DataProvider.GetText("Temp");
        }
        iInd = nIndex - 2;
      }
      int iCol = 0;
      int iRow = 0;
      ToRedColRow(iInd, ref iRow, ref iCol);
      int nRow = iCol;
      int nCol = iRow;
      if (nRow < 0 || nCol < 0)
      {
        return "";
      }
      return Section.GetWellName((uint) nRow, (uint) nCol);
    }
    
    /// <summary>
    /// Column captions count cycles from 1 unless a cycle range is chosen. In that case column 0 is
    /// FromCycle, so with FromCycle 3, index 0 shows 3.
    /// </summary>
    public override string GetColHeader(int nIndex)
    {
      int iMRWPoints = Section.GetNumberOfMRWPoints(m_nCurrentSubSectionLevel);
      // we use the cols for cycles here
      if (iMRWPoints > 1)
      {
        return (nIndex + 1).ToString();
      }
      if (m_bAllCycles)
      {
        return "" + (nIndex + 1);
      }
      return "" + (nIndex + Section.GetSettings().FromCycle);
    }

    /// <summary>
    /// Produces the same captions as GetColHeader(int), but decides multi-point by the label that
    /// owns the flat sub-section.
    /// </summary>
    public override string GetColHeader(int iSubSectionIndex, int nIndex)
    {
      int iSubSectionLevel = 0;
      if (iSubSectionIndex >= m_iSubSectionIndexOffset[m_iSubSectionIndexOffset.Length - 1])
      {
        iSubSectionLevel = m_iSubSectionIndexOffset.Length - 1;
      }
      else
      {
        for (int i = 0; i < m_iSubSectionIndexOffset.Length; ++i)
        {
          if (iSubSectionIndex < m_iSubSectionIndexOffset[i])
          {
            break;
          }
          iSubSectionLevel = i;
        }
      }

      int iMRWPoints = Section.GetNumberOfMRWPoints(iSubSectionLevel);
      // we use the cols for cycles here
      if (iMRWPoints > 1)
      {
        return (nIndex + 1).ToString();
      }
      if (m_bAllCycles)
      {
        return "" + (nIndex + 1);
      }
      return "" + (nIndex + Section.GetSettings().FromCycle);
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
    /// Adds one extra column to the given flat sub-section, which widens GetColCount for it.
    /// </summary>
    public override void AddAdditionalHeader(int iSubSectionIndex)
    {
      m_iAdditionalHeader[iSubSectionIndex]++;
    }

    /// <summary>
    /// Gives every sub-section the same extra column count, iLastCycle, replacing any increments
    /// made so far.
    /// </summary>
    public override void UpdateAdditionalHeader(int iLastCycle)
    {
      for (int i = 0; i < m_iAdditionalHeader.Length; ++i)
      {
        m_iAdditionalHeader[i] = iLastCycle;
      }
    }
    #endregion

    #region alignment
    /// <summary>
    /// Maps a data or header point to its row and column inside a sub-section, or returns null for
    /// types this view does not show. Mean values and mean times have no place in this layout.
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

          // For a multi-point label each cell is its own sub-section, and the row comes from the
          // scan. Without per-well time, scan 0 lands on row 4, which RowHeader's +2 shift pairs
          // with header row 2, the first cell header. With per-well time, scans 0 to 2 take rows 3
          // to 5 and later scans take 2*scan+1, so scan 3 goes to row 7, which is header row 5,
          // cell header 3.
          if (Section.GetNumberOfMRWPoints(point.SubSection) > 1)
          {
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
            // The flat sub-section is the cell index plus the label's first sub-section index.
            int i = ToIndex(point.Col, point.Row);
            result.SubSection = i;
            result.SubSection += m_iSubSectionIndexOffset[point.SubSection];
          }
          else
          {
            // A single-point label uses one sub-section with one row per well. Per-well time
            // spaces wells two rows apart from row 3 (well 1 at row 5), leaving the row below each
            // for its time. Otherwise wells start at row 4, which is header row 2.
            result.Col = CycleToColumn(point.Cycle);
            result.Row = ToIndex(point.Col, point.Row);
            if (m_bTimePerWell)
            {
              result.Row *= 2;
              result.Row += 3;
            }
            else
            {
              result.Row += 4;
            }
            result.SubSection = m_iSubSectionIndexOffset[point.SubSection];
          }
          break;
        // Per-well times appear only when time is shown per well. For multi-point labels, scans
        // below 2 have no time row and are dropped; scan 2 lands on row 6, which is header row 4,
        // a TimePerWell caption.
        case ExcelPoint.ContentTypes.MultipleReadsPerWellTime:
          if (!m_bTimePerWell)
          {
            return null;
          }
          result = new ExcelPoint(point);
          if (Section.GetNumberOfMRWPoints(point.SubSection) > 1)
          {
            result.Col = CycleToColumn(point.Cycle);
            if (!m_bTimePerWell)
            {
              result.Row = point.Scan + 4;
            }
            else
            {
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
            }
            int i = ToIndex(point.Col, point.Row);
            result.SubSection = i;
            result.SubSection += m_iSubSectionIndexOffset[point.SubSection];
          }
          else
          {
            // For a single-point label, the time of well k sits just below its value, at row 2k+4.
            result.Col = CycleToColumn(point.Cycle);
            result.Row = ToIndex(point.Col, point.Row);
            if (m_bTimePerWell)
            {
              result.Row *= 2;
              result.Row += 4;
            }
            else
            {
              result.Row += 5;
            }
            result.SubSection = m_iSubSectionIndexOffset[point.SubSection];
          }
          break;
        // The shared time-per-cycle row is row 2, which is header row 0. It is skipped when time
        // is shown per well.
        case ExcelPoint.ContentTypes.CycleTime:
          if (m_bTimePerWell)
          {
            return null;
          }
          result = new ExcelPoint(point);
          result.Col = CycleToColumn(point.Cycle);
          result.Row = 2;
          ToIndex(point.Col, point.Row);
          break;
        // Temperature lines up with the Temp header: header row 0 (row 2) with per-well time, and
        // header row 1 (row 3) otherwise.
        case ExcelPoint.ContentTypes.CycleTemp:
          result = new ExcelPoint(point);
          result.Col = CycleToColumn(point.Cycle);
          if (m_bTimePerWell)
          {
            result.Row = 2;
          }
          else
          {
            result.Row = 3;
          }
          break;
        // An additional header takes the cycle number as its column and sits on row 1 beside the
        // column headers.
        case ExcelPoint.ContentTypes.AdditionalHeader:
          result = new ExcelPoint(point);
          result.Col = point.Cycle;
          result.Row = 1;
          break;
        // Column headers are shifted one column right, past the row header column 0.
        case ExcelPoint.ContentTypes.ColHeader:
          result = new ExcelPoint(point);
          result.Col = point.Col + 1;
          result.Row = 1;
          break;
        // Row headers sit in column 0, two rows down, below the sub-section header row and the
        // column header row.
        case ExcelPoint.ContentTypes.RowHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = point.Row + 2;
          break;
        case ExcelPoint.ContentTypes.SubSectionHeader:
          result = new ExcelPoint(point);
          // we want the right hand side to be filled with data (no access is possible)
          result.Col = 0;
          result.Row = 0;
          break;
        case ExcelPoint.ContentTypes.SubSectionHeaderMRW:
          result = new ExcelPoint(point);
          // we want the right hand side to be filled with data (no access is possible)
          result.Col = 0;
          result.Row = 0;
          break;
        // The table header takes column 0 of row 1, the row the column headers use.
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
        // A negative position, such as -1 from CycleToColumn for a cycle outside the chosen range,
        // drops the point.
        if ((result.Col < 0) || (result.Row < 0))
        {
          return null;
        }
        // An MRW sub-section header gets FixRow one past its own row, which is 1 for row 0; every
        // other point gets FixRow 1.
        if (result.ContentType == ExcelPoint.ContentTypes.SubSectionHeaderMRW)
        {
          result.FixRow = result.Row + 1;
        }
        else
        {
          result.FixRow = 1;
        }
      }

      return result;
    }
    #endregion

    #region private helpers
    /// <summary>
    /// Returns a cycle's zero-based position in the displayed range. Cycle 5 gives 4 when all
    /// cycles are shown, or 2 when FromCycle is 3.
    /// </summary>
    private int CycleOffset(int cycle)
    {
      if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
      {
        return (cycle - 1);
      }
      return (cycle - Section.GetSettings().FromCycle);
    }

    private int CycleToColumn(int cycle)
    {
      // Multiple reads count their columns by cycle. Otherwise a chosen range starts at column 1
      // with FromCycle, as GetColCount and GetColHeader count it, and cycles outside it give -1,
      // which ToVirtualPoint drops.
      if (Section.GetNumberOfMRWPoints(m_nCurrentSubSectionLevel) > 1)
      {
        // Whether the column equals the cycle number is decided by the level stored by
        // SetSubSectionLevel, not by the point's own label.
        return cycle;
      }
      if (!m_bAllCycles && (cycle < Section.GetSettings().FromCycle || cycle > Section.GetSettings().ToCycle))
      {
        return -1;
      }
      return (CycleOffset(cycle) + 1);
    }
    #endregion
  }
}
