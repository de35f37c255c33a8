using log4net;

namespace Garlario.At.Common
{
  public class ExcelChartFont
  {
    /// <summary>
    /// Font name
    /// </summary>
    public string name;
    /// <summary>
    /// Size of font
    /// </summary>
    public int size;
    /// <summary>
    /// Bold
    /// </summary>
    public bool bold;
    /// <summary>
    /// Italic
    /// </summary>
    public bool italic;
    /// <summary>
    /// Crossed out
    /// </summary>
    public bool strikeout;
    /// <summary>
    /// Underline
    /// </summary>
    public bool underline;

    /// <summary>
    /// The defaults are Arial 8 with no styles.
    /// </summary>
    public ExcelChartFont()
    {
      name = "Arial";
      size = 8;
      bold = false;
      italic = false;
      strikeout = false;
      underline = false;
    }
  }

  public class ExcelChartAxis
  {
    /// <summary>
    /// Specify font for axis.
    /// </summary>
    public ExcelChartFont font;
    /// <summary>
    /// Specify the frequency of labels on the axis. When LabelSpacing greater than or equal 2, will display every nth +1 labels on the axis,
    /// where n is the value of LabelSpacing. Default is set to 2.
    /// </summary>
    public int labelSpacing;
    /// <summary>
    /// Specifies the number of tick marks between two major tick marks on the axis.
    /// </summary>
    public int markSpacing;

    /// <summary>
    /// Each axis gets its own font instance. labelSpacing defaults to 2 and markSpacing to 1, as
    /// the field comments state.
    /// </summary>
    public ExcelChartAxis()
    {
      font = new ExcelChartFont();
      labelSpacing = 2;
      markSpacing = 1;
    }
  }
}
