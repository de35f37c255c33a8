/*
 * Places the results of a multi-label kinetic measurement on a worksheet grid. Each label gets its
 * own subsection, cycles run across the columns, and wells run down the rows, optionally
 * interleaved with per-well times. Init must run first: it reads the section settings into the
 * time-per-well and all-cycles flags and sizes one additional-header counter per label, and every
 * count, header and placement method depends on those. The header methods and ToVirtualPoint share
 * one row layout. Row 0 holds the subsection header, row 1 the table and column headers, and from
 * row 2 the rows follow GetRowHeader, so header index i sits on virtual row i + 2. ToVirtualPoint
 * returns null when the content type or cycle does not belong in this layout.
 */
using System;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;

namespace Garlario.At.XFluor.ExcelOutput
{
   public class ExcelMultilabelKineticListMapper : ExcelViewModeMapper
   {
      /// <summary>
      /// Set by Init; when true each well takes two rows (value, then time) and there is no
      /// per-cycle time row.
      /// </summary>
      private bool m_bTimePerWell = false;
      /// <summary>
      /// Set by Init; when true the columns cover every cycle numbered from 1, otherwise only
      /// FromCycle through ToCycle.
      /// </summary>
      private bool m_bAllCycles = false;
      /// <summary>
      /// One counter per label, created in Init, raised by AddAdditionalHeader and overwritten by
      /// UpdateAdditionalHeader; only element 0 widens GetColCount.
      /// </summary>
      private int[] m_iAdditionalHeader;
      private bool m_bIsMonochromator = false;
      
      /// <summary>
      /// Chosen by the caller; picks the monochromator or filter wording for the measurement and
      /// reference headers of a dual-wavelength label.
      /// </summary>
      public bool IsMonochromator
      {
          get { return m_bIsMonochromator; }
          set { m_bIsMonochromator = value; }
      }
      
      public override void Init()
      {
         if (Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.TimePerWell)
         {
            m_bTimePerWell = true;
         }
         else // no time display has the same mapping as TimePerWell
         {
            m_bTimePerWell = false;
         }

         if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
         {
            m_bAllCycles = true;
         }
         else // from to cycle
         {
            m_bAllCycles = false;
         }
         // The length follows the label count at Init time, so subsection indices passed to
         // AddAdditionalHeader must stay below it.
         m_iAdditionalHeader = new int[Section.GetNumberOfLabels()];
         for (int i = 0; i < m_iAdditionalHeader.Length; i++)
         {
             m_iAdditionalHeader[i] = 0;             
         }
      }

      /// <summary>
      /// The fixed headers of a subsection are its row headers, tagged RowHeader by
      /// GetFixHeaderTag.
      /// </summary>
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
      /// Counts rows for one subsection. For example, 96 wells without the extended-value row give
      /// 96 * 2 + 1 = 193 rows with time per well (a temperature row plus a value row and a time
      /// row per well), and 96 + 2 = 98 otherwise (cycle time and temperature rows plus one row per
      /// well).
      /// </summary>
      public override int GetRowCount()
      {
         int iCount = DataReducedMapper.GetCellCount();
         // The extra row is added before doubling, so with time per well it costs two rows.
         if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Yes)
             iCount++; // smaller or equal sign in front of OD value...

         if (m_bTimePerWell)
         {
            iCount *= 2;
            iCount++; //RowHeader (temp)
         }
         else
         {
            iCount += 2; //CycleHeader, RowHeader (temp)
         }
         return iCount;
      }

      public override int GetInfoColCount()
      {
         return 1;
      }

      /// <summary>
      /// Time per well drops the per-cycle time row, leaving two info rows instead of three.
      /// </summary>
      public override int GetInfoRowCount()
      {
         if (m_bTimePerWell)
            return 2;
         return 3;
      }

      /// <summary>
      /// With all cycles there is one column per cycle plus the first label's additional-header
      /// counter; otherwise the range is inclusive, e.g. FromCycle 5 to ToCycle 10 gives 6 columns.
      /// </summary>
      public override int GetColCount()
      {
          if (m_bAllCycles)
                return Section.GetNumberOfCycles() +m_iAdditionalHeader[0];
            
         return Section.GetSettings().ToCycle - Section.GetSettings().FromCycle + 1;
      }

      public override int GetSubSectionCount()
      {
          int iCount = Section.GetNumberOfLabels();
         return iCount;
      }

      public override bool HasSubSection()
      {
         return true;
      }

      /// <summary>
      /// The same cycle-number caption is used for every subsection.
      /// </summary>
      public override string GetTabelHeader(int index)
      {
         return DataProvider.GetText("CycleNo");
      }

