using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Garlario.At.Common.Controls;
using Garlario.At.Common;
using Garlario.At.FileManagement;
using Garlario.At.DocumentManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.XFluor.Core;
using System.IO;
using System.Drawing;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
	
	[Serializable]
	public class RangeData : XFluorStripeData, ISerializable
	{
		#region Defines

		public const string DefStripeKey = "idPlateRange";
		public const string DefGroupKey = "grpLabWare";
		#endregion

		#region Members

		protected Rectangle m_objSelRect = new Rectangle(0, 0, 0, 0);
		/// <summary>
		/// Max Anzahl Spalten
		/// </summary>
		protected int m_iMaxNumberOfColumns = 1;
		/// <summary>
		/// Max Anzahl Reihen
		/// </summary>
		protected int m_iMaxNumberOfRows = 1;
		/// <summary>
		/// Filname of "Plate define" file
		/// </summary>
		private string m_sPlateFileName;
		/// <summary>
		/// Well size in mikro meters
		/// </summary>
		protected Size m_SizeWellMueM;
		/// <summary>
		/// Distance of first well to plate corner
		/// </summary>
		protected Point m_PtDistancesFirstWell_MueM;
		/// <summary>
		/// Distance of last well to plate corner
		/// </summary>
		protected Point m_PtDistancesLastWell_MueM;
		/// <summary>
		/// Holds the selected Ranges
		/// </summary>
		protected string m_sSelectedPlateRange = null;
		protected Color m_rgbColor;
		/// <summary>
		/// Well shape (Round, Square) for visualisation
		/// </summary>
		protected PlateWellTopShape m_eWellTopShape = PlateWellTopShape.Round;
		/// <summary>
		/// Indicates whether a plate was found
		/// </summary>
		protected bool m_bPlateFound = false;

		#endregion

		#region Properties

		#region SelectionRectangle

		public Rectangle SelectionRectangle
		{
			get { return m_objSelRect; }
			set
			{
				UndoHandler();
				m_objSelRect = value;
				StripeChanged();
			}
		}

		#endregion

		#region MaxNumberOfColumns

		public int MaxNumberOfColumns
		{
			get { return m_iMaxNumberOfColumns; }
			set
			{
				UndoHandler();
				m_iMaxNumberOfColumns = value;
				StripeChanged();
			}
		}

		#endregion

		#region MaxNumberOfRows

		public int MaxNumberOfRows
		{
			get { return m_iMaxNumberOfRows; }
			set
			{
				UndoHandler();
				m_iMaxNumberOfRows = value;
				StripeChanged();
			}
		}

		#endregion

		#region WellSizeMueM

		public Size WellSizeMueM
		{
			get { return m_SizeWellMueM; }
			set
			{
				UndoHandler();
				m_SizeWellMueM = value;
				StripeChanged();
			}
		}

		#endregion

		#region DistancesFirstWell_MueM

		public Point DistancesFirstWell_MueM
		{
			get { return m_PtDistancesFirstWell_MueM; }
			set
			{
				UndoHandler();
				m_PtDistancesFirstWell_MueM = value;
				StripeChanged();
			}
		}

		#endregion

		#region DistancesLastWell_MueM

		public Point DistancesLastWell_MueM
		{
			get { return m_PtDistancesLastWell_MueM; }
			set
			{
				UndoHandler();
				m_PtDistancesLastWell_MueM = value;
				StripeChanged();
			}
		}

		#endregion

		#region PlateFileName

		public string PlateFileName
		{
			get { return m_sPlateFileName; }
			set
			{
				UndoHandler();
				m_sPlateFileName = value;
				StripeChanged();
			}
		}

		#endregion

		#region PlateColor

		public Color PlateColor
		{
			get
			{
				return m_rgbColor;
			}

			set
			{
				UndoHandler();
				m_rgbColor = value;
				StripeChanged();
			}
		}

		#endregion

		#region SelectedRange

		public string SelectedPlateRanges
		{
			get { return m_sSelectedPlateRange; }
			set
			{
				UndoHandler();
				m_sSelectedPlateRange = value;
				StripeChanged();
			}
		}

		#endregion

		#region PlateFound

		public bool PlateFound { get { return m_bPlateFound; } }

		#endregion PlateFound

		#region WellTopShape

		public eWellForm WellTopShape
		{
			get
			{
				eWellForm wellform = eWellForm.Round;
				if (m_eWellTopShape == PlateWellTopShape.Square || m_eWellTopShape == PlateWellTopShape.RoundedSquare)
				{
					wellform = eWellForm.Square;
				}
				return wellform;
			}
		}

		#endregion

		#endregion

		#region Construction

		public RangeData()
			: base()
		{
			// Set stripe data
			StripeTitle = Resources.StripNamePartOfPlate;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeRange.ToBitmap();
			IsActionStripe = true;
			ChildStripes = true;

			// Init own data
			m_iMaxNumberOfColumns = 1;
			m_iMaxNumberOfColumns = 1;
			m_SizeWellMueM = new Size();
			m_PtDistancesFirstWell_MueM = new Point();
			m_PtDistancesLastWell_MueM = new Point();
			UpdatePlateDependetValues();
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		public RangeData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}

		// Must override serialization constructor/methods without serialization attributes in
		// any derived class:
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);
			objInfo.AddValue("SelectedRange", m_sSelectedPlateRange);
		}

		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);
			m_sSelectedPlateRange = objInfo.GetString("SelectedRange");
		}

		#endregion Construction

		#region IsAutoGenerated

		/// <summary>
		/// Check if sampleCase range is auto generated
		/// </summary>
		public static bool IsAutoGenerated(PlateRange objAction)
		{
			return ((PlateRange)objAction).Auto;
		}

		#endregion//IsAutoGenerated

		#region Base Data
		protected override void InitStripeData()
		{
			UpdatePlateDependetValues();
		}

		#endregion

		#region CleanUp

		/// <summary>
		/// Clean stripe data
		/// </summary>
		public override void CleanStripeData()
		{
		}

		#endregion

		#region Clone

		/// <summary>
		/// Clone Stripe with reference data
		/// </summary>
		/// <param name="objReference">Reference object data</param>
		public override void CloneData(StripeData objReference)
		{
			RangeData obj = (RangeData)objReference;
			SelectedPlateRanges = obj.SelectedPlateRanges;
		}

		#endregion

		/// <summary>
		/// Set default stripe data
		/// </summary>
		protected override StripesBar MakeNewStripe()
		{
			RangeStripe objStripe = new RangeStripe();
			return objStripe;
		}

		#region Static help functions

		/// <summary>
		/// Returns an empty string for zero or negative values.
		/// </summary>
		public static string PosToString(int nValue)
		{
			string sPos = "";

			// Max Rows = 99 -> 2 Letters
			for (; nValue > 0; nValue = (nValue - 1) / 26)
			{
				sPos = Convert.ToChar((nValue - 1) % 26 + 65) + sPos;
			}

			return sPos;
		}

		public static string PosToNumber(int nValue)
		{
			return nValue.ToString();
		}

		/// <summary>
		/// A well is named by row letter plus column number, so row 2, column 5 gives "B5".
		/// </summary>
		public static string PosToWell(int nRow, int nCol)
		{
			return PosToString(nRow) + PosToNumber(nCol);
		}
		#endregion Static help functions


		/// <summary>
		/// Reads the plate file named by the first plate stripe. Without a plate, the selection is
		/// cleared to "" so that validation flags the range as empty.
		/// </summary>
		protected void UpdatePlateDependetValues()
		{
			if (List != null)
			{
				PlateData objPlate = (PlateData)List.GetStripe("idPlate", 1);
				if (objPlate != null)
				{
					m_sPlateFileName = objPlate.PlateFileName;
					m_bPlateFound = true;
					UpdateValuesFromFile();
				}
				else
				{
					// An empty string, unlike null, stops UpdateValuesFromFile from later filling
					// in the full-plate default.
					m_sSelectedPlateRange = "";
					m_bPlateFound = false;
				}
				UpdateStripe();
			}
		}

		protected void UpdateValuesFromFile()
		{
			FileHandling objFh = new FileHandling();
			// The empty check comes before File.Exists. A null name passes this check, and
			// File.Exists returns false for it.
			if (m_sPlateFileName == "")
			{
				return;
			}
			if (File.Exists(m_sPlateFileName))
			{
				GarlarioFile objFile = FileHandling.Load(m_sPlateFileName);

				if (objFile.DocumentContent is GarlarioPlateDefinition)
				{
					GarlarioPlateDefinition objPlateContent = (GarlarioPlateDefinition)objFile.DocumentContent;
					DefinitionRectanglePlateBaseDimensions objRectBaseDim = objPlateContent.RectangleBaseDimensions;
					DefinitionWellBaseDimensions objWellBaseDim = objPlateContent.WellBaseDimensions;

					m_iMaxNumberOfColumns = objRectBaseDim.NROfColumns;
					m_iMaxNumberOfRows = objRectBaseDim.NROfRows;
					m_SizeWellMueM.Width = objWellBaseDim.X;
					m_SizeWellMueM.Height = objWellBaseDim.Y;
					m_eWellTopShape = objWellBaseDim.TopShape;
					m_PtDistancesFirstWell_MueM.X = objRectBaseDim.FirstColumnDistanceX;
					m_PtDistancesFirstWell_MueM.Y = objRectBaseDim.FirstColumnDistanceY;
					m_PtDistancesLastWell_MueM.X = objRectBaseDim.LastColumnDistanceX;
					m_PtDistancesLastWell_MueM.Y = objRectBaseDim.LastColumnDistanceY;
					m_rgbColor = objPlateContent.Color;

					// Set max range (e.g. A1:H8) if not loaded from koba
					if (m_sSelectedPlateRange == null)
					{
						// For an 8×12 plate this gives "A1:H12|". The trailing '|' separates
						// ranges and is trimmed before display or save.
						m_sSelectedPlateRange = string.Format("{0}:{1}|", PosToWell(1, 1), PosToWell(objRectBaseDim.NROfRows, objRectBaseDim.NROfColumns));
					}
				}
			}
		}

		#region Load - Save

		#region Helper functions

		public override List<StripeInfo> GetStripeInfo()
		{
			// Create data array
			List<StripeInfo> objStripeInfo = new List<StripeInfo>();

			// Remove trailing '|' that is added in 'GetPlateRangeFromPlateRanges()'.
			string sPlateRange = (m_sSelectedPlateRange ?? "").TrimEnd('|');
			// Check if any range is present; otherwise show nullstring
			if (string.IsNullOrEmpty(sPlateRange))
			{
				sPlateRange = Properties.Resources.MarkerEmpty;
			}

			objStripeInfo.Add(new StripeInfo(Properties.Resources.Range, sPlateRange));
			return objStripeInfo;
		}

		public override void UpdateData()
		{
			UpdatePlateDependetValues();
		}

		protected override void ValidateMinMaxIndent()
		{
			// Search parent PlateData
			PlateData objPlate = (PlateData)List.FindPrevStripe(this, "idPlate");
			if (objPlate != null)
			{
				MinIndent = objPlate.Indent + 1;
				// The min and max indent are equal, so the range must sit exactly one level under
				// its plate, or at the top level without one.
				MaxIndent = objPlate.Indent + 1;
			}
			else
			{
				MinIndent = 0;
				MaxIndent = 0;
			}
		}

		#endregion Helper functions
		#endregion Load - Save

		#region Verify (Optional)

		/// <summary>
		/// Validate helper
		/// </summary>
		protected override void ValidateStripe()
		{
			if (List.FindParentStripe(this, "idPlate") == null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PartOfPlateWithoutPlate));
			}

			if (string.IsNullOrEmpty(m_sSelectedPlateRange))
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PartOfPlateEmpty));
			}
			if (!this.List.StripeHasAction(this))
			{
				SetStripeError(new StripeError(StripesState.Warning, Properties.Resources.ACT_PlateWithoutAction));
			}

			if (!IsPlateIn)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PlateMovedOut));
			}
		}

		#endregion

		protected override void StripeNotification(StripeAction eAction, StripeData objData)
		{
			if (objData.StripeKey == "idPlate")
			{
				UpdateData();
			}
		}

		#region Data

		public static PlateRange GetDefaultData(CyclePlate objPlate)
		{
			PlateRange objRange = new PlateRange();
			// This default is used when no plate is given or the plate file cannot be read. Auto
			// stays false in that case.
			objRange.Range = "A1~H12";

			if (objPlate != null)
			{
				FileHandling objFh = new FileHandling();
				string sPath = objFh.PlateDefinitionFolder;
				// The plate name is combined into "<folder>/<name>.pdfx" inside the plate
				// definition folder.
				string sFilename = Path.Combine(sPath, objPlate.PlateName + ".pdfx");
				if (File.Exists(sFilename))
				{
					// Load plate
					GarlarioFile objFile = FileHandling.Load(sFilename);

					// Verify plate type
					if (objFile.DocumentContent is GarlarioPlateDefinition)
					{
						// Create plate object
						GarlarioPlateDefinition objPlateDef = (GarlarioPlateDefinition)objFile.DocumentContent;

						// Get plate base dimensions
						DefinitionRectanglePlateBaseDimensions objRectBaseDim = objPlateDef.RectangleBaseDimensions;

						string sFrom = GridPositionName.NumericsToAlphaNumericString(1, 1, GridBasedTo.One);
						string sTo = GridPositionName.NumericsToAlphaNumericString(objRectBaseDim.NROfRows, objRectBaseDim.NROfColumns, GridBasedTo.One);
						objRange.Range = sFrom + "~" + sTo;
						// Auto marks ranges derived from the plate size, which IsAutoGenerated
						// reports.
						objRange.Auto = true;
					}
				}
			}
			return objRange;
		}

		/// <summary>
		/// Get file data
		/// </summary>
		/// <returns>Object descriptor</returns>
		protected override ObjectDescriptor GetFileData()
		{
			// Upadate CyclePlate string before getting stripe info 
			Stripe.UpdateParameterString();

			// Create return data
			PlateRange objData = new PlateRange();
			// An empty selection is saved as the whole plate, using the maximum row and column
			// counts last read from the plate file.
			if (string.IsNullOrEmpty(m_sSelectedPlateRange))
			{
				// no well selected -> set whole plate to be measured
				string sFrom = GridPositionName.NumericsToAlphaNumericString(1, 1, GridBasedTo.One);
				string sTo = GridPositionName.NumericsToAlphaNumericString(m_iMaxNumberOfRows, m_iMaxNumberOfColumns, GridBasedTo.One);
				objData.Range =  sFrom + ":" + sTo;
			}
			else
			{
				// Remove trailing '|' that is added in 'GetPlateRangeFromPlateRanges()'.
				objData.Range = m_sSelectedPlateRange.TrimEnd('|');
			}

			objData.ID = GetNextNodeID(true);

			// Create object
			ObjectDescriptor objODescr = new ObjectDescriptor(objData);

			// exit
			return objODescr;
		}

		/// <summary>
		/// Set file data
		/// </summary>
		/// <param name="objNode">Object data</param>
		/// <param name="objStatus">Status array</param>
		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			// Create cast object
			PlateRange objData = (PlateRange)objNode.Root;

			if (objData.Range != null)
			// Kobra uses A1:H12, Plate.pdfx A1~H12 as parameter
			{
				// Both separators are stored as ':' so that display and save work the same for
				// either source. A null range keeps the current selection.
				m_sSelectedPlateRange = objData.Range.Replace('~', ':');
			}
		}


		#endregion Data
	}
}
