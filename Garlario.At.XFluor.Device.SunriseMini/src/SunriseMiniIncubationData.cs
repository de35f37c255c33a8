using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
#region Using Statements

using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;

#endregion Using Statements

namespace Garlario.At.XFluor.Device.SunriseMini
{
  /// <summary>
  /// Incubation specific stripe data.
  /// </summary>
  [Serializable]
  public class SunriseMiniIncubationData : XFluorStripeData, ISerializable
  {
    #region public Constants

    /// <summary>
    /// Stripe key for incubation stripes
    /// </summary>
    public const string DefStripeKey = "idIncubation";

    /// <summary>
    /// Group key for general stripes like General Settings or wash...
    /// </summary>     
    public const string DefGroupKey = "grpGeneral";

    #endregion public Constants

    #region private Members

    /// <summary>
    /// Default incubation time is one minute.
    /// </summary>
    private TimeSpan m_objIncubationTime = new TimeSpan(0, 0, 1, 0, 0);
    /// <summary>
    /// Default minimum incubation time is five seconds; the file value replaces it on load.
    /// </summary>
    private TimeSpan m_objMinIncubationTime = new TimeSpan(0, 0, 0, 5, 0);
    private Collection<StripeData> m_oActions = new Collection<StripeData>();

    #endregion private Members


    #region Constructor

    /// <summary>
    /// Returns a new instance of Incubation.
    /// </summary>
    public SunriseMiniIncubationData()
    {
      StripeTitle = Properties.Resources.StripNameIncubation;
      StripeKey = DefStripeKey;
      StripeGroup = DefGroupKey;

      StripeImage = Properties.Resources.iconStripeWaitTimer.ToBitmap();
    }

    /// <summary>
    /// Serialization constructur
    /// </summary>
    /// <param name="objInfo"></param>
    /// <param name="objContext"></param>
    public SunriseMiniIncubationData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioSetObjectData(objInfo, objContext);
    }


    #endregion Constructor

    #region Attributes

    /// <summary>
    /// Gets or sets the Incubation time.
    /// </summary>
    public TimeSpan IncubationTime
    {
      get
      {
        return m_objIncubationTime;
      }
      set
      {
        // The undo handler runs before the field changes so it can record the old value.
        UndoHandler();
        m_objIncubationTime = value;
        StripeChanged();
      }
    }

    #endregion Attributes

    #region public Methods

