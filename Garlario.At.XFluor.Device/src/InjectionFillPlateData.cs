/*
 * Describes the fill-plate dispense step of a protocol and moves its settings for injectors A and
 * B between the editor and the saved file. The default constructor sets the step's display
 * identity, and the editor calls the validation overrides to check the step's placement under a
 * plate and its settings. GetFileData turns each used injector into an Injection entry inside one
 * InjectionCollection. SetFileData reads such a collection back, but only fills in an injector
 * that the device definition reports as available. Injectors it cannot fill are listed by letter
 * in m_sNotAvailableInjectors.
 */
namespace Garlario.At.XFluor.Device
{
    using System;
    using System.Runtime.Serialization;
    using Garlario.At.Common;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;
    using Garlario.At.XFluor.Core;
    using Garlario.At.XFluor.Device.Properties;

    /// <summary>
    /// Saved data comes from the base class's GarlarioGetObjectData and GarlarioSetObjectData,
    /// because the overrides below add no fields of their own.
    /// </summary>
    [Serializable]
    public class InjectionFillPlateData : InjectionBaseData
    {
        #region Fields (2) 

        /// <summary>
        /// Defines stripe key to identify the stripe
        /// </summary>
        public new const string DefStripeKey = "idInjectionFillPlate";

        /// <summary>
        /// Defines group key to allow certain stripe interactions
        /// </summary>
        public new const string DefGroupKey = "grpActions";
        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionFillPlateData"/> class.
        /// </summary>
        public InjectionFillPlateData()
        {
            // Title, key, group and image give the step its identity in the editor, and the
            // constants above supply the key and group. The step is an action that takes no child
            // steps.
            StripeTitle = Resources.StripNameDispense;
            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;
            StripeImage = Resources.iconStripeFillPlateRange.ToBitmap();
            IsActionStripe = true;
            ChildStripes = false;
            // Neither injector exists yet; SetFileData or other code must create them before
            // GetFileData writes any Injection entry.
            m_InjectorA = null;
            m_InjectorB = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InjectionFillPlateData"/> class.
        /// </summary>
        /// <param name="objInfo">The object info.</param>
        /// <param name="objContext">The object context.</param>
        public InjectionFillPlateData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Restores state only through GarlarioSetObjectData and does not chain to the
            // parameterless constructor, so the title, image and flags set there are not applied
            // by this constructor.
            this.GarlarioSetObjectData(objInfo, objContext);
        }
        #endregion Constructors 

        #region Methods (8) 

        // Public Methods (1) 

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="objInfo">The object info.</param>
        /// <param name="objContext">The object context.</param>
        public new void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
        {
            // Hides the base GetObjectData with new and sends the call to the
            // GarlarioGetObjectData override below, so saving follows the same path as the rest of
            // the hierarchy.
            GarlarioGetObjectData(objInfo, objContext);
        }

        // Protected Methods (7) 

        /// <summary>
        /// Gets the data to save into an XFL file.
        /// </summary>
        /// <param name="info"><see cref="SerializationInfo"/></param>
        /// <param name="context"><see cref="StreamingContext"/></param>
        protected override void GarlarioGetObjectData(
            SerializationInfo info,
            StreamingContext context
            )
        {
            // Adds no fields, so what is written is exactly what the base class writes.
            base.GarlarioGetObjectData(info, context);
        }

        /// <summary>
        /// Sets the data from an XFL file.
        /// </summary>
        /// <param name="info"><see cref="SerializationInfo"/></param>
        /// <param name="context"><see cref="StreamingContext"/></param>
        protected override void GarlarioSetObjectData(
            SerializationInfo info,
            StreamingContext context
            )
        {
            base.GarlarioSetObjectData(info, context);
        }
    
        /// <summary>
        /// Makes the new stripe.
        /// </summary>
        protected override StripesBar MakeNewStripe()
        {
            // Supplies the editor bar that displays this step's data.
            return new InjectionFillPlateStripe();
        }

