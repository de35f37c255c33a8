/*
 * Parses beam and grid settings from a MeasurementReading script item and builds grid paths for
 * several reads per well. It also drives the reader's X, Z and time scans for one well, and
 * exposes one fluorescence ratio label that passes its settings through to a ReadingLabel. Parse
 * fills the beam fields first. MultipleReadsGridPathItems then uses those fields and the active
 * plate's well dimensions to build a path list once and cache it. ScanRatioReading first waits to
 * keep a timing reference to another action or to its own previous pass. It then picks a single X
 * scan, or one X scan per grid sub-path. Run only calls SendParameters, which subclasses supply.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;

namespace Garlario.At.Measurement.Server.Actions
{
  #region RatioReadingAction
  /// <summary>
  /// Abstract base for ratio reading actions; it owns the label list and the cached multiple-reads
  /// grid that all scan methods share.
  /// </summary>
  public abstract class RatioReadingActionBase : Action, IRatioReadingAction
  {
    #region Protected Members
    //---------------------------------------------------------------------------------------
    // protected RatioReadingActionBase
    protected RatioReadingActionBase()
    {
    }
    #endregion Protected Members


    #region Private Members
    //---------------------------------------------------------------------------------------
    // private RatioReadingLabelList m_Labels
    private readonly RatioReadingLabelList m_Labels = new RatioReadingLabelList();
    // private int m_iBeamGridSize
    private int m_iBeamGridSize = 1;
    // private int m_iBeamDiameter
    private int m_iBeamDiameter = 0;
    // private int m_iEdgeDistance
    private int m_iEdgeDistance = 0;
    // private BeamGridType m_eBeamGridType
    private BeamGridType m_eBeamGridType;
    // private MultipleReadsGridPattern m_eMultipleReadsGridPattern
    private MultipleReadsGridPattern m_eMultipleReadsGridPattern;
    // private MultipleReadsWell m_eMultipleReadsWellType;
    private MultipleReadsWell m_eMultipleReadsWellType;
    // private int m_iMultipleReadsWellDimX;
    private int m_iMultipleReadsWellDimX = 0;
    // private int m_iMultipleReadsWellDimY;
    private int m_iMultipleReadsWellDimY = 0;
    // private GridPathItemList m_MultipleReadsGridPathItems;
    private GridPathItemList m_MultipleReadsGridPathItems = null;
    // private int m_iMultipleReadsMinimalDistance;
    private int m_iMultipleReadsMinimalDistance = 0;
    // private string  m_ScanDirection 
    protected string m_ScanDirection = "UP";
    // private bool m_bRefTimeSpanAutoInitialize;
    private bool m_bRefTimeSpanAutoInitialize = false;
    // private bool m_bIsMultiMeasurement;
    private bool m_bIsMultiMeasurement = false;
    #endregion Private Members


    #region Public Abstract Methods for Action
    //---------------------------------------------------------------------------------------
    public abstract void SendParameters(IRunState oState);
    #endregion Public Abstract Methods for Action


    #region Public Methods for Action
    //---------------------------------------------------------------------------------------
    public bool IsMultiMeasurement
    {
      get { return m_bIsMultiMeasurement; }
      set { m_bIsMultiMeasurement = value; }
    }
    //---------------------------------------------------------------------------------------
    // public MeasurementReading ScriptBase
    public new MeasurementReading ScriptBase
    {
      // Gives null when the base script item is not a MeasurementReading, so Parse and the scan
      // methods need a MeasurementReading to have been set.
      get { return base.ScriptBase as MeasurementReading; }
    }

    //---------------------------------------------------------------------------------------
    // public Parse
    public new ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementReading oScriptBase)
    {
      // Messages from the base parse are kept, and every check below adds to the same list, so the
      // caller sees all errors together.
      ValidationMessages moMessages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

      {
        m_iBeamDiameter = ScriptBase.BeamDiameter;
        m_iBeamGridSize = ScriptBase.BeamGridSize;
        m_eBeamGridType = ScriptBase.BeamGridType;
        // A zero RefTimeSpan switches ScanRatioReading to auto mode: the timing offset is measured
        // on the first loop of the reference cycle instead of coming from a configured span.
        this.m_bRefTimeSpanAutoInitialize = ScriptBase.RefTimeSpan.TotalMilliseconds == 0;

        // The edge distance is parsed only when a grid is active with more than one read; for
        // example BeamDiameter 700 with "AUTO" gives 350, and 701 also gives 350 because of
        // integer division.
        if (ScriptBase.BeamGridType != BeamGridType.none && ScriptBase.BeamGridSize > 1)
        {
          if (ScriptBase.BeamEdgeDistance != null)
          {
            try
            {
              // ToUpper makes the keyword check case-insensitive, so "auto" and "Auto" are
              // accepted as well.
              if (ScriptBase.BeamEdgeDistance.ToUpper().CompareTo("AUTO") == 0)
              {
                m_iEdgeDistance = m_iBeamDiameter / 2;
              }
              else
              {
                // Convert.ToInt32 throws on text that is not a number or does not fit in an int;
                // the catch below turns that into an abort error.
                m_iEdgeDistance = Convert.ToInt32(ScriptBase.BeamEdgeDistance);
              }
            }
            catch (Exception)
            {
              // On this error m_iEdgeDistance keeps its previous value, which is 0 on a fresh
              // instance.
              moMessages.Add(new ValidationMessage(ValidationMessageType.errorAbortAbsolute, 1
                , "Illegal BeamEdgeDistance used for MeasurementReading. Only 'AUTO' or a UInt32 value is allowed."));
            }
          }
          else
          {
            m_iEdgeDistance = m_iBeamDiameter / 2;
          }
        }
        else if (ScriptBase.BeamEdgeDistance == null)
        {
          m_iEdgeDistance = m_iBeamDiameter / 2;
        }

        try
        {
          // Maps the grid type to a pattern by enum member name, so MultipleReadsGridPattern needs
          // a member with the same name; Enum.Parse throws ArgumentException otherwise, and that
          // is reported as an error. This also runs when the grid type is none.
          m_eMultipleReadsGridPattern = (MultipleReadsGridPattern)Enum.Parse(typeof(MultipleReadsGridPattern), m_eBeamGridType.ToString());
        }
        catch (Exception)
        {
          moMessages.Add(new ValidationMessage(ValidationMessageType.errorAbortAbsolute, 1
            , "Illegal BeamGridType used for MeasurementReading."));
        }
      }

      return moMessages;
    }

    public int RefID
    { 
        get { return ScriptBase.RefID; } 
    }
    //---------------------------------------------------------------------------------------
    // public GetEnumerator
    public IEnumerator GetEnumerator()
    {
      // Lets callers foreach over the labels directly on the action.
      return m_Labels.GetEnumerator();
    }
    //---------------------------------------------------------------------------------------
    // public string ScanDirection 
    public string ScanDirection
    {
      get { return m_ScanDirection; }
      set { m_ScanDirection = value; }
    }
    //---------------------------------------------------------------------------------------
    // public RatioReadingLabelList Labels
    public RatioReadingLabelList Labels
    {
      get { return m_Labels; }
    }

    //---------------------------------------------------------------------------------------
    // public NumberOfLabels
    public int NumberOfLabels
    {
      get { return this.m_Labels.Count; }
    }

    //---------------------------------------------------------------------------------------
    // public IRatioReadingLabel this[int index] 
    public IRatioReadingLabel this[int index]
    {
      // Passes the index straight to the list, so an index out of range throws there.
      get { return m_Labels[index]; }
    }

    //---------------------------------------------------------------------------------------
    // public void AddLabel( RatioReadingLabelBase label )
    public void AddLabel(RatioReadingLabelBase label)
    {
      this.m_Labels.Add(label);
    }

    //---------------------------------------------------------------------------------------
    /// <summary>
    /// Fill m_MultipleReadsGridPathItems
    /// </summary>
    public GridPathItemList MultipleReadsGridPathItems(IRunState oState)
    {
      // Built once and then cached; with grid type none the field stays null and null is returned.
      // The field is private and nothing here resets it, so the well dimensions read on the first
      // call are used for every later call.
      if (m_eBeamGridType != BeamGridType.none && m_MultipleReadsGridPathItems == null)
      {
        m_MultipleReadsGridPathItems = new GridPathItemList();

        // The well top shape picks the iterator geometry; oval wells are treated like round ones.
        switch (oState.ActivePlateDefinition.WellBaseDimensions.TopShape)
        {
          case PlateWellTopShape.rectangle:
            m_eMultipleReadsWellType = MultipleReadsWell.Rectangular;

            // A bottom size wins when it is positive and smaller than the top size; for example
            // X=6400 with BottomX=5000 gives 5000, and BottomX=0 keeps 6400.
            m_iMultipleReadsWellDimX = oState.ActivePlateDefinition.WellBaseDimensions.X;
            if(oState.ActivePlateDefinition.WellBaseDimensions.BottomX > 0 && oState.ActivePlateDefinition.WellBaseDimensions.BottomX < oState.ActivePlateDefinition.WellBaseDimensions.X)
              m_iMultipleReadsWellDimX = oState.ActivePlateDefinition.WellBaseDimensions.BottomX;

            m_iMultipleReadsWellDimY = oState.ActivePlateDefinition.WellBaseDimensions.Y;
            if(oState.ActivePlateDefinition.WellBaseDimensions.BottomY > 0 && oState.ActivePlateDefinition.WellBaseDimensions.BottomY < oState.ActivePlateDefinition.WellBaseDimensions.Y)
              m_iMultipleReadsWellDimY = oState.ActivePlateDefinition.WellBaseDimensions.BottomY;
            break;

          case PlateWellTopShape.oval:
          case PlateWellTopShape.round:
            m_eMultipleReadsWellType = MultipleReadsWell.Round;

            m_iMultipleReadsWellDimX = oState.ActivePlateDefinition.WellBaseDimensions.X;
            if (oState.ActivePlateDefinition.WellBaseDimensions.BottomX > 0 && oState.ActivePlateDefinition.WellBaseDimensions.BottomX < oState.ActivePlateDefinition.WellBaseDimensions.X)
              m_iMultipleReadsWellDimX = oState.ActivePlateDefinition.WellBaseDimensions.BottomX;

            m_iMultipleReadsWellDimY = oState.ActivePlateDefinition.WellBaseDimensions.Y;
            if (oState.ActivePlateDefinition.WellBaseDimensions.BottomY > 0 && oState.ActivePlateDefinition.WellBaseDimensions.BottomY < oState.ActivePlateDefinition.WellBaseDimensions.Y)
              m_iMultipleReadsWellDimY = oState.ActivePlateDefinition.WellBaseDimensions.BottomY;
            break;
            
          default:
            // The list was already assigned above, so after this throw later calls find it
            // non-null and return it empty without building it again.
            throw MeasurementException.ParameterOutOfRange("PlateWellTopShape");
          }

        if (this.Logging.Log.IsDebugEnabled)
        {
          string msg = String.Format("Initialize MRWIterator with  wellType={0} dimX={1} dimY={2}  beam={3} edgeDist={4} overlapping={5}", m_eMultipleReadsWellType, m_iMultipleReadsWellDimX, m_iMultipleReadsWellDimY, this.BeamDiameter, this.m_iEdgeDistance, MultipleReadsGridOverlapping.autoOptimization);
          this.Logging.Debug(msg);
        }

        // The iterator places reads inside a well of the chosen shape and size, using the beam
        // diameter and edge distance, with automatic overlap optimization.
        MultipleReadsPerWellGridIterator Iterator = new MultipleReadsPerWellGridIterator(m_eMultipleReadsWellType, this.m_iMultipleReadsWellDimX, this.m_iMultipleReadsWellDimY, this.BeamDiameter, this.m_iEdgeDistance, MultipleReadsGridOverlapping.autoOptimization);
        // The walk starts at the grid center, moves horizontally with the fastest-run ordering and
        // zero offsets, and uses the pattern from Parse and the configured grid size.
        GridPathItem pathItem = Iterator.First(IterationStart.centerOfGrid, IterationDirection.horizontal, IterationStepping.horizontal, IterationOptimization.FastestRun, 0, 0, m_eMultipleReadsGridPattern, this.BeamGridSize);

        if (this.Logging.Log.IsDebugEnabled)
        {
          string msg = String.Format("Started MRWIterator with  start={0}  direction={1}  stepping={2}  opt={3}  offset={4}/{5}  pattern={6}  gridSize={7}", IterationStart.centerOfGrid, IterationDirection.horizontal, IterationStepping.horizontal, IterationOptimization.FastestRun, 0, 0, m_eMultipleReadsGridPattern, this.BeamGridSize);
          this.Logging.Debug(msg);
        }

        // Holds the smallest squared distance seen so far; starting at Int32.MaxValue lets the
        // first pair always replace it.
        m_iMultipleReadsMinimalDistance = Int32.MaxValue;
        GridPosition lastPos = null;
        while (pathItem != null)
        {
          foreach (GridPosition pos in pathItem.GridPositions)
          {
            if (lastPos != null)
            {
              // lastPos carries over between path items, so the jump from the end of one item to
              // the start of the next also counts as a neighbour distance.
              int iDx = pos.CoordinateX - lastPos.CoordinateX;
              int iDy = pos.CoordinateY - lastPos.CoordinateY;

              // The distance is kept squared so that no square root is needed per pair; for
              // example dx=300 and dy=400 give 250000.
              int iMinimalDistance = iDx * iDx + iDy * iDy;

              if (iMinimalDistance < m_iMultipleReadsMinimalDistance)
                m_iMultipleReadsMinimalDistance = iMinimalDistance;
            }

            lastPos = pos;
            }
          m_MultipleReadsGridPathItems.Add(pathItem);

          pathItem = Iterator.Next();
        }

        // Converts the minimum back to a real distance with truncation, so 250000 becomes 500.
        // With fewer than two positions it stays at Int32.MaxValue, which becomes 46340.
        m_iMultipleReadsMinimalDistance = (Int32)Math.Sqrt(m_iMultipleReadsMinimalDistance);
      }
      return m_MultipleReadsGridPathItems;
    }
    //---------------------------------------------------------------------------------------
    // public MultipleReadsMinimalDistance
    public int MultipleReadsMinimalDistance
    {
      get
      {
        // Holds a meaningful value only after MultipleReadsGridPathItems has built the grid;
        // before that it is 0.
        return m_iMultipleReadsMinimalDistance;
      }
    }
    //---------------------------------------------------------------------------------------
    // public BeamDiameter
    public int BeamDiameter
    {
      get { return m_iBeamDiameter; }
    }
    //---------------------------------------------------------------------------------------
    // public EdgeDistance
    public int EdgeDistance
    {
      get { return m_iEdgeDistance; }
    }
    //---------------------------------------------------------------------------------------
    // public BeamGridSize
    public int BeamGridSize
    {
      get { return m_iBeamGridSize; }
    }
    //---------------------------------------------------------------------------------------
    // public BeamGridType
    public BeamGridType BeamGridType
    {
      get { return m_eBeamGridType; }
    }
    //---------------------------------------------------------------------------------------
    // public int Run
    public override int Run(IRunState oState)
    {
      // Running this action only sends the parameters to the instrument and always reports 0.
      SendParameters(oState);
      return (0);
    }
    //---------------------------------------------------------------------------------------
    // public int NumberOfExWavelengths
    public int NumberOfExWavelengths
    {
      get
      {
        // Sums the counts of all labels, so two labels with 3 and 2 excitation wavelengths give 5;
        // an empty label list gives 0.
        int iNumberOfExWavelengths = 0;
        foreach (RatioReadingLabelBase label in this.Labels)
        {
          iNumberOfExWavelengths += label.NumberOfExWavelengths;
        }
        return iNumberOfExWavelengths;
      }
    }
    //---------------------------------------------------------------------------------------
    // public DetermineHighestExBandwidth
    public string DetermineHighestExBandwidth
    {
      get
      {
        // The result never goes below 25, and bandwidths that are not integers are skipped; for
        // example "9", "40" and "x" give "40", while only "9" gives "25".
        int iHighstBandwidths = 25;
        int iTemp = 0;
        foreach (RatioReadingLabelBase iter in this.Labels)
        {
          string strEm = iter.ScriptBase.ExFilter.Bandwidth;
          if (Int32.TryParse(strEm, out iTemp))
          {
            if (iTemp > iHighstBandwidths)
            {
              iHighstBandwidths = iTemp;
            }
          }
        }
        return iHighstBandwidths.ToString();
      }
    }
    //---------------------------------------------------------------------------------------
    // public int NumberOfEmWavelengths
    public int NumberOfEmWavelengths
    {
      get
      {
        int iNumberOfEmWavelengths = 0;
        foreach (RatioReadingLabelBase label in this.Labels)
        {
          iNumberOfEmWavelengths += label.NumberOfEmWavelengths;
        }
        return iNumberOfEmWavelengths;
      }
    }

    //---------------------------------------------------------------------------------------
    // public int NumberOfWavelengths
    public int NumberOfWavelengths
    {
      get
      {
        // The larger of the two summed counts, for example 5 excitation and 3 emission wavelengths
        // give 5.
        return Math.Max(NumberOfExWavelengths, NumberOfEmWavelengths);
      }
    }
    //---------------------------------------------------------------------------------------
    // public virtual bool IsScan 
    public virtual bool IsScan
    {
      get
      {
        // True as soon as any label scans; an empty label list gives false.
        foreach (RatioReadingLabelBase label in this.Labels)
        {
          if (label.IsScan)
          {
            return (true);
          }
        }
        return (false);
      }
    }

    public virtual bool IsMultipleReadsPerWell(IRunState oState)
    {
      // Grid type none, or a grid size of 1 or less, means a single read; virtualSlot is the
      // exception and still builds a grid at size 1.
      if (m_eBeamGridType == BeamGridType.none ||
          (m_iBeamGridSize <= 1 && m_eBeamGridType != BeamGridType.virtualSlot))
      {
        return (false);  // no MultipleReadsPerWell measurement switched off in settings
      }
      GridPathItemList gridPathItems = this.MultipleReadsGridPathItems(oState);
      // Even with a grid configured, a path with at most one position (for example a beam as large
      // as the well) falls back to a single read.
      if (gridPathItems == null || gridPathItems.CountPositions <= 1)
      {
        return (false); // no MultipleReadsPerWell measurement, due due to a beam that is bigger than the well
      }
      return (true);
    }


    //---------------------------------------------------------------------------------------
    // public virtual void ScanRatioReading
    public virtual void ScanRatioReading(IRunState oState, GridPathItem pathItem, IHandleMeasurementData dataHandler)
    {
      IMeasurement moMeasurementRef = oState.Reader.Measurement;

      #region Preparation for Long-Term Time Reference
      // detect whether a long-term time reference between various timing objects
      {
        // The key joins the runtime type, the script ID and the well name, so every action and
        // well pair stores its own timing offset.
        string keyString = string.Format("{0}.{1}.{2}", this.GetType(), this.ScriptBase.ID.ToString(), oState.ActiveWellName);

        #region Determine the reference
        // Only a positive RefID turns on time referencing; otherwise only this action's ticker is
        // recorded below.
        if (ScriptBase.RefID > 0)
        {
          IRunTicker prevTicker = null;
          // A self-reference reads the ticker this action stored for the same well on its previous
          // pass, set at the end of this block.
          if (ScriptBase.ID == ScriptBase.RefID)
          {
            prevTicker = oState.RunTickers.GetTicker(ScriptBase.ID, "this." + oState.ActiveWellName);
          }
          else
          {
            string refName = oState.ExpandReferenceName(ScriptBase.RefName);
            prevTicker = oState.RunTickers.GetTicker(ScriptBase.RefID, refName);
          }
          
          // A missing ticker is accepted only for a self-reference, as on the first pass; a
          // missing ticker for another action throws.
          if (prevTicker == null)
          {
            if (ScriptBase.ID != ScriptBase.RefID) // we don't throw an exception if we ask for the previois this. well
            {
              throw MeasurementException.ParameterOutOfRange("RefID");
            }
          }
          else
          {
            bool initialize = false;
            IAction scriptItem = null;
            
            // find the action corresponding to the RefID
            if (this.m_bRefTimeSpanAutoInitialize)
            {
              // Looks for the cycle whose ID equals RefID. It stops at the first match in its
              // first loop; otherwise the loop goes on, and the last matching cycle becomes
              // scriptItem.
              foreach (ICycleAction cycle in oState.Cycles)
              {
                if (cycle.ID == ScriptBase.RefID)
                {
                  scriptItem = cycle;
                  // store initial timing in scriptItem.ActionRunData storage for the specific keyString
                  if (cycle.IsFirstLoop)
                  {
                    initialize = true;
                    break;
                  }
                }
              }
            }
            
            if (!this.m_bRefTimeSpanAutoInitialize)
            {
              // A configured reference time span waits until the reference ticker time plus that span.
              Int64 iRefWaitTicks = (long)prevTicker.SystemMicroSeconds + (ScriptBase.RefTimeSpan.Ticks / 10) - (long)RunTickerBase.SystemTickCountInMicroSeconds;
              if (iRefWaitTicks > 0)
              {
                new WaitTimeAction().WaitOverLongTermPosition(oState, new TimeSpan(iRefWaitTicks * 10));
              }
            }

            if (scriptItem != null)
            {
              if (initialize)
              {
                // In the first loop the elapsed time since the reference ticker, in ms, is stored
                // as the offset that later loops must repeat.
                TimeSpan currentTimingOffset = new TimeSpan( TimeSpan.TicksPerMillisecond * (long)(RunTickerBase.SystemTickCountInMilliSeconds - prevTicker.SystemMilliSeconds));
                scriptItem.ActionRunData.Set(keyString, currentTimingOffset);
              }
              else if (scriptItem.ActionRunData.Contains(keyString))
              {
                // In later loops the read waits until the reference ticker plus the stored offset,
                // keeping the same spacing as in the first loop; for example an offset of 800 ms
                // with the ticker 300 ms ago waits 500 ms.
                TimeSpan previousTimingOffset = (TimeSpan)(scriptItem.ActionRunData.Get(keyString));

                Int64 iMicroSeconds = (previousTimingOffset.Ticks /10);
                Int64 iTargetTicks = (long)prevTicker.SystemMicroSeconds + iMicroSeconds;
                Int64 iWaitTicks = iTargetTicks - (long)RunTickerBase.SystemTickCountInMicroSeconds;

                if (this.Logging.Log.IsDebugEnabled)
                {
                  string msg = string.Format("WaitTime in ms: {0}  (Offset={1})", iWaitTicks / 1000, ScriptBase.RefTimeSpan.ToString());
                  this.Logging.Debug(msg);
                }

                // A negative or zero wait means the target time has already passed, and the read
                // goes ahead at once.
                if (iWaitTicks > 0)
                {
                  new WaitTimeAction().WaitOverLongTermPosition(oState, new TimeSpan(iWaitTicks * 10));
                }
              }
            }
          }
        }
        #endregion
        
        
        // Recorded after any waiting, so the next self-referenced pass and other actions see when
        // this read started in this well.
        oState.RunTickers.SetTicker(this.ScriptBase.ID, "this." + oState.ActiveWellName, RunTickerBase.TickCount);
      }
      #endregion

      // Chooses one X scan across the well, or one scan for each grid sub-path within it.
      if (!this.IsMultipleReadsPerWell(oState))
      {
        this.ScanXSingleRatioReading(oState, pathItem, dataHandler, this.Logging);
      }
      else
      {
        GridPathItemList multipleGridPathItems = this.MultipleReadsGridPathItems(oState);

        this.ScanXMultipleRatioReading(oState, pathItem, multipleGridPathItems, dataHandler, this.Logging);
      }
    }

    //---------------------------------------------------------------------------------------
    // public virtual void ScanZSingleRatioReading
    public virtual void ScanZSingleRatioReading(IRunState oState, GridPathItem pathItem, int iFromZ, int iToZ, int iPoints, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
    {
      IMeasurement moMeasurementRef = oState.Reader.Measurement;

      if (Logging.Log.IsDebugEnabled)
      {
        string msg = String.Format("START SCANZ from {0} over x={1}/y={2} from Z={3} to {4} in {5} steps   [SystemTicker={6}]{7}",
          pathItem.From.GridPosName, pathItem.From.CoordinateX, pathItem.From.CoordinateY, iFromZ, iToZ, iPoints, Environment.TickCount, Environment.NewLine);
        Logging.Debug(msg);
      }

      // Only pathItem's start is used, for the log; the scan itself covers Z from iFromZ to iToZ
      // in iPoints steps.
      moMeasurementRef.Scan("Z", iFromZ, iToZ, iPoints, dataHandler);
    }

    //---------------------------------------------------------------------------------------
    // public virtual void ScanZMultipleRatioReading
    public virtual void ScanZMultipleRatioReading(IRunState oState, GridPathItem pathItem, GridPathItemList multipleGridPathItems, int iFromZ, int iToZ, int iPoints, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
    {
      // Always throws, so Z scans with several reads per well are not available from this base.
      throw new NotImplementedException("ScanZMultipleRatioReading");
    }

    //---------------------------------------------------------------------------------------
    // public virtual void ScanXSingleRatioReading
    public virtual void ScanXSingleRatioReading(IRunState oState, GridPathItem pathItem, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
    {
      // The reader must implement IMovementReader for this cast and the call below to work.
      IMovementReader contoller = oState.Reader as IMovementReader;
      // Readers that move on their own reach the start themselves; others are first moved to the
      // path's start position.
      if (!contoller.SupportsAutoMove)
      {
        // Move between two wells (using grid goBusyWaiting)
        contoller.MoveToAbsolute("MTP", "X", pathItem.From.CoordinateX, "Y", pathItem.From.CoordinateY);
      }

      IMeasurement moMeasurementRef = oState.Reader.Measurement;

      if (Logging.Log.IsDebugEnabled)
      {
        string msg = String.Format("START SCANX from {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6} hops   [SystemTicker={7}] {8}",
          pathItem.From.GridPosName, pathItem.From.CoordinateX, pathItem.From.CoordinateY,
          pathItem.To.GridPosName, pathItem.To.CoordinateX, pathItem.To.CoordinateY,
          pathItem.Points, Environment.TickCount, Environment.NewLine);
        Logging.Debug(msg);
      }

      // Scans along X from the path's start to its end coordinate in the path's number of points.
      moMeasurementRef.Scan("X", pathItem.From.CoordinateX, pathItem.To.CoordinateX, pathItem.Points, dataHandler);
    }

    //---------------------------------------------------------------------------------------
    // public virtual void ScanXMultipleRatioReading     
    public virtual void ScanXMultipleRatioReading(IRunState oState, GridPathItem pathItem, GridPathItemList multipleGridPathItems, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
    {
      IMeasurement moMeasurementRef = oState.Reader.Measurement;

      int iCountGridPositions = multipleGridPathItems.CountPositions;

      // Unlike the single scan, movement comes from Reader.Movement, and the move below happens
      // for every sub-path.
      IMovementReader contoller = oState.Reader.Movement;

      foreach (GridPathItem currentGridPathItem in multipleGridPathItems)
      {
        // Grid coordinates are offsets added to the well path; for example a well start x=14380
        // plus a grid start x=-300 gives 14080.
        int iFrom_X = pathItem.From.CoordinateX + currentGridPathItem.From.CoordinateX;
        int iFrom_Y = pathItem.From.CoordinateY + currentGridPathItem.From.CoordinateY;
        int iTo_X = pathItem.To.CoordinateX + currentGridPathItem.To.CoordinateX;
        int iTo_Y = pathItem.To.CoordinateY + currentGridPathItem.To.CoordinateY;
        int iPoints = currentGridPathItem.Points;
        // Each end is named with the well path's To name followed by the grid indices in brackets.
        string sFrom = String.Format("{0}[{1}/{2}]", pathItem.To.GridPosName, currentGridPathItem.From.GridX, currentGridPathItem.From.GridY);
        string sTo = String.Format("{0}[{1}/{2}]", pathItem.To.GridPosName, currentGridPathItem.To.GridX, currentGridPathItem.To.GridY);

        GridPathItem gpi = new GridPathItem();
        gpi.AddGridPosition(new GridPosition(iFrom_X, iFrom_Y, currentGridPathItem.From.GridX, currentGridPathItem.From.GridY, sFrom));
        gpi.AddGridPosition(new GridPosition(iTo_X, iTo_Y, currentGridPathItem.To.GridX, currentGridPathItem.To.GridY, sTo));
        // The sub-path is pushed onto the state for the length of its scan and popped right after,
        // so code reached from Scan can see the current position.
        oState.GridPathItems.Push(gpi);

        if (Logging.Log.IsDebugEnabled)
        {
          string msg = String.Format("START MultipleReadPerWell SCANX from {0} (x={1}/y={2}) to {3} (x={4}/y={5}) via {6} hops   [SystemTicker={7}] {8}",
            sFrom, iFrom_X, iFrom_Y, sTo, iTo_X, iTo_Y, iPoints, Environment.TickCount, Environment.NewLine);
          Logging.Debug(msg);
        }

        // Moves to the start of each sub-path before scanning, because sub-paths are not
        // contiguous.
        contoller.MoveToAbsolute("MTP", "X", iFrom_X, "Y", iFrom_Y);

        moMeasurementRef.Scan("X", iFrom_X, iTo_X, iPoints, dataHandler);

        oState.GridPathItems.Pop();
      }
    }

    //---------------------------------------------------------------------------------------
    // public virtual void ScanTSingleRatioReading
    public virtual void ScanTSingleRatioReading(IRunState oState, GridPathItem pathItem, string sInjectorNames, int iTimeAbsolute, int iScanCounts, int iTimeAfterInjection, int iTimeBetweenScans, IHandleMeasurementData dataHandler, MeasurementLogging Logging)
    {
      // A time scan always moves to the well start first, with no check for auto move.
      IMovementReader contoller = oState.Reader as IMovementReader;
      // Move between two wells (using grid goBusyWaiting)
      contoller.MoveToAbsolute("MTP", "X", pathItem.From.CoordinateX, "Y", pathItem.From.CoordinateY);

      IMeasurement moMeasurementRef = oState.Reader.Measurement;

      if (Logging.Log.IsDebugEnabled)
      {
        string msg = String.Format("START SCANZ from {0} over x={1}/y={2} from Injector(s)={3} StartTime: {4} ({5} counts) Time after injection:{6}, Time between measurements:{7} [SystemTicker={8}]{9}",
          pathItem.From.GridPosName, pathItem.From.CoordinateX, pathItem.From.CoordinateY,
          sInjectorNames, iTimeAbsolute, iScanCounts, iTimeAfterInjection, iTimeBetweenScans, Environment.TickCount, Environment.NewLine);
        Logging.Debug(msg);
      }

      // The time scan passes the injector names, absolute start, scan count, delay after injection
      // and interval between scans to the measurement.
      moMeasurementRef.Scan("T", sInjectorNames, iTimeAbsolute, iScanCounts, iTimeAfterInjection, iTimeBetweenScans, dataHandler);

    }
    #endregion Public Methods for Action
  }
  #endregion RatioReadingAction


  #region FluorescenceRatioLabel
  /// <summary>
  /// Ratio label whose settings are read from and written to its ReadingLabel script item.
  /// </summary>
  public class FluorescenceRatioLabel : RatioReadingLabelBase, IFluorescenceRatioLabel
  {

    #region Public Methods
    //---------------------------------------------------------------------------------------
    // public FluorescenceRatioLabel
    public FluorescenceRatioLabel(ReadingLabel sourceLabel) : base(sourceLabel)
    {
    }
    //---------------------------------------------------------------------------------------
    // public ExFilter
    public ReadingFilter ExFilter
    {
      // This property and the ones after it read and write straight through to the script item, so
      // changes show up there at once.
      get { return this.ScriptBase.ExFilter; }
      set { this.ScriptBase.ExFilter = value; }
    }
    //---------------------------------------------------------------------------------------
    // public EmFilter
    public ReadingFilter EmFilter
    {
      get { return this.ScriptBase.EmFilter; }
      set { this.ScriptBase.EmFilter = value; }
    }
    //---------------------------------------------------------------------------------------
    // public Timing
    public ReadingTime Timing
    {
      get { return this.ScriptBase.Timing; }
      set { this.ScriptBase.Timing = value; }
    }
    //---------------------------------------------------------------------------------------
    // public Gain
    public ReadingGain Gain
    {
      get { return this.ScriptBase.Gain; }
      set { this.ScriptBase.Gain = value; }
    }
    //---------------------------------------------------------------------------------------
    // public Settings
    public ReadingSettings Settings
    {
      get { return this.ScriptBase.Settings; }
      set { this.ScriptBase.Settings = value; }
    }
    //---------------------------------------------------------------------------------------
    // public Mirror
    public ReadingMirror Mirror
    {
      get { return this.ScriptBase.Mirror; }
      set { this.ScriptBase.Mirror = value; }
    }
    //---------------------------------------------------------------------------------------
    // public ZPosition
    public ReadingZPosition ZPosition
    {
      get { return this.ScriptBase.ZPosition; }
      set { this.ScriptBase.ZPosition = value; }
    }
    //---------------------------------------------------------------------------------------
    // public ScanType
    public ScanMode ScanType
    {
      get { return this.ScriptBase.ScanType; }
      set { this.ScriptBase.ScanType = value; }
    }
    //---------------------------------------------------------------------------------------
    // public IsExFilterValid
    public bool IsExFilterValid
    {
      // Each validity check here is only a null test; IsScanTypeValid is always true.
      get { return this.ExFilter != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsEmFilterValid
    public bool IsEmFilterValid
    {
      get { return this.EmFilter != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsTimingValid
    public bool IsTimingValid
    {
      get { return this.Timing != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsGainValid
    public bool IsGainValid
    {
      get { return this.Gain != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsSettingsValid
    public bool IsSettingsValid
    {
      get { return this.Settings != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsMirrorValid
    public bool IsMirrorValid
    {
      get { return this.Mirror != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsZPositionValid
    public bool IsZPositionValid
    {
      get { return this.ZPosition != null; }
    }
    //---------------------------------------------------------------------------------------
    // public IsScanTypeValid
    public bool IsScanTypeValid
    {
      get { return true; }
    }
    #endregion Public Methods
    

    #region Public Members
    //---------------------------------------------------------------------------------------
    // public NumberOfExWavelengths
    public override int NumberOfExWavelengths
    {
      get
      {
        // NumRange parses the filter's wavelength text, and the number of values it yields is the
        // count.
        NumRange exWavelength = new NumRange(this.ExFilter.Wavelength);
        return (exWavelength.Count);
      }
    }
    //---------------------------------------------------------------------------------------
    // public NumberOfEmWavelengths
    public override int NumberOfEmWavelengths
    {
      get
      {
        // Same count as for excitation, taken from the emission filter's wavelength text.
        NumRange exWavelength = new NumRange(this.EmFilter.Wavelength);
        return (exWavelength.Count);
      }
    }
    #endregion Public Members
    

    #region Interface ICloneable
    //---------------------------------------------------------------------------------------
    public new object Clone()
    {
      // Builds a new label through the same constructor from the result of the script item's
      // Clone.
      return new FluorescenceRatioLabel(this.ScriptBase.Clone());
    }
    #endregion Interface ICloneable
  }
  #endregion FluorescenceRatioLabel
}
