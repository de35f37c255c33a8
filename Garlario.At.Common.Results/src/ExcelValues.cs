/*
 * Mutable state holder with no logic of its own: integer positions and counters, layout flags,
 * five int-to-int maps, four lists of cell points, values and colors, a current section, and four
 * untyped object slots. Every property just reads or replaces its backing field. The collection
 * getters hand out the live instance, so a caller that adds to it changes what every other holder
 * of this object sees. Setters accept null and replace the reference, so a later getter can return
 * null instead of the empty collection created here. Nothing in the class checks ranges or keeps
 * the lists the same length.
 */
using System.Collections.Generic;

using Color = System.Drawing.Color;

namespace Garlario.At.Common.Results
{
  public class ExcelValues
  {
    #region Attributes

    /// <summary>
    /// All position and count fields start at 0 and change only through their properties; nothing
    /// here checks that they are non-negative or in any order.
    /// </summary>
    private int m_nInsertPos = 0;
    private int m_nStarttimePos = 0;
    private int m_nWarningPos = 0;
    private int m_nErrorPos = 0;
    private int m_nDataPos = 0;
    private int m_nEndtimePos = 0;
    private int m_nWarningCount = 0;
    private int m_nErrorCount = 0;
    /// <summary>
    /// Starts at 2, unlike the other positions, which start at 0.
    /// </summary>
    private int m_nMRWLowestIndex = 2;// COPY & PASTE STANDARD VALUE
    /// <summary>
    /// Has no initializer, so it starts at the int default of 0.
    /// </summary>
    private int m_iNoOfStripes;
    
    //Excel-controll specific values
    private IMeasurementSection m_oCurrentExcelSection = null;
    private bool m_bModifyLayout = false;    
    private int m_nCuvetteCounter = 0;
    private bool m_bRowwise = false;
    /// <summary>
    /// Starts at -1, below any non-negative index, unlike the other integer fields.
    /// </summary>
    private int m_oLastPoint = -1;
    private bool m_bWritePointRange = false;

    /// <summary>
    /// Each map is created empty here and shared by reference through its property. Keys and values
    /// are plain ints with no range check, and the Dictionary indexer throws KeyNotFoundException
    /// for a missing key.
    /// </summary>
    private Dictionary<int, int> m_oGainPositions = new Dictionary<int, int>();
    private Dictionary<int, int> m_oLastGainIndices = new Dictionary<int, int>();
    private Dictionary<int, int> m_oGFactorPositions = new Dictionary<int, int>();
    private Dictionary<int, int> m_oZPositionPositions = new Dictionary<int, int>();
    private Dictionary<int, int> m_oMirrorPositions = new Dictionary<int, int>();

    /// <summary>
    /// These are four separate lists; nothing here keeps their counts in step, so an index that is
    /// valid in one need not be valid in another.
    /// </summary>
    private List<object> m_oCellPoints = new List<object>();
    private List<object> m_oCellValues = new List<object>();
    private List<Color> m_oCellForeColors = new List<Color>();
    private List<Color> m_oCellBackColors = new List<Color>();

    /// <summary>
    /// Typed as object and null until a caller assigns them, so users must cast to the real type,
    /// and a wrong cast fails only at run time.
    /// </summary>
    private object m_oExcelDataReducedMapper = null;
    private object m_oExcelRotationMapper = null;
    private object m_oExcelViewModeMapper = null;
    private object m_oExcelWorksheetMapper = null;
    #endregion

    #region Properties

    #region Normal

    public int InsertPos
    {
      get { return m_nInsertPos; }
      set { m_nInsertPos = value; }
    }
    public int StarttimePos
    {
      get { return m_nStarttimePos; }
      set { m_nStarttimePos = value; }
    }
    public int WarningPos
    {
      get { return m_nWarningPos; }
      set { m_nWarningPos = value; }
    }
    public int ErrorPos
    {
      get { return m_nErrorPos; }
      set { m_nErrorPos = value; }
    }
    public int DataPos
    {
      get { return m_nDataPos; }
      set { m_nDataPos = value; }
    }
    public int EndtimePos
    {
      get { return m_nEndtimePos; }
      set { m_nEndtimePos = value; }
    }
    public int WarningCount
    {
      get { return m_nWarningCount; }
      set { m_nWarningCount = value; }
    }
    public int ErrorCount
    {
      get { return m_nErrorCount; }
      set { m_nErrorCount = value; }
    }
    public int MRWLowestIndex
    {
      get { return m_nMRWLowestIndex; }
      set { m_nMRWLowestIndex = value; }
    }

    #endregion

    #region Cuvette & Excel

    public bool ModifyLayout
    {
      get { return m_bModifyLayout; }
      set { m_bModifyLayout = value; }
    }

    public int CuvetteCounter
    {
      get { return m_nCuvetteCounter; }
      set { m_nCuvetteCounter = value; }
    }

    public bool Rowwise
    {
      get { return m_bRowwise; }
      set { m_bRowwise = value; }
    }

    public int LastPoint
    {
      get { return m_oLastPoint; }
      set { m_oLastPoint = value; }
    }

    public bool WritePointRange
    {
      get { return m_bWritePointRange; }
      set { m_bWritePointRange = value; }
    }


    public IMeasurementSection CurrentExcelSection
    {
      get { return m_oCurrentExcelSection; }
      set { m_oCurrentExcelSection = value; }
    }

    public int NoOfStripes
    {
      get { return m_iNoOfStripes; }
      set { m_iNoOfStripes = value; }
    }

    /// <summary>
    /// The setter swaps the whole dictionary; references taken earlier from the getter keep
    /// pointing at the old instance.
    /// </summary>
    public Dictionary<int, int> GainPositions
    {
      get { return m_oGainPositions; }
      set { m_oGainPositions = value; }
    }

    public Dictionary<int, int> LastGainIndices
    {
      get { return m_oLastGainIndices; }
      set { m_oLastGainIndices = value; }
    }

    public Dictionary<int, int> GFactorPositions
    {
      get { return m_oGFactorPositions; }
      set { m_oGFactorPositions = value; }
    }

    public Dictionary<int, int> ZPositionPositions
    {
      get { return m_oZPositionPositions; }
      set { m_oZPositionPositions = value; }
    }
    public Dictionary<int, int> MirrorPositions
    {
      get { return m_oMirrorPositions; }
      set { m_oMirrorPositions = value; }
    }

    public List<object> CellPoints
    {
      get { return m_oCellPoints; }
      set { m_oCellPoints = value; }
    }

    public List<object> CellValues
    {
      get { return m_oCellValues; }
      set { m_oCellValues = value; }
    }


    public List<Color> CellForeColors
    {
      get { return m_oCellForeColors; }
      set { m_oCellForeColors = value; }
    }

    public List<Color> CellBackColors
    {
      get { return m_oCellBackColors; }
      set { m_oCellBackColors = value; }
    }

    public object ExcelWorksheetMapper
    {
      get { return m_oExcelWorksheetMapper; }
      set { m_oExcelWorksheetMapper = value; }
    }

    public object ExcelViewModeMapper
    {
      get { return m_oExcelViewModeMapper; }
      set { m_oExcelViewModeMapper = value; }
    }

    public object ExcelRotationMapper
    {
      get { return m_oExcelRotationMapper; }
      set { m_oExcelRotationMapper = value; }
    }

    public object ExcelDataReducedMapper
    {
      get { return m_oExcelDataReducedMapper; }
      set { m_oExcelDataReducedMapper = value; }
    }
    #endregion

    #endregion
  }
}