    /// <summary>
    /// Custom Serialization implementation
    /// </summary>
    /// <param name="objInfo"></param>
    /// <param name="objContext"></param>
    public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioGetObjectData(objInfo, objContext);
    }

    protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      base.GarlarioGetObjectData(objInfo, objContext);
      // Stored as TimeSpan text and read back with TryParse in GarlarioSetObjectData.
      objInfo.AddValue("IncubationTime", m_objIncubationTime.ToString());
    }

    protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      base.GarlarioSetObjectData(objInfo, objContext);
      // If the stored text does not parse, TryParse leaves the time at TimeSpan.Zero rather than
      // the one-minute default, and the minimum is not restored here, so it keeps its field
      // default of five seconds.
      TimeSpan.TryParse(objInfo.GetString("IncubationTime"), out m_objIncubationTime);
    }

    /// <summary>Copy data from the reference.</summary>
    /// <param name="objReference"></param>
    public override void CloneData(StripeData objReference)
    {
      SunriseMiniIncubationData referenceWaitTime = (SunriseMiniIncubationData)objReference;
      // Goes through the property so the change is recorded for undo and reported to the parent,
      // and only the incubation time is copied, not the minimum.
      IncubationTime = referenceWaitTime.IncubationTime;
    }

    /// <summary>
    /// Initializes the stripe data
    /// </summary>    
    protected override void InitStripeData()
    {
      if (m_oActions != null && m_oActions.Count == 0)
      {
        RemainingWaitTimerData objWaitDataOld = new RemainingWaitTimerData();
        objWaitDataOld.ParentData = this;
        objWaitDataOld.Device = Device;
        m_oActions.Add(objWaitDataOld);
      }
    }

    /// <summary>
    /// Clean
    /// </summary>
    public override void CleanStripeData()
    {
    }

    /// <summary>
    /// Propagates modifications.
    /// </summary>
    public override void StripeChanged()
    {
      // The parent is told first so an enclosing stripe learns of the change as well as this one.
      if (m_oParentData != null)
      {
        m_oParentData.StripeChanged();
      }
      base.StripeChanged();
    }

    /// <summary>
    /// Gets stripe information.
    /// </summary>
    /// <returns></returns>
    public override System.Collections.Generic.List<StripeInfo> GetStripeInfo()
    {
      System.Collections.Generic.List<StripeInfo> objValueList = new System.Collections.Generic.List<StripeInfo>();

      // Whole-millisecond-free times show as hh:mm:ss, for example 00:01:00; any time with a
      // millisecond part is shown as total milliseconds, for example 1.5 s shows as "1500" plus
      // the unit.
      string strIncubationTime = m_objIncubationTime.Milliseconds == 0 ? m_objIncubationTime.ToString() : m_objIncubationTime.TotalMilliseconds.ToString() + " " + Properties.Resources.Unit_ms;
      objValueList.Add(new StripeInfo(Properties.Resources.IncubationTime, strIncubationTime));
      return objValueList;
    }

    /// <summary>
    /// Creates a new ui stripe.
    /// </summary>
    /// <returns></returns>
    protected override StripesBar MakeNewStripe()
    {
      return new SunriseMiniIncubationStripe();
    }

    /// <summary>
    /// Notifies the stripe to reinitialize with new data.
    /// </summary>
    /// <param name="eAction"></param>
    /// <param name="objData"></param>
    protected override void StripeNotification(StripeAction eAction, StripeData objData)
    {
    }

    /// <summary>
    /// Validates stripe data.
    /// </summary>
    protected override void ValidateStripe()
    {
      // A time below the minimum only raises a warning; the value is kept and still written to the
      // method file.
      if (m_objIncubationTime.Ticks < m_objMinIncubationTime.Ticks)
      {
        // Only the Seconds component of the minimum goes into the message, so a minimum of one
        // minute or more would be reported by its seconds part alone, for example 00:01:05 shows
        // as 5.
        string strErrorIncubationTimeToSmall = System.String.Format(Properties.Resources.ErrorTextIncubationTimeToSmall, m_objMinIncubationTime.Seconds);
        SetStripeError(new StripeError(StripesState.Warning, strErrorIncubationTimeToSmall));
      }
    }

    #endregion public Methods

    #region protected Methods

    /// <summary>
    /// Gets input data.
    /// </summary>
    /// <returns></returns>
    protected override ObjectDescriptor GetFileData()
    {
      Incubation objNode = new Incubation();
      // Passing true to GetNextNodeID gives this node a fresh ID each time the file data is built.
      objNode.ID = GetNextNodeID(true);
      objNode.TimeSpan = this.m_objIncubationTime;
      objNode.MinTimeSpan = this.m_objMinIncubationTime;
      // The reference time ID is always written as zero.
      objNode.RefTimeID = 0;

      if (m_oActions != null && m_oActions.Count > 0)
      {
        // Each action is written as its own file node root, in list order.
        foreach (XFluorStripeData objActionData in m_oActions)
        {
          objNode.Actions.Add(objActionData.GetFileNode().Root);
        }
      }

      return new ObjectDescriptor(objNode);
    }

    /// <summary>
    /// Sets input data.
    /// </summary>
    protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
    {
      Incubation objIncubation = (Incubation)objNode.Root;
      m_objIncubationTime = objIncubation.TimeSpan;
      m_objMinIncubationTime = objIncubation.MinTimeSpan;

      // The remaining-wait-time action is added only when the list is empty, so loading a file or
      // initialising again never adds a second one.
      if (m_oActions != null && m_oActions.Count == 0)
      {
        RemainingWaitTimerData objWaitDataOld = new RemainingWaitTimerData();
        objWaitDataOld.ParentData = this;
        objWaitDataOld.Device = Device;
        m_oActions.Add(objWaitDataOld);
      }
    }

    #endregion protected Methods

  }
}
