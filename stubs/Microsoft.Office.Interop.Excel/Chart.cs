// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): Excel is a host program that cannot run
// here. Charts are recorded (place, type, title, series) and saved with their sheet; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Microsoft.Office.Interop.Excel
{
  /// <summary>
  /// Chart types: the numbers Excel uses (the program's own ExcelChartType casts to it).
  /// </summary>
  public enum XlChartType
  {
    xlXYScatterLines = 74,
    xlSurface = 83
  }

  public class ChartObjects
  {
    private List<ChartObject> m_oCharts = new List<ChartObject>();

    public ChartObject Add(double Left, double Top, double Width, double Height)
    {
      ChartObject oChart = new ChartObject(Left, Top, Width, Height);
      m_oCharts.Add(oChart);
      return oChart;
    }

    internal void Write(XmlWriter oWriter)
    {
      foreach (ChartObject oChartObject in m_oCharts)
      {
        Chart oChart = oChartObject.Chart;
        oWriter.WriteStartElement("Chart");
        oWriter.WriteAttributeString("Left", XmlConvert.ToString(oChartObject.Left));
        oWriter.WriteAttributeString("Top", XmlConvert.ToString(oChartObject.Top));
        oWriter.WriteAttributeString("Width", XmlConvert.ToString(oChartObject.Width));
        oWriter.WriteAttributeString("Height", XmlConvert.ToString(oChartObject.Height));
        oWriter.WriteAttributeString("Type", ((int)oChart.ChartType).ToString(CultureInfo.InvariantCulture));
        oWriter.WriteAttributeString("Title", oChart.Title ?? "");
        foreach (Series oSeries in oChart.Series.All)
        {
          oWriter.WriteStartElement("Series");
          oWriter.WriteAttributeString("Name", oSeries.Name ?? "");
          oWriter.WriteAttributeString("Values", Convert.ToString(oSeries.Values, CultureInfo.InvariantCulture));
          oWriter.WriteAttributeString("XValues", Convert.ToString(oSeries.XValues, CultureInfo.InvariantCulture));
          oWriter.WriteEndElement();
        }
        oWriter.WriteEndElement();
      }
    }

    internal void Read(XmlElement oSheetElement)
    {
      foreach (XmlElement oElement in oSheetElement.SelectNodes("Chart"))
      {
        Chart oChart = Add(XmlConvert.ToDouble(oElement.GetAttribute("Left")), XmlConvert.ToDouble(oElement.GetAttribute("Top")), XmlConvert.ToDouble(oElement.GetAttribute("Width")), XmlConvert.ToDouble(oElement.GetAttribute("Height"))).Chart;
        oChart.ChartType = (XlChartType)int.Parse(oElement.GetAttribute("Type"), CultureInfo.InvariantCulture);
        oChart.Title = oElement.GetAttribute("Title");
        foreach (XmlElement oSeriesElement in oElement.SelectNodes("Series"))
        {
          Series oSeries = oChart.Series.NewSeries();
          oSeries.Name = oSeriesElement.GetAttribute("Name");
          oSeries.Values = oSeriesElement.GetAttribute("Values");
          oSeries.XValues = oSeriesElement.GetAttribute("XValues");
        }
      }
    }
  }

  public class ChartObject
  {
    private Chart m_oChart = new Chart();

    internal ChartObject(double dLeft, double dTop, double dWidth, double dHeight)
    {
      Left = dLeft;
      Top = dTop;
      Width = dWidth;
      Height = dHeight;
    }

    internal double Left { get; private set; }

    internal double Top { get; private set; }

    internal double Width { get; private set; }

    internal double Height { get; private set; }

    public Chart Chart
    {
      get { return m_oChart; }
    }
  }

  public class Chart
  {
    private SeriesCollection m_oSeries = new SeriesCollection();

    public XlChartType ChartType { get; set; }

    internal string Title { get; set; }

    internal SeriesCollection Series
    {
      get { return m_oSeries; }
    }

    /// <summary>
    /// Only the title is kept of the wizard's arguments.
    /// </summary>
    public void ChartWizard(object Source = null, object Gallery = null, object Format = null, object PlotBy = null, object CategoryLabels = null, object SeriesLabels = null, object HasLegend = null, object Title = null)
    {
      this.Title = Title as string;
    }

    /// <summary>
    /// Index is ignored and the whole collection always comes back; in Excel an index selects one
    /// Series, and only a call without it gives the collection.
    /// </summary>
    public object SeriesCollection(object Index)
    {
      return m_oSeries;
    }
  }

  public class SeriesCollection
  {
    private List<Series> m_oSeries = new List<Series>();

    internal List<Series> All
    {
      get { return m_oSeries; }
    }

    public Series NewSeries()
    {
      Series oSeries = new Series();
      m_oSeries.Add(oSeries);
      return oSeries;
    }
  }

  public class Series
  {
    public string Name { get; set; }

    /// <summary>
    /// A range reference ("=Sheet1!$B$2:$B$9") or the values.
    /// </summary>
    public object Values { get; set; }

    public object XValues { get; set; }
  }
}
