/*
 * Base class for plate-reader devices. It answers hardware questions by asking the reader or
 * stacker connected to the assigned MeasurementServer. It builds the group and stripe palettes an
 * editor offers, filtered by the edit mode's flags and by those hardware answers. It also rebuilds
 * stripe objects from file nodes: CreateStripeFromXML calls MakeStripeFromXML, which maps each
 * node's exact runtime type to a stripe ID, and MakeNewStripeData turns that ID into a fresh
 * instance that is then wired to this device. Capability flags read from the connected reader
 * report false while Server or its ConnectedReader is null, so Server must be set first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement;
using Garlario.At.XFluor.Core;
using Garlario.At.DocumentManagement;
using Garlario.At.Common;

namespace Garlario.At.XFluor.Device
{
	public class XFluorDeviceReaderBase : XFluorDeviceBase
	{
		/// <summary>
		/// Slide-in states default to true and are only read and written through IsEmSlideIn and
		/// IsExSlideIn in this class.
		/// </summary>
		private bool			m_bEmSlideIn = true;
		private bool			m_bExSlideIn = true;

		/// <summary>
		/// Shared source for every capability property below; when null, each of them falls back to
		/// false.
		/// </summary>
		private MeasurementServer	m_oMeasServer;

		private EditModeBase m_objEditMode = new EditModeBase();

		protected int			m_nMinWellSizeX;
		protected int			m_nMinWellSizeY;

		protected bool			m_bMakeNewStripe = true;

		/// <summary>
		/// Clears the inherited script-changed flag, so a newly built device starts with no pending
		/// script change.
		/// </summary>
		public XFluorDeviceReaderBase()
		{
			m_bScriptChanged = false;
		}

		/// <summary>
		/// Must be assigned before the Has… properties and IsMonochromator can return anything but
		/// false.
		/// </summary>
		public MeasurementServer Server { get { return m_oMeasServer; } set { m_oMeasServer = value; } }

		/// <summary>
		/// Subclasses override this; IsNanoQuantCapible compares the upper-cased result against
		/// "AMR".
		/// </summary>
		public override string InstrumentName { get { return Properties.Resources.MarkerUnknown; } }

		public override string InstrumentProductName { get { return Properties.Resources.MarkerUnknown; } }

		/// <summary>
		/// The base ignores any assigned value and always reports 0 for both axes.
		/// </summary>
		public virtual int MinWellSizeX { get { return 0; } set { } }
		public virtual int MinWellSizeY { get { return 0; } set { } }

		public virtual FilterTypes FilterType { get { return FilterTypes.None; } }

		public virtual bool HasZPosition		{ get { return false; } }

		public virtual bool CanDoMovementsInWellStrip { get { return false; } }

		public bool IsExSlideIn { get { return m_bExSlideIn; } set { m_bExSlideIn = value; } }
		public bool IsEmSlideIn { get { return m_bEmSlideIn; } set { m_bEmSlideIn = value; } }

		/// <summary>
		/// Casts the inherited Definitions; a null Definitions yields null, and a Definitions of
		/// another type throws InvalidCastException.
		/// </summary>
		public GarlarioReaderDefinition ReaderDefs { get { return (GarlarioReaderDefinition)Definitions; } }


		/// <summary>
		/// Returns null when ReaderDefs is null, so callers must check before enumerating modules.
		/// </summary>
		public CommonDef CommonDefs
		{
			get
			{
				CommonDef objDefs = null;

				if(ReaderDefs != null) { objDefs = ReaderDefs.CommonDef; }

				return objDefs;
			}
		}

		/// <summary>
		/// Each of the following capability properties uses the same pattern: it starts with false
		/// and only asks ReaderCapabilities when both the server and its connected reader exist.
		/// </summary>
		public bool HasLuminescenceFixed
		{
			get
			{
				bool bHasLuminFix = false;

				// Both null checks are needed because ConnectedReader is dereferenced next;
				// ReaderCapabilities itself is not checked.
				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasLuminFix = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasLuminescenceFixed());
				}

				return bHasLuminFix;
			}
		}

		public bool HasLuminescenceMultiColor
		{
			get
			{
				bool bMulitCol = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bMulitCol = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasLuminescenceMultiColor());
				}

				return bMulitCol;
			}
		}

		public bool HasAbsorbanceFixed
		{
			get
			{
				bool bHasAbsorbanceFix = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasAbsorbanceFix = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasAbsorbanceFixed());
				}

				return bHasAbsorbanceFix;
			}
		}

		public bool HasCuvette
		{
			get
			{
				bool bHasCuvette = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasCuvette = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasCuvette());
				}

				return bHasCuvette;
			}
		}

		public bool HasAbsorbanceScan
		{
			get
			{
				bool bHasAbsorbanceScan = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasAbsorbanceScan = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasAbsorbanceScan());
				}

				return bHasAbsorbanceScan;
			}
		}

		public bool HasFluoresenceFixed
		{
			get
			{
				bool bHasFlourescenceFix = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasFlourescenceFix = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasFluoresenceFixed());
				}

				return bHasFlourescenceFix;
			}
		}

		public bool HasFluoresenceScan
		{
			get
			{
				bool bHasFlourescenceScan = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasFlourescenceScan = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasFluoresenceScan());
				}

				return bHasFlourescenceScan;
			}
		}

		public bool HasFluorescencePolarization
		{
			get
			{
				bool bHasFluorPol = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasFluorPol = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasFluorescencePolarization());
				}

				return bHasFluorPol;
			}
		}

		public bool HasStacker
		{
			get
			{
				bool bHasStacker = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasStacker = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasStacker());
				}

				return bHasStacker;
			}
		}

		public bool HasHeating
		{
			get
			{
				bool bHasHeating = false;

				if((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasHeating = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasHeating());
				}

				return bHasHeating;
			}
		}

		public bool HasShaking
		{
			get
			{
				bool bHasShaking = false;

				if((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasShaking = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasShaking());
				}

				return bHasShaking;
			}
		}

		public bool HasInjection
		{
			get
			{
				bool bHasInjection = false;

				if((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasInjection = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasInjection());
				}

				return bHasInjection;
			}
		}

		/// <summary>
		/// Also consulted by IsNanoQuantCapible and by GetStrips, where it gates the
		/// labelling-efficiency stripe.
		/// </summary>
		public override bool IsMonochromator
		{
			get
			{
				bool bHasMcFilter = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasMcFilter = (m_oMeasServer.ConnectedReader.ReaderCapabilities.IsMonochromator());
				}

				return bHasMcFilter;
			}
		}

		/// <summary>
		/// Virtual, unlike most of its neighbours, so a subclass can replace the reader's barcode
		/// answer.
		/// </summary>
		public virtual bool HasBarcode
		{
			get
			{
				bool bHasBarcode = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasBarcode = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasBarcode());
				}

				return bHasBarcode;
			}
		}

		/// <summary>
		/// Asks the connected stacker rather than the reader. The short-circuit chain returns false
		/// at the first missing link and true only when the stacker's module list reports "BCR"
		/// available.
		/// </summary>
		public bool HasStackerBarcode
		{
			get
			{
				return ((m_oMeasServer != null)
					&& (m_oMeasServer.ConnectedStacker != null)
					&& (m_oMeasServer.ConnectedStacker.Information != null)
					&& (m_oMeasServer.ConnectedStacker.Information.GetInstrumentModuleList().IsAvailable("BCR")));
			}
		}

		public bool HasFilterSlide
		{
			get
			{
				bool bHasFilterslide = false;

				if ((m_oMeasServer != null) && (m_oMeasServer.ConnectedReader != null))
				{
					bHasFilterslide = (m_oMeasServer.ConnectedReader.ReaderCapabilities.HasFilterSlide());
				}

				return bHasFilterslide;
			}
		}

		/// <summary>
		/// Worked cases: a name other than AMR gives false. AMR without a monochromator gives true.
		/// AMR with a monochromator gives true only if the first module named "MAI" has
		/// VersionNumber at or above XFluorSettings.NqMVersionBound; a lower version gives false,
		/// and so does having no such module.
		/// </summary>
		public bool IsNanoQuantCapible
		{
			get
			{
				//
				// Only AMR device supports NanoQuant
				//
				if (InstrumentName.ToUpper() != "AMR")
				{
					return false;
				}

				if (IsMonochromator)
				{
					// The first matching "MAI" module decides the result; any later ones are never
					// examined.
					foreach(Module oModuleCommon in CommonDefs.GetModuleList())
					{
						if (oModuleCommon.ShortName == "MAI")
						{
							// A version equal to the bound falls to the else branch, so it counts
							// as capable.
							if (oModuleCommon.VersionNumber < XFluorSettings.NqMVersionBound)
							{
								return false;
							}
							else
							{
								return true;
							}
						}
					}

					return false;
				}

				return true;
			}
		}


		/// <summary>
		/// Virtual plate limits that subclasses can override; the base returns fixed values.
		/// </summary>
		public virtual int MaximalPlateWithX { get { return 128280; } }

		public virtual int MaximalPlateWithY { get { return 85980; } }

		/// <summary>
		/// Adds one entry per group flag set on the mode, in a fixed order: lab ware, measure,
		/// actions, kinetic, general, NanoQuant. An empty list results when no flag is set. The
		/// NanoQuant group reuses the comment icon.
		/// </summary>
		public override System.Collections.Generic.List<GroupData> GetGroups(EditModeBase objMode)
		{
			System.Collections.Generic.List<GroupData> listGroups = new System.Collections.Generic.List<GroupData>();

			if (objMode.HasGroupLabWare)
			{
				listGroups.Add(new GroupData("grpLabWare", Garlario.At.XFluor.Device.Properties.Resources.GroupNameLabWare, Garlario.At.XFluor.Device.Properties.Resources.iconStripePlate.ToBitmap()));
			}
			if (objMode.HasGroupMeasure)
			{
				listGroups.Add(new GroupData("grpMeasure", Garlario.At.XFluor.Device.Properties.Resources.GroupNameMeasurements, Garlario.At.XFluor.Device.Properties.Resources.iconStripeLuminecenceDualColor.ToBitmap()));
			}
			if (objMode.HasGroupActions)
			{
				listGroups.Add(new GroupData("grpActions", Garlario.At.XFluor.Device.Properties.Resources.GroupNameActions, Garlario.At.XFluor.Device.Properties.Resources.iconStripeShaking.ToBitmap()));
			}
			if (objMode.HasGroupKinetic)
			{
				listGroups.Add(new GroupData("grpKinetic", Garlario.At.XFluor.Device.Properties.Resources.GroupNameKinetic, Garlario.At.XFluor.Device.Properties.Resources.iconStripeKineticCycle.ToBitmap()));
			}
			if (objMode.HasGroupGeneral)
			{
				listGroups.Add(new GroupData("grpGeneral", Garlario.At.XFluor.Device.Properties.Resources.GroupNameGeneral, Garlario.At.XFluor.Device.Properties.Resources.iconStripeComment.ToBitmap()));
			}
			if (objMode.HasGroupNanoQnt)
			{
				listGroups.Add(new GroupData("grpNanoQnt", Garlario.At.XFluor.Device.Properties.Resources.GroupNameNanoQuant, Garlario.At.XFluor.Device.Properties.Resources.iconStripeComment.ToBitmap()));
			}

			return listGroups;
		}

		/// <summary>
		/// Each stripe needs its edit-mode flag. Hardware-dependent ones also need the matching
		/// capability, so they vanish while no reader is connected. The list order follows these
		/// checks.
		/// </summary>
		public override System.Collections.Generic.List<StripeData> GetStrips(EditModeBase objMode)
		{
			System.Collections.Generic.List<StripeData> listStripes = new System.Collections.Generic.List<StripeData>();

			// Example: HasStripStacker set but HasStacker false (say, Server unassigned) adds no
			// StackerData.
			if (objMode.HasStripStacker && HasStacker)
			{
				listStripes.Add(new StackerData());
			}
			if (objMode.HasStripPlate)
			{
				listStripes.Add(new PlateData());
			}
			if (objMode.HasStripRange)
			{
				listStripes.Add(new RangeData());
			}
			if (objMode.HasStripWell)
			{
				listStripes.Add(new WellData());
			}
			// Heating gates both TemperatureData here and WaitTemperatureData further down.
			if (objMode.HasStripHeating && HasHeating)
			{
				listStripes.Add(new TemperatureData());
			}
			if (objMode.HasStripShaking && HasShaking)
			{
				listStripes.Add(new ShakingData());
			}
			if (objMode.HasStripInjection && HasInjection)
			{
				listStripes.Add(new InjectionData());
			}
			// Dispense is gated by the injection capability, just like single injection.
			if (objMode.HasStripDispense && HasInjection)
			{
				listStripes.Add(new InjectionFillPlateData());
			}
			if (objMode.HasStripMovePlate)
			{
				listStripes.Add(new MovePlateData());
			}
			if (objMode.HasStripKineticCycle)
			{
				listStripes.Add(new KineticCycleData());
			}
			if (objMode.HasStripKineticCondition)
			{
				listStripes.Add(new KineticConditionData());
			}
			if (objMode.HasStripComment)
			{
				listStripes.Add(new CommentData());
			}
			if (objMode.HasStripUserRequenst)
			{
				listStripes.Add(new UserRequestData());
			}
			if (objMode.HasStripWaitTemperature && HasHeating)
			{
				listStripes.Add(new WaitTemperatureData());
			}
			if (objMode.HasStripWaitTimer)
			{
				listStripes.Add(new WaitTimerData());
			}
			if (objMode.HasStripIncubation)
			{
				listStripes.Add(new IncubationData());
			}
			if (objMode.HasStripNqQuantify)
			{
				listStripes.Add(new NqQuantifyNucleicAcidData());
			}
			// Quantify is offered whenever the mode allows it, but labelling efficiency also
			// requires a monochromator.
			if (objMode.HasStripNqLabelEff && IsMonochromator)
			{
				listStripes.Add(new NqLabelingEfficiencyData());
			}
			// Specification stripes depend only on UseSpecification, not on any edit-mode flag,
			// and are always added as a pair.
			if (UseSpecification)
			{
				listStripes.Add(new SpecificationData());
				listStripes.Add(new SpecificationItemData());
			}

			return listStripes;
		}

		/// <summary>
		/// Factory from stripe ID to a new, unconfigured instance. The IDs here must match the
		/// strings MakeStripeFromXML passes in. Any unknown ID throws InvalidEnumArgumentException,
		/// so a null result never comes from this method.
		/// </summary>
		protected override StripeData MakeNewStripeData(string strStripeID)
		{
			StripeData objData = null;

			switch(strStripeID)
			{
				case "idComment":
					objData = new CommentData();
					break;

				case "idTemperature":
					objData = new TemperatureData();
					break;

				case "idInjectionFillPlate":
					objData	= new InjectionFillPlateData();
					break;

				case "idInjection":
					objData = new InjectionData();
					break;

				case "idKineticCondition":
					objData = new KineticConditionData();
					break;

				case "idKineticCycle":
					objData = new KineticCycleData();
					break;

				case "idMovePlate":
					objData = new MovePlateData();
					break;

				case "idPlate":
					objData = new PlateData();
					break;

				case "idPlateRange":
					objData	= new RangeData();
					break;

				case "idShaking":
					objData	= new ShakingData();
					break;

				case "idStacker":
					objData	= new StackerData();
					break;

				case "idUserRequest":
					objData	= new UserRequestData();
					break;

				case "idWaitTemperature":
					objData	= new WaitTemperatureData();
					break;

				case "idWaitTimer":
					objData	= new WaitTimerData();
					break;

				case "idWell":
					objData	= new WellData();
					break;

				case "idSpecification":
					objData = new SpecificationData();
					break;

				case "idSpecificationItem":
					objData = new SpecificationItemData();
					break;

				case "idIncubation":
					objData = new IncubationData();
					break;

				case "idQuantifyNucleicAcid":
					objData = new NqQuantifyNucleicAcidData();
					break;

				case "idLabelingEfficiency":
					objData = new NqLabelingEfficiencyData();
					break;

				default:
					throw new InvalidEnumArgumentException();
			}

			return objData;
		}

		/// <summary>
		/// Dialog hooks do nothing in the base; subclasses that support the feature override them.
		/// </summary>
		public virtual void ShowInjectorDialog(Form objParent) { }
		public virtual void ShowHeatingDialog(Form objParent) { }
		public virtual void ShowMovementDialog(Form objParent) { }
		public virtual void ShowPropertiesDialog(Form objParent ) { }
		public virtual void ShowFilterDefinitionDialog(Form objParent ) { }
		public virtual void ShowZPositionCalibrationDialog(Form objParent, StripeList oStripes, StartScriptExternalDelegate fctnStartScript) { }

		/// <summary>
		/// Returns null when the node maps to no stripe. Otherwise the order matters: Device is set
		/// before InitDefaultData, defaults come before SetFileNode applies the node's values, and
		/// the undo and change handlers are attached last.
		/// </summary>
		public StripeData CreateStripeFromXML(object objNode, XFluorReadingStatus objStatus, int nLevel)
		{
			// objStatus is an XFluorReadingStatus passed where the override expects XFluorStatus.
			StripeData objData = MakeStripeFromXML(objNode, objStatus, nLevel);
			if(objData != null)
			{
				objData.Device = this;
				objData.InitDefaultData();
				objData.SetFileNode(new ObjectDescriptor(objNode), objStatus);
				objData.SetUndoHandler(new UndoHandlerType(UndoHandler));
				objData.SetStripeChangedHandler(new StripeChangedType(StripeChanged));
			}

			return objData;
		}

		/// <summary>
		/// Dispatches on the node's exact runtime type with ==, so a subclass of a listed node type
		/// matches nothing. Unmatched types return null, and so do several matched cases that are
		/// filtered out.
		/// </summary>
		protected override StripeData MakeStripeFromXML(object objNode, XFluorStatus objStatus, int nLevel)
		{
			StripeData objData = null;

			if (objNode.GetType()	== typeof(CyclePlate))
			{
				objData	= MakeNewStripeData("idPlate");
			}
			else if (objNode.GetType() == typeof(PlateRange))
			{
				if (!RangeData.IsAutoGenerated((PlateRange)objNode))
				{
					objData	= MakeNewStripeData("idPlateRange");
				}
			}
			else if (objNode.GetType() == typeof(Well))
			{
				if (!WellData.IsAutoGenerated((Well)objNode))
				{
					objData	= MakeNewStripeData("idWell");
				}
			}
			else if(objNode.GetType() == typeof(CustomData))
			{
				// CustomData never becomes its own stripe. It is attached to the status's
				// FirstRatioStrip, and only when that is a BaseMeasurementData; otherwise it is
				// dropped.
				BaseMeasurementData objMd = objStatus.FirstRatioStrip as BaseMeasurementData;

				if(objMd != null)
				{
					// The cast throws InvalidCastException if objStatus is not an
					// XFluorReadingStatus.
					objMd.SetFileCustomData((CustomData)objNode, (XFluorReadingStatus)objStatus);
				}
			}
			else if (objNode.GetType() == typeof(Movements))
			{
				// Only movements classified as plate movements become MovePlate stripes; all
				// others return null.
				if (MovePlateData.IsPlateMovement((Movements)objNode))
				{
					objData	= MakeNewStripeData("idMovePlate");
				}
			}
			else if (objNode.GetType() == typeof(CustomAction))
			{
				ActionWrapper objAction = new ActionWrapper((CustomAction)objNode);

				// Only LabelMinute and UserRequired actions map to stripes; every other action
				// type returns null.
				switch (objAction.Action)
				{
					case ActionType.LabelMinute:
						{
							objData = MakeNewStripeData("idComment");
						}
						break;

					case ActionType.UserRequired:
						{
							objData = MakeNewStripeData("idUserRequest");
						}
						break;

					default:
						break;
				}
			}
			else if (objNode.GetType() == typeof(Temperature))
			{
				objData = MakeNewStripeData("idTemperature");

			}
			else if (objNode.GetType() == typeof(MeasurementKinetic))
			{
				// Plate-level and well-level kinetic nodes both map to the same kinetic-cycle
				// stripe.
				objData = MakeNewStripeData("idKineticCycle");
			}
			else if (objNode.GetType() == typeof(MeasurementWellKinetic))
			{
				objData = MakeNewStripeData("idKineticCycle");
			}
			else if (objNode.GetType() == typeof(Condition))
			{
				objData = MakeNewStripeData("idKineticCondition");
			}
			else if (objNode.GetType() == typeof(Injection))
			{
				Injection	objNodeInjection = ((Injection)objNode);
				// An injection becomes a stripe only when it is single-shot and not a refill
				// action; refills and other injection types return null.
				if (!InjectionData.IsRefillAction(objNodeInjection)
					&&
					(objNodeInjection.InjetionType == InjectionType.SingleShot))
				{
					objData = MakeNewStripeData("idInjection");
				}
			}
			else if (objNode.GetType() == typeof(InjectionCollection))
			{
				// A whole InjectionCollection maps to one fill-plate stripe.
				objData = MakeNewStripeData("idInjectionFillPlate");
			}
			else if (objNode.GetType() == typeof(Shaking))
			{
				objData = MakeNewStripeData("idShaking");
			}
			else if (objNode.GetType() == typeof(WaitTime))
			{
				objData = MakeNewStripeData("idWaitTimer");
			}
			else if (objNode.GetType() == typeof(WaitTemperature))
			{
				objData = MakeNewStripeData("idWaitTemperature");
			}
			else if (objNode.GetType() == typeof(GarlarioSpecification))
			{
				objData = MakeNewStripeData("idSpecification");
			}
			else if (objNode.GetType() == typeof(GarlarioSpecificationItem))
			{
				objData = MakeNewStripeData("idSpecificationItem");
			}
			else if (objNode.GetType() == typeof(Incubation))
			{
				objData = MakeNewStripeData("idIncubation");
			}

			return objData;
		}

		//
		// Check settings and determine if a ZPosition scanning can be executed
		//
		public virtual bool CanDoZPositionScan(StripeList objStripe)
		{
			// The base reports false, so no z-position scan is offered unless a subclass overrides
			// this.
			return false;
		}

		//
		// Check conditions and determine if a QuickStart user request script can be executed
		//
		public virtual bool CanDoQuickstartScript()
		{
			// The base reports false, so the quick-start script stays unavailable unless
			// overridden.
			return false;
		}

		//
		// Check settings and determine if the device must be parked after the excution of current script
		//
		public virtual bool CanParkDevice()
		{
			// The base reports false, so the device is not parked unless a subclass decides
			// otherwise.
			return false;
		}
	}
}
