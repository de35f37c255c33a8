/*
 * Holds the settings of up to two injectors, A and B, for one injection step of a reader script,
 * and checks them against the instrument and the plate. Every edit made through the injector
 * properties, Type, or the BeforeChangeValue and ChangedValue pair runs UndoHandler before the
 * change and StripeChanged after it. InitStripeDefs builds the injector objects and their ranges
 * from the reader's injection definition, and InitFinished then makes sure one injector is
 * switched on. StripeNotification reacts to changes in the stripe list: it tracks whether a
 * kinetic cycle applies and copies refill settings from the first earlier injection that uses the
 * same injector. The two FinalChecks entry points query the instrument for priming, waste tube
 * capacity, plate presence and carrier position, and append FinalCheckError entries. The protected
 * check methods report problems on the stripe itself through SetStripeError.
 */
namespace Garlario.At.XFluor.Device
{
#region Using Directives

    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using Garlario.At.Common;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;
    using Garlario.At.FileManagement;

    using Garlario.At.XFluor.Core;
    using Garlario.At.XFluor.Device.Properties;
    using Garlario.At.Instrument.Common;
    using Garlario.At.Instrument.Common.Reader;
    using Garlario.At.Measurement.Grid;

#endregion Using Directives

    [Serializable]
    public class InjectionBaseData : XFluorStripeData, ISerializable
    {
        // member variables
        static private bool                         m_bVolumeChecked;
        /// <summary>
        /// Re-entry guard for the sync block in StripeNotification. It is set while the block
        /// copies values into this stripe's injectors and calls UpdateData, so a notification that
        /// arrives during that work skips the sync.
        /// </summary>
        private    bool                             m_bInSyncMode                                           = false;
        /// <summary>
        /// Settings for injector A. It is created by InitStripeDefs when the definition lists an
        /// injector named "A", or by deserialization or CloneData. It can be null, and every check
        /// tests for null before reading it.
        /// </summary>
        protected  InjectorValues                   m_InjectorA;
        /// <summary>
        /// Settings for injector B. It is built and used in the same way as m_InjectorA, but for
        /// the name "B".
        /// </summary>
        protected  InjectorValues                   m_InjectorB;
        /// <summary>
        /// Backing field of Type. In this class, only that property reads or writes it.
        /// </summary>
        protected  DispenseType                     m_eDispenseType;
        /// <summary>
        /// Set by UpdatePlateDependetValues. It is true when the stripe list returns a stripe for
        /// key "idPlate" at index 1.
        /// </summary>
        protected  bool                             m_bPlateFound                                           = false;
        /// <summary>
        /// Taken from InjectionDef.MinWellSizeSupported in InitStripeDefs and otherwise stays 0.
        /// checkWellDiameter treats any value below 1 as unreadable and does not compare against
        /// it.
        /// </summary>
        protected  int                              m_iMinimalWellDiameter;
        /// <summary>
        /// Recomputed in StripeNotification for every action except Released. A change in its value
        /// makes the stripe control refresh its state.
        /// </summary>
        protected  bool                             m_bHasKinetic                                           = false;
        /// <summary>
        /// Set in InitStripeDefs when an injector's first channel defines a refill volume range. It
        /// decides whether refill volumes are serialized, listed in GetStripeInfo, range-checked,
        /// synced between stripes and used as limits in checkPistonVolume.
        /// </summary>
        protected  bool                             m_bUseRefillVolume                                      = false;
        /// <summary>
        /// Comma-separated injector names. It starts empty, and checkAvailabilityOfInjectors trims
        /// trailing commas from a copy before it shows the names in a message.
        /// </summary>
        protected  string                           m_sNotAvailableInjectors                                = "";

        #region Properties

        /// <summary>
        /// Returns the names of all injectors marked as not available in the GarlarioReaderDefinition
        /// This property is needed when an XFluor script is loaded on a computer that doesen't have
        /// the same firmware installed than when the script was saved.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        public string NotAvailableInjectors
        {
            get
            {
                return m_sNotAvailableInjectors;
            }
        }


        // -----------------------------------------------
        //		Property Type
        // -----------------------------------------------
        public DispenseType Type
        {
            set
            {
                // UndoHandler must come before the assignment so the undo data still holds the old
                // value. StripeChanged comes after it so that listeners see the new one.
                UndoHandler();
                m_eDispenseType = value;
                StripeChanged();
            }

            get
            {
                return m_eDispenseType;
            }
        }


        // -----------------------------------------------
        //		Property InjectorA
        // -----------------------------------------------
        public InjectorValues InjectorA
        {
            set
            {
                // The undo-then-notify order is the same as in Type. Only the reference to the
                // InjectorValues object is replaced. Changes made later to members of that object
                // do not pass through this setter.
                UndoHandler();
                m_InjectorA = value;
                StripeChanged();
            }

            get
            {
                return m_InjectorA;
            }
        }


        // -----------------------------------------------
        //		Property InjectorB
        // -----------------------------------------------
        public InjectorValues InjectorB
        {
            set
            {
                // The undo-then-notify order is the same as in InjectorA. Assigning null is
                // possible, and every reader of InjectorB checks for null.
                UndoHandler();
                m_InjectorB = value;
                StripeChanged();
            }

            get
            {
                return m_InjectorB;
            }
        }


        // -----------------------------------------------
        //		Property HasKinetic
        // -----------------------------------------------
        public bool HasKinetic
        {
            get
            {
                // Read-only from outside. Only StripeNotification changes the field.
                return m_bHasKinetic;
            }
        }


        // -----------------------------------------------
        //		Property VolumeChecked
        // -----------------------------------------------
        static public bool VolumeChecked
        {
            // Write-only. The flag is static, so a value set here applies to every injection
            // stripe and decides whether the stacker confirmation dialog in
            // FinalChecksBeforeStackerStart is shown.
            set
            {
                m_bVolumeChecked = value;
            }
        }


        // -----------------------------------------------
        //		Property UseRefillVolume
        // -----------------------------------------------
        public bool UseRefillVolume
        {
            get
            {
                return m_bUseRefillVolume;
            }
            // Unlike Type and the injector setters, this setter makes no undo entry and raises no
            // StripeChanged. InitStripeDefs and GarlarioSetObjectData assign it through here.
            set
            {
                m_bUseRefillVolume = value;
            }
        }


        // -----------------------------------------------
        //		Property GroupAppearance
        // -----------------------------------------------
        public int GroupAppearance
        {
            get
            {
                // Computed by the owning list on every read; nothing is cached in this stripe.
                return base.List.GroupAppearanceInParent(this);
            }
        }


        // -----------------------------------------------
        //		Property FirstApperanceInParent
        // -----------------------------------------------
        public InjectionBaseData FirstApperanceInParent
        {
            get
            {
                // A direct cast, so the list must return an InjectionBaseData or null.
                // StripeNotification uses the same list call to decide whether syncing applies.
                return (InjectionBaseData)base.List.FirstAppearanceInParent(this);
            }
        }


        #endregion Properties


        #region constructor

        /// <summary>
        /// Only the base constructor runs. The injector objects come later, from InitStripeDefs,
        /// CloneData or deserialization.
        /// </summary>
        public InjectionBaseData() : base()
        {
            return;
        }

        /// <summary>
		/// Deserialization constructor
		/// </summary>
		public InjectionBaseData(SerializationInfo objInfo, StreamingContext objContext)
		{
			// No base call is written, so the base part is built with its parameterless
			// constructor first. All fields, base entries included, are then restored by the
			// virtual GarlarioSetObjectData.
			GarlarioSetObjectData(objInfo, objContext);
            return;
        }

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // The ISerializable entry point. It forwards to the virtual GarlarioGetObjectData, so
            // the base and derived stripes write their own entries through one path.
            GarlarioGetObjectData(objInfo, objContext);
        }

        #endregion constructor

        #region Serialization methods

        /// <summary>
        /// Writes the base entries first, then a fixed set of keys for A and B. Every key name here
        /// must match one read in GarlarioSetObjectData. Both injectors are dereferenced without
        /// null checks, so both must exist when a stripe is saved.
        /// </summary>
        protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // reader def
            base.GarlarioGetObjectData(objInfo, objContext);

            // InjectorA
            objInfo.AddValue("InjectorA_VolumeRange", m_InjectorA.VolumeRange.ToString());
            // The ranges are stored as their ToString text. Loading parses that text with the
            // NumRange string constructor, so the two formats must stay in agreement.
            objInfo.AddValue("InjectorA_SpeedRange", m_InjectorA.SpeedRange.ToString());
            objInfo.AddValue("InjectorA_RefillSpeedRange", m_InjectorA.RefillSpeedRange.ToString());
            // The enum is written as an object, and loading reads it back with GetInt32 before
            // casting it to InjectionMode. The stored numeric values of InjectionMode therefore
            // have to stay stable.
            objInfo.AddValue("InjectorA_Mode", m_InjectorA.Mode);
            objInfo.AddValue("InjectorA_Used", m_InjectorA.Used);
            // The channel name chosen in InitStripeDefs, which is the first available channel of
            // the injector.
            objInfo.AddValue("InjectorA_UsedChannels", m_InjectorA.UsedChannels);
            // Volumes and speeds are stored as decimal and cast back to GarlarioDecimal on load. The
            // ranges are stored as their string form and parsed again with the NumRange string
            // constructor.
            objInfo.AddValue("InjectorA_Volume", (decimal)m_InjectorA.Volume);
            objInfo.AddValue("InjectorA_Speed", (decimal)m_InjectorA.Speed);
            objInfo.AddValue("InjectorA_RefillSpeed", (decimal)m_InjectorA.RefillSpeed);