        /// <summary>
        /// Validates the min max indent.
        /// </summary>
        protected override void ValidateMinMaxIndent()
        {
            // Finds the closest earlier stripe keyed "idPlate", whether or not it is this step's
            // parent.
            PlateData parentPlate = (PlateData)List.FindPrevStripe(
                    this, "idPlate");
            if (parentPlate != null)
            {
                // The step must sit at least one level deeper than its plate; for example, a plate
                // at indent 2 gives a minimum indent of 3. If no plate is found, MinIndent stays
                // as it was.
                MinIndent = parentPlate.Indent + 1;
            }
        }

        /// <summary>
        /// Validates the stripe.
        /// </summary>
        protected override void ValidateStripe()
        {
            // The plate is looked up as a parent here, and later checks use it for well diameter,
            // cover and the overflow message.
            PlateData parentPlate = (PlateData)List.FindParentStripe(
                this, "idPlate");

            if (parentPlate == null)
            {
                // Without a parent plate the later checks have nothing to read, so validation
                // stops after this error.
                SetStripeError(new StripeError(StripesState.Invalid,
                    ResourceStringLocalize.ErrorTextInjectionCouldNotBeUsedWitoutPlate));
                return;
            }

            // This error and the plate-position error below do not return, so the injector,
            // selection and range checks still run after them.
            if (List.FindParentStripe(this, "idWell") != null)
            {
                SetStripeError(new StripeError(StripesState.Invalid,
                    ResourceStringLocalize.ErrorTextDispenseActionNotAllowedWithinAWell));
            }

            if (!IsPlateIn)
            {
                SetStripeError(new StripeError(StripesState.Invalid,
                    ResourceStringLocalize.ErrorTextStripeNotPossibleWhilePlateIsMovedOut));
            }

            // check Injectors, if NOT AVAILABLE
            if (!checkAvailabilityOfInjectors(false))
            {
                // stop here, if the injector is incorrectly configured
                return;
            }

            // A failed selection or range check ends validation, so the well diameter, cover,
            // volume and duration checks run only on a step that has passed every earlier check.
            if (!checkSelection())
            {
                return;
            }

            if (!checkRanges())
            {
                return;
            }

            // check well diameter
            this.checkWellDiameter(parentPlate);

            // check cover
            this.checkCover(parentPlate);

            //check volume
            this.checkVolume();

            // check for Duration timeout     
            KineticCycleData kdp = (KineticCycleData)List.FindParentStripe(this,
                "idKineticCycle");
            // The duration warning applies only inside a kinetic cycle.
            if (kdp != null)
            {
            
                KineticConditionData kcp = (KineticConditionData)List.FindParentStripe(this,
                    "idKineticCondition");

                // A warning, not an error, is raised when the cycle runs by duration and no
                // kinetic condition stripe encloses this step. The message is formatted with the
                // plate's working volume.
                if (kdp.UseDuration && (kcp == null))
                {                   
                   SetStripeError(new StripeError(StripesState.Warning,
                        string.Format(ResourceStringLocalize.WRN_DispOVERFLOW, 
                        parentPlate.WorkingVolume)));
                }
            }
        }
        
