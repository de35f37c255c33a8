/*
 * Collects per-well blanking readings through the measurement-output callbacks, then derives
 * plate-wide statistics and result sets from them. The constructor fixes the expected measurement
 * keys from the wavelength map. CellChanged stores each valid cell's mean value under its well and
 * key. Close sets the completion flag only when every selected well holds as many values as there
 * are expected keys, then raises OnFinishedBlanking. Most accessors return a neutral value (0,
 * empty, today) until that flag is set. CreateNqResultSet pushes result sets onto a stack, which
 * WriteSummarySheet later writes to an Excel "Summary" sheet, oldest first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Garlario.At.Common;

using Garlario.At.Common.Results;

using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;

using System.Globalization;

namespace Garlario.At.XFluor.Core
{
  /// <summary>
  /// Acts as the measurement-output sink for a blanking run. Equality and hashing depend only on
  /// the configuration key, not on the measured values, plate or time.
  /// </summary>
  public class NqBlankingResult : IMeasurementDataOutput
  {
    /// <summary>
    /// Wavelength-map value marking a key as unused; GetMeasurementArray drops every key mapped to
    /// it, so such keys are never expected per well.
    /// </summary>
    public const int cWLnone = 0;
    public const int cWLnoFilter = int.MinValue;

    /// <summary>
    /// Compared with the name of the third config to decide whether that config appears in
    /// ResultNameRoot and in the labeling header columns.
    /// </summary>
    public static string sMarkerNone = XFluor.Core.Properties.Resources.NqMarkerNone;

    private readonly DateTime m_oTime;
    private readonly string m_sRange;
    /// <summary>
    /// Read once at construction, so later settings changes do not affect this instance. Used both
    /// as the CV percent threshold in Ok and as the percent band around the median in BadWells.
    /// </summary>
    private readonly double m_dLimit = XFluorSettings.NqCVlimit;

    /// <summary>
    /// Outer key is the well, inner key is the measurement key, and the value is the cell mean. The
    /// wells are fixed in the constructor from the plate's selection at that time. Lookups use the
    /// indexer directly, so an absent well or key throws KeyNotFoundException.
    /// </summary>
    public Dictionary<SimpleWell, Dictionary<NqValue, double>> m_oBlankingResults;
    // Order is: SAMPLE
    // SimpleWell-Dictionary conatins: WL (s, mm, 2mm) -> value
    private NqValue[] m_eMeasurements;

    // WL dict with equal objects mapping to the same WL.
    private Dictionary<NqValue, int> m_oWavelengthDict;

    /// <summary>
    /// Result sets created by CreateNqResultSet; the newest is on top.
    /// </summary>
    private Stack<NqQuantifyResultSet> m_oResultStack = new Stack<NqQuantifyResultSet>();

    private SimplePlate m_oPlate;
    private MeasurementManualCycle m_oScript;

    /// <summary>
    /// Set only by Close; gates nearly every accessor.
    /// </summary>
    private bool m_bMeasurementComplete;

    /// <summary>
    /// Taken from the settings at construction and replaceable through NqKey. Drives
    /// ResultNameRoot, the header layout, the result-set type, Equals and GetHashCode.
    /// </summary>
    private ApplicationConfig m_oNqKey;
    private bool m_bIsMonochromator;

    /// <summary>
    /// Raised by Close whether or not completion succeeded, so handlers should check Finished or
    /// Ok.
    /// </summary>
    public event NqBlankingFinishedHandler OnFinishedBlanking;
    public delegate void NqBlankingFinishedHandler(NqBlankingResult sender);

    /// <summary>
    /// The time and range are captured here but only exposed after completion. Each selected well
    /// gets an empty inner map, sized to the number of expected keys.
    /// </summary>
    public NqBlankingResult(SimplePlate plate, Dictionary<NqValue, int> wlDict, MeasurementManualCycle script)
    {
      m_oTime = DateTime.Now;
      m_oPlate = plate;
      m_oScript = script;
      m_sRange = m_oPlate.SelectedRange;

      m_oWavelengthDict = wlDict;
      // order matters: well->WL1 (s,mm,2mm) (for (HS,PS), GQ: s, mm), well->WL2 (s, mm)
      m_eMeasurements = GetMeasurementArray(m_oWavelengthDict);

      // WL3 (s) is ignored for Blanking
      m_oBlankingResults = new Dictionary<SimpleWell, Dictionary<NqValue, double>>(m_oPlate.SelectedWells.Length);// wells

      foreach (SimpleWell well in m_oPlate.SelectedWells)
      {
        m_oBlankingResults[well] = new Dictionary<NqValue, double>(m_eMeasurements.Length);// number of measurements per well
      }

      m_oNqKey = XFluorSettings.ApplConfig.Clone();
    }

    /// <summary>
    /// Iterates the dictionary's keys but removes from a separate list copy, so the enumerated
    /// collection is never modified. The sort orders the keys by their underlying enum value,
    /// giving MeasurementKeys a stable order whatever the dictionary order.
    /// </summary>
    private NqValue[] GetMeasurementArray(Dictionary<NqValue, int> m_oFilterDict)
    {
      List<NqValue> list = new List<NqValue>(m_oFilterDict.Keys);

      foreach (NqValue val in m_oFilterDict.Keys)
      {
        // Exclude not used filters
        if (m_oFilterDict[val] == NqBlankingResult.cWLnone)
        {
          list.Remove(val);
        }
      }

      list.Sort();

      return list.ToArray();
    }

    public ApplicationConfig NqKey
    {
      get { return m_oNqKey; }
      set { m_oNqKey = value; }
    }

    public bool Finished
    {
      get { return m_bMeasurementComplete; }
    }

    public NqValue[] MeasurementKeys
    {
      get { return m_eMeasurements; }
    }

    /// <summary>
    /// Empty until Close has confirmed completion.
    /// </summary>
    public string Range
    {
      get
      {
        if (!m_bMeasurementComplete)
        {
          return string.Empty;
        }

        return m_sRange;
      }
    }

    /// <summary>
    /// Returns midnight of the current day until completion, then the construction time.
    /// </summary>
    public DateTime Time
    {
      get
      {
        if (!m_bMeasurementComplete)
        {
          return DateTime.Today;
        }

        return this.m_oTime;
      }
    }

    /// <summary>
    /// With individual blanking, completion alone decides the result. Otherwise the CV of the key
    /// with value 0 must also be strictly below the limit. For example, a limit of 10 and a CV of
    /// 7.5 give true, while a CV of exactly 10 gives false.
    /// </summary>
    public bool Ok
    {
      get
      {
        if (isIndividualBlanking())
        {
          return m_bMeasurementComplete;
        }

        if (!m_bMeasurementComplete)
        {
          return false;
        }

        return maxCV < m_dLimit;
      }
    }

    /// <summary>
    /// Returns the CV of the NqValue with numeric value 0 only; no maximum over the keys is taken.
    /// </summary>
    public double maxCV
    {
      get
      {
        if (!m_bMeasurementComplete)
        {
          return 0;
        }

        return CV(0);
      }
    }

    /// <summary>
    /// Gets the value averaged over all wells.
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public double this[NqValue val]
    {
      get
      {
        // Both incompleteness and a key outside the expected set yield 0 rather than an exception.
        if (!m_bMeasurementComplete || Array.IndexOf(m_eMeasurements, val) == -1)
        {
          return 0;
        }

        double result = 0.0;

        foreach (SimpleWell well in m_oBlankingResults.Keys)
        {
          Dictionary<NqValue, double> map = m_oBlankingResults[well];

          result += m_oBlankingResults[well][val];
        }

        // Plain mean over all stored wells; for example, 100, 110 and 120 give 110.
        return result / m_oBlankingResults.Count;
      }
    }

    /// <summary>
    /// Gets the value for the given well.
    /// </summary>
    /// <param name="well"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public double this[SimpleWell well, NqValue val]
    {
      get
      {
        if (!m_bMeasurementComplete)
        {
          return 0;
        }

        // No key check here, so an unknown well or key throws once the measurement is complete.
        return this.m_oBlankingResults[well][val];
      }
    }

    /// <summary>
    /// Gets the difference of values averaged over all wells.
    /// </summary>
    /// <param name="lhs"></param>
    /// <param name="rhs"></param>
    /// <returns></returns>
    public double this[NqValue lhs, NqValue rhs]
    {
      get
      {
        // Both keys must be expected keys; otherwise the result is 0.
        if (!m_bMeasurementComplete ||
            Array.IndexOf(m_eMeasurements, lhs) == -1 ||
            Array.IndexOf(m_eMeasurements, rhs) == -1)
        {
          return 0;
        }

        double result = 0.0;

        double l, r;

        foreach (SimpleWell well in m_oBlankingResults.Keys)
        {
          l = m_oBlankingResults[well][lhs];
          r = m_oBlankingResults[well][rhs];

          result += (l - r);
        }

        // The mean of per-well differences equals the difference of the means; for example, pairs
        // (10,4) and (14,6) give (6+8)/2 = 7.
        return result / m_oBlankingResults.Count;
      }
    }

    /// <summary>
    /// Median over wells with no completion check. With no wells, the even branch computes index -1
    /// and the list indexer throws.
    /// </summary>
    public double Median(NqValue lhs)
    {
      List<double> resultList = new List<double>();

      foreach (SimpleWell well in m_oBlankingResults.Keys)
      {
        resultList.Add(m_oBlankingResults[well][lhs]);
      }
      resultList.Sort();


      {// Calc median
        double result = 0;

        int idx;

        if ((resultList.Count % 2) != 0)
        {
          // For an odd count, (Count+1)/2-1 is the zero-based middle; 5 values give index 2.
          idx = (resultList.Count + 1) / 2 - 1;
          result = resultList[idx];
        }
        else
        {
          // For an even count, the two middle values are averaged; 4 values average indices 1 and
          // 2.
          idx = resultList.Count / 2 - 1;
          result = (resultList[idx] + resultList[idx + 1]) / 2.0;
        }

        return result;
      }
    }

    /// <summary>
    /// Same median rule as Median(lhs), applied to the per-well difference lhs minus rhs; for
    /// example, differences 3, 1 and 7 sort to 1, 3, 7, giving 3.
    /// </summary>
    public double Median(NqValue lhs, NqValue rhs)
    {
      List<double> resultList = new List<double>();

      foreach (SimpleWell well in m_oBlankingResults.Keys)
      {
        resultList.Add(m_oBlankingResults[well][lhs] - m_oBlankingResults[well][rhs]);
      }
      resultList.Sort();


      {// Calc median
        double result = 0;

        int idx;

        if ((resultList.Count % 2) != 0)
        {
          idx = (resultList.Count + 1) / 2 - 1;
          result = resultList[idx];
        }
        else
        {
          idx = resultList.Count / 2 - 1;
          result = (resultList[idx] + resultList[idx + 1]) / 2.0;
        }

        return result;
      }
    }

    /// <summary>
    /// Returns no wells before completion. Afterwards it flags each well whose value for key 0 lies
    /// outside the median plus or minus the limit percent.
    /// </summary>
    public SimpleWell[] BadWells
    {
      get
      {
        List<SimpleWell> wells = new List<SimpleWell>();

        if (!m_bMeasurementComplete)
        {
          return wells.ToArray();
        }

        {// Calc median
          double median = Median(0);

          // For example, a median of 200 and a limit of 10 give bounds 180 and 220, so a well
          // reading 225 is flagged.
          double upperBoundPercent = median + (median * (m_dLimit / 100.0));
          double lowerBoundPercent = median - (median * (m_dLimit / 100.0));

          foreach (SimpleWell well in m_oBlankingResults.Keys)
          {
            if ((m_oBlankingResults[well][0] > upperBoundPercent) ||
                (m_oBlankingResults[well][0] < lowerBoundPercent))
            {
              if (!wells.Contains(well))
              {
                wells.Add(well);
              }
            }
          }
        }

        return wells.ToArray();
      }
    }

    public Stack<NqQuantifyResultSet> MeasurementStack
    {
      get { return m_oResultStack; }
    }

    /// <summary>
    /// Quantification uses the first config name. Other types join the first two names with "_" and
    /// add the third unless it equals sMarkerNone, giving "A_B" or "A_B_C".
    /// </summary>
    public string ResultNameRoot
    {
      get
      {
        if (NqKey.Type == NqType.Quantification)
        {
          return NqKey.Configs[0].Name;
        }
        else
        {
          if (NqKey.Configs[2].Name == sMarkerNone)
          {
            return NqKey.Configs[0].Name + "_" + NqKey.Configs[1].Name;
          }
          else
          {
            return NqKey.Configs[0].Name + "_" + NqKey.Configs[1].Name + "_" + NqKey.Configs[2].Name;
          }
        }
      }
    }

    public bool IsMonochromator
    {
      get { return m_bIsMonochromator; }
      set { m_bIsMonochromator = value; }
    }

    /// <summary>
    /// Keys absent from the map give an empty string. A key mapped to cWLnone is still present and
    /// formats as "0".
    /// </summary>
    public string GetWavelength(NqValue val)
    {
      if (!m_oWavelengthDict.ContainsKey(val))
      {
        return string.Empty;
      }

      // The stored value is divided by ten and formatted with no decimals in the current culture;
      // 4883 becomes 488.3 and prints as "488".
      return (((float)(m_oWavelengthDict[val]) / 10)).ToString("F0", NumberFormatInfo.CurrentInfo);// value dimension is in nanometer
    }

    /// <summary>
    /// Sample standard deviation with an n-1 divisor, recomputing the mean through this[val] on
    /// each pass. With a single well the deviance and divisor are both zero, giving NaN.
    /// </summary>
    private double StdDev(NqValue val)
    {
      double dDeviance = 0;

      foreach (SimpleWell well in m_oBlankingResults.Keys)
      {
        dDeviance += Math.Pow(m_oBlankingResults[well][val] - this[val], 2);
      }

      return Math.Sqrt(dDeviance / (m_oBlankingResults.Count - 1));
    }

    /// <summary>
    /// Sample standard deviation of the per-well differences around their mean from the two-key
    /// indexer.
    /// </summary>
    private double StdDev(NqValue lhs, NqValue rhs)
    {
      double mean = this[lhs, rhs];
      double dDeviance = 0;

      foreach (SimpleWell well in m_oBlankingResults.Keys)
      {
        dDeviance += Math.Pow(m_oBlankingResults[well][lhs] - m_oBlankingResults[well][rhs] - mean, 2);
      }

      return Math.Sqrt(dDeviance / (m_oBlankingResults.Count - 1));
    }

    /// <summary>
    /// Coefficient of variation in percent; a mean of 200 with a standard deviation of 10 gives 5.
    /// </summary>
    public double CV(NqValue val)
    {
      if (!m_bMeasurementComplete)
      {
        return 0;
      }

      return StdDev(val) / this[val] * 100;
    }

    /// <summary>
    /// Same percent CV as CV(val), computed for the per-well differences lhs minus rhs.
    /// </summary>
    public double CV(NqValue lhs, NqValue rhs)
    {
      if (!m_bMeasurementComplete)
      {
        return 0;
      }

      return StdDev(lhs, rhs) / this[lhs, rhs] * 100;
    }

    /// <summary>
    /// Wraps the measurement script, not the values collected here, in a document carrying the user
    /// name, the instrument name and the current time.
    /// </summary>
    public GarlarioFile GetBlankingFile(string userName, string productName)
    {
      GarlarioFile garlarioFile = new GarlarioFile();

      garlarioFile.FileFormat = "Garlario.At.Measurement";// parent node
      garlarioFile.FileVersion = "1.0";

      garlarioFile.GarlarioFileInfo = new FileInfo();// important for search function: Last occurence of node "Document"
      garlarioFile.GarlarioFileInfo.InfoCreatedFrom = userName;
      garlarioFile.GarlarioFileInfo.InfoCreatedAt = DateTime.Now;
      // Records the full name of this class as the creating component.
      garlarioFile.GarlarioFileInfo.InfoCreatedWith = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString();// fully qualified class name
      garlarioFile.GarlarioFileInfo.Instrument = productName;

      GarlarioMeasurement measurement = new GarlarioMeasurement();

      measurement.ID = 1;// will be checked downwards the pipeline
      measurement.MeasurementClass = "NQ_BLANKING";

      measurement.Actions.Add(m_oScript);

      garlarioFile.DocumentContent = measurement;

      return garlarioFile;
    }

    /// <summary>
    /// The result set is built from the shared plate and this object. For Unknown or any other type
    /// nothing is built, and null is both pushed and returned.
    /// </summary>
    public NqQuantifyResultSet CreateNqResultSet()
    {
      NqQuantifyResultSet nqResultSet = null;

      switch (m_oNqKey.Type)
      {
        case NqType.Labeling:
          nqResultSet = new NqLabelingResultSet(m_oPlate, this);
          break;
        case NqType.Quantification:
          nqResultSet = new NqQuantifyResultSet(m_oPlate, this);
          break;
        case NqType.Unknown:
        default:
          break;
      }

      m_oResultStack.Push(nqResultSet);

      return nqResultSet;
    }

    /// <summary>
    /// The array comes from Stack.ToArray, so index 0 is the newest result set. The plate selection
    /// is reduced to the wells for which it has an Abs1 value. This changes the shared plate, and
    /// WriteSummarySheet relies on it before reading SelectedWells. An empty array leaves the
    /// selection unchanged.
    /// </summary>
    private void UpdatePlateSelection(NqQuantifyResultSet[] oResults)
    {
      if (oResults.Length > 0)
      {
        List<SimpleWell> selection = new List<SimpleWell>();
        foreach (SimpleWell well in m_oPlate.Wells)
        {
          if (oResults[0].GetAbs1(well.Row, well.Column) != null)
          {
            selection.Add(well);
          }
        }
        m_oPlate.setSelection(selection);
      }
    }

    /// <summary>
    /// Each result set, oldest first, gets a header row followed by one row per selected well.
    /// Column 2 holds the well, and the data and sample ID start at column 3. Any exception is
    /// passed on to the caller.
    /// </summary>
    public void WriteSummarySheet()
    {
      try
      {
        ExcelApplication oExcelApp = new ExcelApplication(true, false);// prevent, add if not exist

        // Wenn bereits eine Arbeitsmappe geöffnet isz, dann diese aktivieren falls diese aktiv[eb Arbeitsmappe ist
        if (!oExcelApp.OpenActiveWorkbook())
        {
          throw new ApplicationException("Unable to open active workbook");
        }

        string sSheetName = "Summary";

        if (!oExcelApp.AddSheet(sSheetName))
        {
          throw new ApplicationException("Unable to add sheet: " + sSheetName);
        }

        if (!oExcelApp.SetActiveSheet(sSheetName))
        {
          throw new ApplicationException("Unable to set active sheet: " + sSheetName);
        }

        var dialog = new DialogSampleID(2, 8);
        // Sample IDs are keyed by well name; wells without an entry get an empty string in the
        // last column.
        Dictionary<string, string> mdatSampleId = DialogSampleID.GetSampleID();

        int minRow = 1;
        // Numbers the header titles: the first block is suffixed _1, the next _2.
        int row = 1;

        NqQuantifyResultSet[] oResults = m_oResultStack.ToArray();

        UpdatePlateSelection(oResults);

        // With two result sets and 8 wells, the first header goes on row 1 with wells on rows 2 to
        // 9, and the second header on row 10 with wells on rows 11 to 18.
        for (int resultIdx = oResults.Length - 1; resultIdx >= 0; resultIdx--)
        {
          string[] headerRow = WriteHeader(row++);// Write Title

          oExcelApp.SetRange(minRow, 1, minRow++, headerRow.Length, headerRow, System.Drawing.Color.Black, System.Drawing.Color.LightBlue);

          int colToolNr = minRow;
          SimpleWell[] wells = m_oPlate.SelectedWells;

          // minRow now points past this block, so the next header follows directly after the last
          // well row.
          minRow = minRow + wells.Length;

          oExcelApp.SetRange(colToolNr, 2, minRow - 1, 2, wells, System.Drawing.Color.Black, System.Drawing.Color.LightGray);

          for (int well = 0; well < wells.Length; well++)
          {
            double?[] aResults = oResults[resultIdx].WriteData(wells[well]);
            object[] values = Array.ConvertAll<double?, object>(aResults, Double2Object);// convert due to null values (can not be filled into an object array)

            // One slot more than the data holds, for the sample ID appended after the values.
            object[] tests = new object[values.Length + 1];

            int idx = 0;

            for (idx = 0; idx < values.Length; idx++)
            {
              tests[idx] = values[idx];
            }

            if (mdatSampleId.ContainsKey(wells[well].Name))
            {
              tests[idx] = mdatSampleId[wells[well].Name];
            }
            else
            {
              tests[idx] = "";
            }

            // Writes one row from column 3 through tests.Length+2, so the span matches the array;
            // 6 values plus the ID cover columns 3 to 9. The post-increment then moves to the next
            // well row.
            oExcelApp.SetRange(colToolNr, 3, colToolNr++, tests.Length + 2, tests);
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Boxing a nullable with no value yields null, so empty results stay empty cells.
    /// </summary>
    private object Double2Object(double? input)
    {
      return input;
    }

    /// <summary>
    /// The first cell carries the name root plus the block index. The empty second cell sits above
    /// the well column, and the trailing "Sample ID" sits above the appended ID. The raw-value
    /// columns appear only when the result-presentation setting is on. The extra marker columns
    /// appear only when the third config is not sMarkerNone. Unknown types yield an empty header.
    /// </summary>
    private string[] WriteHeader(int i)
    {
      string cNQCorCon = "Conc ng/µl";
      string cNqCorRatio = "Ratio";
      string cNQConPMX = " pmol/µl";
      string itemId = "Sample ID";

      string[] HeaderRow;


      switch (m_oNqKey.Type)
      {
        case NqType.Labeling:
          if (XFluorSettings.NQResultPresentation)
          {
            if (m_oNqKey.Configs[2].Name == sMarkerNone)
            {
              HeaderRow = new string[]
              {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    " " + (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.ODplus].Wavelength/10).ToString() + "[raw] ",
                    m_oNqKey.Configs[1].Name,
                    m_oNqKey.Configs[1].Name + cNQConPMX,
                    " " + m_oNqKey.Configs[1].Name + "[raw] ",
                    itemId
              };
            }
            else
            {
              HeaderRow = new string[]
              {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    " " + (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.ODplus].Wavelength/10).ToString() + "[raw] ",
                    m_oNqKey.Configs[1].Name,
                    m_oNqKey.Configs[2].Name,
                    m_oNqKey.Configs[1].Name + cNQConPMX,
                    m_oNqKey.Configs[2].Name + cNQConPMX,
                    " " + m_oNqKey.Configs[1].Name + "[raw] ",
                    " " + m_oNqKey.Configs[2].Name + "[raw] ",
                    itemId
              };
            }
          }
          else
          {
            if (m_oNqKey.Configs[2].Name == sMarkerNone)
            {
              HeaderRow = new string[]
              {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    m_oNqKey.Configs[1].Name,
                    m_oNqKey.Configs[1].Name + cNQConPMX,
                    itemId
              };
            }
            else
            {
              HeaderRow = new string[]
              {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    m_oNqKey.Configs[1].Name,
                    m_oNqKey.Configs[2].Name,
                    m_oNqKey.Configs[1].Name + cNQConPMX,
                    m_oNqKey.Configs[2].Name + cNQConPMX,
                    itemId
              };
            }
          }
          break;

        case NqType.Quantification:
          if (XFluorSettings.NQResultPresentation)
          {
            HeaderRow = new string[]
              {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    " " + (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString() + "[raw] ",
                    " " + (m_oNqKey.Configs[0][NqValue.ODplus].Wavelength/10).ToString() + "[raw] ",
                    itemId
              };
          }
          else
          {
            HeaderRow = new string[] {
                    ResultNameRoot + "_" + i.ToString(),
                    string.Empty,
                    (m_oNqKey.Configs[0][NqValue.OD260].Wavelength/10).ToString(),
                    (m_oNqKey.Configs[0][NqValue.OD280].Wavelength/10).ToString(),
                    cNQCorCon,
                    cNqCorRatio,
                    itemId
              };
          }
          break;
        case NqType.Unknown:
        default:
          HeaderRow = new string[] { };
          break;
      }

      return HeaderRow;
    }

    /// <summary>
    /// Equal when the types match and every config matches index by index; measured data is
    /// ignored. The loop indexes the other key with this key's config count.
    /// </summary>
    public override bool Equals(object obj)
    {
      NqBlankingResult res = obj as NqBlankingResult;
      if (res != null && NqKey.Type == res.NqKey.Type)
      {
        for (int i = 0; i < NqKey.Configs.Length; i++)
        {
          if (!NqKey.Configs[i].Equals(res.NqKey.Configs[i]))
          {
            return false;
          }
        }
        return true;
      }

      return false;
    }

    /// <summary>
    /// Consistent with Equals, since equal keys hash their configs alike. XOR makes swapping
    /// configs 1 and 2 give the same hash. An empty config list throws instead of hashing.
    /// </summary>
    public override int GetHashCode()
    {
      if (NqKey.Configs.Length < 1)
      {
        throw new ApplicationException("NqKey may not be empty.");
      }

      int val = NqKey.Configs[0].GetHashCode();

      if (NqKey.Type == NqType.Labeling)
      {
        val ^= NqKey.Configs[1].GetHashCode();
        val ^= NqKey.Configs[2].GetHashCode();// order of a: b == order of b: a
      }

      return val;
    }

    #region IMeasurementDataOutput Members

    /// <summary>
    /// Apart from CellChanged and Close, none of these interface callbacks changes this object's
    /// state.
    /// </summary>
    public int ActionEnd()
    {
      return 0;
    }

    public int ActionStart(IMeasurementSection section)
    {
      return 0;
    }

    public void AddError(string sError)
    {
    }

    public void AddInfo(string sError)
    {
    }

    public void AddWarning(string sError)
    {
    }

    /// <summary>
    /// Only cells valid at index 0 are stored. The data name must parse as an NqValue, or
    /// Enum.Parse throws. The well must be one selected at construction, or the outer lookup
    /// throws. A repeated cell overwrites the earlier value.
    /// </summary>
    public int CellChanged(IMeasurementCell cell)
    {
      if (cell.IsValid(0))
      {
        SimpleWell well = m_oPlate[cell.GetRow(), cell.GetCol()];

        NqValue dataType = (NqValue)Enum.Parse(typeof(NqValue), cell.GetDataName());

        m_oBlankingResults[well][dataType] = cell.GetMeanValue();
      }

      return 0;
    }

    public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
    {
      return 0;
    }

    /// <summary>
    /// Compares only the number of stored values per selected well against the expected key count;
    /// one short well leaves the result incomplete.
    /// </summary>
    public void Close()
    {
      m_bMeasurementComplete = true;
      foreach (SimpleWell well in m_oPlate.SelectedWells)
      {
        if (m_oBlankingResults[well].Keys.Count != m_eMeasurements.Length)
        {
          m_bMeasurementComplete = false;
          break;
        }
      }

      if (OnFinishedBlanking != null)
      {
        OnFinishedBlanking(this);
      }
    }

    public int CycleStart(uint cyclenr)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
    {
      return 0;
    }

    public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
    {
      return 0;
    }

    public int Error(int errindex)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public IMeasurementDataProvider GetProvider()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int GetQueueLength()
    {
      return 0;
    }

    public int Info(int infoindex)
    {
      return 0;
    }

    public void Init(IMeasurementDataProvider provider)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public bool OutputBlocked
    {
      get
      {
        return false;
      }
      set
      {
        throw new Exception("The method or operation is not implemented.");
      }
    }

    public int SectionCuvetteContinue()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SectionCuvetteEnd()
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SectionCuvetteStart(IMeasurementSection section)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SectionEnd()
    {
      return 0;
    }

    public int SectionStart(IMeasurementSection section)
    {
      return 0;
    }

    public int SetBarcode(string sBarcode, string sFrom)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SetGFactorValue(double fGFactor, int nLabel)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SetGainValue(int nGain, int nLabel)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SetMirrorValue(string sMirrorValue, int nLabel)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void SetProvider(IMeasurementDataProvider provider)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int SetZPositionValue(int nZPosition, int nLabel)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void StartOutput()
    {
    }

    public void StopOutput()
    {
    }

    public int Warning(int warningindex)
    {
      return 0;
    }

    public int WellTemperatureChanged(IMeasurementCell cell)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int ZOptimizationScanEnd(int nLabel)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public int ZOptimizationStart(int nLabel, string strWell)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    #endregion

    #region IMeasurementDataOutput Members

    /// <summary>
    /// Always reports false, and assignments are ignored.
    /// </summary>
    public bool Rowwise
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    #endregion

    /// <summary>
    /// Reads the setting on every call, unlike m_dLimit, so Ok follows later changes to it.
    /// </summary>
    public bool isIndividualBlanking()
    {
      bool individualBlanking = true;

      individualBlanking = XFluorSettings.NQIndividualBlanking;

      return individualBlanking;
    }

    #region IMeasurementDataOutput Members


    public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
    {
    }

    public void GetOutputSettings(ref PlateSettings oPlateSettings)
    {
    }



    #endregion
  }
}