            // InjectorB
            objInfo.AddValue("InjectorB_VolumeRange", m_InjectorB.VolumeRange.ToString());
            objInfo.AddValue("InjectorB_SpeedRange", m_InjectorB.SpeedRange.ToString());
            objInfo.AddValue("InjectorB_RefillSpeedRange", m_InjectorB.RefillSpeedRange.ToString());
            objInfo.AddValue("InjectorB_Mode", m_InjectorB.Mode);
            objInfo.AddValue("InjectorB_Used", m_InjectorB.Used);
            objInfo.AddValue("InjectorB_UsedChannels", m_InjectorB.UsedChannels);
            // InjectorB uses the same layout as A, with the prefix "InjectorB_". Volumes and
            // speeds again go out as plain decimal.
            objInfo.AddValue("InjectorB_Volume", (decimal)m_InjectorB.Volume);
            objInfo.AddValue("InjectorB_Speed", (decimal)m_InjectorB.Speed);
            objInfo.AddValue("InjectorB_RefillSpeed", (decimal)m_InjectorB.RefillSpeed);

            // Optional
            if (UseRefillVolume)
            {
                // Refill volume keys are written only when UseRefillVolume is true. A stream saved
                // with the flag false has no such keys, and loading must not ask for them.
                objInfo.AddValue("InjectorA_RefillVolumeRange", m_InjectorA.RefillVolumeRange.ToString());
                objInfo.AddValue("InjectorA_RefillVolume", (decimal)m_InjectorA.RefillVolume);
                objInfo.AddValue("InjectorB_RefillVolumeRange", m_InjectorB.RefillVolumeRange.ToString());
                objInfo.AddValue("InjectorB_RefillVolume", (decimal)m_InjectorB.RefillVolume);
            }
            // Always written, even when false, because GarlarioSetObjectData reads it
            // unconditionally to learn whether the refill volume keys are present.
            objInfo.AddValue("UseRefillVolume", UseRefillVolume);
        }

        /// <summary>
        /// Mirror of GarlarioGetObjectData. It builds new InjectorValues objects owned by this
        /// stripe and fills them key by key. SerializationInfo.GetString, GetDecimal and the other
        /// getters throw a SerializationException when a key is absent, so both injectors must have
        /// been saved.
        /// </summary>
        protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // reader def
            base.GarlarioSetObjectData(objInfo, objContext);

            // InjectorA
            m_InjectorA = new InjectorValues(this);
            // Each range is rebuilt by parsing the text written by NumRange.ToString during
            // saving.
            m_InjectorA.VolumeRange = new NumRange(objInfo.GetString("InjectorA_VolumeRange"));
            m_InjectorA.SpeedRange = new NumRange(objInfo.GetString("InjectorA_SpeedRange"));
            m_InjectorA.RefillSpeedRange = new NumRange(objInfo.GetString("InjectorA_RefillSpeedRange"));
            m_InjectorA.Mode = (InjectionMode)(objInfo.GetInt32("InjectorA_Mode"));
            m_InjectorA.Used = objInfo.GetBoolean("InjectorA_Used");
            m_InjectorA.UsedChannels = objInfo.GetString("InjectorA_UsedChannels");
            // The value was stored as decimal and is cast back to GarlarioDecimal. The same
            // conversion applies to Speed and RefillSpeed below.
            m_InjectorA.Volume = (GarlarioDecimal)objInfo.GetDecimal("InjectorA_Volume");
            m_InjectorA.Speed = (GarlarioDecimal)objInfo.GetDecimal("InjectorA_Speed");
            m_InjectorA.RefillSpeed = (GarlarioDecimal)objInfo.GetDecimal("InjectorA_RefillSpeed");

            // InjectorB
            m_InjectorB = new InjectorValues(this);
            m_InjectorB.VolumeRange = new NumRange(objInfo.GetString("InjectorB_VolumeRange"));
            m_InjectorB.SpeedRange = new NumRange(objInfo.GetString("InjectorB_SpeedRange"));
            m_InjectorB.RefillSpeedRange = new NumRange(objInfo.GetString("InjectorB_RefillSpeedRange"));
            m_InjectorB.Mode = (InjectionMode)(objInfo.GetInt32("InjectorB_Mode"));
            m_InjectorB.Used = objInfo.GetBoolean("InjectorB_Used");
            m_InjectorB.UsedChannels = objInfo.GetString("InjectorB_UsedChannels");
            m_InjectorB.Volume = (GarlarioDecimal)objInfo.GetDecimal("InjectorB_Volume");
            m_InjectorB.Speed = (GarlarioDecimal)objInfo.GetDecimal("InjectorB_Speed");
            m_InjectorB.RefillSpeed = (GarlarioDecimal)objInfo.GetDecimal("InjectorB_RefillSpeed");

            // Optional
            UseRefillVolume = objInfo.GetBoolean("UseRefillVolume");
            if (UseRefillVolume)
            {
                // These keys are only read when the saved flag is true, which matches the
                // condition under which they were written.
                m_InjectorA.RefillVolumeRange = new NumRange(objInfo.GetString("InjectorA_RefillVolumeRange"));
                m_InjectorA.RefillVolume = (GarlarioDecimal)objInfo.GetDecimal("InjectorA_RefillVolume");
                m_InjectorB.RefillVolumeRange = new NumRange(objInfo.GetString("InjectorB_RefillVolumeRange"));
                m_InjectorB.RefillVolume = (GarlarioDecimal)objInfo.GetDecimal("InjectorB_RefillVolume");
            }
        }

        #endregion Serialization methods


        #region FinalChecks

        /// <summary>
        /// Applys the necessary checks before running scripts containing a measurement step
        /// </summary>
        /// <param name="objCommonServer">Needed to query the instrument state</param>
        /// <param name="finalCheckErrors"></param>
        public override void FinalChecksBeforeStart(IConnectServerCommon objCommonServer, List<FinalCheckError> finalCheckErrors)
        {
            // A direct cast, so a server object that is not an IConnectReader throws
            // InvalidCastException. A null server passes the cast and skips every instrument check
            // below.
            IConnectReader objServer = (IConnectReader)objCommonServer;

            if (objServer != null)
            {
                // Prime
                if (checkPrimed(objServer, finalCheckErrors) == false)
                {
                    // A priming error ends the sequence here, so the waste tube, plate and carrier
                    // checks only run when every used injector reports primed.
                    return;
                }
                // WasteTube
                checkWasteTube(objServer, finalCheckErrors);

                // Plate in?
                if (objServer.IsPlateOut() == false)
                {
                    // The plate sensor is only queried while IsPlateOut returns false. With the
                    // carrier out, the plate check is skipped and the carrier check follows
                    // directly.
                    if (checkPlate(objServer, finalCheckErrors) == false)
                    {
                        // A failed plate check ends the sequence, so the injector carrier is only
                        // checked after the plate has been confirmed, or when the plate check was
                        // skipped because the carrier was out.
                        return;
                    }
                }

                // InjectorCarrier
                checkInjectorCarrier(objServer, finalCheckErrors);
            }
        }


        /// <summary>
        /// Called before a stacker run starts.
        /// </summary>
        public override void InitFinalChecksBeforeStackerStart()
        {
            // Clears the shared static flag, so the next stacker start asks for the liquid
            // confirmation again.
            m_bVolumeChecked = false;
        }


        /// <summary>
        /// Applys the necessary checks if a script is started that contains a stacker process
        /// </summary>
        /// <param name="objCommonServer">Needed to query the instrument state</param>
        /// <param name="finalCheckErrors"></param>
        public override void FinalChecksBeforeStackerStart(IConnectServerCommon objCommonServer, List<FinalCheckError> finalCheckErrors)
        {
            // The same cast rules as in FinalChecksBeforeStart apply. The stacker variant does no
            // plate check, because the plate sequence is not checked here.
            IConnectReader objServer = (IConnectReader)objCommonServer;

            if (objServer != null)
            {
                // Prime
                if (checkPrimed(objServer, finalCheckErrors) == false)
                {
                    // Returning here also skips the confirmation dialog below, so no dialog
                    // appears while an injector is not primed.
                    return;
                }
                // WasteTube
                checkWasteTube(objServer, finalCheckErrors);

                // InjectorCarrier
                checkInjectorCarrier(objServer, finalCheckErrors);
            }

            // show confirmation message (only once)
            if (!m_bVolumeChecked)
            {
                // The flag is static, so one Yes covers every injection stripe of the run and
                // later stripes skip the dialog. No leaves the flag false and adds an error for
                // this stripe, so each further stripe asks again. The dialog is shown even when
                // the server is null.
                DialogResult result = MessageBox.Show(ResourceStringLocalize.MsgBoxTextStackerRunWithInjection,
                                                      ResourceStringLocalize.MsgBoxCaptionStackerRunWithInjection,
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (DialogResult.Yes == result)
                {
                    m_bVolumeChecked = true;
                }
                else
                {
                    FinalCheckError finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = ResourceStringLocalize.ErrorTextStackerRunWithInjectionLiquidCheck;

                    finalCheckErrors.Add(finalCheckError);
                }
            }
        }

        #endregion FinalChecks


        #region StripeNotification

        /// <summary>
        /// Called when a stripe in the list changes. A change to the plate stripe refreshes the
        /// plate-dependent data. For every action except Released the kinetic flag is recomputed,
        /// and then, outside of re-entry, refill settings are synced from earlier injection stripes
        /// with the same key.
        /// </summary>
        protected override void StripeNotification(StripeAction eAction, StripeData objData)
        {
            // the plate could have changed!
            if (objData.StripeKey == "idPlate")
            {
                // update the plate dependend values
                UpdateData();
            }

            // A kinetic cycle applies when an "idKineticCycle" stripe is a parent of this stripe,
            // or when the next or previous such stripe has the same indent as this one.
            if (eAction != StripeAction.Released)
            {
                // find kinetic
                bool bHasKinetic = (base.List.FindParentStripe(this, "idKineticCycle") != null);

                // check next/previous kinetic
                KineticCycleData objKinetic = (KineticCycleData)base.List.FindNextStripe(this, "idKineticCycle");
                // A following kinetic cycle counts only at the same indent level. A deeper or
                // shallower one does not make this step kinetic.
                if (objKinetic != null && objKinetic.Indent == Indent)
                {
                    bHasKinetic = true;
                }
                objKinetic = (KineticCycleData)base.List.FindPrevStripe(this, "idKineticCycle");
                if (objKinetic != null)
                {
                    // A preceding kinetic cycle at the same indent also marks this step as
                    // kinetic.
                    if (objKinetic.Indent == Indent)
                    {
                        bHasKinetic = true;
                    }
                    else if (!bHasKinetic && base.List.FindPrevStripe(this, "idKineticCycle") != null)
                    {
                        bHasKinetic = true;
                    }
                }

                // The control is refreshed only when the flag changes, not on every notification.
                if (bHasKinetic != m_bHasKinetic)
                {
                    m_bHasKinetic = bHasKinetic;
                    if (Stripe != null)
                    {
                        Stripe.UpdateControlState();
                    }
                }
            }
            else if ((eAction == StripeAction.Released) && (Stripe != null))
            {
                // On release the kinetic flag keeps its last value, but the control state is still
                // refreshed.
                Stripe.UpdateControlState();
            }

            // sync
            if (!m_bInSyncMode)
            {
                // Set before any value is copied, so that notifications raised by the copies and
                // by UpdateData do not start another sync.
                m_bInSyncMode = true;

                // Syncing runs only when the list reports a first appearance of this stripe kind
                // in the parent. The refill flag of that first stripe decides below whether values
                // are copied.
                InjectionBaseData objFirstInParent = (InjectionBaseData)base.List.FirstAppearanceInParent(this);

                if (objFirstInParent != null)
                {
                    // Walks every stripe with this StripeKey under this stripe's root, in list
                    // order, and keeps the first one that uses A and the first one that uses B.
                    // For example, with stripes at indices 3 (A used), 5 (B used) and 8 (this
                    // stripe), A is taken from 3 and B from 5.
                    InjectionBaseData objFoundInject = (InjectionBaseData)base.List.FindNextStripeInParentTree(base.List.FindRootStripe(this), base.List.FindRootStripe(this), StripeKey);
                    InjectionBaseData objFoundInjectA = null, objFoundInjectB = null;
                    while (objFoundInject != null)
                    {
                        if (objFoundInject.InjectorA != null && objFoundInject.InjectorA.Used && objFoundInjectA == null)
                        {
                            objFoundInjectA = objFoundInject;
                        }
                        if (objFoundInject.InjectorB != null && objFoundInject.InjectorB.Used && objFoundInjectB == null)
                        {
                            objFoundInjectB = objFoundInject;
                        }

                        // Each step searches onward from the stripe found last, starting at the
                        // same root, until no further match exists.
                        objFoundInject = (InjectionBaseData)base.List.FindNextStripeInParentTree(base.List.FindRootStripe(this), objFoundInject, StripeKey);
                    }

                    if (objFirstInParent.UseRefillVolume)
                    {
                        // Only copies from an injection earlier in the list than this one. If this
                        // stripe is itself the first user of A, its own index is not greater, so
                        // nothing is copied.
                        if (objFoundInjectA != null && (objFoundInjectA.StripeIndex < base.StripeIndex))
                        {
                            if (objFoundInjectA.InjectorA != null && objFoundInjectA.InjectorA.Used)
                            {
                                if (InjectorA != null)
                                {
                                    // The refill volume is taken even when this stripe does not
                                    // use A. The mode is copied only when A is used here.
                                    InjectorA.RefillVolume = objFoundInjectA.InjectorA.RefillVolume;
                                    if (InjectorA.Used)
                                    {
                                        InjectorA.Mode = objFoundInjectA.InjectorA.Mode;
                                    }
                                }
                            }
                        }
                        if (objFoundInjectB != null && (objFoundInjectB.StripeIndex < base.StripeIndex))
                        {
                            if (objFoundInjectB.InjectorB != null && objFoundInjectB.InjectorB.Used)
                            {
                                if (InjectorB != null)
                                {
                                    // The same rule applies to B: the refill volume is always
                                    // taken from the earlier user, and the mode only when B is
                                    // used on this stripe.
                                    InjectorB.RefillVolume = objFoundInjectB.InjectorB.RefillVolume;
                                    if (InjectorB.Used)
                                    {
                                        InjectorB.Mode = objFoundInjectB.InjectorB.Mode;

                                    }
                                }
                            }
                        }
                    }
                }

                // Runs on every notification that is not nested, whether or not any value was
                // copied.
                UpdateData();

                // Clears the guard so that the next notification can sync again.
                m_bInSyncMode = false;
            }
        }
        #endregion StripeNotification


        #region Overrides

        #region GetInfo
        /// <summary>
		/// Adds the stripe info of one injector (used to update tooltips and info panel)
		/// </summary>
		private void GetInfoForInjector(InjectorValues objInjector, string strName, List<StripeInfo> objList)
        {
            // Missing or unused injectors add no rows, so when neither injector is in use the
            // tooltip list is empty.
            if (objInjector != null && objInjector.Used)
            {
                // Only Standard shows the standard text. Every other mode is shown with the refill
                // text.
                string strMode = (objInjector.Mode == InjectionMode.Standard) ?
                                   Resources.InjectStandard : Resources.InjectRefill;
                // Each row label is the injector name, a space and the value name, for example the
                // InjectorA resource followed by the Volume resource.
                objList.Add(new StripeInfo(strName + " " + Resources.Volume,
                                           objInjector.Volume.ToString(),
                                           Resources.Unit_ul));

                objList.Add(new StripeInfo(strName + " " + Resources.Speed,
                                           objInjector.Speed.ToString(),
                                           Resources.Unit_ul_sec));
                objList.Add(new StripeInfo(strName + " " + Resources.RefillSpeed,
                                           objInjector.RefillSpeed.ToString(),
                                           Resources.Unit_ul_sec));

                objList.Add(new StripeInfo(strName + " " + Resources.RefillMode,
                                           strMode, true));

                // In Standard mode the separate RefillVolume is shown. In other modes the dispense
                // Volume is shown as the refill volume. This matches checkRanges, which validates
                // RefillVolume only in Standard mode.
                if (this.UseRefillVolume) // different volumes can be set
                {
                    if (objInjector.Mode == InjectionMode.Standard)
                    {
                        objList.Add(new StripeInfo(strName + " " + Resources.RefillVolume,
                                                   objInjector.RefillVolume.ToString(),
                                                   Resources.Unit_ul));
                    }
                    else
                    {
                        objList.Add(new StripeInfo(strName + " " + Resources.RefillVolume,
                                                   objInjector.Volume.ToString(),
                                                   Resources.Unit_ul));
                    }
                }
            }
        }

        public override List<StripeInfo> GetStripeInfo()
        {
            // A new list is built on each call, so callers may keep or change it.
            List<StripeInfo> objList = new List<StripeInfo>();

            // The rows for A always come before those for B.
            GetInfoForInjector(m_InjectorA, Resources.InjectorA, objList);
            GetInfoForInjector(m_InjectorB, Resources.InjectorB, objList);

            return objList;
        }
        #endregion GetInfo

        #region CleanStripeData
        /// <summary>
        /// Empty override: cleaning this stripe keeps its injector settings.
        /// </summary>
        public override void CleanStripeData()
        {
        }
        #endregion CleanStripeData

        #region CloneData
        public override void CloneData(StripeData objRefData)
        {
            // A direct cast, so objRefData must be an InjectionBaseData.
            InjectionBaseData objData = (InjectionBaseData)objRefData;

            // Each injector is rebuilt through the InjectorValues constructor that takes the
            // source values and this stripe as owner. Flags such as UseRefillVolume and HasKinetic
            // are not taken from the source here.
            m_InjectorA = new InjectorValues(objData.InjectorA, this);
            m_InjectorB = new InjectorValues(objData.InjectorB, this);
        }
        #endregion CloneData


        #region InitStripeData
        /// <summary>
        /// Only plate-related state is set here. The injector ranges and channels come from
        /// InitStripeDefs.
        /// </summary>
        protected override void InitStripeData()
        {
            // set the default properties
            UpdatePlateDependetValues();
            return;
        }
        #endregion InitStripeData

        #region InitStripeDefs
        protected override void InitStripeDefs()
        {
            // A direct cast, so the device definitions must be a GarlarioReaderDefinition. Without
            // an InjectionDef no injector object is created, and checkAvailabilityOfInjectors
            // later reports that none is available.
            GarlarioReaderDefinition objDef = (GarlarioReaderDefinition)Device.Definitions;
            InjectionDef objInjectDef = objDef.InjectionDef;

            if (objInjectDef != null)
            {
                // A plate whose wells are smaller than this value fails checkWellDiameter.
                m_iMinimalWellDiameter = objDef.InjectionDef.MinWellSizeSupported();

                // The names the device reports as available. Only "A" and "B" are handled in the
                // switch below.
                String[] sInjectorNames = objInjectDef.GetAvailableInjectorNames();

                // at least one injector must exist
                if (sInjectorNames.Length > 0)
                {
                    foreach(string sInjector in sInjectorNames)
                    {
                        String[] sChannel = objInjectDef.GetAvailableChannels(sInjector);
                        

                        // Reassigned for each injector from that injector's first channel. It
                        // decides below whether that injector's refill volume range is taken, and
                        // the value left after the loop comes from the last name in the list.
                        UseRefillVolume = (sChannel.Length >= 1 && objInjectDef.GetRefillVolumeRange(sChannel[0]) != null);
						
                        // at least one channel must exist for one injector
                        if (sChannel.Length >= 1)
                        {
                            // the first channel is taken, because multiple channels can be only
                            // activated in real injections (runtime)
                            switch (sInjector)
                            {
                                case "A":
                                    // An existing object is kept, so only its ranges and channel
                                    // are overwritten here. Volume, Speed, Mode and Used keep the
                                    // values they already had, such as values loaded from a saved
                                    // script.
                                    if (m_InjectorA == null)
                                    {
                                        m_InjectorA = new InjectorValues(this);
                                    }
                                    m_InjectorA.VolumeRange = objInjectDef.GetDispenseVolumeRange(sChannel[0]);
                                    m_InjectorA.SpeedRange = objInjectDef.GetDispenseSpeedRange(sChannel[0]);
                                    m_InjectorA.RefillSpeedRange = objInjectDef.GetRefillSpeedRange(sChannel[0]);
                                    if (UseRefillVolume)
                                    {
                                        m_InjectorA.RefillVolumeRange = objInjectDef.GetRefillVolumeRange(sChannel[0]);
                                    }
                                    m_InjectorA.UsedChannels = sChannel[0];
                                    break;

                                case "B":
                                    // The same as the "A" branch, but for B.
                                    if (m_InjectorB == null)
                                    {
                                        m_InjectorB = new InjectorValues(this);
                                    }
                                    m_InjectorB.VolumeRange = objInjectDef.GetDispenseVolumeRange(sChannel[0]);
                                    m_InjectorB.SpeedRange = objInjectDef.GetDispenseSpeedRange(sChannel[0]);
                                    m_InjectorB.RefillSpeedRange = objInjectDef.GetRefillSpeedRange(sChannel[0]);
                                    if (UseRefillVolume)
                                    {
                                        m_InjectorB.RefillVolumeRange = objInjectDef.GetRefillVolumeRange(sChannel[0]);
                                    }
                                    m_InjectorB.UsedChannels = sChannel[0];
                                    break;

                                // Any name other than "A" or "B" is ignored.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        #endregion InitStripeDefs

        /// <summary>
        /// Passes true, so the not-available message may appear and an injector may be switched on
        /// by default.
        /// </summary>
        protected override void InitFinished(bool bDefault)
        {
            // The return value is not used here. When neither injector exists, the error that
            // checkAvailabilityOfInjectors sets on the stripe is the only effect.
            checkAvailabilityOfInjectors(true);
        }

        /// <summary>
        /// Returns false only when neither injector object exists, after setting an error on the
        /// stripe. With bInit true it also shows the names of unavailable injectors and, if no
        /// created injector is in use, switches one on: A when both exist or only A exists,
        /// otherwise B. With bInit false it only reports and changes nothing.
        /// </summary>
        protected bool checkAvailabilityOfInjectors(bool bInit)
        {
            string sNotAvailableInjectors = NotAvailableInjectors;

            if (!string.IsNullOrEmpty(sNotAvailableInjectors))
            {
                // Trims only the copy that is shown to the user; the field keeps its commas. For
                // example, "B," is shown as "B".
                sNotAvailableInjectors = sNotAvailableInjectors.TrimEnd(new char[] { ',' });

                if (bInit)
                {
                    MessageBox.Show(string.Format(ResourceStringLocalize.MsgBoxTextMissingInjectorDefinedInScript, sNotAvailableInjectors), ResourceStringLocalize.MsgBoxCaptionMissingInjectorDefinedInScript);
                }
            }

            bool bInjectorA_Created = (InjectorA != null);
            bool bInjectorA_Used = false;
            bool bInjectorB_Created = (InjectorB != null);
            bool bInjectorB_Used = false;

            // show error message if no injector is available
            // and select an injector by default (based on the available ones)

            if (bInjectorA_Created)
            {
                bInjectorA_Used = InjectorA.Used;
            }
            if (bInjectorB_Created)
            {
                bInjectorB_Used = InjectorB.Used;
            }
            // When both injectors exist and at least one is in use, no branch applies and the
            // method returns true at the end.
            if (bInjectorA_Created && bInjectorB_Created)
            {
                if (!bInjectorA_Used && !bInjectorB_Used)
                {
                    if (bInit)
                    {
                        InjectorA.Used = true;
                    }

                    return true;
                }
            }
            else if (bInjectorA_Created && !bInjectorA_Used)
            {
                if (bInit)
                {
                    InjectorA.Used = true;
                }

                return true;
            }
            else if(bInjectorB_Created && !bInjectorB_Used)
            {
                if (bInit)
                {
                    InjectorB.Used = true;
                }

                return true;
            }
            else if (!bInjectorA_Created && !bInjectorB_Created)
            {
                // Set regardless of bInit, so a later check without init also marks the stripe
                // when neither injector exists.
                SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextNoInjectorAvailable));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Estimates how much waste the injectors in Standard mode will produce and compares it
        /// with the free waste tube capacity the instrument reports. Injectors in other modes add
        /// nothing, and when neither used injector is in Standard mode the instrument is not
        /// queried at all. Every failure adds one error and ends the check.
        /// </summary>
        protected void checkWasteTube(IConnectReader objServer, List<FinalCheckError> finalCheckErrors)
        {
            String sRetString = "";
            int iRefillVol = 0;
            int iSpezRefillVol = 0;
            int iInjectA = 0;
            int iInjectB = 0;
            int iUsedVol = 0;
            int iWellCnt = 0;
            int iCurrentWasteVol = 0;
            int iMaxWasteVol = 0;
            int iMaxWasteTubeCap = 0;

            String[] sTubeSetup;
            FinalCheckError finalCheckError;

            //Get All values for the tubes
            if (((m_InjectorA != null) && (m_InjectorA.Used) && (m_InjectorA.Mode == InjectionMode.Standard)) ||
                ((m_InjectorB != null) && (m_InjectorB.Used) && (m_InjectorB.Mode == InjectionMode.Standard)))
            {
                // The reply is read as three comma-separated integers: the refill volume, the
                // current waste volume and the maximum waste volume, in that order.
                sRetString = objServer.GetCurrentWasteTubeValues();

                if (string.IsNullOrEmpty(sRetString))
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = ResourceStringLocalize.ErrorTextWasteTubeValuesCouldNotBeRead;
                    finalCheckErrors.Add(finalCheckError);

                    return;
                }

                //Convert the string into single values to calculate max. Usage
                sTubeSetup = sRetString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                // Empty entries are dropped by the split, so a reply with a doubled comma yields
                // fewer than three values and ends here, with the count and the raw reply in the
                // message.
                if (sTubeSetup.Length != 3)
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextUnanticipatedAmountOfValues, sTubeSetup.Length, sRetString);
                    finalCheckErrors.Add(finalCheckError);

                    return;
                }
                // Convert.ToInt32 parses with the current culture and throws FormatException on
                // text that is not a number.
                iRefillVol = Convert.ToInt32(sTubeSetup[0]);
                iCurrentWasteVol = Convert.ToInt32(sTubeSetup[1]);
                iMaxWasteVol = Convert.ToInt32(sTubeSetup[2]);

                //Get maximum waste tube volume allocation
                iMaxWasteTubeCap = iMaxWasteVol - iCurrentWasteVol;

                //Calculate max. waste tube liquid
                iWellCnt = getSelectedWells(finalCheckErrors);
                // Both 0 (returned when there is no Stripe control) and -1 (returned after
                // getSelectedWells has added its own error) end the check here with a no-wells
                // error.
                if (iWellCnt < 1)
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextNoWellsSelected);
                    finalCheckErrors.Add(finalCheckError);

                    return;
                }

                if ((m_InjectorA != null) && (m_InjectorA.Used))
                {
                    if (m_InjectorA.Mode == InjectionMode.Standard)
                    {
                        // The usable volume per fill: the maximum of the dispense volume range
                        // minus the refill volume reported by the instrument. A result below 1
                        // leaves no volume to divide by, so the check stops with an error.
                        iInjectA = m_InjectorA.VolumeRange.Max;
                        iInjectA -= iRefillVol;
                        if (iInjectA < 1)
                        {
                            finalCheckError = new FinalCheckError();
                            finalCheckError.StripeIndex = StripeIndex;
                            finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextGotNoWasteVolumeFromInstrument);
                            finalCheckErrors.Add(finalCheckError);

                            return;
                        }

                        // The number of refills, with integer division, plus two. For example,
                        // volume 50 over 96 wells, a range maximum of 1000 and a refill volume of
                        // 100 give 900 per fill, then 50 * 96 / 900 = 5, and 5 + 2 = 7 refills.
                        iSpezRefillVol = (m_InjectorA.Volume.IntValue * iWellCnt / iInjectA) + 2;
                        // Each refill counts one refill volume of waste. In the example above, 7
                        // refills * 100 = 700 is added to the total.
                        iUsedVol += iSpezRefillVol * iRefillVol;
                    }
                }
                if ((m_InjectorB != null) && (m_InjectorB.Used))
                {
                    if (m_InjectorB.Mode == InjectionMode.Standard)
                    {
                        iInjectB = m_InjectorB.VolumeRange.Max;
                        iInjectB -= iRefillVol;
                        if (iInjectB < 1)
                        {
                            finalCheckError = new FinalCheckError();
                            finalCheckError.StripeIndex = StripeIndex;
                            finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextGotNoWasteVolumeFromInstrument);
                            finalCheckErrors.Add(finalCheckError);

                            return;
                        }

                        // The same estimate is made for B. With both injectors in Standard mode,
                        // their amounts are added together.
                        iSpezRefillVol = (m_InjectorB.Volume.IntValue * iWellCnt / iInjectB) + 2;
                        iUsedVol += iSpezRefillVol * iRefillVol;
                    }
                }

                // The total of both injectors is compared with the free capacity, which is the
                // maximum minus the current waste. For example, a maximum of 5000 and a current
                // volume of 4500 leave 500, so 700 raises the empty-waste-tube error.
                if (iUsedVol > (iMaxWasteTubeCap))
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = ResourceStringLocalize.ErrorTextEmptyWasteTube;
                    finalCheckErrors.Add(finalCheckError);
                }
            }

            return;
        }

        /// <summary>
        /// Queries channel "1" for injector A and channel "2" for injector B, and accepts exactly
        /// the reply "YES". Both used injectors are always queried, so one call can add two errors.
        /// It returns false if either reply differs.
        /// </summary>
        protected bool checkPrimed(IConnectReader objServer, List<FinalCheckError> finalCheckErrors)
        {
            String sRetString = "";
            FinalCheckError finalCheckError;
            bool bResult = true;

            //Statusbits:
            if ((m_InjectorA != null) && (m_InjectorA.Used))
            {
                // The reply must equal "YES" exactly, with the same case and no extra characters,
                // or injector A counts as not primed.
                sRetString = objServer.ChannelPrimed("1");
                if (!(sRetString.Equals("YES")))
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = Resources.ERR_InjectorNotPrimedA;
                    finalCheckErrors.Add(finalCheckError);
                    bResult = false;
                }
            }
            if ((m_InjectorB != null) && (m_InjectorB.Used))
            {
                finalCheckError = new FinalCheckError();
                sRetString = objServer.ChannelPrimed("2");
                if (!(sRetString.Equals("YES")))
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = Resources.ERR_InjectorNotPrimedB;
                    finalCheckErrors.Add(finalCheckError);
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Returns true only when the plate sensor reports "TAKEN", either at once or after the
        /// user lets the plate be moved out and in again. "FREE" leads to a dialog that offers to
        /// eject the plate. Any other reply is treated as a sensor state and offers one move out
        /// and in. Every false return adds an error.
        /// </summary>
        protected bool checkPlate(IConnectReader objServer, List<FinalCheckError> finalCheckErrors)
        {
            string sRetString = "";
            FinalCheckError finalCheckError;
            bool bResult = false;


            sRetString = objServer.CheckPlate();

            // bResult means "no plate" here: it is true only for the reply "FREE".
            bResult = sRetString.Equals("FREE");

            // An immediate "TAKEN" skips all dialogs and reaches the final test, where bResult is
            // false, so the method returns true.
            if (!sRetString.Equals("TAKEN"))
            {
                string strMessageBoxText           = "";
                string strMessageBoxCaption        = "";

                if (bResult)
                {
                    // Message box text
                    strMessageBoxText = string.Format(ResourceStringLocalize.MsgBoxTextNoPlateInsertedQuestion);

                    // Message box caption
                    strMessageBoxCaption = string.Format(ResourceStringLocalize.MsgBoxTextNoPlateInsertedQuestionCaption);

                    // Create settings for confirmation dialog
                    DialogResult result = MessageBox.Show(strMessageBoxText, strMessageBoxCaption, MessageBoxButtons.YesNo);

                    // Yes ejects the plate and asks whether one has now been inserted. A second
                    // Yes pulls the plate in and reads the sensor again. No at either question
                    // ends the check with the could-not-start error.
                    if (result == DialogResult.Yes)
                    {
                        // start plate Out
                        objServer.MovePlateOut();

                        // Create message box settings
                        strMessageBoxText = string.Format(ResourceStringLocalize.MsgBoxTextIsPlateInsertedQuestion);
                        strMessageBoxCaption = string.Format(ResourceStringLocalize.MsgBoxTextIsPlateInsertedQuestionCaption);

                        // Display message box
                        result = MessageBox.Show(strMessageBoxText, strMessageBoxCaption, MessageBoxButtons.YesNo);

                        // Process message box results
                        if (result == DialogResult.Yes) 
                        {
                            // move plate in
                            objServer.MovePlateIn();

                            // check once again after the plate is inserted
                            sRetString = objServer.CheckPlate();
                        }
                        else if (result == DialogResult.No)
                        {
                            string strMsgBoxErrorText = string.Format(ResourceStringLocalize.ErrorTextCouldNotStartScriptNoPlateInserted);

                            finalCheckError = new FinalCheckError();
                            finalCheckError.StripeIndex = StripeIndex;
                            finalCheckError.ErrorText = string.Format(strMsgBoxErrorText);
                            finalCheckErrors.Add(finalCheckError);

                            return false;
                        }

                    }
                    else if (result == DialogResult.No)
                    {
                        string strMsgBoxErrorText = string.Format(ResourceStringLocalize.ErrorTextCouldNotStartScriptNoPlateInserted);

                        finalCheckError = new FinalCheckError();
                        finalCheckError.StripeIndex = StripeIndex;
                        finalCheckError.ErrorText = string.Format(strMsgBoxErrorText);
                        finalCheckErrors.Add(finalCheckError);

                        return false;
                    }
                }
                else
                {
                    // Message box text
                    strMessageBoxText = string.Format(ResourceStringLocalize.MsgBoxTextMovePlateOutIn);

                    // Message box caption
                    strMessageBoxCaption = string.Format(ResourceStringLocalize.MsgBoxCaptionSensorNotReady);

                    {
                        // For any reply other than "FREE" or "TAKEN", the user is offered one move
                        // out and in. Declining keeps the original reply, which then becomes the
                        // error text below.
                        if (MessageBox.Show(strMessageBoxText, strMessageBoxCaption, MessageBoxButtons.YesNo)== DialogResult.Yes)
                        {
                            objServer.MovePlateOut();
                            objServer.MovePlateIn();
                            sRetString = objServer.CheckPlate();
                        }
                    }
                }
                
                // Decides on the latest sensor reply. "TAKEN" passes, "FREE" falls through to the
                // no-plate error, and any other text is reported as it was received.
                bResult = sRetString.Equals("FREE");

                if (!sRetString.Equals("TAKEN") && !bResult)
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = string.Format("{0}", sRetString);
                    finalCheckErrors.Add(finalCheckError);

                    return false;
                }
            }

            if (bResult)
            {
                finalCheckError = new FinalCheckError();
                finalCheckError.StripeIndex = StripeIndex;
                // The reply is passed as format argument {0} of the no-plate message.
                finalCheckError.ErrorText = string.Format(ResourceStringLocalize.MsgBoxTextNoPlateInserted, sRetString);
                finalCheckErrors.Add(finalCheckError);
                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes when the carrier reports "OPERATINGPOS". Any other reply, "PRIMEPOS" included,
        /// leads to one more query, and an error with that reply is added only if the second reply
        /// is also not "OPERATINGPOS". For example, "PRIMEPOS" followed by "OPERATINGPOS" adds no
        /// error.
        /// </summary>
        protected void checkInjectorCarrier(IConnectReader objServer, List<FinalCheckError> finalCheckErrors)
        {
            String retString = "";
            FinalCheckError finalCheckError;

            retString = objServer.CheckInjectorCarrier();

            bool bCheckPrime = retString.Equals("PRIMEPOS");

                     
            if (!retString.Equals("OPERATINGPOS") || bCheckPrime)
            {
                retString = objServer.CheckInjectorCarrier();

                bCheckPrime = retString.Equals("PRIMEPOS");

                if (!retString.Equals("OPERATINGPOS") || bCheckPrime)
                {

                    
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextInjectorNotInserted, retString);
                    finalCheckErrors.Add(finalCheckError);
                }
            }
        }


        /// <summary>
        /// Sums per well the volume that injection steps after the parent plate will add, and sets
        /// an error on this stripe if any well would exceed the plate's WorkingVolume. Fill-plate
        /// steps ("idInjectionFillPlate") are walked first, then ordinary injections
        /// ("idInjection"). Each step adds its used injector volumes, multiplied by the cycle count
        /// when it sits in a kinetic loop with more than one cycle, no duration mode and no kinetic
        /// condition.
        /// </summary>
        protected void checkVolume()
        {
            int iInjPosVol = 0;
            int iInjNegVol = 0;

            int iNegWasteTube = 0;
            // Both arrays start at 1x1. getNecessaryValuesFromFile replaces arActWaste with a
            // zeroed grid sized from the plate file when that file holds a plate definition.
            Array arWasteTube = Array.CreateInstance(typeof(int), 1, 1);
            Array arActWaste = Array.CreateInstance(typeof(int), 1, 1);
            RangeData objPlateRange;
            int iGridX = 0;
            int iGridY = 0;
            string sPlateRange = "";
            PlateData objPlate = (PlateData)List.FindParentStripe(this, "idPlate");
            if (objPlate != null)
            {
                // When the plate file is missing or has no definition, sPlateRange stays empty and
                // the grid sizes stay 0.
                getNecessaryValuesFromFile(objPlate, ref sPlateRange, ref arActWaste, ref iGridX, ref iGridY);
                arWasteTube = System.Array.CreateInstance(typeof(int), iGridY, iGridX);
                InjectionFillPlateData objInject = (InjectionFillPlateData)List.FindNextStripe(objPlate, "idInjectionFillPlate");
                while (objInject != null)
                {
                    // Reset for each step, because the volume added to a well comes from this step
                    // alone.
                    iInjPosVol = 0;
                    if (objInject.InjectorA != null && objInject.InjectorA.Used)
                    {
                        iInjPosVol += objInject.InjectorA.Volume.IntValue;
                    }
                    if (objInject.InjectorB != null && objInject.InjectorB.Used)
                    {
                        iInjPosVol += objInject.InjectorB.Volume.IntValue;
                    }
                    KineticCycleData objKinetC = (KineticCycleData)List.FindParentStripe(objInject, "idKineticCycle");
                    if (objKinetC != null && objKinetC.Cycles > 1 && !objKinetC.UseDuration)
                    {
                        KineticConditionData objCond = (KineticConditionData)List.FindParentStripe(objInject, "idKineticCondition");
                        if (objCond == null)
                        {
                            // For example, A at 20 and B at 30 inside a 5-cycle loop give (20 +
                            // 30) * 5 = 250 per selected well.
                            iInjPosVol *= objKinetC.Cycles.IntValue;
                        }
                    }

                    // A plate range parent limits the affected wells. Without one, the whole plate
                    // described by the plate file is used.
                    objPlateRange = (RangeData)objPlate.List.FindParentStripe(objInject, "idPlateRange");
                    if (objPlateRange != null)
                    {
                        sPlateRange = objPlateRange.SelectedPlateRanges;
                    }
                    else
                    {
                        getNecessaryValuesFromFile(objPlate, ref sPlateRange, ref arWasteTube, ref iGridX, ref iGridY);
                    }
                    if (!string.IsNullOrEmpty(sPlateRange))
                    {
                        RectangularGridIterator objRectGridIt = new RectangularGridIterator(iGridX, iGridY, 1, 1, iGridX, iGridY);
                        string[] sWells = sPlateRange.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string sWell in sWells)
                        {
                            if (!string.IsNullOrEmpty(sWell))
                            {
                                string[] sRange = sWell.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                int iFirstRow = -1, iFirstCol = -1, iLastRow = -1, iLastCol = -1;
                                // Each block has the form "first:last" with two well names.
                                // getWellPositions leaves all four positions at -1 when the pair
                                // is incomplete.
                                getWellPositions(sRange, ref iFirstRow, ref iFirstCol, ref iLastRow, ref iLastCol);

                                GridPathItem gpItem = objRectGridIt.First(IterationStart.UpperLeft, IterationDirection.ColumnWise, IterationStepping.ByColumn, IterationOptimization.ChessBoard,
                                                    iFirstRow, iFirstCol, iLastRow, iLastCol);
                                while (gpItem != null)
                                {
                                    // First pass: every well in the block gets this step's volume
                                    // in arWasteTube.
                                    arWasteTube.SetValue(iInjPosVol, gpItem.From.GridX, gpItem.From.GridY);
                                    gpItem = objRectGridIt.Next();
                                }
                                // The second pass starts over with a new iterator on the same
                                // rectangle.
                                objRectGridIt = new RectangularGridIterator(iGridX, iGridY, 1, 1, iGridX, iGridY);
                                gpItem = objRectGridIt.First(IterationStart.UpperLeft, IterationDirection.ColumnWise, IterationStepping.ByColumn, IterationOptimization.ChessBoard,
                                                    iFirstRow, iFirstCol, iLastRow, iLastCol);
                                while (gpItem != null)
                                {
                                    // Second pass: the running total of each well grows by the
                                    // volume just written, so every step adds to the wells it
                                    // covers.
                                    int iSetValue = (int)arActWaste.GetValue(gpItem.From.GridX, gpItem.From.GridY); iSetValue += (int)arWasteTube.GetValue(gpItem.From.GridX, gpItem.From.GridY);
                                    arActWaste.SetValue(iSetValue, gpItem.From.GridX, gpItem.From.GridY);
                                    gpItem = objRectGridIt.Next();
                                }
                            }
                        }
                    }

                    objInject = (InjectionFillPlateData)List.FindNextStripe(objInject, "idInjectionFillPlate");
                }
                #region check given volume
                // Ordinary injections are counted only when the first loop, or the initial file
                // read, left a non-empty selection.
                if (!string.IsNullOrEmpty(sPlateRange))
				{
					InjectionData objInjectData = (InjectionData)List.FindNextStripe(objPlate, "idInjection");
					while (objInjectData != null)
					{
						iInjNegVol = 0;
						if (objInjectData.InjectorA != null && objInjectData.InjectorA.Used)
						{
							iInjNegVol += objInjectData.InjectorA.Volume.IntValue;
						}
						if (objInjectData.InjectorB != null && objInjectData.InjectorB.Used)
						{
							iInjNegVol += objInjectData.InjectorB.Volume.IntValue;
						}
						KineticCycleData objKinetC = (KineticCycleData)List.FindParentStripe(objInjectData, "idKineticCycle");
						if (objKinetC != null && objKinetC.Cycles > 1 && !objKinetC.UseDuration)
						{
							KineticConditionData objCond = (KineticConditionData)List.FindParentStripe(objInjectData, "idKineticCondition");
							if (objCond == null)
							{
								iInjNegVol *= objKinetC.Cycles.IntValue;
							}
						}
						// The total for this step, built the same way as for fill-plate steps. It
						// is also added to the per-well totals.
						iNegWasteTube = iInjNegVol;
						objPlateRange = (RangeData)objPlate.List.FindParentStripe(objInjectData, "idPlateRange");
						if (objPlateRange != null)
						{
							sPlateRange = objPlateRange.SelectedPlateRanges;
						}
						else
						{
							getNecessaryValuesFromFile(objPlate, ref sPlateRange, ref arWasteTube, ref iGridX, ref iGridY);
						}
						RectangularGridIterator objRectGridIt = new RectangularGridIterator(iGridX, iGridY, 1, 1, iGridX, iGridY);
                        
                        // An empty selection ends the whole method without any report, so the
                        // steps that remain and the working volume comparison are not checked.
                        if (string.IsNullOrEmpty(sPlateRange))
						{
							return;
						}
                    string[] sWells = sPlateRange.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
						int iFirstRow = -1, iFirstCol = -1, iLastRow = -1, iLastCol = -1;
						foreach (string sWell in sWells)
						{
							if (!string.IsNullOrEmpty(sWell))
							{
								string[] sRange = sWell.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
								getWellPositions(sRange, ref iFirstRow, ref iFirstCol, ref iLastRow, ref iLastCol);

								GridPathItem objGridPathItem = objRectGridIt.First(IterationStart.UpperLeft, IterationDirection.ColumnWise, IterationStepping.ByColumn, IterationOptimization.ChessBoard,
													iFirstRow, iFirstCol, iLastRow, iLastCol);

								while (objGridPathItem != null)
								{
									arWasteTube.SetValue(iNegWasteTube, objGridPathItem.From.GridX, objGridPathItem.From.GridY);
									objGridPathItem = objRectGridIt.Next();
								}

								objRectGridIt = new RectangularGridIterator(iGridX, iGridY, 1, 1, iGridX, iGridY);
								GridPathItem gpItemAct = objRectGridIt.First(IterationStart.UpperLeft, IterationDirection.ColumnWise, IterationStepping.ByColumn, IterationOptimization.ChessBoard,
													iFirstRow, iFirstCol, iLastRow, iLastCol);

								while (gpItemAct != null)
								{
									int iSetValue = (int)arActWaste.GetValue(gpItemAct.From.GridX, gpItemAct.From.GridY); iSetValue += (int)arWasteTube.GetValue(gpItemAct.From.GridX, gpItemAct.From.GridY);
									arActWaste.SetValue(iSetValue, gpItemAct.From.GridX, gpItemAct.From.GridY);
									gpItemAct = objRectGridIt.Next();
								}
							}
						}

						objInjectData = (InjectionData)List.FindNextStripe(objInjectData, "idInjection");
					}
				}

                // Stops at the first well over the limit, so each call sets at most one such
                // error.
                for (int x = 0; x < (arActWaste.GetLength(0)); x++)
                {
                    for (int y = 0; y < (arActWaste.GetLength(1)); y++)
                    {
                        // For example, a WorkingVolume of 300 and a well total of 350 set the
                        // error, with 300 and 350 in the message.
                        if (objPlate.WorkingVolume < (int)arActWaste.GetValue(x, y))
                        {
                            SetStripeError(new StripeError(StripesState.Error,
                    string.Format(ResourceStringLocalize.ErrorTextInjectMaxWorkingVolume, objPlate.WorkingVolume, ((int)arActWaste.GetValue(x, y)))));
                            return;
                        }
                    }
                }
                #endregion check given volume
            }
        }

        /// <summary>
        /// Returns the volume of the chosen injector as an integer, or 0 when that injector is
        /// missing or unused, so callers can add the values for A and B without checks of their
        /// own.
        /// </summary>
        private int GetInjectVol(bool bInjectorA, InjectionData injectionData)
        {
            if (bInjectorA)
            {
                if ((injectionData.InjectorA != null) && (injectionData.InjectorA.Used))
                {
                    return injectionData.InjectorA.Volume.IntValue;
                }
            }
            else
            {
                if ((injectionData.InjectorB != null) && (injectionData.InjectorB.Used))
                {
                    return injectionData.InjectorB.Volume.IntValue;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds up the volumes that injections after the parent well stripe draw from each injector
        /// and warns when a total exceeds that injector's limit or, with refill volumes enabled,
        /// the configured refill volume. Steps in a kinetic loop count once per cycle unless a
        /// kinetic condition exists. A duration-based loop without a condition ends the check with
        /// a warning.
        /// </summary>
        protected void checkPistonVolume()
        {
            int iInjPosVol = 0;
            int iInjNegVol = 0;

            //RefillWasteVolume:
            int iVolumePosiPisA = 0;
            if (InjectorA != null)
            {
                // iVolumePosiPisA is the limit compared with A's total below, and iVolumeNegiPisA
                // the one compared with B's total. Both start at the maximum of the dispense
                // volume range.
                iVolumePosiPisA = InjectorA.VolumeRange.Max;
            }
            int iVolumeNegiPisA = 0;
            if (InjectorB != null)
            {
                iVolumeNegiPisA = InjectorB.VolumeRange.Max;
            }

            //A
            int iInjA = 0;
            //B
            int iInjB = 0;

            if (this.UseRefillVolume)
            {
                if (InjectorA != null)
                {
                    iInjA = InjectorA.RefillVolume.IntValue;
                    // With refill volumes enabled, the limit becomes the maximum of the refill
                    // volume range, and the configured refill volume (iInjA, iInjB) becomes a
                    // second bound.
                    iVolumePosiPisA = InjectorA.RefillVolumeRange.Max;
                }
                if (InjectorB != null)
                {
                    iInjB = InjectorB.RefillVolume.IntValue;
                    iVolumeNegiPisA = InjectorB.RefillVolumeRange.Max;
                }
            }
            WellData objWellData = (WellData)List.FindParentStripe(this, "idWell");
            if (objWellData != null)
            {
                InjectionData objInject = (InjectionData)List.FindNextStripe(objWellData, "idInjection");
                while (objInject != null)
                {
                    KineticCycleData objKinetC = (KineticCycleData)List.FindParentStripe(objInject, "idKineticCycle");
                    if (objKinetC != null && objKinetC.Cycles > 1)
                    {
                        KineticConditionData objCond = (KineticConditionData)List.FindParentStripe(objInject, "idKineticCondition");
                        // With a kinetic condition, each step is counted once regardless of the
                        // number of cycles.
                        if (objCond != null)
                        {
                            iInjPosVol += GetInjectVol(true, objInject);
                            iInjNegVol += GetInjectVol(false, objInject);
                        }
                        else
                        {
                            if (objKinetC.UseDuration == true)
                            {
                                PlateData objPlate = (PlateData)List.FindParentStripe(this, "idPlate");
                                if (objPlate != null)
                                {
                                    SetStripeError(new StripeError(StripesState.Warning, string.Format(Resources.WNG_InjectionWithKineticDurationWoCondition, objPlate.WorkingVolume)));
                                }

                                // Returns before any total is compared, so in this case no exceed
                                // warnings are set.
                                return;
                            }
                            // For example, a step of 400 on A in a 2-cycle loop adds 800 to A's
                            // total.
                            iInjPosVol += GetInjectVol(true, objInject) * objKinetC.Cycles.IntValue;
                            iInjNegVol += GetInjectVol(false, objInject) * objKinetC.Cycles.IntValue;

                        }
                    }
                    else
                    {
                        iInjPosVol += GetInjectVol(true, objInject);
                        iInjNegVol += GetInjectVol(false, objInject);
                    }
                    objInject = (InjectionData)List.FindNextStripe(objInject, "idInjection");
                }
                #region one range only, regardless of kinetic!
                String sErrorTextA = null;
                // The limit is tested first, and the refill volume bound only applies when the
                // limit is kept. For example, a total of 1100 against a limit of 1000 gives the
                // exceeds-max warning. A total of 600 under the limit but above a refill volume of
                // 500 gives the refill warning.
                if (iInjPosVol > iVolumePosiPisA)
                {
                    sErrorTextA = string.Format(Resources.WNG_InjectionExceedsMaxPossibleVol,
                                              iInjPosVol, Resources.Unit_ul,
                                              "A",
                                              iVolumePosiPisA, Resources.Unit_ul);
                }
                else if (UseRefillVolume && (iInjPosVol > iInjA))
                {
                    sErrorTextA = string.Format(Resources.WNG_InjectionExceedsMaxRefillVol,
                                       iInjPosVol, Resources.Unit_ul,
                                       "A",
                                       iInjA, Resources.Unit_ul);
                }

                // Called even when sErrorTextA is still null, that is, when A stays within both
                // bounds.
                SetStripeError(new StripeError(StripesState.Warning, sErrorTextA));

                String sErrorTextB = null;
                if (iInjNegVol > iVolumeNegiPisA)
                {
                    sErrorTextB = string.Format(Resources.WNG_InjectionExceedsMaxPossibleVol,
                                              iInjNegVol, Resources.Unit_ul,
                                              "B",
                                              iVolumeNegiPisA, Resources.Unit_ul);
                }
                else if (UseRefillVolume && (iInjNegVol > iInjB))
                {
                    sErrorTextB = string.Format(Resources.WNG_InjectionExceedsMaxRefillVol,
                                       iInjNegVol, Resources.Unit_ul,
                                       "B",
                                       iInjB, Resources.Unit_ul);
                }
                // Called in the same way for B, also when sErrorTextB is null.
                SetStripeError(new StripeError(StripesState.Warning, sErrorTextB));
                #endregion
            }
        }
        /// <summary>
        /// Checks the volume, speed and refill speed of each used injector against their ranges,
        /// with both bounds inclusive. With refill volumes in Standard mode it also checks the
        /// refill volume range and that the refill volume is at least the dispense volume. Each
        /// failing check sets its own error, so one call can set several, and it returns false if
        /// any check failed.
        /// </summary>
        protected bool checkRanges()
        {
            bool bWasValid = true;
            bool bIsInRange = true;

            if ((m_InjectorA != null) && (m_InjectorA.Used))
            {
                // Volume
                bIsInRange = (m_InjectorA.Volume >= m_InjectorA.VolumeRange.Min);
                // Both bounds are inclusive. For a range of 10 to 200, a volume of 200 passes and
                // 201 fails.
                bIsInRange = bIsInRange && (m_InjectorA.Volume <= m_InjectorA.VolumeRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorVolumeOutOfRange, "A", m_InjectorA.Volume)));
                    bWasValid = false;
                }

                // Speed
                bIsInRange = (m_InjectorA.Speed >= m_InjectorA.SpeedRange.Min);
                bIsInRange = bIsInRange && (m_InjectorA.Speed <= m_InjectorA.SpeedRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorSpeedOutOfRange, "A", m_InjectorA.Speed)));
                    bWasValid = false;
                }

                // RefillSpeed
                bIsInRange = (m_InjectorA.RefillSpeed >= m_InjectorA.RefillSpeedRange.Min);
                bIsInRange = bIsInRange && (m_InjectorA.RefillSpeed <= m_InjectorA.RefillSpeedRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorRefillSpeedOutOfRange, "A", m_InjectorA.RefillSpeed)));
                    bWasValid = false;
                }

                if (UseRefillVolume)
                {
                    if (m_InjectorA.Mode == InjectionMode.Standard)
                    {
                        // RefillVolume
                        bIsInRange = (m_InjectorA.RefillVolume >= m_InjectorA.RefillVolumeRange.Min);
                        bIsInRange = bIsInRange && (m_InjectorA.RefillVolume <= m_InjectorA.RefillVolumeRange.Max);
                        if (!bIsInRange)
                        {
                            SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorRefillVolumeOutOfRange, "A", m_InjectorA.RefillVolume)));
                            bWasValid = false;
                        }

                        // RefillVolume vs. Volume
                        if (m_InjectorA.RefillVolume < m_InjectorA.Volume)
                        {
                            SetStripeError(new StripeError(StripesState.Error, string.Format(Resources.ERR_RefillVolumeOverInjectVolume, Resources.InjectorA, m_InjectorA.RefillVolume, m_InjectorA.Volume, Resources.Unit_ul)));
                            bWasValid = false;
                        }
                    }
                }
            }

            if ((m_InjectorB != null) && (m_InjectorB.Used))
            {
                // the same for InjectorB
                // Volume
                bIsInRange = (m_InjectorB.Volume >= m_InjectorB.VolumeRange.Min);
                bIsInRange = bIsInRange && (m_InjectorB.Volume <= m_InjectorB.VolumeRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorVolumeOutOfRange, "B", m_InjectorB.Volume)));
                    bWasValid = false;
                }

                // Speed
                bIsInRange = (m_InjectorB.Speed >= m_InjectorB.SpeedRange.Min);
                bIsInRange = bIsInRange && (m_InjectorB.Speed <= m_InjectorB.SpeedRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorSpeedOutOfRange, "B", m_InjectorB.Speed)));
                    bWasValid = false;
                }

                // RefillSpeed
                bIsInRange = (m_InjectorB.RefillSpeed >= m_InjectorB.RefillSpeedRange.Min);
                bIsInRange = bIsInRange && (m_InjectorB.RefillSpeed <= m_InjectorB.RefillSpeedRange.Max);
                if (!bIsInRange)
                {
                    SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorRefillSpeedOutOfRange, "B", m_InjectorB.RefillSpeed)));
                    bWasValid = false;
                }

                if (UseRefillVolume)
                {
                    if (m_InjectorB.Mode == InjectionMode.Standard)
                    {
                        // RefillVolume
                        bIsInRange = (m_InjectorB.RefillVolume >= m_InjectorB.RefillVolumeRange.Min);
                        // The same inclusive test as for A, applied to B's refill volume range.
                        bIsInRange = bIsInRange && (m_InjectorB.RefillVolume <= m_InjectorB.RefillVolumeRange.Max);
                        if (!bIsInRange)
                        {
                            SetStripeError(new StripeError(StripesState.Error, string.Format(ResourceStringLocalize.ErrorTextInjectorRefillVolumeOutOfRange, "B", m_InjectorB.RefillVolume)));
                            bWasValid = false;
                        }

                        // RefillVolume vs. Volume  
                        if (m_InjectorB.RefillVolume < m_InjectorB.Volume)
						{
							SetStripeError(new StripeError(StripesState.Error, string.Format(Resources.ERR_RefillVolumeOverInjectVolume, Resources.InjectorB, m_InjectorB.RefillVolume, m_InjectorB.Volume, Resources.Unit_ul)));
                            bWasValid = false;
						}
                    }
                }
            }

            return bWasValid;
        }
        
        protected bool checkSelection()
        {
            // True as soon as either injector exists and is in use.
            bool bOK = false;

            if ((m_InjectorA != null) && (m_InjectorA.Used))
            {
                bOK = true;
            }
            if ((m_InjectorB != null) && (m_InjectorB.Used))
            {
                bOK = true;
            }

            if (!bOK)
            {
                SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextInjectSelectAtLeastOneInjector));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check the size of the associated plate, if this stripe
        /// has a plate as a parent.
        /// </summary>
        /// <param name="oPlate">the associated plate</param>
        protected void checkWellDiameter(PlateData oPlate)
        {
            int iDiameter;

            Rectangle rWellSize = oPlate.WellSize;

            // The smaller of width and height is used as the diameter. For example, a well size of
            // 7 by 9 gives 7, which fails against a minimum of 8.
            iDiameter = Math.Min(rWellSize.Width, oPlate.WellSize.Height);

            // The order of the tests matters. A bad plate well size is reported first, then an
            // unreadable minimum from InitStripeDefs, and only then the size comparison. Each of
            // them ends the check.
            if (iDiameter < 1)
            {
                SetStripeError(new StripeError(
                    StripesState.Error,
                    string.Format(ResourceStringLocalize.ErrorTextWellSizeNotDefinedCorrect,
                                    oPlate.WellSize.Width,
                                    oPlate.WellSize.Height)));
                return;
            }

            if (m_iMinimalWellDiameter < 1)
            {
                SetStripeError(new StripeError(
                    StripesState.Error,
                    string.Format(ResourceStringLocalize.ErrorTextWellSizeCouldNotBeRead,
                                    oPlate.WellSize.Width,
                                    oPlate.WellSize.Height)));
                return;
            }

            if (iDiameter < m_iMinimalWellDiameter)
            {
                SetStripeError(new StripeError(
                    StripesState.Error,
                    string.Format(ResourceStringLocalize.ErrorTextSelectAnotherPlateWellSizeToSmall,
                                    iDiameter,
                                    m_iMinimalWellDiameter)));
                return;
            }
        }

        /// <summary>
        /// Check if the plate has a cover
        /// </summary>
        /// <param name="oPlate">the associated plate</param>
        protected void checkCover(PlateData oPlate)
        {
            // Without a plate there is nothing to check, so no error is set.
            if (oPlate == null) return;

            if (oPlate.WithCover)
            {
                SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextPlateMustNotHaveACover));
                return;
            }
        }

        /// <summary>
        /// Update the plate dependent values and the stripe
        /// </summary>
        protected void UpdatePlateDependetValues()
        {
            if (List != null)
            {
                // Looks up the stripe with key "idPlate" at index 1 in the list and records only
                // whether it exists.
                PlateData objPlate = (PlateData)base.List.GetStripe("idPlate", 1);

                if (objPlate != null)
                {
                    m_bPlateFound = true;
                }
                else
                {
                    m_bPlateFound = false;
                }

                // stripe handling
                UpdateStripe();
            }
            return;
        }

        /// <summary>
        /// To be called before a controls value is changed (used to create undo data).
        /// </summary>
        virtual public void BeforeChangeValue()
        {
            // Controls call this before an edit and ChangedValue after it, which gives the same
            // undo-then-notify pairing as the property setters.
            UndoHandler();
        }

        /// <summary>
        /// To be called after a controls value has changed (used to trigger StripeChanged).
        /// </summary>
        virtual public void ChangedValue()
        {
            StripeChanged();
        }

        #region private wellsSelectedCount
        /// <summary>
        /// Get the number of wells selected. This includes checking the plate
        /// linked to the injection stripe and a linked plate range stripe. If
        /// there is no linked plate range, then the number of full wells is returned.
        /// </summary>
        /// <returns>
        /// The number of selected wells.
        /// </returns>
        private int getSelectedWells(List<FinalCheckError> finalCheckErrors)
        {
            FinalCheckError finalCheckError;
            int iReturn = 0;
            Array arWasteTube = Array.CreateInstance(typeof(int), 1, 1);
            int iGridX = 0, iGridY = 0;
            // Uses the first selection block of the nearest parent plate range. Without one, the
            // whole plate from the plate file is taken below.
            string sPlateRange = DeterminePlateRange();

            // Without a Stripe control the count stays 0, which checkWasteTube treats as no wells
            // selected.
            if (Stripe != null)
            {
                if (string.IsNullOrEmpty(sPlateRange))
                {
                    PlateData objPlate = (PlateData)List.FindParentStripe(this, "idPlate");

                    if (objPlate == null)
                    {
                        finalCheckError = new FinalCheckError();
                        finalCheckError.StripeIndex = StripeIndex;
                        finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextCouldNotFindAssociatedPlateRange);
                        finalCheckErrors.Add(finalCheckError);

                        // -1 tells the caller that an error has already been added for this case.
                        return -1;
                    }

                    getNecessaryValuesFromFile(objPlate, ref sPlateRange, ref arWasteTube, ref iGridX, ref iGridY);
                }
                // Exactly one "first:last" block is accepted. A whole-plate selection from the
                // file ends in "|", which the split drops, so that case still counts as one block.
                string[] sWells = sPlateRange.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (sWells.Length != 1)
                {
                    finalCheckError = new FinalCheckError();
                    finalCheckError.StripeIndex = StripeIndex;
                    finalCheckError.ErrorText = string.Format(ResourceStringLocalize.ErrorTextSingleSelctionSupportedOnly);
                    finalCheckErrors.Add(finalCheckError);

                    return -1;
                }

                string[] sRange = sWells[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                int iXFirst = 0, iYFirst = 0;
                int iXLast = 0, iYLast = 0;
                // Both names are turned into numeric positions. The loops then count the wells of
                // the rectangle inclusively. For example, positions (1,1) and (8,12) give 8 * 12 =
                // 96, and a last position before the first gives 0.
                GridPositionName.AlphaNumericStringToNumerics(sRange[0], GridBasedTo.NaturalIndex,
                                                              ref iXFirst, ref iYFirst);
                GridPositionName.AlphaNumericStringToNumerics(sRange[1], GridBasedTo.NaturalIndex,
                                                              ref iXLast, ref iYLast);
                for (int iX = iXFirst; iX <= iXLast; iX++)
                {
                    for (int iY = iYFirst; iY <= iYLast; iY++)
                    {
                        iReturn++;
                    }
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Changes the four positions only when both well names are present. Otherwise they keep
        /// the values the caller passed in.
        /// </summary>
        private void getWellPositions(string[] sRange, ref int iFirstRow, ref int iFirstCol, ref int iLastRow, ref int iLastCol)
        {
            if (sRange.Length == 2)
            {
                GridPositionName.AlphaNumericStringToNumerics(sRange[0], GridBasedTo.NaturalIndex,
                                                              ref iFirstRow, ref iFirstCol);
                GridPositionName.AlphaNumericStringToNumerics(sRange[1], GridBasedTo.NaturalIndex,
                                                              ref iLastRow, ref iLastCol);
            }
        }

        /// <summary>
        /// Walks up the parents from this stripe to the nearest "idPlateRange" stripe and returns
        /// the first "|"-separated block of its selection. When no such parent exists, it returns
        /// an empty string.
        /// </summary>
        private String DeterminePlateRange()
        {
            string sPlateRange = "";
            StripeData objPlateRange = List.FindParentStripe(this);
            while (objPlateRange != null)
            {
                if (objPlateRange.StripeKey == "idPlateRange")
                {
                    string sSelected = ((RangeData)objPlateRange).SelectedPlateRanges;
                    string[] sSelect = sSelected.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    sPlateRange = sSelect[0];
                    break;
                }
                objPlateRange = List.FindParentStripe(objPlateRange);
            }
            return sPlateRange;
        }

        public static string PosToNumber(int nValue)
        {
            // Formats with the current culture.
            return nValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Always resets sSelection to empty. If the plate file exists and holds a
        /// GarlarioPlateDefinition, it sets the row and column counts. Only when both counts are
        /// positive does it return a selection from the first to the last well and a new int array
        /// with every element 0. In all other cases ArWells is left as it was.
        /// </summary>
        private void getNecessaryValuesFromFile(PlateData oPlate, ref string sSelection, ref Array ArWells, ref int iRows, ref int iColumns)
        {
#pragma warning disable 219
            FileHandling objFileHandling = new FileHandling();
#pragma warning restore 219
            sSelection = "";
            // An empty or null file name returns right after the reset, so callers see an empty
            // selection.
            if (string.IsNullOrEmpty(oPlate.PlateFileName))
            {
                return;
            }
            if (File.Exists(oPlate.PlateFileName))
            {
                GarlarioFile objFile = FileHandling.Load(oPlate.PlateFileName);
                GarlarioPlateDefinition objPlateDef = objFile.DocumentContent as GarlarioPlateDefinition;
                if (objPlateDef != null)
                {
                    DefinitionRectanglePlateBaseDimensions rectPlateBaseDim = objPlateDef.RectangleBaseDimensions;
                    iColumns = rectPlateBaseDim.NROfColumns;
                    iRows = rectPlateBaseDim.NROfRows;
                    if (iRows > 0 && iColumns > 0)
                    {
                        // For example, 8 rows and 12 columns give PosToWell(1, 1), a colon,
                        // PosToWell(8, 12) and a trailing "|". Later splits with
                        // RemoveEmptyEntries drop that trailing "|".
                        sSelection = string.Format("{0}:{1}|", RangeData.PosToWell(1, 1),
                                RangeData.PosToWell(rectPlateBaseDim.NROfRows, rectPlateBaseDim.NROfColumns));
                        ArWells = Array.CreateInstance(typeof(int), iColumns, iRows);
                    }

                }
            }
        }

        

        #endregion private wellsSelectedCount

        #endregion Overrides
    }
}