        /// <summary>
        /// Gets the data which should be written into the xfluor file.
        /// </summary>        
        protected override ObjectDescriptor GetFileData()
        {
            // The collection draws its node ID first, so its ID comes before those of the
            // injection entries, which draw theirs in order A and then B.
            InjectionCollection coll = new InjectionCollection();
            coll.ID = this.GetNextNodeID(true);

            // An injector that was never created or is not marked Used writes no entry. If neither
            // is used, the collection is saved with no actions.
            if (m_InjectorA != null)
            {
                if (m_InjectorA.Used)
                {
                    Injection injNodeA = new Injection();
                    injNodeA.InjectionMode = (InjectionMode)m_InjectorA.Mode;
                    injNodeA.InjectionVolumes = m_InjectorA.Volume.ToString();
                    injNodeA.InjectionSpeeds = m_InjectorA.Speed.ToString();
                    injNodeA.InjectionRefillSpeeds = m_InjectorA.RefillSpeed.ToString();

                    // The refill volume is written only when refill volumes are in use, and its
                    // source depends on the mode.
                    if (UseRefillVolume)
                    {
                        if (m_InjectorA.Mode == InjectionMode.Discharge)
                        {
                            // In Discharge mode the injector's own refill volume is written.
                            injNodeA.InjectionRefillVolumes = m_InjectorA.RefillVolume.ToString();
                        }
                        else if (m_InjectorA.Mode == InjectionMode.Pipetting)
                        {
                            // In Pipetting mode the refill volume equals the dispensed volume; for
                            // example, a volume of 50 is also written as the refill volume 50. In
                            // any other mode the refill volume is left unset.
                            injNodeA.InjectionRefillVolumes = m_InjectorA.Volume.ToString();
                        }
                    }

                    // The channel text written here is what SetFileData later splits on '&' to
                    // decide between A and B.
                    injNodeA.InjectionChannels = m_InjectorA.UsedChannels;
                    injNodeA.InjetionType = InjectionType.FillPlate;
                    injNodeA.ID = this.GetNextNodeID(true);
                    coll.Actions.Add(injNodeA);
                }
            }

            // Mirrors injector A, but the entry is built from m_InjectorB's values.
            if (m_InjectorB != null)
            {
                if (m_InjectorB.Used)
                {
                    Injection injNodeB = new Injection();
                    injNodeB.InjectionMode = (InjectionMode)m_InjectorB.Mode;
                    injNodeB.InjectionVolumes = m_InjectorB.Volume.ToString();
                    injNodeB.InjectionSpeeds = m_InjectorB.Speed.ToString();
                    injNodeB.InjectionRefillSpeeds = m_InjectorB.RefillSpeed.ToString();

                    if (UseRefillVolume)
                    {
                        if (m_InjectorB.Mode == Garlario.At.DocumentManagement.InjectionMode.Discharge)
                        {
                            injNodeB.InjectionRefillVolumes = m_InjectorB.RefillVolume.ToString();
                        }
                        else if (m_InjectorB.Mode == Garlario.At.DocumentManagement.InjectionMode.Pipetting)
                        {
                            injNodeB.InjectionRefillVolumes = m_InjectorB.Volume.ToString();
                        }
                    }

                    injNodeB.InjectionChannels = m_InjectorB.UsedChannels;
                    injNodeB.InjetionType = InjectionType.FillPlate;
                    injNodeB.ID = this.GetNextNodeID(true);
                    coll.Actions.Add(injNodeB);
                }
            }

            // Returns the collection wrapped as the file node.
            return new ObjectDescriptor(coll);
        }
        
