/*
 * Models an injection action stripe: it builds its display stripe, checks where it may sit among
 * plate, well and kinetic-cycle stripes, and converts between its injector settings and the
 * Injection file node. Injector A and B values stay null until loaded or needed. GetInjectionData
 * reads whichever injector is marked used, with A taking precedence. SetFileData writes the values
 * back, but only for a single channel. ValidateStripe runs its checks in a fixed order and stops
 * early when no injector is active or the channel selection or ranges fail.
 */
namespace Garlario.At.XFluor.Device
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	using Garlario.At.Common;
	using Garlario.At.DocumentManagement;
	using Garlario.At.DocumentManagement.Reader;
	using Garlario.At.XFluor.Core;
	using Garlario.At.XFluor.Device.Properties;
	
	/// <summary>
	/// Serialization passes straight to the base class, so this class's own overrides write and
	/// read no injector values.
	/// </summary>
	[Serializable]
	public class InjectionData : InjectionBaseData, ISerializable
	{
		public const string DefStripeKey = "idInjection";
		public const string DefGroupKey = "grpActions";

		public InjectionData()
		{
			StripeTitle = Resources.StripNameInjection;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeInjection.ToBitmap();
			IsActionStripe = true;

			//	NOTE: don't create/init the injector object until you need it
			m_InjectorA = null;
			m_InjectorB = null;
		}

		/// <summary>
		/// Restores only through GarlarioSetObjectData; the stripe title, key, image and null
		/// injectors set by the default constructor are not set on this path.
		/// </summary>
		public InjectionData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);
		}

		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Decides purely on InjectionType: only AutoRefill yields true, and every other type
		/// yields false.
		/// </summary>
		public static bool IsRefillAction(Injection objInjection)
		{
			if(objInjection.InjetionType != InjectionType.AutoRefill)
			{
				return false;
			}
			
			//	It is an Auto Refill since it is a single injection with a 
			//	refill within the same measurement definition
			return true;
		}

		public ObjectDescriptor GetFileDataReading()
		{
			InjectionReading objReading = new InjectionReading();
			// The reading takes GetNextNodeID(false), while the injection node built in
			// GetInjectionData takes GetNextNodeID(true).
			objReading.ID = GetNextNodeID(false);

			return new ObjectDescriptor(objReading);
		}
		
		protected override StripesBar MakeNewStripe()
		{
			InjectionStripe objInjectionStripe = new InjectionStripe();
			return objInjectionStripe;
		}
		
		protected override void ValidateMinMaxIndent()
		{
			StripeData objStripeParent;
			
			// Only the nearest preceding plate stripe matters: the injection must sit at least one
			// level deeper, e.g. a plate at indent 2 gives MinIndent 3. With no plate before it,
			// MinIndent is left unchanged.
			objStripeParent = (PlateData)List.FindPrevStripe(this, "idPlate");
			if(objStripeParent != null)
			{
				MinIndent = objStripeParent.Indent + 1;
			}
		}
		
		protected override void ValidateStripe()
		{
			PlateData objPlateStripe;
			WellData objWellStripe;
			KineticCycleData objKinCycStripe;
			bool isActive = false;
			bool isChannelSelectionOk = false;

			// A missing plate ends validation at once, since the later cover and well-diameter
			// checks need it.
			objPlateStripe = (PlateData)List.FindParentStripe(this, "idPlate");
			
			//	Injection mustn't be used without a plate
			if(objPlateStripe == null)
			{
				SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextInjectionCouldNotBeUsedWitoutPlate));
				return;
			}
			
			//	Impossible Action : Injection without Well
			objWellStripe = (WellData)List.FindParentStripe(this, "idWell");

			// Unlike the plate check, a missing well records the error and validation goes on, so
			// later errors may also be set.
			if(objWellStripe == null)
			{
				SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextInjectionOnlyPossibleWithinAWell));
			}

			//	Injection mustn't be used with Plate Moved Out
			if(IsPlateIn == false)
			{
				SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextStripeNotPossibleWhilePlateIsMovedOut));
			}
			
			//	return if no injector was activeated
			//	(needed for restriction in cover ordering)
			isActive = checkAvailabilityOfInjectors(false);
			if (!isActive)
			{
				return;
			}
			
			// These three gates run in sequence, and the first that fails returns, skipping the
			// kinetic, cover, diameter, volume and piston checks.
			isChannelSelectionOk = checkSelection();
			if (!isChannelSelectionOk)
			{
				return;
			}

			//	Check if the channel selection is not out of range
			isChannelSelectionOk = checkRanges();
			if (!isChannelSelectionOk)
			{
				return;
			}
			
			//	Impossible action : Injection within a Kinetic Cycle without a Well
			objKinCycStripe = (KineticCycleData)List.FindParentStripe(this, "idKineticCycle");
			if(objKinCycStripe != null)
			{
				objWellStripe = (WellData)List.FindParentStripe(this, "idWell");
				if(objWellStripe == null)
				{
					SetStripeError(new StripeError(StripesState.Error, ResourceStringLocalize.ErrorTextInjectionActionNotAllowedWithinKinetic));
				}
			}

			// The cover and well-diameter checks take the plate found above, which is known to be
			// non-null here.
			checkCover(objPlateStripe);
			checkWellDiameter(objPlateStripe);

			//	Using the active injector, check for the proper volume selected
			checkVolume();
			checkPistonVolume();
		}

		protected override ObjectDescriptor GetFileData()
		{
			InjectionType eType = InjectionType.Normal;
			// always use the InjectionType => e.g to get the injectoredge detection execute speed!
			{
				// This block has no condition, so eType is always Kinetic when the stripe is
				// written to file.
				eType = InjectionType.Kinetic;
			}

			ObjectDescriptor objNodeDesc = new ObjectDescriptor(GetInjectionData(eType));

			return objNodeDesc;
		}
		
		public Injection GetInjectionRefillData()
		{
			Injection objInjection = GetInjectionData(InjectionType.AutoRefill);

			return objInjection;
		}

		/// <summary>
		/// Fills the node from injector A if it exists and is used, otherwise from B. If neither is
		/// used, the returned Injection keeps its defaults and no node ID is taken. Numeric values
		/// are stored as strings via ToString.
		/// </summary>
		protected Injection GetInjectionData(InjectionType eType)
		{
			Injection objInjection = new Injection();
			string strChannels;
			
			if(m_InjectorA != null && m_InjectorA.Used == true)
			{
				objInjection.InjectionMode = m_InjectorA.Mode;
				objInjection.InjectionVolumes = m_InjectorA.Volume.ToString();
				objInjection.InjectionSpeeds = m_InjectorA.Speed.ToString();
				objInjection.InjectionRefillSpeeds = m_InjectorA.RefillSpeed.ToString();
				
				// Refill volume depends on mode: BottomUpWithPause writes the separate
				// RefillVolume, BottomUpNoPause reuses the injection Volume, and any other mode
				// leaves InjectionRefillVolumes unset.
				if(UseRefillVolume == true)
				{
					if(m_InjectorA.Mode == InjectionMode.BottomUpWithPause)
					{
						objInjection.InjectionRefillVolumes = m_InjectorA.RefillVolume.ToString();
					}
					else if(m_InjectorA.Mode == InjectionMode.BottomUpNoPause)
					{
						objInjection.InjectionRefillVolumes = m_InjectorA.Volume.ToString();
					}
				}

				objInjection.InjectionChannels = m_InjectorA.UsedChannels;
				objInjection.InjetionType = eType;
				objInjection.MaxPacketSize = 1;

				// The ID is drawn after all fields are set, and only when an injector is used.
				objInjection.ID = GetNextNodeID(true);
			}
			else if(m_InjectorB != null && m_InjectorB.Used == true)
			{
				objInjection.InjectionMode = m_InjectorB.Mode;
				objInjection.InjectionVolumes = m_InjectorB.Volume.ToString();
				objInjection.InjectionSpeeds = m_InjectorB.Speed.ToString();
				objInjection.InjectionRefillSpeeds = m_InjectorB.RefillSpeed.ToString();
				
				if(UseRefillVolume == true)
				{
					if(m_InjectorB.Mode == InjectionMode.BottomUpWithPause)
					{
						objInjection.InjectionRefillVolumes = m_InjectorB.RefillVolume.ToString();
					}
					else if(m_InjectorB.Mode == InjectionMode.BottomUpNoPause)
					{
						objInjection.InjectionRefillVolumes = m_InjectorB.Volume.ToString();
					}
				}

				strChannels = (string)m_InjectorB.UsedChannels;
				objInjection.InjectionChannels = strChannels;
				objInjection.InjetionType = eType;
				objInjection.MaxPacketSize = 1;

				objInjection.ID = GetNextNodeID(true);
			}

			return (objInjection);
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			Injection objInjection = (Injection)(objNode.Root);

			if(objInjection != null)
			{
				string strChannels = objInjection.InjectionChannels;
				// Channels are '&'-separated and only a single entry is applied, so e.g. "1&2"
				// splits into two parts and leaves both injectors untouched.
				string[] strActiveChannels = strChannels.Split(new Char [] {'&'});

				if(strActiveChannels.Length == 1)
				{
					// "1" maps to injector A and "2" to B; any other single value is ignored.
					switch(objInjection.InjectionChannels)
					{
						case "1":
						{
							bool bInjectorFound = false;
							// The injector counts as present only if the device definition lists a
							// name exactly equal to "A"; a null InjectionDef or an empty name list
							// means not found.
							GarlarioReaderDefinition objGarlarioReaderDefinition = (GarlarioReaderDefinition)Device.Definitions;
							InjectionDef objInjectionDef = objGarlarioReaderDefinition.InjectionDef;

							if (objInjectionDef != null)
							{
								string[] strNames = objInjectionDef.GetAvailableInjectorNames();

								if (strNames.Length > 0)
								{
									foreach (string strName in strNames)
									{
										if (strName.Equals("A"))
										{
											bInjectorFound = true;
											break;
										}
									}
								}
							}

							if (bInjectorFound == true)
							{
								if(m_InjectorA == null)
								{
									// Created lazily here, in line with the constructor's null
									// start.
									m_InjectorA = new InjectorValues(this);
								}

								m_InjectorA.Used = true;

								// Marking B unused leaves A as the only used injector, which is
								// the one GetInjectionData reads.
								if(m_InjectorB != null)
								{
									m_InjectorB.Used = false;
								}

								// Convert.ToInt32 parses the stored strings: a null string gives 0
								// and a non-numeric one throws FormatException.
								m_InjectorA.Volume = Convert.ToInt32(objInjection.InjectionVolumes);
								m_InjectorA.Speed = Convert.ToInt32(objInjection.InjectionSpeeds);
								m_InjectorA.RefillSpeed = Convert.ToInt32(objInjection.InjectionRefillSpeeds);

								if(UseRefillVolume == true)
								{
									if(objInjection.InjectionRefillVolumes != null)
									{
										m_InjectorA.RefillVolume = Convert.ToInt32(objInjection.InjectionRefillVolumes);
									}
									else
									{
                                        // When UseRefillVolume is on and the file has no refill
                                        // volume, the value falls back to 500.
                                        m_InjectorA.RefillVolume = new GarlarioDecimal(500);
									}
								}

								m_InjectorA.Mode = objInjection.InjectionMode;
							}
							else
							{
								// Unavailable injectors are appended with a trailing comma, e.g.
								// loading a node for A on a device without A adds "A,", and A's
								// values stay as they were.
								m_sNotAvailableInjectors += "A,";
							}
							break;
						}

						case "2":
						{
							bool bInjectorFound = false;
							GarlarioReaderDefinition objGarlarioReaderDefinition = (GarlarioReaderDefinition)Device.Definitions;
							InjectionDef objInjectionDef = objGarlarioReaderDefinition.InjectionDef;

							if (objInjectionDef != null)
							{
								string[] strNames = objInjectionDef.GetAvailableInjectorNames();

								if (strNames.Length > 0)
								{
									foreach (string strName in strNames)
									{
										if (strName.Equals("B"))
										{
											bInjectorFound = true;
											break;
										}
									}
								}
							}

							if (bInjectorFound == true)
							{
								if(m_InjectorB == null)
								{
									m_InjectorB = new InjectorValues(this);
								}

								m_InjectorB.Used = true;

								if(m_InjectorA != null)
								{
									m_InjectorA.Used = false;
								}

								m_InjectorB.Volume = Convert.ToInt32(objInjection.InjectionVolumes);
								m_InjectorB.Speed = Convert.ToInt32(objInjection.InjectionSpeeds);
								m_InjectorB.RefillSpeed = Convert.ToInt32(objInjection.InjectionRefillSpeeds);

								if(UseRefillVolume == true)
								{
									if(objInjection.InjectionRefillVolumes != null)
									{
										m_InjectorB.RefillVolume = Convert.ToInt32(objInjection.InjectionRefillVolumes);
									}
									else
									{
                                        m_InjectorB.RefillVolume = new GarlarioDecimal(500);
									}
								}

								m_InjectorB.Mode = objInjection.InjectionMode;
							}
							else
							{
								// As for A: "B," is appended and B's values are left unchanged.
								m_sNotAvailableInjectors += "B,";
							}

							break;
						}
					}
				}
			}
		}
	}
}
