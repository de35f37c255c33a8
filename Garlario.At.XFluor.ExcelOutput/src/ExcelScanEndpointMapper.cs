using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Scans run across the columns and wells run down the rows, with one row per well, or two in
    /// time-per-well mode.
    /// </summary>
    public class ExcelScanEndpointMapper : ExcelViewModeMapper
    {
        private bool m_bTimePerWell = false;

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
           
        }

        public override int GetRowCount()
        {
            int iCount = DataReducedMapper.GetCellCount();
            if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.Yes)
                iCount++; // smaller or equal sign in front of OD value...
            if (m_bTimePerWell)
                iCount *= 2;
            return iCount;
        }

        public override int GetColCount()
        {
            return Section.GetCellHeaderCount();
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
            return 0;
        }

        public override bool HasSubSection()
        {
            return false;
        }

        public override string GetTabelHeader(int index)
        {
            return DataProvider.GetText("Wavelength");
        }

        public override string GetRowHeader(int index)
        {
            int iVirtIndex = 0;
            if (m_bTimePerWell)
            {
                // In time-per-well mode even rows are wells (index / 2) and odd rows are their
                // times.
                if (index % 2 != 0)
                    return DataProvider.GetText("TimePerWell");
                iVirtIndex = index / 2;
            }
            else
            {
                iVirtIndex = index;
            }

            int iRow = 0;
            int iCol = 0;

            ToRedColRow(iVirtIndex, ref iCol, ref iRow);

            //get well name for current choice of direction
            int iRedRow = iRow;
            int iRedCol = iCol;

            if (iRedRow < 0 || iRedCol < 0)
                return "";

            return Section.GetWellName((uint)iRedRow, (uint)iRedCol);
        }

        public override string GetColHeader(int index)
        {
            return Section.GetCellHeader(index);
        }

        public override string GetSubSectionHeader(int index)
        {
            return "";
        }

        public override ExcelPoint ToVirtualPoint(ExcelPoint point)
        {
            // point is always a virtual point of this mapper and has to be translated to a world point aftwerwards however
            // it is possible, that ToVirtualPoint is also used by other mappers, so it has to return null if say MeanData
            // is added to the RawPoints...
            ExcelPoint vp = null;
            switch (point.ContentType)
            {
                case ExcelPoint.ContentTypes.MeanData:
                    return null; // not supported for Scan
                    
                case ExcelPoint.ContentTypes.MeanTime:
                    return null; // not supported for Scan

                case ExcelPoint.ContentTypes.ScanData:
                    vp = new ExcelPoint(point);
                    
                    vp.Col = point.Scan + 1;

                    //make it an absolute address first
                    int iIndex = ToIndex(point.Col, point.Row);

                    // Rows are 1 + i, or 1 + 2i in time-per-well mode; the scan time for the same
                    // well sits on 2 + 2i.
                    vp.Row = iIndex;

                    if (m_bTimePerWell)
                    {
                        vp.Row *= 2;
                    }
                    //we skip the row for temperature
                    vp.Row += 1;
                    break;

                case ExcelPoint.ContentTypes.ScanTime:
                    if (m_bTimePerWell == false)
                    {
                        return null;
                    }
                    vp = new ExcelPoint(point);
                    
                    vp.Col = point.Scan + 1;

                    //make it an absolute address first
                    int iIndex1 = ToIndex(point.Col, point.Row);
                    
                    vp.Row = iIndex1;
                    vp.Row *= 2;
                    vp.Row += 2;
                    break;

                case ExcelPoint.ContentTypes.ColHeader:
                    vp = new ExcelPoint(point);
                    //we skip 1 col becuase of the content of left headers
                    vp.Col = point.Col + 1;

                    //everything in the first row
                    vp.Row = 0;
                    break;

                case ExcelPoint.ContentTypes.RowHeader:
                    vp = new ExcelPoint(point);
                    //everything in the first col
                    vp.Col = 0;
                    //we skip 1 row for cols
                    vp.Row = point.Row + 1;
                    break;

                case ExcelPoint.ContentTypes.TableHeader:
                    vp = new ExcelPoint(point);
                    vp.Col = 0;
                    vp.Row = 0;
                    break;
                case ExcelPoint.ContentTypes.Temperature:
                    vp = new ExcelPoint(point);
                    vp.Col = 1;
                    // Row -1 is kept, because this mapper, unlike the others, does not reject
                    // negative positions.
                    vp.Row = -1;
                    break;
                default:
                    //no one else is supported by this mapper
                    return null;
            }
            if (vp != null)
            {
                vp.FixRow = 0;

                return vp;
            }
            return null;
        }
    }
}
