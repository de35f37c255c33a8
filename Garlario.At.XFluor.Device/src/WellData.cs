using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.Properties;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common;

namespace Garlario.At.XFluor.Device {
	/// <summary>
	/// This is well data used as stripe.
	/// This stripe is a container stripe for all wells 
	/// that have to be measured in one measurement.
	/// </summary>
	[Serializable()]
	public class WellData : XFluorStripeData, ISerializable {

		/// <summary>
		/// Default stripe key for wells.
		/// </summary>
		public const string DefStripeKey = "idWell";
		/// <summary>
		/// Default group key for wells.
		/// </summary>
		public const string DefGroupKey = "grpLabWare";

		/// <summary>
		/// Default construktor for MicroPlateData.
		/// </summary>
		public WellData() {
			// Wells are a container stripe: they hold child stripes and are an action stripe, but
			// take no parameters of their own.
			base.StripeTitle = Resources.StripNameWell;
			base.StripeKey = DefStripeKey;
			base.StripeGroup = DefGroupKey;
			base.StripeImage = Resources.iconStripeWell.ToBitmap();
			base.ChildStripes = true;
			base.HasParameter = false;
	        base.IsActionStripe = true;
        }

		/// <summary>
		/// Construktor called when serialized or cloned.
		/// </summary>
		/// <param name="objInfo">Serialization info.</param>
		/// <param name="objContext">Serialization context.</param>
		public WellData(SerializationInfo objInfo, StreamingContext objContext) {
			// Deserialization goes through the same hook as serialization, so derived classes that
			// override the hooks read back what they wrote.
			GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Populates a <see cref="System.Runtime.Serialization.SerializationInfo">SerializationInfo</see> 
		/// with the data needed to serialize the target object.<br/>
		/// Adds additional fields to the serialization info if necessary.
		/// </summary>
		/// <param name="objInfo">Holds the serialized data for the object.</param>
		/// <param name="objContext">Describes the source and destination of the serialized stream specified by information.</param>
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			GarlarioGetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Returns the relevant data of this <see cref="IXcmaStripeData">Data class</see> as an serializable object.<br/>
		/// Overwrite this method if you need to manage serialized data of a derived class.
		/// </summary>
		/// <param name="objInfo">Holds the serialized data for the object.</param>
		/// <param name="objContext">Describes the source and destination of the serialized stream specified by information.</param>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			base.GarlarioGetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Sets the relevant data of this <see cref="IXcmaStripeData">Data class</see> as an serializable object.<br/>
		/// Overwrite this method if you need to manage serialized data of a derived class.
		/// </summary>
		/// <param name="objInfo">Holds the serialized data for the object.</param>
		/// <param name="objContext">Describes the source and destination of the serialized stream specified by information.</param>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext) {
			base.GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Copy new data from reference to this object.
		/// </summary>
		/// <param name="objReference">Reference data of same type.</param>
		public override void CloneData(StripeData objReference) {
			// The cast throws if the reference is not a WellData; no fields are copied because
			// this stripe adds no state of its own.
			WellData objWellReference = (WellData)objReference;
		}

		#region Abstract Interface IXcmaStripeData

		/// <summary>
		/// Finish initalization and setup of this <see cref="XcmaStripeData">stripe data</see> class.<br/>
		/// Add <see cref="PropertyData">parameter ...</see> to Parameters property that can configure this parameter.
		/// Or replace Parameters with derived class of PropertyCollection if needed.<br/>
		/// Set this stripe to ActionStripe = true, and implement the abstract method 
		/// <see cref="XcmaStripeData">addScriptCommands()</see> to get a working stripe ;-).
		/// Mostly the new <see cref="AbstractEditForm">EditForm</see> must be used to get a 
		/// editable measurement stripe that can be configured by parameter properties.<br/>
		/// If a derived stripe configures the displayed radio button parameter based on a XCMA file 
        /// then ValidateGuiModel has to be called at the end.
		/// </summary>
		protected override void InitFinished(bool bDefault) {
		}

		/// <summary>
		/// Need new stripes in stacks.
		/// </summary>
		/// <returns>Returns one stripe or any implementation of iStripeCell (a Stack), do not return null.</returns>
		protected override StripesBar MakeNewStripe() {
			return new WellStripe();
		}

		/// <summary>
		/// Validate minimal and maximal indent size of this stripe, change IndentMax and indentMin.<br/>
		/// Because indent depends on grouping and independent scripts use XcmaData.FindPrevStripe() etc. ...
		/// </summary>
		protected override void ValidateMinMaxIndent() {
			// override to calculate the correct min indent
			PlateData objPlate = (PlateData)List.FindPrevStripe(this, "idPlate");
			if (objPlate != null) {
				MinIndent = objPlate.Indent + 1;
			}
			// StripeChanged is raised even when nothing changed, so listeners always redraw after
			// validation.
			this.StripeChanged();
		}

		/// <summary>
		/// Validate this stripe and set a stripe error for each rule that is violated.
		/// </summary>
		protected override void ValidateStripe() {
			// GroupPlate test
			if (List.FindParentStripe(this, "idPlate") == null) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_WellWithoutPlate));
			}
			// No Nesting of another Well own group stripe in teh nesting state ...
			if (List.FindParentStripe(this, WellData.DefStripeKey) != null) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_WellNestedNotSupported));
			}
			// GroupKinetic test
			StripeData objParentKinetic = List.FindParentStripe(this, "idKineticCycle");
			if (objParentKinetic != null && List.GroupAppearanceInParent(this) > 1) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_MultipleWellInKinetic));
			}
			if ( ! List.StripeHasAction(this)) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_WellWithoutAction));
			}
			if ( ! List.StripeHasRatio(this)) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_WellWithoutRatioMeasurement));
			}
			// IsPlateIn is checked last; a plate moved out before this well makes the well
			// unusable.
			if ( ! IsPlateIn ) {
				this.SetStripeError(new StripeError(StripesState.Error, Resources.ERR_PlateMovedOut));
			}
		}
		#endregion

		/// <summary>
		/// Returns whether the well action was generated automatically.
		/// </summary>
		/// <returns>True if the well is auto generated.</returns>
		public static bool IsAutoGenerated(Garlario.At.DocumentManagement.Reader.Well objAction) {
			return objAction.Auto;
		}

		/// <summary>
		/// Create descriptor for MicroPlate, define RATIO or MeasurementAction as action.
		/// </summary>
		/// <returns>GarlarioFile.</returns>
		protected override ObjectDescriptor GetFileData() {
			var objRes = new ObjectDescriptor();
			// When a ratio stripe belongs to this well, it supplies the root node and no plain
			// Well node is written.
			var ratioStripe = List.FindRatioStripe(this) as BaseMeasurementData;
			if(ratioStripe != null) {
				objRes = ratioStripe.GetFileDataRatioRoot(false);
			} else {
				objRes = this.GetFileWell();
			}
			// Injector preparation runs on whichever root was chosen; derived classes hook in
			// here, and the base returns the node unchanged.
			objRes = AddInjectorPreparation(objRes);
			return objRes;
		}

		protected virtual ObjectDescriptor AddInjectorPreparation(ObjectDescriptor objWell) {
			return objWell;
		}

		protected ObjectDescriptor GetFileWell() {
			var objWell = new Well();
			// The node ID is taken from the shared counter, so calling this twice consumes two
			// IDs.
			objWell.ID = GetNextNodeID(true);
			objWell.Auto = false;
			return new ObjectDescriptor(objWell);
		}

		/// <summary>
		/// Adds the refill volume for iCycles injections to objRefill, capped at the injector's
		/// maximum refill volume; returns objRefill unchanged when objInject is null.
		/// </summary>
		protected Injection DefineRefillObject(Injection objRefill, InjectionData objInject, int iCycles) {
			if (objInject != null) {
				var objInjection = objInject.GetInjectionRefillData();

				// Check possible volume
				int iMaxVol = int.Parse(objInjection.InjectionVolumes);
				iMaxVol *= iCycles;

				// Injector A wins when used; B is taken otherwise even if it is not marked used.
				// With neither, iMax stays 0 and the refill is capped to 0.
				int iMax = 0;
				if (objInject.InjectorA != null && objInject.InjectorA.Used) {
					iMax = objInject.InjectorA.VolumeRange.Max;
					// A separate refill range, when present, overrides the normal injection range.
					if (objInject.InjectorA.RefillVolumeRange != null) {
						iMax = objInject.InjectorA.RefillVolumeRange.Max;
					}
				} else if (objInject.InjectorB != null) {
					iMax = objInject.InjectorB.VolumeRange.Max;
					if (objInject.InjectorB.RefillVolumeRange != null) {
						iMax = objInject.InjectorB.RefillVolumeRange.Max;
					}
				}

				int iRefillSum = 0;
				if (objRefill == null) {
					objRefill = objInject.GetInjectionRefillData();
				} else {
					iRefillSum = int.Parse(objRefill.InjectionVolumes);
				}
				// Check possible
				if (iMaxVol + iRefillSum <= iMax) {
					objRefill.InjectionVolumes = (iMaxVol + iRefillSum).ToString();
				} else {
					objRefill.InjectionVolumes = iMax.ToString();
				}
			}
			return objRefill;
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus) {
		}
	}
}