      /// <summary>
      /// Turns a row-header index into its caption. With time per well, index 0 is the temperature,
      /// even indices are time rows and odd ones are wells, e.g. index 5 maps to well index (5 - 1)
      /// / 2 = 2. Otherwise indices 0 and 1 are cycle time and temperature, and index i is well i -
      /// 2.
      /// </summary>
      public override string GetRowHeader(int index)
      {
         int iVirtIndex = 0;
         if (m_bTimePerWell)
         {
            //first row is temperatur and after that pairwise the number of well and the time per well
            if (index == 0)
               return DataProvider.GetText("Temp");
            if (index % 2 == 0)
               return DataProvider.GetText("TimePerWell");

            iVirtIndex = (index - 1) / 2;
         }
         else 
         {
            // first row is time and second is temperature
            if (index == 0)
               return DataProvider.GetText("TimePerCycle");

            // first row is time and second is temperature
            if (index == 1)
               return DataProvider.GetText("Temp");
                
            // count the rows offset
            iVirtIndex = index - 2;
         }

         int iRow = 0;
         int iCol = 0;
         
         // ToRedColRow returns the reduced column and row of the well index through the ref
         // arguments; a negative result yields an empty caption instead of a well name.
         ToRedColRow(iVirtIndex, ref iCol, ref iRow);

         //get well name for current choice of direction
         int iRedRow = iRow;
         int iRedCol = iCol;

         if (iRedRow < 0 || iRedCol < 0)
            return "";
         return Section.GetWellName((uint)iRedRow, (uint)iRedCol);
      }

      /// <summary>
      /// Column captions are cycle numbers: index + 1 for all cycles, or index + FromCycle for a
      /// range, e.g. FromCycle 5 and index 0 give 5.
      /// </summary>
      public override string GetColHeader(int index)
      {
          if (m_bAllCycles)
                return "" + (index + 1);
           
            return "" + (index + Section.GetSettings().FromCycle);
      }

