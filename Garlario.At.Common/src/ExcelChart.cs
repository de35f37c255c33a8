/*
 * Holds the settings for one chart as public fields that callers read and write directly, with no
 * checks on their values. The constructor gives every field a starting value and creates a new
 * legend font, two axis objects and a data-labels object, so each chart starts with its own nested
 * settings rather than shared ones.
 */
namespace Garlario.At.Common
{
    public class ExcelChart
    {
        public int left;
        public int top;
        public int width;
        public int height;
        public ExcelChartType chartType;
        public ExcelGalleryType galleryType;
        public ExcelPlotBy plotBy;
        public bool hasLegend;
        public string title;
        public ExcelChartFont legendFont;
        public double majorUnit;
        public double minimumScale;
        public double maximumScale;
        public ExcelChartAxis xAxis;
        public ExcelChartAxis yAxis;
        public double axis_Category_minimumScale;
        public double axis_Category_maximumScale;
        public bool hasMajorGridlines_Category;
        public bool hasMinorGridlines_Category;
        public bool hasMajorGridlines_Values;
        public bool hasMinorGridlines_Values;
        public bool hasAxis_Category;
        public bool hasAxis_Values;

        public ExcelChartDataLabels DataLabels;

        public ExcelChart()
        {
            left = 0;
            top = 0;
            width = 0;
            height = 0;
            // By default a chart is a scatter chart with lines, plotted by rows, with a legend, an
            // empty title, both axes and all four gridline kinds shown.
            chartType = ExcelChartType.XYScatterLines;
            galleryType = ExcelGalleryType.Line;
            plotBy = ExcelPlotBy.Rows;
            hasLegend = true;
            title = "";
            legendFont = new ExcelChartFont();
            hasMajorGridlines_Category = true;
            hasMinorGridlines_Category = true;
            hasMajorGridlines_Values = true;
            hasMinorGridlines_Values = true;
            hasAxis_Category = true;
            hasAxis_Values = true;
            // Unit and scale settings start at -1, not 0, while position and size start at 0.
            majorUnit = -1;
            minimumScale = -1;
            maximumScale = -1;
            axis_Category_minimumScale = -1;
            axis_Category_maximumScale = -1;
            xAxis = new ExcelChartAxis();
            yAxis = new ExcelChartAxis();
            DataLabels = new ExcelChartDataLabels();
        }
    }
}
