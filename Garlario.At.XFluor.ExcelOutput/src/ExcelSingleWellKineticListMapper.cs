/*
 * Lays out a kinetic list for single wells. There is one row per well, or two when each well also
 * gets a time row, and one column per cycle, with column 0 for well names and column 1 for
 * temperature. Init must run first: it copies the time-per-well and all-cycles display settings
 * into the flags that GetRowCount, GetInfoRowCount, GetColCount, GetRowHeader and ToVirtualPoint
 * read. Without time per well, row 1 carries the per-cycle times and wells start at row 2; with
 * it, each well's data row is followed by its time row. CycleToColumn limits cycles to the
 * configured From–To range unless all cycles are shown, and additional headers counted through
 * AddAdditionalHeader widen the all-cycles grid.
 */
using System;

using Common = Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    class ExcelSingleWellKineticListMapper : ExcelViewModeMapper
    {
        private bool m_bTimePerWell = false;
        private bool m_bAllCycles = false;

        /// <summary>
        /// Highest cycle number seen by GetAdditionalHeaderCount. It starts at -1 so that the first
        /// call always counts.
        /// </summary>
        int m_iLastCycle = -1;
        /// <summary>
        /// Per-subsection count of additional headers, which GetColCount adds in all-cycles mode.
        /// </summary>
        int[] m_iAdditionalHeader = new int[1];

        public override void Init()
        {
            if (Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.TimePerWell)
            {
                m_bTimePerWell = true;
            }
            else
            {
                m_bTimePerWell = false;
            }
            if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
            {
                m_bAllCycles = true;
            }
            else
            {
                m_bAllCycles = false;
            }
        }

        public override int GetRowCount()
        {
            // Example: 4 cells without well mean give 5 rows (4 plus the shared cycle time row),
            // or 8 with time per well.
            int iNumCells = DataReducedMapper.GetCellCount();
            if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Wellmean)
            {
                iNumCells++;
            }

            if (m_bTimePerWell)
            {
                iNumCells *= 2;
            }
            else
            {
                iNumCells++;
            }

            return iNumCells;
        }

          public override int GetInfoColCount()
        {
            return 1;
        }

          public override int GetInfoRowCount()
          {
              // A second info row is needed when the shared cycle time row sits above the wells.
              if (m_bTimePerWell)
              {
                  return 1;
              }
              else
              {
                  return 2;
              }
        }

        public override int GetColCount()
        {
            if (m_bAllCycles)
            {
                // aboslut cycles from 0 to Count
                return Section.GetNumberOfCycles() + 1 + m_iAdditionalHeader[0];
            }
            else
            {
                // Example: From 3 and To 5 give 5 - 3 + 2 = 4 column headers: Temp, 3, 4 and 5.
                return Section.GetSettings().ToCycle - Section.GetSettings().FromCycle + 2;
            }
        }

        public override int GetSubSectionCount()
        {
            // Single Kinetic List has no sub section
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override String GetTabelHeader(int index)
        {
            return this.DataProvider.GetText("CycleNo");
        }

        public override ExcelPoint.ContentTypes GetFixHeaderTag()
        {
            return ExcelPoint.ContentTypes.RowHeader;
        }

        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            // Fixed headers are the row headers, so their count and text come from the
            // subsection-aware row overloads.
            return GetRowCount(iSubSectionIndex);
        }

        public override String GetFixHeader(int iSubSectionIndex, int iIndex)
        {
            return GetRowHeader(iSubSectionIndex, iIndex);
        }

        public override String GetRowHeader(int index)
        {
            int iRow = 0;
            if (m_bTimePerWell)
            {
                // With time per well, odd indexes are the time rows and even indexes map back to
                // well index / 2. Example: index 5 is a time row, and index 4 is well 2.
                if (index % 2 != 0)
                {
                    return DataProvider.GetText("TimePerWell");
                }
                else
                {
                    iRow = index / 2;
                }
            }
            else
            {
                if (index == 0)
                {
                    // Index 0 is the shared cycle time row, so well rows start at index 1.
                    return DataProvider.GetText("TimePerCycle");
                }
                else
                {
                    iRow = index - 1;
                }
            }

            int iCol = 0;
            int iNewRow = 0;
            // Converts the flattened well index into a reduced column and row before the well name
            // lookup.
            ToRedColRow(iRow, ref iCol, ref iNewRow);
            iRow = iNewRow;
            int iTempCol = iCol;

            // A negative reduced row or column gives an empty header.
            if ((iRow < 0) || (iTempCol < 0))
            {
                return "";
            }
            return Section.GetWellName((uint)iRow, (uint)iTempCol);
        }

        public override String GetColHeader(int index)
        {
            if (index == 0)
            {
                return DataProvider.GetText("Temp");
            }
            else
            {
                if (m_bAllCycles)
                {
                    // In all-cycles mode the header text is the index itself.
                    return "" + index;
                }
                else
                {
                    // Example: with From 3, index 1 reads 3, matching the column CycleToColumn
                    // gives cycle 3.
                    return "" + (index + Section.GetSettings().FromCycle - 1);
                }
            }
        }
        


        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            // Returns 1 for a cycle at or above the last one seen, so repeats of the same cycle
            // count each time. Example: cycles 2, 2, 1 give 1, 1, 0.
            if (iCycleNumber >= m_iLastCycle)
            {
                m_iLastCycle = iCycleNumber;
                return 1;
            }
            return 0;
        }

        public override String GetAdditionalHeader(int i)
        {
            return i.ToString();
        }

        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            // The array has one element, so only index 0 is valid; any other subsection index
            // throws IndexOutOfRangeException.
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        public override String GetSubSectionHeader(int index)
        {
            return "";
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            ExcelPoint newPoint = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    newPoint = new ExcelPoint(point);
                    // One is added so column 0 stays free for the row headers; out-of-range cycles
                    // are dropped before the shift.
                    if (CycleToColumn(point.Cycle) < 0)
                    {
                        return null;
                    }
                    // Example with From 3: cycle 4 maps to column 4 - 3 + 1 = 2, then 3, the
                    // column of ColHeader index 2, which reads 4.
                    newPoint.Col = CycleToColumn(point.Cycle) + 1;
                    newPoint.Row = ToIndex(point.Col, point.Row);
                    // With time per well, wells sit on odd rows (index 0 on row 1). Otherwise they
                    // start at row 2, below the cycle time row.
                    if (m_bTimePerWell)
                    {
                        newPoint.Row *= 2;
                        newPoint.Row += 1;
                    }
                    else
                    {
                        newPoint.Row += 2;
                    }
                    break;
                case ExcelPoint.ContentTypes.MeanTime:
                    if (!m_bTimePerWell)
                    {
                        return null;
                    }
                    newPoint = new ExcelPoint(point);
                    if (CycleToColumn(point.Cycle) < 0)
                    {
                        return null;
                    }
                    newPoint.Col = CycleToColumn(point.Cycle) + 1;
                    newPoint.Row = ToIndex(point.Col, point.Row);
                    newPoint.Row *= 2;
                    // The time row follows its data row: index 0 has data on row 1 and time on row
                    // 2.
                    newPoint.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    // Per-cycle times exist only in the shared row 1, so they are dropped when
                    // each well has its own times.
                    if (m_bTimePerWell)
                    {
                        return null;
                    }
                    newPoint = new ExcelPoint(point);
                    if (CycleToColumn(point.Cycle) < 0)
                    {
                        return null;
                    }
                    newPoint.Col = CycleToColumn(point.Cycle) + 1;
                    newPoint.Row = 1;
                    break;

                case ExcelPoint.ContentTypes.CycleTemp:
                    newPoint = new ExcelPoint(point);
                    // Uses the point's row directly, not ToIndex, but applies the same row shift
                    // as the data.
                    newPoint.Row = point.Row;
                    newPoint.Col = 1;
                    if (m_bTimePerWell)
                    {
                        newPoint.Row *= 2;
                        newPoint.Row += 1;
                    }
                    else
                    {
                        newPoint.Row += 2;
                    }
                    break;
                case ExcelPoint.ContentTypes.WellTemperature:
                    newPoint = new ExcelPoint(point);
                    newPoint.SubSection = point.SubSection;
                    // Well temperature always goes in column 1, under the Temp header.
                    newPoint.Col = 1;
                    newPoint.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        newPoint.Row *= 2;
                        newPoint.Row += 1;
                    }
                    else
                    {
                        newPoint.Row += 2;
                    }
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:
                    newPoint = new ExcelPoint(point);
                    // Additional headers sit in row 0 at cycle + 1, without the From range shift.
                    newPoint.Col = point.Cycle + 1;
                    newPoint.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.ColHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = Convert.ToInt32(point.Col) + 1;
                    newPoint.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = (point.Row)+1;
                    break;
                case ExcelPoint.ContentTypes.TableHeader:
                    newPoint = new ExcelPoint(point);
                    newPoint.Col = 0;
                    newPoint.Row = 0;
                    break;
                default:
                    return null;
            }
            if (newPoint != null)
            {
                // Anything mapped to a negative position is dropped.
                if (newPoint.Col < 0 || newPoint.Row < 0)
                {
                    return null;
                }

                newPoint.FixRow = 0;
            }
            return newPoint;
        }

        /// <summary>
        /// CycleToColumn translates the 1-based cycle number to a 0-based excel column number.
        /// </summary>
        /// <param name="cycle"></param>
        /// <returns></returns>
        private int CycleToColumn(int cycle)
        {
            // In all-cycles mode the cycle number is used as the column unchanged.
            if (m_bAllCycles)
            {
                return cycle;
            }

            // Cycles outside From–To give -1, which ToVirtualPoint turns into a null point.
            // Example: From 3, To 5, cycle 6 gives -1.
            if (cycle >= Section.GetSettings().FromCycle && cycle <= Section.GetSettings().ToCycle)
            {
                return cycle - Section.GetSettings().FromCycle + 1;
            }
            else
            {
                return -1;
            }
        }
    }
}
