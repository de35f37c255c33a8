/*
 * Lays out a scanned kinetic cuvette measurement with one subsection per covered cell, plus two
 * more when the section has cuvette blanks. Within a subsection, rows are cycles and columns are
 * scan headers, with a leading time or temperature column. Init sizes the additional-header
 * counters from the same subsection count, so it has to run before GetRowCount and
 * AddAdditionalHeader. ToVirtualPoint places each point below a subsection-header row and a
 * column-header row, and drops any point whose sheet position would be negative.
 * SetSubSectionLevel switches the row-header style between plain, blank and difference labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    public class ExcelScanKinetikCuvetteMapper : ExcelViewModeMapper
    {
        /// <summary>
        /// m_bTimePerWell doubles the scan columns into data and time pairs. m_nSubSection picks
        /// the row-header prefix. m_iAdditionalHeader counts added header rows per subsection.
        /// </summary>
        private bool m_bTimePerWell = false;
        private int m_nSubSection = 0;
        private int[] m_iAdditionalHeader;

        public override void Init()
        {
            // One counter per subsection, sized the same way as GetSubSectionCount.
            int nSubSectionCount = DataReducedMapper.GetCellCount();
            if (this.Section.HasCuvetteBlanks)
                nSubSectionCount += 2;
            m_iAdditionalHeader = new int[nSubSectionCount];
            for (int i = 0; i < m_iAdditionalHeader.Length; i++)
                m_iAdditionalHeader[i] = 0;
        }

        /// <summary>
        /// Fixed headers here are the column headers, unlike the multi-label mapper, which fixes
        /// row headers.
        /// </summary>
        public override int GetFixHeaderCount(int iSubSectionIndex)
        {
            // test done      
            return GetColCount(iSubSectionIndex);
        }

        public override string GetFixHeader(int iSubSectionIndex, int iIndex)
        {
            // test done      
            return GetColHeader(iSubSectionIndex, iIndex);
        }

        /// <summary>
        /// One row per cycle plus the additional header rows recorded for subsection 0.
        /// </summary>
        public override int GetRowCount()
        {
            // test done      
            int nCount = this.Section.GetNumberOfCycles() + m_iAdditionalHeader[0];
            return nCount;
        }

        /// <summary>
        /// Example: 10 cell headers give 11 columns with a single time column, or 21 when each scan
        /// has a data and a time column.
        /// </summary>
        public override int GetColCount()
        {
            // test done                      
            int iRes = this.Section.GetCellHeaderCount();
            if (!m_bTimePerWell)
            {
                iRes++;                
            }
            else
            {
                iRes *= 2;
                iRes++;
            }
            return iRes;
        }

        public override int GetInfoColCount()
        {
            // test done
            return 1;
        }

        public override int GetInfoRowCount()
        {
            if (m_bTimePerWell)
                return 1;
            else
                return 1;
        }

        public override int GetSubSectionCount()
        {
            // test done       
            int nRes = DataReducedMapper.GetCellCount();
            if (this.Section.HasCuvetteBlanks)
                nRes += 2;
            return nRes;
        }

        public override bool HasSubSection()
        {
            return true;
        }

        /// <summary>
        /// Resolves the subsection index to a well name through ToRedColRow; only values below -1
        /// give an empty header.
        /// </summary>
        public override string GetTabelHeader(int index)
        {
            // test done
            int nIndex = 0;
            nIndex = index;
            int col = 0;
            int row = 0;
            this.ToRedColRow(nIndex, ref col, ref row);

            int iIndex2 = col;
            int iIndex1 = row;

            // ERROR
            if (iIndex1 < -1 || iIndex2 < -1)
                return "";

            return this.Section.GetWellName((uint)iIndex1, (uint)iIndex2);
        }

        /// <summary>
        /// The stored level is read by GetRowHeader and stays in effect until the next call.
        /// </summary>
        public override void SetSubSectionLevel(int nSub)
        {
            m_nSubSection = nSub;
        }

        /// <summary>
        /// Level 1 prefixes "Blank" and level 2 "Diff", and both pad with spaces that shrink as the
        /// number grows. Example at level 1: index 0 gives "Blank" + 5 spaces + "1", and index 9
        /// gives "Blank" + 3 spaces + "10".
        /// </summary>
        public override string GetRowHeader(int index)
        {
            string sRes = "";
            if (m_nSubSection == 1)
            {
                string s1 = "     ";
                // Math.Min keeps Remove within the string's length, which would otherwise throw
                // once the count exceeds the padding.
                int nCount1 = Math.Min(s1.Length, this.DetermineSeparatorCharacters(index));
                s1 = s1.Remove(0, nCount1);
                sRes = "Blank" + s1;
            }
            else if (m_nSubSection == 2)
            {
                string s1 = "         ";
                int nCount1 = Math.Min(s1.Length, this.DetermineSeparatorCharacters(index));
                s1 = s1.Remove(0, nCount1);
                sRes = "Diff" + s1;
            }

            sRes += (index + 1).ToString();
            return sRes;
        }

        /// <summary>
        /// Gives 2 for each decimal digit of nIndex + 1 beyond the first, up to three extra digits.
        /// Example: 10 gives 2, 100 gives 4, and 1000 or more gives 6.
        /// </summary>
        private int DetermineSeparatorCharacters(int nIndex)
        {
            int nRes = 0;

            int nIndexTmp = (nIndex + 1) / 10;
            int nTmp = nIndexTmp / 10;
            int nTmp2 = nTmp / 10;
            if (nIndexTmp > 0)
                nRes += 2;
            if (nTmp > 0)
                nRes += 2;
            if (nTmp2 > 0)
                nRes += 2;

            return nRes;

        }

        /// <summary>
        /// Header index i sits on sheet column i + 1. Per cycle, index 0 is the cycle-time column
        /// and index s + 1 names scan s at column s + 2. Per well, odd index 2s + 1 names scan s at
        /// column 2s + 2, and the following even index is its time column.
        /// </summary>
        public override string GetColHeader(int index)
        {
            // test done
            int nIndex = 0;
            if (m_bTimePerWell == true)
            {
                if (index == 0) return DataProvider.GetText("Temp");
                if (index%2 == 0)
                    return DataProvider.GetText("TimePerWell");

                nIndex = index/2;
            }
            else
            {
                if (index == 0)
                    return DataProvider.GetText("TimePerCycle");

                nIndex = index - 1;
            }

            int col = 0;
            int row = 0;
            this.ToRedColRow(nIndex, ref col, ref row);
            // --> matrix result format coli, rowi
            string sRes = this.Section.GetCellHeader(nIndex);
            return sRes;
        }

        public override string GetSubSectionHeader(int index)
        {
            // test done
            return DataProvider.GetText("Wavelength/Well");
        }

        /// <summary>
        /// Every call reports one additional header, whatever the subsection or cycle.
        /// </summary>
        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            // test done
            return 1;
        }

        public override string GetAdditionalHeader(int i)
        {
            return i.ToString();
        }

        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            // test done
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        /// <summary>
        /// Row 0 holds the subsection title, row 1 the table and column headers, and cycle c sits
        /// on row c + 1. Column 0 holds the row headers.
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // Test done
            ExcelPoint virtualPoint = null;

            switch(point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    // no valid content
                    return null;
                case ExcelPoint.ContentTypes.MeanTime:
                    // no valid content
                    return null;                    
                case ExcelPoint.ContentTypes.CuvetteData:
                    virtualPoint = new ExcelPoint(point);

                    // rows/columns offset
                    virtualPoint.Row = CycleToColumn(point.Cycle);
                    // CycleToColumn gives cycle - 1, so cycle 1 lands on row 2, just below the
                    // header rows.
                    virtualPoint.Row += 2;
                    if (!m_bTimePerWell)
                    {
                        // rows/columns offset
                        virtualPoint.Col = point.Scan + 2;
                    }
                    else
                    {
                        // rows/columns offset
                        virtualPoint.Col = point.Scan;
                        // Per well, scan s uses column 2s + 2 for data and 2s + 3 for time; for
                        // example scan 0 uses columns 2 and 3.
                        virtualPoint.Col *= 2;
                        virtualPoint.Col += 2;
                    }

                    // Cuvette data keeps the subsection it arrives with, while CuvetteTime derives
                    // its subsection from ToIndex.
                    int nSubSection = point.SubSection;

                    // mapper specific subsection translation
                    virtualPoint.SubSection = nSubSection;
                    break;

                case ExcelPoint.ContentTypes.CuvetteTime:
                    if (!m_bTimePerWell)
                        // special case -> this point is not not needed in this mode
                        return null;

                    virtualPoint = new ExcelPoint(point);

                    // rows/columns offset
                    virtualPoint.Row = CycleToColumn(point.Cycle);
                    virtualPoint.Row += 2;
                    virtualPoint.Col = point.Scan;
                    virtualPoint.Col *= 2;
                    virtualPoint.Col += 3;

                    // mapper specific subsection translation
                    int nSubSection2 = ToIndex(point.Col, point.Row);
                    // The subsection is replaced by the well ordinal ToIndex computes from the
                    // point's column and row.
                    virtualPoint.SubSection = nSubSection2;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    if (m_bTimePerWell)
                        return null;

                    virtualPoint = new ExcelPoint(point);

                    // rows/columns offset
                    virtualPoint.Col = 1;
                    virtualPoint.Row = CycleToColumn(point.Cycle);
                    virtualPoint.Row += 2;

                    // Here the ordinal is added to the incoming subsection instead of replacing
                    // it.
                    int n8 = ToIndex(point.Col, point.Row);
                    virtualPoint.SubSection += n8;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    virtualPoint = new ExcelPoint(point);

                    virtualPoint.Col = point.Col + 1;
                    virtualPoint.Row = 1;
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.Row = point.Cycle + 1;
                    virtualPoint.Col = 0;
                    // An additional header becomes a row header on the same row as its cycle's
                    // data.
                    virtualPoint.ContentType = ExcelPoint.ContentTypes.RowHeader;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    virtualPoint = new ExcelPoint(point);
                    // rows/columns offset
                    virtualPoint.Col = 0; 
                    // Row + 2 puts header index r beside cycle r + 1, whose number GetRowHeader
                    // prints.
                    virtualPoint.Row = point.Row + 2;
                    break;

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.Col = 0;
                    virtualPoint.Row = 0;                    
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    virtualPoint = new ExcelPoint(point);
                    virtualPoint.Col = 0;
                    virtualPoint.Row = 1;
                    break;

                default:
                    return null;
            }

            // Any translation ending at a negative row or column is dropped; for example a
            // RowHeader with Row -3 would give row -1.
            if (virtualPoint != null)
            {
                // special rule here because of complex functionality;
                if (virtualPoint.Col < 0 || virtualPoint.Row < 0)
                    return null;

                // FixRow 1 goes on every point that survives the negative check.
                virtualPoint.FixRow = 1;
            }

            return virtualPoint;
        }      

        /// <summary>
        /// Gives a 0-based offset from the first displayed cycle; in all-cycles mode cycle 1 gives
        /// 0.
        /// </summary>
        private int CycleOffset(int cycle)
        {
            // depends on specific mapper
            if (this.Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.All)
            {
                return cycle - 1;
            }
            else
            {
                return cycle - this.Section.GetSettings().FromCycle;
            }
        }

        /// <summary>
        /// Cycle numbers start at 1 here, so cycle 1 gives 0 before the header-row offset of 2 is
        /// added.
        /// </summary>
        private int CycleToColumn(int cycle)
        {
            return cycle - 1;
        }        
    }
}
