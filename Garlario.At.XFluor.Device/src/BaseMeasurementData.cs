/*
 * Base class for XFluor measurement stripes. It caches where the stripe sits: inside a well, a
 * kinetic cycle or a plate, plus its group and stripe appearance indices. MeasurementNotification
 * refreshes that cache from the stripe list, and other members, such as UpdateKineticReferenceData
 * and RatioMode, read it. Static helpers walk nested document item lists to count reading labels
 * and readings or to find scan labels, and they turn row and column positions into well names.
 * Wavelength helpers take device range collections, derive the first and last wavelength and the
 * reading count, and run range checks on values held at ten times the nanometre figure. Blanking
 * helpers build a one-label measurement document, serialize it to XML and ask the device server
 * whether the cuvette is blanked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Garlario.At.XFluor.Core;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.XFluor.Device.Properties;

using Garlario.At.Measurement.Server;
using Garlario.At.XFluor.Connect;
using Garlario.At.Common;
using Garlario.At.XFluor.Connect.Reader;

namespace Garlario.At.XFluor.Device {
	[Serializable]
	public class BaseMeasurementData : XFluorStripeData {

		// Const

		public const string DefAbsStripeKey = "idAbsorbanceSingle";

		// Attributes

		protected bool m_bWithinWell;
		/// <summary>
		/// Cached placement flags and appearance indices; they are written only by
		/// MeasurementNotification and stay at their defaults until it first runs.
		/// </summary>
		bool m_bWithinKinetic;
		protected bool m_bWithinPlate;

		int m_nStripeAppearance;
		int m_nGroupAppearance;

        /// <summary>
		/// represents referenece label of interest for measurements
		/// </summary>
		public enum InterestedReadingLabels
		{
			All,
			First,
			Second
		};

		/// <summary>
		/// mode indicating wavelength change (i.e. next reference wavelength)
		/// </summary>
		public enum WaveLengthChangeMode
		{
			WellWise,
			PlateWise
		};
		/// <summary>
		/// Protected and not assigned in this class, so it stays at its default value, WellWise,
		/// unless a subclass sets it.
		/// </summary>
		protected WaveLengthChangeMode m_eWaveLengthChange;

		#region property methods
		public bool WithinKinetic {
			get { return m_bWithinKinetic; }
		}
		public bool WithinWell {
			get { return m_bWithinWell; }
		}
		public bool WithinPlate {
			get { return m_bWithinPlate; }
		}
		/// <summary>
		/// By default ratio mode is on exactly when the stripe sits inside a well; subclasses may
		/// override this.
		/// </summary>
		public virtual bool RatioMode {
			get { return m_bWithinWell;	}
		}

		public int StripeAppearance {
			get { return m_nStripeAppearance; }
		}

		public int GroupAppearance {
			get { return m_nGroupAppearance; }
		}

		/// <summary>
		/// Collects the non-empty labels of every stripe in the list, each only once, in list
		/// order. Stripes whose Labels list is null add nothing.
		/// </summary>
		public string[] LabelSet {
			get {
				List<string> lstLabels = new List<string>();

				foreach (StripeData oData in List.Items) {
					List<string> oStripeLabels = oData.Labels;

					if (oStripeLabels != null) {
						foreach (string sLabel in oStripeLabels) {
							if (sLabel.Length > 0 && (lstLabels.Contains(sLabel) == false)) {
								lstLabels.Add(sLabel);
							}
						}
					}
				}

				return lstLabels.ToArray();
			}
		}
		public string PlateFileName {
			get {
				// Finds the nearest earlier stripe keyed "idPlate"; null is returned when there is
				// none.
				PlateData oPlateData = (PlateData) List.FindPrevStripe(this, "idPlate");
				return (oPlateData != null) ? oPlateData.PlateFileName : null;
			}
		}
		#endregion

		/// <summary>
		/// Fixed at one for this class.
		/// </summary>
		public override int NumberOfLabels {
			get { return 1; }
		}
		#region Additional methods

		#region Get informations from list items

		/// <summary>
		/// Counts ReadingLabel actions by exact type, so subclasses are not counted. Any other
		/// action is recursed into, and it only contributes when it is itself an IItemList. A node
		/// that is not an item list yields 0.
		/// </summary>
		public static int GetNumberOfLabels(object objNode) {
			int nNumberOfLabels = 0;
			DocumentManagement.IItemList itemlist = objNode as DocumentManagement.IItemList;

			if (itemlist != null) {
				foreach (object objAction in itemlist.Actions) {
					if (objAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.ReadingLabel)) {
						nNumberOfLabels++;
					} else {
						nNumberOfLabels += GetNumberOfLabels(objAction);
					}
				}
			}

			return nNumberOfLabels;
		}

		/// <summary>
		/// Same recursive walk as GetNumberOfLabels, but it counts MeasurementReading actions.
		/// </summary>
		public static int GetNumberOfReadings(object objNode) {
			int nNumberOfReadings = 0;
			DocumentManagement.IItemList itemlist = objNode as DocumentManagement.IItemList;

			if (itemlist != null) {
				foreach (object objAction in itemlist.Actions) {
					if (objAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.MeasurementReading)) {
						nNumberOfReadings++;
					} else {
						nNumberOfReadings += GetNumberOfReadings(objAction);
					}
				}
			}

			return nNumberOfReadings;
		}

        public Boolean Monochromator
        {
            get
            {
                // The cast throws InvalidCastException if the device is not an
                // XFluorDeviceReaderBase.
                return ((XFluorDeviceReaderBase)base.Device).IsMonochromator;
            }
        }
		
		
		/// <summary>
		/// Depth-first search that stops at the first ReadingLabel whose scan type is not
		/// ModeScanNone. A true result from a nested list also returns at once. With no match, or a
		/// non-list node, the result is false.
		/// </summary>
		public static bool IsScanMeasurement(object objNode) {
			bool bIsScanMeasurement = false;
			DocumentManagement.IItemList oItemList = objNode as DocumentManagement.IItemList;

			if (oItemList != null) {
				foreach (object objAction in oItemList.Actions) {
					if (objAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.ReadingLabel))
					{
							bIsScanMeasurement = CheckScanType(((Garlario.At.DocumentManagement.Reader.ReadingLabel)objAction));

						} else {
						bIsScanMeasurement = IsScanMeasurement(objAction);
					}
					if (bIsScanMeasurement) {
						return bIsScanMeasurement;
					}
				}
			}

			return bIsScanMeasurement;
		}

		protected static bool CheckScanType(Garlario.At.DocumentManagement.Reader.ReadingLabel objLabel) {
			if (objLabel.ScanType == DocumentManagement.ScanMode.ModeScanNone) return false;
			return true;

		}

		/// <summary>
		/// Each pass with a value above 26 subtracts 26 and appends 'A'; the remainder 1..26 is
		/// then appended as 'A'..'Z'. For example, 28 gives "A" and then 2 gives "B", so the result
		/// is "AB".
		/// </summary>
		public static string PosToString(int nValue) {
			string sRet = "";

			while (nValue > 0) {
				if (nValue > 26) {
					nValue -= 26;
					sRet += Convert.ToChar(64 + 1);
				} else {
					// For 1..26 this yields 'A'..'Z', then the loop ends; zero or
					// negative input returns an empty string.
					sRet += Convert.ToChar(nValue + 64);
					nValue = 0;
				}
			}

			return sRet;
		}

		public static string PosToNumber(int nValue) {
			return nValue.ToString();
		}

		/// <summary>
		/// Row letters followed by the column number, e.g. (2, 5) gives "B5".
		/// </summary>
		public static string PosToWell(int nRow, int nCol) {
			return PosToString(nRow) + PosToNumber(nCol);
		}

		/// <summary>
		/// Tries the resource base name followed by 1, 2, 3 and so on, and returns the first name
		/// that no stripe uses. If "…1" and "…2" are taken, it returns "…3". LabelSet is read once
		/// before the loop.
		/// </summary>
		public string GetDefaultLabel() {
			string[] arLabels = LabelSet;
			string sDefaultLabelName = "";
			int nLabelNumber = 1;
			bool bFoundName;

			do {
				sDefaultLabelName = Garlario.At.XFluor.Device.Properties.Resources.DefLabelName + nLabelNumber;
				bFoundName = false;
				foreach (string sLabel in arLabels) {
					if (sLabel == sDefaultLabelName) {
						bFoundName = true;
						break;
					}
				}
				nLabelNumber++;
			} while (bFoundName);

			return sDefaultLabelName;
		}

		#endregion

		#region Virtual file handling methods

		public virtual ObjectDescriptor GetFileDataRatioRoot(bool bAutoWell) { return null; }
		public virtual DocumentManagement.Reader.ReadingLabel GetFileRatioReadingLabel() { return null; }

		public virtual void SetFileCustomData(DocumentManagement.CustomData objData, XFluorReadingStatus objStatus) { }

		#endregion

		#region Measurement specific helper methods

		/// <summary>
		/// Splits s on '|' and rejoins the parts at the given indices, in index order; indices past
		/// the end are skipped. For example, "a|b|c" with [0, 2] gives "a|c". An empty index array
		/// gives "".
		/// </summary>
		protected string DetermineMeasurementRanges(int[] nAbsIndices, string s) {
			string sUsages = "";
			string[] arUsages = s.Split('|');
			int iRes = 0;

			for (iRes = 0; iRes < nAbsIndices.Length; iRes++) {
				if (arUsages.Length > nAbsIndices[iRes]) {
					if (sUsages.Length > 0) {
						sUsages += "|";
					}
					sUsages += arUsages[nAbsIndices[iRes]];
				}
			}

			return sUsages;
		}

		/// <summary>
		/// Two passes: the first counts the entries that start with sMeasMode to size the array,
		/// and the second fills it with their positions. For example, ["Abs1", "Fl", "Abs2"] with
		/// "Abs" gives [0, 2].
		/// </summary>
		protected int[] DetermineMeasurementIndices(string[] sUsages, string sMeasMode) {

			int nAbsNrOf = 0;
			for (int iRes = 0; iRes < sUsages.Length; iRes++) {
				if (sUsages[iRes].StartsWith(sMeasMode)) {
					nAbsNrOf++;
				}
			}
			int[] arResIndex = new int[nAbsNrOf];

			int iIndex = 0;
			for (int iRes = 0; iRes < sUsages.Length; iRes++) {
				if (sUsages[iRes].StartsWith(sMeasMode)) {
					arResIndex[iIndex++] = iRes;
				}
			}

			return arResIndex;
		}

		/// <summary>
		/// Inclusive count of steps between the two ends, whatever their order; a step below 1 is
		/// treated as 1. For example, 700 to 300 with step 10 gives (400 / 10) + 1 = 41.
		/// </summary>
		protected int DetermineNrOfMeasurements(int nFromVal, int nToVal, int nStep) {
			int nTo = Math.Max(nFromVal, nToVal);
			int nFrom = Math.Min(nFromVal, nToVal);
			int nSte = Math.Max(1, nStep);
			int nMeasurements = ((nTo - nFrom) / nSte)+1;
			return nMeasurements;
		}

		/// <summary>
		/// Min and step come from the first range and max from the last. With a null or empty
		/// collection the ref values keep what the caller passed in, and the count is computed from
		/// those.
		/// </summary>
		public int GetMinMaxWavelength(NumRangeCollection oRangeCollectionWavelength, ref int nMin, ref int nMax, ref int nStep) {
			if (oRangeCollectionWavelength != null) {
				for (int i = 0; i < oRangeCollectionWavelength.Count; i++) {
					if (i == 0) {
						nMin = oRangeCollectionWavelength[i].Min;
						nStep = oRangeCollectionWavelength[i].Step;
					}
					if (i == oRangeCollectionWavelength.Count-1) {
						nMax = oRangeCollectionWavelength[i].Max;
					}
				}
			}
			return DetermineNrOfMeasurements(nMin, nMax, nStep);
		}

		protected virtual string DeterminePlateRange() {
			string sPlateFileName = "";
			string sWellRange = "";

			// Walks up through parent stripes. The first "idPlateRange" parent supplies its
			// selected ranges, or "" if nothing is selected. The first "idPlate" parent supplies
			// the full well range of its plate file. If neither is found, the result is "".
			for (StripeData stripeParent = List.FindParentStripe(this); stripeParent != null; stripeParent = List.FindParentStripe(stripeParent)) {
				if (stripeParent.StripeKey == "idPlateRange") {
					if (((RangeData) stripeParent).SelectedPlateRanges == null) {
						break; // the range stripe does not have a selection
					}
					sWellRange = ((RangeData) stripeParent).SelectedPlateRanges;
					break;
				} 
				else if (stripeParent.StripeKey == "idPlate") {
					sPlateFileName = ((PlateData) stripeParent).PlateFileName;
					sWellRange = GetPlateFileWellRange(sPlateFileName);
					break;
				}
			}
			return sWellRange;
		}

		/// <summary>
		/// Returns "" for an empty name, a missing file or content that is not a plate definition.
		/// Otherwise it returns "A1:" followed by the last well, e.g. "A1:H12" for 8 rows and 12
		/// columns.
		/// </summary>
		protected string GetPlateFileWellRange(string sPlateFileName) {
			string sWellRange = "";
			Garlario.At.FileManagement.FileHandling oFile = new Garlario.At.FileManagement.FileHandling();
			if (sPlateFileName == "") {
				return sWellRange;
			}
			if (System.IO.File.Exists(sPlateFileName) == true) {
				DocumentManagement.GarlarioFile oDoc = At.FileManagement.FileHandling.Load(sPlateFileName);
				Garlario.At.DocumentManagement.GarlarioPlateDefinition oPlateDef = oDoc.DocumentContent as Garlario.At.DocumentManagement.GarlarioPlateDefinition;
				if (oPlateDef != null) {
					DocumentManagement.DefinitionRectanglePlateBaseDimensions oRectData = oPlateDef.RectangleBaseDimensions;
					DocumentManagement.DefinitionRectangleWellBaseDimensions oWellData = oPlateDef.WellBaseDimensions;
					sWellRange = String.Format("{0}:{1}", PosToWell(1, 1), PosToWell(oRectData.NROfRows, oRectData.NROfColumns));
				}
			}
			return sWellRange;
		}

		protected bool CheckWavelengthRange(int nFrom, int nTo, int nStep, NumRangeCollection objRange, string strItem) {
			bool bCheckOK = false;
			int nMeasurements = 0;
			int nWLMinTtl = 0;
			int nWLMaxTtl = 0;
			int nWLStp = 0;

			// Device limits come from the range collection; the returned count is not used here.
			nMeasurements = GetMinMaxWavelength(objRange, ref nWLMinTtl, ref nWLMaxTtl, ref nWLStp);
	
			  // Inputs are ten times the nanometre figure and are cut to whole nanometres by
			  // integer division before the cast. For example, 4505 becomes 450.
			  bool bMin = CheckRange((GarlarioDecimal) (decimal) (nFrom / 10), (nWLMinTtl / 10), (nWLMaxTtl / 10), Resources.WavelengthFrom, Resources.Unit_nm);
			  bool bMax = CheckRange((GarlarioDecimal) (decimal) (nTo / 10), (nWLMinTtl / 10), (nWLMaxTtl / 10), Resources.WavelengthTo, Resources.Unit_nm);

			  // Min/max order and step are only checked once both ends are inside the device
			  // range; the method returns true only when every one of these checks passes.
			  if (bMin) {
				  if (bMax) {
						bool bMinMax = CheckMinMax(nFrom / 10, nTo / 10, Resources.Wavelength, Resources.Unit_nm);
						if (bMinMax) {
							// The step must lie between 1 nm and the span; the span is divided by
							// ten after the subtraction.
							bCheckOK = CheckRange((GarlarioDecimal) (decimal) (nStep / 10), 1, (nTo - nFrom) / 10, Resources.Steps, Resources.Unit_nm);
						}
				  }
			  }

			return bCheckOK;
		}

		/// <summary>
		/// Every MultipleReadsGridPattern value except Standard and Custom, in enum declaration
		/// order.
		/// </summary>
		public MultipleReadsDescription[] MultipleReadsTypes {
			get {
				List<MultipleReadsDescription> oTypes = new List<MultipleReadsDescription>();

				foreach (MultipleReadsGridPattern ePattern in Enum.GetValues(typeof(MultipleReadsGridPattern))) {
					switch (ePattern) {
						case MultipleReadsGridPattern.Standard:
						case MultipleReadsGridPattern.Custom:
							continue; // exclude these types.

						default:
							oTypes.Add(new MultipleReadsDescription(ePattern));
							break;
					}
				}
				return oTypes.ToArray();
			}
		}

		/// <summary>
		/// Checks one wavelength against the first and last limits of the device range, on the same
		/// ten-times scale as CheckWavelengthRange.
		/// </summary>
		protected bool CheckSingleWavelength(int nWavelength, NumRangeCollection objRange, string strItem) {
			int nWLMinTtl = 0;
			int nWLMaxTtl = 0;
			int nWLStp = 0;

			GetMinMaxWavelength(objRange, ref nWLMinTtl, ref nWLMaxTtl, ref nWLStp);
			return CheckRange((GarlarioDecimal) (decimal) (nWavelength / 10), nWLMinTtl / 10, nWLMaxTtl / 10, strItem, Resources.Unit_nm);
		}

		/// <summary>
		/// Exact, case-sensitive match against the labels of every stripe in the list except this
		/// one.
		/// </summary>
		protected bool LabelUsedInOtherStrip(string strFind) {

			foreach (StripeData oData in List.Items) {
				if (oData != this) {
					List<string> oStripeLabels = oData.Labels;
					if (oStripeLabels != null) {
						foreach (string sLabel in oStripeLabels) {
							if (sLabel == strFind) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false for Delete and otherwise recomputes the stripe's placement. The cache is
		/// updated and the stripe height is recalculated only when some value differs. The result
		/// is true only in that case, so an unchanged position gives false.
		/// </summary>
		protected virtual bool MeasurementNotification(StripeAction eAction, StripeData objData) {
			bool bNotification = false;

			if (eAction != StripeAction.Delete) {
				// below are common placement/plate checks
				bool bWithinKin = (List.FindParentStripe(this, "idKineticCycle") != null);
				bool bWithinWell = (List.FindParentStripe(this, "idWell") != null);
				bool bWithinPlate = (List.FindParentStripe(this, "idPlate") != null);
				int nGroupAppearance = List.GroupAppearanceInParent(this);
				int nStripeAppearance = List.StripeAppearanceInParent(this);

				if (m_bWithinKinetic != bWithinKin || m_bWithinWell != bWithinWell || m_bWithinPlate != bWithinPlate || m_nGroupAppearance != nGroupAppearance || m_nStripeAppearance != nStripeAppearance) {
					m_bWithinKinetic = bWithinKin;
					m_bWithinWell = bWithinWell;
					m_bWithinPlate = bWithinPlate;
					m_nGroupAppearance = nGroupAppearance;
					m_nStripeAppearance = nStripeAppearance;

					// update the stripe height, because the content of the StripeInfo might have changed.
					if (Stripe != null) {
						Stripe.CalcStripeHeight();
					}

					bNotification = true;
				}
			}


			return bNotification;
		}

		/// <summary>
		/// Picks the largest beam size strictly below the well height, and otherwise the smallest
		/// size. For example, sizes 500, 1000 and 3000 with a well height of 2000 give 1000. With
		/// no sizes, the result is int.MaxValue in both dimensions.
		/// </summary>
		protected Size UpdateAutoBeamSize(NumRange objBeamSizes, Size objWell) {
			int nMaxSize = 0;
			int nMinSize = int.MaxValue;

			Size objBeam = new Size();
			if (objBeamSizes != null) {
				foreach (int nBeamSize in objBeamSizes) {
					if (nBeamSize > nMaxSize && nBeamSize < objWell.Height) {
						nMaxSize = nBeamSize;
					}
					if (nBeamSize < nMinSize) {
						nMinSize = nBeamSize;
					}
				}
			}

			if (nMaxSize > 0) {
				objBeam.Height = objBeam.Width = nMaxSize;
			} else {
				objBeam.Height = objBeam.Width = nMinSize;
			}

			return objBeam;
		}

		/// <summary>
		/// Relies on the WithinKinetic flag cached by MeasurementNotification, so that must have
		/// run first. The found parent is cast without a null check.
		/// </summary>
		protected void UpdateKineticReferenceData(DocumentManagement.Reader.MeasurementReading objMeasurementReading) {
			if (WithinKinetic) {
				KineticCycleData oKineticData = (KineticCycleData) List.FindParentStripe(this, "idKineticCycle");
				objMeasurementReading.RefID = oKineticData.NodeID;
				objMeasurementReading.RefName = "KINETIC.RUN.CYCLE";
				if (oKineticData.UseWaitTime) {
					objMeasurementReading.RefTimeMaxDeviation = oKineticData.WaitTime;
				}
			}
		}

		/// <summary>
		/// Builds a standalone measurement document holding one reading with a single label named
		/// "Label1", filled from the given scan mode, filter, timing and settings.
		/// </summary>
		public DocumentManagement.GarlarioFile GetMeasurementBlockForBlanking(DocumentManagement.ScanMode eMode, DocumentManagement.Reader.ReadingFilter objFilter, DocumentManagement.Reader.ReadingTime objTime, DocumentManagement.Reader.ReadingSettings objSettings) {
			DocumentManagement.GarlarioFile oMeasurementDoc = new DocumentManagement.GarlarioFile();
			oMeasurementDoc.FileFormat = "Garlario.At.Measurement";
			oMeasurementDoc.FileVersion = "1.0.0";
			oMeasurementDoc.GarlarioFileInfo = new Garlario.At.DocumentManagement.FileInfo();
			oMeasurementDoc.GarlarioFileInfo.InfoCreatedFrom = "internal";
			oMeasurementDoc.GarlarioFileInfo.InfoCreatedAt = DateTime.Now;
			oMeasurementDoc.GarlarioFileInfo.InfoCreatedWith = "i-control";
			oMeasurementDoc.GarlarioFileInfo.InfoDescription = "...";
			oMeasurementDoc.GarlarioFileInfo.InfoType = "Garlario.Measurement.Fragment";
			oMeasurementDoc.GarlarioFileInfo.InfoVersion = "1.0.0";

			DocumentManagement.Reader.MeasurementReading oReading = new DocumentManagement.Reader.MeasurementReading();
			DocumentManagement.Reader.ReadingLabel oLabel = new DocumentManagement.Reader.ReadingLabel();
			oLabel.Name = "Label1";
			oLabel.ScanType = eMode;
			oLabel.ExFilter = objFilter;
			oLabel.Timing = objTime;
			oLabel.Settings = objSettings;

			oReading.ReadingLabels.Add(oLabel);
			oMeasurementDoc.DocumentContent = oReading;

			return oMeasurementDoc;
		}
		
		/// <summary>
		/// The fragment is turned into an XML string and passed to the device server. The label and
		/// description dictionary returned by the server is discarded.
		/// </summary>
		protected bool MeasurementParametersBlanked(DocumentManagement.ScanMode eScanMode, DocumentManagement.Reader.ReadingFilter objFilter, DocumentManagement.Reader.ReadingTime objTime, DocumentManagement.Reader.ReadingSettings objSettings) {
			DocumentManagement.GarlarioFile oMeasurements = GetMeasurementBlockForBlanking(eScanMode, objFilter, objTime, objSettings);

			DocumentManagement.XmlSupport oXmlFile = new DocumentManagement.XmlSupport();
			System.Xml.XmlNode oNode = oMeasurements.GetXmlNode(oXmlFile);
			oXmlFile.AddXmlNode(oNode);

			Dictionary<string, string> objLabelsAndDescriptions;
			bool bIsCuvetteBlanked = ((XFluorDeviceReaderBase) DeviceXFluor).Server.IsCuvetteBlanked(oXmlFile.XmlDocumentAsString(), "", out objLabelsAndDescriptions);
			return bIsCuvetteBlanked;
		}
		public virtual void SetReferenceLabel(Garlario.At.DocumentManagement.Reader.ReadingLabel objReadingLabel) {
		}
		/// <summary>
		/// Starts at half the beam width. When a non-empty well is wider than the beam and the free
		/// margin per side is smaller than that, half the margin is used instead. For example, well
		/// 3000 and beam 2000 give 1000, then a margin of 500 and a result of 250. A well no wider
		/// than the beam gives 0.
		/// </summary>
		protected int SetDefaultWellBorder(Size objWellSize, Size objBeamSize) {
			int nWellBorder = objBeamSize.Width / 2;
			if (!objWellSize.IsEmpty) {
				if (objWellSize.Width > objBeamSize.Width) {
					int nMaxBorder = (objWellSize.Width - objBeamSize.Width) / 2;
					if (nMaxBorder < nWellBorder) {
						nWellBorder = nMaxBorder / 2;
					}
				} else {
					nWellBorder = 0;
				}
			}

			return nWellBorder;
		}
		#endregion

		#endregion

	}
}