      /// <summary>
      /// Picks a caption from the suffix of the label token, and the first match wins. Only the
      /// .REF check ignores case; the others compare case-sensitively under the current culture. A
      /// .REF label gets measurement, reference or difference wording for subsection index 0, 1 or
      /// 2, and an empty string for any other index. The extended-dynamic-range captions embed the
      /// label name, and anything else falls back to the label name.
      /// </summary>
      public override string GetSubSectionHeader(int index)
      {
          string label = Section.GetLabelToken(index);
          // if reference is added for dual wave length, the Excel output will be splitted
          // into three parts for the subsection: measurement, reference, difference(Measurement-Reference)
          if (label.EndsWith(".REF", true, System.Globalization.CultureInfo.InvariantCulture))
          {
              string header = "";
              if (index == 0)
              {
                  if (IsMonochromator)
                  {
                      header = ExcelOutputLocalization.MAPPER_DualWL_Meas_Mono;
                  }
                  else
                  {
                      header = ExcelOutputLocalization.MAPPER_DualWL_Meas_Filter;
                  }
              }
              else if (index == 1)
              {
                  if (IsMonochromator)
                  {
                      header = ExcelOutputLocalization.MAPPER_DualWL_Ref_Mono;
                  }
                  else
                  {
                      header = ExcelOutputLocalization.MAPPER_DualWL_Ref_Filter;
                  }
              }
              else if(index == 2)
              {
                  header = ExcelOutputLocalization.MAPPER_DualWL_Diff;
              }
              return header;
          }
          else if (label.EndsWith(".RAW_PARALLEL"))
          {
              return ExcelOutputLocalization.MAPPER_RawData_Parallel;
          }
          else if (label.EndsWith(".RAW_PERPENDICULAR"))
          {
              return ExcelOutputLocalization.MAPPER_RawData_Perp;
          }
          else if (label.EndsWith(".EDR-HighGain"))
          {
              return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_HIGH_GAIN, Section.GetLabelName(index));
          }
          else if (label.EndsWith(".EDR-LowGain"))
          {
              return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_LOW_GAIN, Section.GetLabelName(index));
          }
          else if (label.EndsWith(".EDR-ExtendedGain"))
          {
              return string.Format(ExcelOutputLocalization.EXTENDED_DYNAMIC_RANGE_EXTENDED_GAIN, Section.GetLabelName(index));
          }
         return Section.GetLabelName(index);
      }
         

        /// <summary>
        /// Every cycle gets exactly one additional header cell.
        /// </summary>
        public override int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
        {
            return 1; //1->only one content to fill
        }
        
        public override string GetAdditionalHeader(int i)
        {            
            return i.ToString();
        }

        /// <summary>
        /// Throws IndexOutOfRangeException if the subsection index is not below the label count
        /// taken in Init.
        /// </summary>
        public override void AddAdditionalHeader(int iSubSectionIndex)
        {
            m_iAdditionalHeader[iSubSectionIndex]++;
        }

        /// <summary>
        /// Overwrites every label's counter with the same value, replacing any increments made by
        /// AddAdditionalHeader.
        /// </summary>
        public override void UpdateAdditionalHeader(int iLastCycle)
        {
            for(int iSubSection = 0; iSubSection < m_iAdditionalHeader.Length; iSubSection++)
            {
                m_iAdditionalHeader[iSubSection] = iLastCycle;
            }
        }

        /// <summary>
        /// Maps a point to a virtual column from its cycle and a virtual row from its well, both
        /// matching the header layout. With time per well, well index 0 lands on row 0 * 2 + 3 = 3
        /// (header index 1) and its time on row 4 (header index 2). Without it, the well lands on
        /// row 0 + 4 = 4, which is header index 2.
        /// </summary>
        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // point is always a virtual point of this mapper and has to be translated to a world point aftwerwards however
            // it is possible, that ToVirtualPoint is also used by other mappers, so it has to return null if say MeanData
            // is added to the RawPoints...
            ExcelPoint vp = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    vp = new ExcelPoint(point);
                    //set your column and row
                    vp.SubSection = point.Label;

                    // CycleToColumn returns -1 for a cycle outside the chosen range, and the final
                    // check turns that into null.
                    vp.Col = CycleToColumn(point.Cycle);
                    
                    // ToIndex turns the point's plate column and row into the well index that
                    // GetRowHeader counts.
                    vp.Row = ToIndex(point.Col, point.Row);
                    if (m_bTimePerWell)
                    {
                        vp.Row *= 2;
                        vp.Row += 3; //2 for the cycle and 1 for the temp
                    }
                    else
                    {
                        vp.Row += 4;
                    }
                    break;

                case ExcelPoint.ContentTypes.MeanTime:
                    // Per-well times exist only with time per well, and the per-cycle time row
                    // only without it.
                    if (m_bTimePerWell == false)
                    {
                        return null;
                    }
                    vp = new ExcelPoint(point);
                    //set your column and row
                    vp.SubSection = point.Label;
                    vp.Col = CycleToColumn(point.Cycle);
                    
                    vp.Row = ToIndex(point.Col, point.Row);
                    vp.Row *= 2;
                    vp.Row += 4;
                    break;

                case ExcelPoint.ContentTypes.CycleTime:
                    if (m_bTimePerWell == true)
                    {
                        return null;
                    }
                    vp = new ExcelPoint(point);
                    vp.Col = CycleToColumn(point.Cycle);
                    // Row 2 is header index 0, the cycle time caption.
                    vp.Row = 2;
                    break;

                case ExcelPoint.ContentTypes.CycleTemp:
                    vp = new ExcelPoint(point);
                    vp.Col = CycleToColumn(point.Cycle);

                    // Follows the temperature caption: header index 0 with time per well, 1
                    // otherwise.
                    if (m_bTimePerWell == true)
                        vp.Row = 2;
                    else 
                        vp.Row = 3;
                    break;

                case ExcelPoint.ContentTypes.AdditionalHeader:
                    // Placed on the column-header row at the column given by its cycle number and
                    // re-tagged as ColHeader, so later steps treat it as an ordinary column
                    // caption.
                    vp = new ExcelPoint(point);
                    vp.Col = point.Cycle;
                    vp.Row = 1;
                    vp.ContentType = ExcelPoint.ContentTypes.ColHeader;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    // Column header index i lands on column i + 1, the same column CycleToColumn
                    // gives its cycle.
                    vp = new ExcelPoint(point);
                    //we skip 1 col for left headers
                    vp.Col = point.Col+1;
                    vp.Row = 1;
                    break;
                case ExcelPoint.ContentTypes.RowHeader:
                    vp = new ExcelPoint(point);
                    //no col is skipped
                    vp.Col = 0;
                    //we skip a row for the cols above
                    // ... but skip also one for the table header
                    vp.Row = point.Row + 2;
                    break;

                case ExcelPoint.ContentTypes.SubSectionHeader:
                    vp = new ExcelPoint(point);
                    //We start on 0
                    vp.Col = 0;
                    //We start on 0
                    vp.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    vp = new ExcelPoint(point);
                    //We start on 0
                    vp.Col = 0;
                    vp.Row = 1;
                    break;

                default:
                    //no one else is supported by this mapper
                    return null;
            }
            if (vp != null)
            {
                // Invalid chosen Points, do not translat the (xxxData/xxxTime)
                if (vp.Col < 0 || vp.Row < 0)
                    return null;

                // Every point this mapper returns carries FixRow 1; the single-label mapper uses
                // 0.
                vp.FixRow = 1;
            
                return vp;
            }
            return null;
        }

      private int CycleOffset(int cycle)
      {
         if (Section.GetSettings().DisplayCycle == MeasurementSectionSettings.DisplayCycles.AllCycles)
         {
            return cycle - 1;
         }
         return cycle - Section.GetSettings().FromCycle;
      }

      // for ROI 
      private int CycleToColumn(int cycle)
      {
          // Cycle numbers start at 1, so with all cycles cycle n maps directly to column n, next
          // to the header column. For a range, FromCycle 5 maps cycle 5 to column 1, and cycles
          // outside 5 to ToCycle map to -1.
          if (m_bAllCycles)
                return cycle;
            if (cycle >= Section.GetSettings().FromCycle && cycle <= Section.GetSettings().ToCycle)
                return cycle- Section.GetSettings().FromCycle + 1;
            return -1;
      }
   }
}