        /// <summary>
        /// Sets the data which was loaded from xfluor file on the protocolfile.
        /// Sets the m_injectorA and m_injectorB member variables.
        /// Takes into account which injector is available and which is not.
        /// If the injector is not available it is added to the list of unavailable injectors.
        /// Otherwise settings of injection pump A/B are set.
        /// </summary>
        /// <param name="objNode">Xfluor object descriptor.</param>
        /// <param name="objStatus">Object status.</param>
        protected override void 
            SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            // The cast fails with an InvalidCastException if the root is not an
            // InjectionCollection. A null root skips loading.
            InjectionCollection node = (InjectionCollection)objNode.Root;
            if (node != null)
            {
                // Entries are handled in file order, and a later entry for the same channel
                // overwrites the values set by an earlier one.
                foreach (object o in node.Actions)
                {
                    Injection theInjection = o as Injection;
                    // The first entry that is not an Injection ends the whole load, so entries
                    // after it are never read.
                    if (theInjection == null)
                    {
                        return;
                    }

                    #region check chanel -> injection A/B
                    // Only single-channel entries are mapped. Text such as "1&2" splits into two
                    // parts and is skipped, and any single value other than "1" or "2" matches no
                    // case.
                    string[] chanSeparat = theInjection.InjectionChannels.Split('&'); 
                    if (chanSeparat.Length == 1)
                    {
                        switch (theInjection.InjectionChannels)
                        {
                            // Channel "1" maps to injector A and channel "2" maps to injector B.
                            case "1":
                                // read available injection pumps
                                bool bIsAvailable = false;                               
                                // An injector counts as available only if the device's injection
                                // definition exists and lists the exact name "A". A null
                                // definition or an empty list leaves bIsAvailable false.
                                GarlarioReaderDefinition tecDef = (GarlarioReaderDefinition)Device.Definitions;
                                InjectionDef useInject = tecDef.InjectionDef;
                                if ((useInject != null) && (useInject.GetAvailableInjectorNames().Length > 0))
                                {
                                    foreach (string availabilInject in useInject.GetAvailableInjectorNames())
                                    {
                                        if (availabilInject.Equals("A"))
                                        {
                                            bIsAvailable = true;
                                            break;
                                        }
                                    }
                                }

                                if (bIsAvailable)
                                {
                                    // An existing injector object is reused, so fields not read
                                    // from the file, such as RefillVolume when refill volumes are
                                    // off, keep their previous values.
                                    if (m_InjectorA == null)
                                    {
                                        m_InjectorA = new InjectorValues(this);
                                    }

                                    m_InjectorA.Used = true;
                                    // The numbers are parsed as whole numbers: text such as "50"
                                    // gives 50, a null string gives 0, and text that is not an
                                    // integer throws a FormatException.
                                    m_InjectorA.Volume = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionVolumes);
                                    m_InjectorA.Speed = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionSpeeds);
                                    m_InjectorA.RefillSpeed = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionRefillSpeeds);
                                    if (UseRefillVolume)
                                    {
                                        // A file entry without a refill volume gets a default of
                                        // 500.
                                        if (theInjection.InjectionRefillVolumes != null)
                                        {
                                            m_InjectorA.RefillVolume = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionRefillVolumes);
                                        }
                                        else
                                        {
                                            m_InjectorA.RefillVolume = new GarlarioDecimal(500);
                                        }
                                    }
                                    m_InjectorA.Mode = theInjection.InjectionMode;
                                }
                                else
                                {
                                    // Records the missing injector by letter. Both missing gives
                                    // "A,B,", and a repeated entry adds its letter again.
                                    m_sNotAvailableInjectors += "A,";
                                }

                                break;

                            // Same steps as channel "1", but it checks for the name "B" and fills
                            // m_InjectorB.
                            case "2":

                                // read available injection pumps
                                bool bBisAvailable = false;
                                GarlarioReaderDefinition tecDefB = (GarlarioReaderDefinition)Device.Definitions;
                                InjectionDef useInjectB = tecDefB.InjectionDef;
                                if ((useInjectB != null) && (useInjectB.GetAvailableInjectorNames().Length > 0))
                                {
                                    foreach (string availabilInject in useInjectB.GetAvailableInjectorNames())
                                    {
                                        if (availabilInject.Equals("B"))
                                        {
                                            bBisAvailable = true;
                                            break;
                                        }
                                    }
                                }

                                // When B is available, its values are loaded the same way as A's,
                                // including the integer parsing and the refill rules.
                                if (bBisAvailable)
                                {
                                    if (m_InjectorB == null)
                                    {
                                        m_InjectorB = new InjectorValues(this);
                                    }
                                    m_InjectorB.Used = true;
                                    m_InjectorB.Volume = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionVolumes);
                                    m_InjectorB.Speed = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionSpeeds);
                                    m_InjectorB.RefillSpeed = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionRefillSpeeds);
                                    if (UseRefillVolume)
                                    {
                                        if (theInjection.InjectionRefillVolumes != null)
                                        {
                                            m_InjectorB.RefillVolume = (GarlarioDecimal)Convert.ToInt32(theInjection.InjectionRefillVolumes);
                                        }
                                        else
                                        {
                                            // As for A, a missing refill volume in the file
                                            // defaults to 500.
                                            m_InjectorB.RefillVolume = new GarlarioDecimal(500);
                                        }
                                    }
                                    m_InjectorB.Mode = theInjection.InjectionMode;
                                }
                                else
                                {
                                    // An unavailable B is recorded the same way, and its values
                                    // from the file are dropped.
                                    m_sNotAvailableInjectors += "B,";
                                }

                                break;
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion Methods 
    }
}
