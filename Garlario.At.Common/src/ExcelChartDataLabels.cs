/*
 * Holds the data-label settings for a chart as public fields whose inline defaults apply whenever
 * an instance is created.
 */
namespace Garlario.At.Common
{
    public class ExcelChartDataLabels
    {
        public enum DataLabelsType
        {
            xlDataLabelsShowBubbleSizes = 0,
            xlDataLabelsShowLabel = 1,
            xlDataLabelsShowLabelAndPercent = 2,
            xlDataLabelsShowNone = 3,
            xlDataLabelsShowPercent = 4,
            xlDataLabelsShowValue = 5
        };
        /// <summary>
        /// Starts at the member with value 0, which is also the value default(DataLabelsType)
        /// gives.
        /// </summary>
        public ExcelChartDataLabels.DataLabelsType eDataLabelsType = ExcelChartDataLabels.DataLabelsType.xlDataLabelsShowBubbleSizes;
        public bool AutoText = true;
        /// <summary>
        /// Has no initializer, so it starts as null.
        /// </summary>
        public string Seperator;
        public bool ShowCategoryName = true;
        public bool ShowValue = true;
        public bool LegendKey = false;
        public bool HasHeaderLines = false;
        public bool ShowSeriesName = false;
        public bool ShowPercentage = false;
        public bool ShowBubbleSize = false;
        public int BubbleScale = 100;
    }
}
