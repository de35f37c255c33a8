/*
 * Lays out a single endpoint result as a list with one row per well, plus one row for mean values
 * when they are shown. A value column may be followed by a per-well time column. There are no
 * sub-sections. ToVirtualPoint places values, times and headers below a single header row and sets
 * FixRow to 0 on every point it returns.
 */
namespace Garlario.At.XFluor.ExcelOutput
{
  using Garlario.At.Common.Results;

  public class ExcelSingleEndpointListMapper : ExcelViewModeMapper
  {
    #region views

    /// <summary>
    /// Four cells with mean values shown give 5 rows.
    /// </summary>
    public override int GetRowCount()
    {
      int iRowCount = DataReducedMapper.GetCellCount();
      if (Section.GetSettings().ExtendedValue == MeasurementSectionSettings.ExtendedValues.MeanValues)
      {
        iRowCount++;
      }
      return iRowCount;
    }

    public override int GetColCount()
    {
      // When time is shown per measurement only the endpoint column remains; otherwise a second
      // column holds the time per well.
      if (Section.GetSettings().DisplayTime == MeasurementSectionSettings.DisplayTimes.PerMeasurement)
      {
        return 1;
      }
      return 2;
    }

    public override int GetInfoColCount()
    {
      return 1;
    }

    public override int GetInfoRowCount()
    {
      return 1; // the length of the table
    }

    public override int GetSubSectionCount()
    {
      return 0;
    }

    public override bool HasSubSection()
    {
      return false;
    }

    /// <summary>
    /// ToRedColRow's second output serves as the well column and its third as the well row; a
    /// negative value gives an empty header.
    /// </summary>
    public override string GetRowHeader(int index)
    {
      int iRow = 0;
      int iCol = 0;
      ToRedColRow(index, ref iCol, ref iRow);
      int nRow = iRow;
      int nCol = iCol;
      if (nRow < 0 || nCol < 0)
      {
        return "";
      }
      return Section.GetWellName((uint) nRow, (uint) nCol);
    }

    public override string GetColHeader(int index)
    {
      int iIndex;
      // Columns 0 and 1 carry fixed localized captions. Higher indexes are mapped through
      // ToDataCol to a well column name, which is empty when the result is negative.
      switch (index)
      {
        case 0:
          return DataProvider.GetText("Endpoint");
        case 1:
          return DataProvider.GetText("TimePerWell");
        default:
          iIndex = DataReducedMapper.ToDataCol(index);
          if (iIndex < 0)
          {
            return "";
          }
          return Section.GetColumnWellName((uint) iIndex);
      }
    }

    public override string GetSubSectionHeader(int index)
    {
      return "";
    }

    public override string GetTabelHeader(int index)
    {
      return "<>";
    }
    #endregion

    #region alignment
    /// <summary>
    /// Values go in column 1 and times in column 2, one row below the header row, so cell index 0
    /// lands on row 1. Point types not listed stay null.
    /// </summary>
    public override ExcelPoint ToVirtualPoint(ExcelPoint point)
    {
      ExcelPoint result = null;
      switch (point.ContentType)
      {
        case ExcelPoint.ContentTypes.MeanData:
          result = new ExcelPoint(point);
          result.Col = 1;
          result.Row = ToIndex(point.Col, point.Row) + 1;
          break;
        case ExcelPoint.ContentTypes.MeanTime:
          result = new ExcelPoint(point);
          result.Col = 2;
          result.Row = ToIndex(point.Col, point.Row) + 1;
          break;
        case ExcelPoint.ContentTypes.ColHeader:
          result = new ExcelPoint(point);
          result.Col = point.Col + 1;
          result.Row = 0;
          break;
        case ExcelPoint.ContentTypes.RowHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = point.Row + 1;
          break;
        case ExcelPoint.ContentTypes.TableHeader:
          result = new ExcelPoint(point);
          result.Col = 0;
          result.Row = 0;
          break;
        case ExcelPoint.ContentTypes.Temperature:
          result = new ExcelPoint(point);
          result.Col = point.Col + 1;
          result.Row = -1;
          break;
      }

      if (result != null)
      {
        result.FixRow = 0;
      }

      return result;
    }
    #endregion
  }
}
