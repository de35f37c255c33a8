using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
    #region RemainingWaitTimerData
    /// <summary>
    /// Measurement Module Data
    /// </summary>
    [Serializable]
    public class RemainingWaitTimerData : XFluorStripeData, ISerializable
    {
        /// <summary>
        /// Default Stripe Key
        /// </summary>
        public const string DefStripeKey = "idRemainingWaitTimer";

        /// <summary>
        /// Default Group Key
        /// </summary>
        public const string DefGroupKey = "grpGeneral";

        /// <summary>
        /// Defaults to one minute for a new stripe. A failed parse on load resets it to zero
        /// instead.
        /// </summary>
        private TimeSpan m_objWaitTime = new TimeSpan(0, 1, 0);
        private bool m_bInjectionReference;
        private bool m_bIgnorWaitForLastKineticCycle;
        private bool m_bHasKinetic;
        private bool m_bHasInjection;

        /// <summary>
        /// Constructor
        /// </summary>
        public RemainingWaitTimerData()
        {
            this.StripeTitle = Resources.StripNameRemainingWaitTime;
            this.StripeKey = RemainingWaitTimerData.DefStripeKey;
            this.StripeGroup = RemainingWaitTimerData.DefGroupKey;
            this.StripeImage = Resources.iconStripeWaitTimer.ToBitmap();
        }

        /// <summary>
        /// Property:Time
        /// </summary>
        public TimeSpan WaitTime
        {
            get
            { return m_objWaitTime; }
            set
            {
                // UndoHandler runs before the field changes, so the undo snapshot holds the old
                // value. StripeChanged runs after, so listeners see the new one.
                UndoHandler();
                m_objWaitTime = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Property: WaitForInjection
        /// </summary>
        public bool InjectionReference
        {
            get
            { return m_bInjectionReference; }
            set
            {
                UndoHandler();
                m_bInjectionReference = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Property: Ignore wait for last kinetic cycle
        /// </summary>
        public bool IgnorWaitForLastKineticCycle
        {
            get
            { return m_bIgnorWaitForLastKineticCycle; }
            set
            {
                UndoHandler();
                m_bIgnorWaitForLastKineticCycle = value;
                StripeChanged();
            }
        }

        /// <summary>
        /// Property:WaitForInjection Stripe visible
        /// </summary>
        public bool HasInjectionStripe
        {
            get
            {
                // This is cached by StripeNotification and not recomputed here, so it can be stale
                // until the next non-update notification.
                return m_bHasInjection;
            }
        }

        /// <summary>
        /// Property:Kinetic Stripe present
        /// </summary>
        public bool HasKineticStripe
        {
            get
            {
                return m_bHasKinetic;
            }
        }

        #region ISerializable

        /// <summary>
        /// Deserialization Constructor
        /// </summary>
        public RemainingWaitTimerData(SerializationInfo objInfo, StreamingContext objContext)
        {
            GarlarioSetObjectData(objInfo, objContext);
        }

        /// <summary>
        /// Implements <see cref="ISerializable"/>
        /// </summary>
        public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            GarlarioGetObjectData(objInfo, objContext);
        }

        protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            base.GarlarioGetObjectData(objInfo, objContext);

            // Stored as TimeSpan text. The two flags are written as booleans.
            objInfo.AddValue("WaitTime", m_objWaitTime.ToString());
            objInfo.AddValue("InjectionReference", m_bInjectionReference);
            objInfo.AddValue("IgnorWaitForLastKineticCycle", m_bIgnorWaitForLastKineticCycle);
        }

        protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            base.GarlarioSetObjectData(objInfo, objContext);

            // If the text fails to parse, TryParse sets the field to TimeSpan.Zero and no error is
            // raised.
            TimeSpan.TryParse(objInfo.GetString("WaitTime"), out m_objWaitTime);
            foreach (SerializationEntry objEntry in objInfo)
            {
                if (objEntry.Name == "InjectionReference") m_bInjectionReference = (bool)objEntry.Value;
                else if (objEntry.Name == "IgnorWaitForLastKineticCycle") m_bIgnorWaitForLastKineticCycle = (bool)objEntry.Value;
            }
        }


        #endregion

        #region StripeData Implementation

        /// <summary>
        /// Clone data to manage Undo &amp; Redo
        /// </summary>
        /// <param name="objReference">Clone of Source Data</param>
        public override void CloneData(StripeData objReference)
        {
            // The cast throws if the reference is a different stripe type. WaitTime and both
            // flags are copied, and each setter records undo and fires StripeChanged.
            RemainingWaitTimerData objData = (RemainingWaitTimerData)objReference;

            WaitTime = objData.WaitTime;
            InjectionReference = objData.InjectionReference;
            IgnorWaitForLastKineticCycle = objData.IgnorWaitForLastKineticCycle;
        }

        /// <summary>
        /// Initialize Data
        /// </summary>
        protected override void InitStripeData()
        {
        }

        /// <summary>
        /// Clean Data - Mainstripe visibility changed
        /// </summary>
        public override void CleanStripeData()
        {
        }

        /// <summary>
        /// Stripe summary information
        /// </summary>
        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> infos = new List<StripeInfo>();
            // Whole-second spans use TimeSpan text, for example 00:01:30. With a millisecond part
            // the total goes in ms, so 1.5 s shows as "1500" plus the unit.
            string strT = m_objWaitTime.Milliseconds == 0 ? m_objWaitTime.ToString() : m_objWaitTime.TotalMilliseconds.ToString() + " " + Resources.Unit_ms;
            infos.Add(new StripeInfo(Resources.Time, strT));

            // These rows appear only while an injection or kinetic stripe is in context, which
            // matches when the options can take effect.
            if (this.HasInjectionStripe)
            {
                infos.Add(new StripeInfo(Resources.WaitForInjection, m_bInjectionReference ? Resources.Yes : Resources.No, true));
            }

            if (this.HasKineticStripe)
            {
                infos.Add(new StripeInfo(Resources.IgnoreWaitForLastCycle, m_bIgnorWaitForLastKineticCycle ? Resources.Yes : Resources.No, true));
            }
            return infos;
        }

        /// <summary>
        /// Make a new stripe
        /// </summary>
        protected override StripesBar MakeNewStripe()
        {
            return new RemainingWaitTimerStripe();
        }

        /// <summary>
        /// StripeBar Notification
        /// </summary>
        /// <param name="eAction">Action</param>
        /// <param name="objData">Calling Object</param>
        protected override void StripeNotification(StripeAction eAction, StripeData objData)
        {
            // Update actions are skipped, so only structural changes rescan the tree. An injection
            // counts if it comes earlier in the parent tree; a kinetic loop counts only if it is a
            // parent.
            if (eAction != StripeAction.ActionUpdate)
            {
                m_bHasInjection = List.FindPrevStripeInParentTree(this, "idInjection") != null;
                m_bHasKinetic = List.FindParentStripe(this, "idKineticCycle") != null;
                if (Stripe != null) Stripe.UpdateControlState();
            }
        }

        /// <summary>
        /// Validate 
        /// </summary>
        protected override void ValidateStripe()
        {
        }

        /// <summary>
        /// Get File data
        /// </summary>
        protected override ObjectDescriptor GetFileData()
        {
            RemainingWaitTime objData = new RemainingWaitTime();
            objData.ID = GetNextNodeID(true);
            objData.TimeSpan = m_objWaitTime;

            if (m_bInjectionReference)
            {
                // When the wait counts from an injection, the file holds that injection's ID. Zero
                // means no reference, and SetFileData reads it back that way.
                objData.RefTimeID = GetInjectionID();
            }
            else
            {
                objData.RefTimeID = 0;
            }
            objData.IgnoreInLastCycle = m_bIgnorWaitForLastKineticCycle;

            return new ObjectDescriptor(objData);
        }

        /// <summary>
        /// Set File data
        /// </summary>
        /// <param name="objNode">File object</param>
        /// <param name="objStatus">return value</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            RemainingWaitTime objData = (RemainingWaitTime)objNode.Root;
            m_objWaitTime = objData.TimeSpan;
            // A zero ID clears the flag, and any other ID sets it.
            if (objData.RefTimeID != 0)
            {
                m_bInjectionReference = true;
            }
            else
            {
                m_bInjectionReference = false;
            }
            m_bIgnorWaitForLastKineticCycle = objData.IgnoreInLastCycle;
        }

        #endregion
    }
    #endregion
}
