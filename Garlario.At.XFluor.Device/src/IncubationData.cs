/*
 * Holds an incubation step: a duration plus an ordered list of child actions, each a wait,
 * remaining wait or shaking stripe. AddAction and NewAction attach child actions by making this
 * object their parent and handing over the device, and every change is passed up through
 * StripeChanged to any parent stripe. GetFileData writes the data to a file node and SetFileData
 * reads it back, while the serialization hooks add only the time. Validation, the info rows and
 * the file node all walk the actions in list order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// Incubation stripe data: an incubation time and the actions (wait, remaining wait, shaking)
  /// repeated while it lasts.
  /// </summary>
  [Serializable]
  public class IncubationData : XFluorStripeData, ISerializable
  {
    /// <summary>
    /// Stripe key for incubation stripes
    /// </summary>
    public const string DefStripeKey = "idIncubation";

    /// <summary>
    /// Group key for general stripes
    /// </summary>
    public const string DefGroupKey = "grpGeneral";

    /// <summary>
    /// Defaults to one minute.
    /// </summary>
    private TimeSpan m_objIncubationTime = new TimeSpan(0, 0, 1, 0, 0);
    /// <summary>
    /// Five seconds; it has no setter and only moves between the file node and this object.
    /// </summary>
    private TimeSpan m_objMinIncubationTime = new TimeSpan(0, 0, 0, 5, 0);
    /// <summary>
    /// AddAction, RemoveAction, CloneData, InitStripeData and SetFileData are the members here that
    /// change this list.
    /// </summary>
    private List<XFluorStripeData> m_oActions = new List<XFluorStripeData>();
    /// <summary>
    /// Templates, one per kind of action that can be inserted; this class never places them in
    /// m_oActions.
    /// </summary>
    private WaitTimerData m_oAvailableWaitTimerData = new WaitTimerData();
    private RemainingWaitTimerData m_oAvailableRemainingWaitTimerData = new RemainingWaitTimerData();
    private ShakingData m_oAvailableShakingData = new ShakingData();

    public IncubationData()
    {
      StripeTitle = Resources.StripNameIncubation;
      StripeKey = DefStripeKey;
      StripeGroup = DefGroupKey;
      StripeImage = Resources.iconStripeWaitTimer.ToBitmap();
    }

    /// <summary>
    /// Field initializers have already run, so the action list is empty and the templates are new
    /// before the stored values are read.
    /// </summary>
    public IncubationData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioSetObjectData(objInfo, objContext);
    }

    /// <summary>
    /// Gets or sets the incubation time.
    /// </summary>
    public TimeSpan IncubationTime
    {
      get { return m_objIncubationTime; }
      set
      {
        // UndoHandler is called before the field changes and StripeChanged after, the same order
        // AddAction and RemoveAction use.
        UndoHandler();
        m_objIncubationTime = value;
        StripeChanged();
      }
    }

    /// <summary>
    /// The actions of the incubation, in execution order.
    /// </summary>
    public List<XFluorStripeData> Actions
    {
      get { return m_oActions; }
    }

    /// <summary>
    /// The templates of the actions that can be inserted.
    /// </summary>
    public object AvailableActions
    {
      // Builds a new list on each call around the same three template instances, so changing the
      // list leaves these fields alone but changing a template does not.
      get { return new List<XFluorStripeData>(new XFluorStripeData[] { m_oAvailableWaitTimerData, m_oAvailableRemainingWaitTimerData, m_oAvailableShakingData }); }
    }

    public WaitTimerData AvailableWaitTimerData
    {
      get { return m_oAvailableWaitTimerData; }
    }

    public RemainingWaitTimerData AvailableRemainingWaitTimerData
    {
      get { return m_oAvailableRemainingWaitTimerData; }
    }

    public ShakingData AvailableShakingData
    {
      get { return m_oAvailableShakingData; }
    }

    /// <summary>
    /// Inserts an action at the given position.
    /// </summary>
    public void AddAction(int index, XFluorStripeData action)
    {
      UndoHandler();
      action.ParentData = this;
      // An action that already has a device keeps it. Unlike NewAction, this method does not set
      // the action's List.
      if (action.Device == null && Device != null)
      {
        action.Device = Device;
      }
      // The index may run from 0 to Count; outside that range List.Insert throws after UndoHandler
      // has already run and before StripeChanged.
      m_oActions.Insert(index, action);
      StripeChanged();
    }

    /// <summary>
    /// Removes the action at the given position.
    /// </summary>
    public void RemoveAction(int index)
    {
      UndoHandler();
      // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
      m_oActions.RemoveAt(index);
      StripeChanged();
    }

    public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioGetObjectData(objInfo, objContext);
    }

    protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      base.GarlarioGetObjectData(objInfo, objContext);
      // Only the time is added to the base values, one minute being stored as "00:01:00"; the
      // actions are not part of this payload.
      objInfo.AddValue("IncubationTime", m_objIncubationTime.ToString());
    }

    protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      base.GarlarioSetObjectData(objInfo, objContext);
      // If the string cannot be parsed, TryParse sets the time to TimeSpan.Zero instead of keeping
      // the one-minute default.
      TimeSpan.TryParse(objInfo.GetString("IncubationTime"), out m_objIncubationTime);
    }

    /// <summary>
    /// Copies the time and clones of the actions of the reference.
    /// </summary>
    public override void CloneData(StripeData objReference)
    {
      // A reference that is not an IncubationData makes this cast throw InvalidCastException.
      IncubationData objData = (IncubationData)objReference;
      // Setting the property records an undo step and raises StripeChanged.
      IncubationTime = objData.IncubationTime;
      m_oActions.Clear();
      foreach (XFluorStripeData objAction in objData.Actions)
      {
        // Each copy is created from the action's runtime type, which therefore needs a public
        // parameterless constructor.
        XFluorStripeData objCopy = (XFluorStripeData)Activator.CreateInstance(objAction.GetType());
        objCopy.CloneData(objAction);
        // Appending at Count keeps the reference's order; each append runs UndoHandler and
        // StripeChanged.
        AddAction(m_oActions.Count, objCopy);
      }
    }

    /// <summary>
    /// The device definitions reach the templates (shaking ranges) once the device is set.
    /// </summary>
    protected override void InitStripeDefs()
    {
      if (Device != null)
      {
        m_oAvailableWaitTimerData.Device = Device;
        m_oAvailableRemainingWaitTimerData.Device = Device;
        m_oAvailableShakingData.Device = Device;
      }
    }

    /// <summary>
    /// A new incubation starts with one remaining wait time.
    /// </summary>
    protected override void InitStripeData()
    {
      // Actions that came from a file or a clone receive the current list here.
      foreach (XFluorStripeData objAction in m_oActions)
      {
        objAction.List = List;
      }
      if (m_oActions.Count == 0)
      {
        // NewAction attaches this default without UndoHandler or StripeChanged, so adding it is
        // not an undoable edit.
        m_oActions.Add(NewAction(new RemainingWaitTimerData()));
      }
    }

    public override void StripeChanged()
    {
      // The parent is notified before this stripe's own base handling.
      if (m_oParentData != null)
      {
        m_oParentData.StripeChanged();
      }
      base.StripeChanged();
    }

    public override List<StripeInfo> GetStripeInfo()
    {
      List<StripeInfo> objValueList = new List<StripeInfo>();
      // One Time row comes first, then one Action row per action, so two actions give three rows.
      objValueList.Add(new StripeInfo(Resources.Time, m_objIncubationTime.ToString()));
      foreach (XFluorStripeData objAction in m_oActions)
      {
        objValueList.Add(new StripeInfo(Resources.Action, objAction.StripeTitle));
      }
      return objValueList;
    }

    protected override StripesBar MakeNewStripe()
    {
      return new IncubationStripe();
    }

    /// <summary>
    /// The errors of the actions are errors of the incubation.
    /// </summary>
    protected override void ValidateStripe()
    {
      foreach (XFluorStripeData objAction in m_oActions)
      {
        if (!objAction.ValidateHandler())
        {
          // Called once for each failing action, with that action's title in front of its message.
          SetStripeError(new StripeError(StripesState.Error, objAction.StripeTitle + ": " + objAction.GetErrorString()));
        }
      }
    }

    protected override ObjectDescriptor GetFileData()
    {
      Incubation objNode = new Incubation();
      // RefTimeID is always written as 0, and the minimum time is written unchanged.
      objNode.ID = GetNextNodeID(true);
      objNode.TimeSpan = m_objIncubationTime;
      objNode.MinTimeSpan = m_objMinIncubationTime;
      objNode.RefTimeID = 0;
      foreach (XFluorStripeData objAction in m_oActions)
      {
        // Each action builds its own node, and the roots are appended in list order.
        objNode.Actions.Add(objAction.GetFileNode().Root);
      }
      return new ObjectDescriptor(objNode);
    }

    /// <summary>
    /// Reads the time and re-creates the actions of the node.
    /// </summary>
    protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
    {
      Incubation objIncubation = (Incubation)objNode.Root;
      // The fields are set directly, so loading records no undo step and raises no StripeChanged.
      m_objIncubationTime = objIncubation.TimeSpan;
      m_objMinIncubationTime = objIncubation.MinTimeSpan;
      m_oActions.Clear();
      foreach (object objChild in objIncubation.Actions)
      {
        XFluorStripeData objAction = null;
        // RemainingWaitTime is tested before WaitTime. Children of any other type are skipped
        // without an error.
        if (objChild is RemainingWaitTime)
        {
          objAction = new RemainingWaitTimerData();
        }
        else if (objChild is WaitTime)
        {
          objAction = new WaitTimerData();
        }
        else if (objChild is Shaking)
        {
          objAction = new ShakingData();
        }
        if (objAction != null)
        {
          // NewAction runs first, so the action already has its parent, device and list while it
          // reads its node.
          NewAction(objAction).SetFileNode(new ObjectDescriptor(objChild), objStatus);
          m_oActions.Add(objAction);
        }
      }
    }

    private XFluorStripeData NewAction(XFluorStripeData objAction)
    {
      // Unlike AddAction, this replaces an action's existing device whenever this stripe has one.
      objAction.ParentData = this;
      if (Device != null)
      {
        objAction.Device = Device;
      }
      objAction.List = List;
      return objAction;
    }
  }
}
