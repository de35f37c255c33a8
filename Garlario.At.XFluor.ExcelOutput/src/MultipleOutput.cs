/*
 * Passes every measurement-output call on to a list of outputs, so several writers receive the
 * same measurement through one object. Callers fill the list through OutputList, and calls reach
 * the outputs in list order; an exception from one output ends the call before the later ones.
 * Return values are combined per member: most keep the last output's result (0, false or null for
 * an empty list), the queue length is the maximum, flags read true if any output reports true, and
 * setters push the same value to all. Init gives outputs of the XML type extra values before
 * initializing them.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
  public class MultipleOutput : IMeasurementDataOutput
  {
    private bool m_bIsMonochromator;
    /// <summary>
    /// List order is the call order and decides which output's return value the forwarding methods
    /// pass back.
    /// </summary>
    private List<IMeasurementDataOutput> m_oOutputList = new List<IMeasurementDataOutput>();

    public List<IMeasurementDataOutput> OutputList
    {
      get { return (m_oOutputList); }
    }

    public bool OutputBlocked
    {
      // True if any output is blocked; once result is true the || skips querying the remaining
      // outputs.
      get
      {
        bool result = false;
        foreach (IMeasurementDataOutput output in m_oOutputList)
          result = result || output.OutputBlocked;
        return (result);
      }
      set
      {
        foreach (IMeasurementDataOutput output in m_oOutputList)
          output.OutputBlocked = value;
      }
    }

    public bool Rowwise
    {
      // Reads true if any output sorts rowwise, with the same short-circuit as OutputBlocked; the
      // setter aligns all outputs.
      get
      {
        bool result = false;
        foreach (IMeasurementDataOutput output in m_oOutputList)
          result = result || output.Rowwise;
        return (result);
      }
      set
      {
        foreach (IMeasurementDataOutput output in m_oOutputList)
          output.Rowwise = value;
      }
    }

    public bool IsMonochromator
    {
      get { return (m_bIsMonochromator); }
      set { m_bIsMonochromator = value; }
    }

    /// <summary>
    /// Each output's status overwrites the previous one, so only the last output's result is
    /// returned; the other int-returning forwarders below work the same way unless noted.
    /// </summary>
    public int ActionEnd()
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.ActionEnd();
      return (result);
    }

    public int ActionStart(IMeasurementSection section)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.ActionStart(section);
      return (result);
    }

    public void AddError(string sError)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.AddError(sError);
    }

    public void AddInfo(string sError)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.AddInfo(sError);
    }

    public void AddWarning(string sError)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.AddWarning(sError);
    }

    public int CellChanged(IMeasurementCell cell)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.CellChanged(cell);
      return (result);
    }

    public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.CellStartTimeChanged(row, col, oTime);
      return (result);
    }

    public void Close()
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.Close();
    }

    public int CycleStart(uint cyclenr)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.CycleStart(cyclenr);
      return (result);
    }

    public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.CycleStartTimeChanged(cyclenr, nSubSection);
      return (result);
    }

    public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.CycleTemperatureChanged(cyclenr, nSubSection);
      return (result);
    }

    public int Error(int errindex)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.Error(errindex);
      return (result);
    }

    /// <summary>
    /// Provider of the last output in the list, or null when the list is empty.
    /// </summary>
    public IMeasurementDataProvider GetProvider()
    {
      IMeasurementDataProvider result = null;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.GetProvider();
      return (result);
    }

    /// <summary>
    /// Longest queue among the outputs, or 0 when the list is empty.
    /// </summary>
    public int GetQueueLength()
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = Math.Max(result, output.GetQueueLength());
      return (result);
    }

    /// <summary>
    /// Returns the given index unchanged, whatever the outputs return.
    /// </summary>
    public int Info(int infoindex)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.Info(infoindex);
      return (infoindex);
    }

    /// <summary>
    /// The XML-specific values are set before that output's own Init call, so they are already in
    /// place when it runs.
    /// </summary>
    public void Init(IMeasurementDataProvider provider)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
      {
        if (output is XmlOutput)
        {
          XmlOutput xmlOutput = output as XmlOutput;
          xmlOutput.AppInfo = "Garlario i-control";
          // The setting must be a string or null, or the cast throws; a null or empty value leaves
          // the output's PlateId as it was.
          string worksheet = (string)provider.GetSetting("worksheet");
          if (!string.IsNullOrEmpty(worksheet))
            xmlOutput.PlateId = worksheet;
        }
        output.Init(provider);
      }
    }

    public int SectionCuvetteContinue()
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SectionCuvetteContinue();
      return (result);
    }

    public int SectionCuvetteEnd()
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SectionCuvetteEnd();
      return (result);
    }

    public int SectionCuvetteStart(IMeasurementSection section)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SectionCuvetteStart(section);
      return (result);
    }

    public int SectionEnd()
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SectionEnd();
      return (result);
    }

    public int SectionStart(IMeasurementSection section)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SectionStart(section);
      return (result);
    }

    public int SetBarcode(string sBarcode, string sFrom)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SetBarcode(sBarcode, sFrom);
      return (result);
    }

    /// <summary>
    /// Always returns 0; the outputs' results are not collected.
    /// </summary>
    public int SetGFactorValue(double fGFactor, int nLabel)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.SetGFactorValue(fGFactor, nLabel);
      return (result);
    }

    public int SetGainValue(int nGain, int nLabel)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SetGainValue(nGain, nLabel);
      return (result);
    }

    public int SetMirrorValue(string sMirrorValue, int nLabel)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SetMirrorValue(sMirrorValue, nLabel);
      return (result);
    }

    public void SetProvider(IMeasurementDataProvider provider)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.SetProvider(provider);
    }

    public int SetZPositionValue(int nZPosition, int nLabel)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.SetZPositionValue(nZPosition, nLabel);
      return (result);
    }

    public void StartOutput()
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.StartOutput();
    }

    public void StopOutput()
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.StopOutput();
    }

    public int Warning(int warningindex)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.Warning(warningindex);
      return (result);
    }

    public int WellTemperatureChanged(IMeasurementCell cell)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.WellTemperatureChanged(cell);
      return (result);
    }

    public int ZOptimizationScanEnd(int nLabel)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.ZOptimizationScanEnd(nLabel);
      return (result);
    }

    public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.ZOptimizationScanStart(nLabel, nFromZPos, nToZPos, nSteps);
      return (result);
    }

    public int ZOptimizationStart(int nLabel, string strWell)
    {
      int result = 0;
      foreach (IMeasurementDataOutput output in m_oOutputList)
        result = output.ZOptimizationStart(nLabel, strWell);
      return (result);
    }

    /// <summary>
    /// Passed by ref down the list: each output may change oPlateSettings, and the next output
    /// receives the changed value, so list order decides the final settings.
    /// </summary>
    public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.SetOutputSettings(ref oPlateSettings, oSection);
    }

    /// <summary>
    /// Each output reads or updates the same settings in turn, and the caller gets the state left
    /// by the last output.
    /// </summary>
    public void GetOutputSettings(ref PlateSettings oPlateSettings)
    {
      foreach (IMeasurementDataOutput output in m_oOutputList)
        output.GetOutputSettings(ref oPlateSettings);
    }
  }
}
