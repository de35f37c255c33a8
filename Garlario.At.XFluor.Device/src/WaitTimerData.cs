using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// Holding a WaitTimer stripe values.
    /// </summary>
    [Serializable]
    public class WaitTimerData : XFluorStripeData, ISerializable
    {
        #region - Constants

        /// <summary>
        /// Default stripe's key. Used to look it up in the stripe list.
        /// </summary>
        public const string DefStripeKey = "idWaitTimer";

        /// <summary>
        /// Default stripe's group. Used to look it up in the stripe list.
        /// </summary>
        public const string DefGroupKey = "grpGeneral";

        #endregion - Constants

        #region - Members

        /// <summary>
        /// One minute is the default for a newly created stripe.
        /// </summary>
        private TimeSpan m_objWaitTime = new TimeSpan(0, 1, 0);
        private bool m_bInjectionReference;
        private bool m_bIgnorWaitForLastKineticCycle;

        /// <summary>
        /// These flags are set from the stripe's position in the list, not by the user. They decide
        /// which summary rows are shown.
        /// </summary>
        private bool m_bHasKinetic = false;
        private bool m_bHasInjection = false;

        #endregion - Members

        #region - Properties

        public TimeSpan WaitTime
        {
            get
            {
                return m_objWaitTime;
            }
            set
            {
                // The undo state is captured before the value changes, so undo restores the old
                // value.
                UndoHandler();
                m_objWaitTime = value;
                // Raised after the assignment, so listeners read the new value.
                StripeChanged();
            }
        }

        public bool InjectionReference
        {
            get
            {
                return m_bInjectionReference;
            }
            set
            {
                UndoHandler();
                m_bInjectionReference = value;
                StripeChanged();
            }
        }

        public bool IgnorWaitForLastKineticCycle
        {
            get
            {
                return m_bIgnorWaitForLastKineticCycle;
            }
            set
            {
                UndoHandler();
                m_bIgnorWaitForLastKineticCycle = value;
                StripeChanged();
            }
        }

        public bool HasInjectionStripe
        {
            get
            {
                return m_bHasInjection;
            }
        }

        public bool HasKineticStripe
        {
            get
            {
                return m_bHasKinetic;
            }
        }

        #endregion - Properties

        #region - Constructor

        public WaitTimerData()
        {
            StripeTitle = Resources.StripNameWaitTimer;
            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;
            StripeImage = Resources.iconStripeWaitTimer.ToBitmap();
        }

        /// <summary>
        ///  Deserialization constructor.
        /// </summary>
        /// <param name="objInfo">Serialization info.</param>
        /// <param name="objContext">Serialization context.</param>
        public WaitTimerData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // The default constructor's title, key and image are not set on this path. Restoring
            // them is left to the base data.
            GarlarioSetObjectData(objInfo, objContext);
        }

        #endregion - Constructor

        #region - Serialization

        /// <summary>
        /// Override of Serialize method.
        /// Add serialization info for all own members.
        /// </summary>
        /// <param name="objInfo">Serialization info.</param>
        /// <param name="objContext">Serialization context.</param>
        public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            GarlarioGetObjectData(objInfo, objContext);
        }

        protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            base.GarlarioGetObjectData(objInfo, objContext);
            // The wait time is stored as its string form, and the reader parses it back from that
            // string.
            objInfo.AddValue("WaitTime", m_objWaitTime.ToString());
            objInfo.AddValue("InjectionReference", m_bInjectionReference);
            objInfo.AddValue("IgnoreLastKineticCycle", m_bIgnorWaitForLastKineticCycle);
            objInfo.AddValue("HasInjection", m_bHasInjection);
            objInfo.AddValue("HasKinetic", m_bHasKinetic);
        }

        protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            base.GarlarioSetObjectData(objInfo, objContext);
            // TryParse leaves TimeSpan.Zero in the field when the stored string does not parse, so
            // the one-minute default is not kept on a bad value.
            TimeSpan.TryParse(objInfo.GetString("WaitTime"), out m_objWaitTime);
            m_bInjectionReference = objInfo.GetBoolean("InjectionReference");
            m_bIgnorWaitForLastKineticCycle = objInfo.GetBoolean("IgnoreLastKineticCycle");
            m_bHasInjection = objInfo.GetBoolean("HasInjection");
            m_bHasKinetic = objInfo.GetBoolean("HasKinetic");
        }
        #endregion - Serialization

        #region - Public

        /// <summary>
        /// Override of CloneData method.
        /// Copy all details of the class instance specified by reference to own class instance.
        /// </summary>
        /// <param name="objReference">Reference object to clone from.</param>
        public override void CloneData(StripeData objReference)
        {
            // Throws InvalidCastException if the reference is a different stripe type.
            WaitTimerData objOrig = (WaitTimerData)objReference;
            // Going through the properties records an undo step and raises a change for each
            // value. The two flags below are copied straight into the fields, because they have no
            // setters.
            WaitTime = objOrig.WaitTime;
            IgnorWaitForLastKineticCycle = objOrig.IgnorWaitForLastKineticCycle;
            InjectionReference = objOrig.InjectionReference;

            // These flags describe where the source stripe sits in its list. They are copied so
            // the clone shows the same summary rows until its own notification recomputes them.
            m_bHasInjection = objOrig.HasInjectionStripe;
            m_bHasKinetic = objOrig.HasKineticStripe;
        }

        /// <summary>
        /// Override of InitStripeData method.
        /// Initialize own members of the class instance.
        /// </summary>
        protected override void InitStripeData()
        {
        }

        /// <summary>
        /// Override of CleanStripeData method.
        /// Clean up own members of the class instance.
        /// </summary>
        public override void CleanStripeData()
        {
        }

        /// <summary>
        /// Override of StripeChanged method.
        /// Indicate a content change,
        /// </summary>
        public override void StripeChanged()
        {
            // The parent stripe is notified before the base handler runs, so an enclosing stripe
            // sees the change as well.
            if (m_oParentData != null)
            {
                m_oParentData.StripeChanged();
            }

            base.StripeChanged();
        }

        /// <summary>
        /// Returns a list for the stripe info
        /// </summary>
        /// <returns>Stripe properties as a list</returns>
        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> lsInfo = new List<StripeInfo>();
            // Whole-unit durations show in TimeSpan's own format, e.g. "00:01:30". A fractional
            // second shows as a total in ms, e.g. 1.5 s gives "1500 ms".
            string strTime = m_objWaitTime.Milliseconds == 0 ? m_objWaitTime.ToString() : m_objWaitTime.TotalMilliseconds.ToString() + " " + Resources.Unit_ms;
            lsInfo.Add(new StripeInfo(Resources.WaitTime, strTime));
            // The injection and last-cycle rows are listed only when those options can apply at
            // the stripe's position.
            if (m_bHasInjection)
            {
                lsInfo.Add(new StripeInfo(Resources.WaitForInjection , m_bInjectionReference ? Resources.Yes : Resources.No, true));
            }
            if (m_bHasKinetic)
            {
                lsInfo.Add(new StripeInfo(Resources.IgnoreWaitForLastCycle, m_bIgnorWaitForLastKineticCycle ? Resources.Yes : Resources.No, true));
            }

            return lsInfo;
        }

        /// <summary>
        /// Return a new object of the stripe.
        /// </summary>
        /// <returns>New StripesBar object.</returns>
        protected override StripesBar MakeNewStripe()
        {
            return new WaitTimerStripe();
        }

        /// <summary>
        /// Override of StripeNotification method.
        /// Run actions due to a stripe action.
        /// </summary>
        /// <param name="eAction">Action referenced.</param>
        /// <param name="objData">StripeData object.</param>
        protected override void StripeNotification(StripeAction eAction, StripeData objData)
        {
            // A removal does not recompute the flags, so they keep the values from the last add,
            // move or change.
            if (eAction != StripeAction.Removed)
            {
                // An injection counts if it comes before this stripe in its own parent tree.
                // Failing that, it counts if it comes before the kinetic condition that encloses
                // this stripe.
                m_bHasInjection = (List.FindPrevStripeInParentTree(this, "idInjection") != null);
                if (m_bHasInjection == false)
                {
                    StripeData objKineticData = List.FindParentStripe(this, "idKineticCondition");
                    KineticConditionData objKineticConditionData = objKineticData as KineticConditionData;
                    if (objKineticConditionData != null)
                    {
                        m_bHasInjection = (List.FindPrevStripeInParentTree(objKineticConditionData, "idInjection") != null);
                    }
                }
                // The last-cycle option applies only when this stripe sits inside a kinetic cycle.
                m_bHasKinetic = List.FindParentStripe(this, "idKineticCycle") != null;

                // The stripe control may not exist yet, for example while loading. Only a created
                // control needs its enabled state refreshed.
                if (Stripe != null)
                {
                    Stripe.UpdateControlState();
                }
            }
        }

        /// <summary>
        /// Override of ValidateStripe method.
        /// Validate all stripe values, and raise an exception on error.
        /// </summary>
        protected override void ValidateStripe()
        {
        }

        /// <summary>
        /// Override of GetFileData method.
        /// Returns the data to be stored to file for the current instance.
        /// </summary>
        /// <returns>ObjectDescriptor node to save.</returns>
        protected override ObjectDescriptor GetFileData()
        {
            WaitTime objNode = new WaitTime();
            // Each save takes the next node ID, so saving twice gives different IDs.
            objNode.ID = GetNextNodeID(true);
            objNode.TimeSpan = m_objWaitTime;
            // A reference ID of 0 means the wait is timed from its own start rather than from an
            // injection.
            if (m_bInjectionReference)
            {
                objNode.RefTimeID = GetInjectionID();
            }
            else
            {
                objNode.RefTimeID = 0;
            }
            objNode.IgnoreInLastCycle = m_bIgnorWaitForLastKineticCycle;

            return new ObjectDescriptor(objNode);
        }

        /// <summary>
        /// Override of SetFileData method.
        /// Save the data from the file descriptor node to the member variables of the class instance.
        /// </summary>
        /// <param name="objNode">File Descriptor to convert.</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            WaitTime objInfo = (WaitTime)objNode.Root;
            // This assigns the field directly, which skips the undo and change notifications.
            m_objWaitTime = objInfo.TimeSpan;
            // A reference ID of 0 clears the flag, and any other ID sets it.
            if (objInfo.RefTimeID != 0)
            {
               m_bInjectionReference = true;
            }
            else
            {
               m_bInjectionReference = false;
            }
            m_bIgnorWaitForLastKineticCycle = objInfo.IgnoreInLastCycle;
        }

        #endregion - Public

        /// <summary>
        /// Provides the data for saving the wait state
        /// Is needed to save the state in iList for later processing
        /// </summary>
        /// <returns>State data</returns>
        public ObjectDescriptor GetWaitTimerFileData()
        {
            return GetFileData();
        }
    }
}
