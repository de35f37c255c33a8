using System;
using System.Drawing;
using System.IO;
using Garlario.At.DocumentManagement;

namespace Garlario.At.FileManagement
{
	/// <summary>
	/// Tells whether a plate may be offered.
	/// </summary>
	public delegate bool PlateListItemCheckDelegate(PlateListItem plate);

	/// <summary>
	/// One plate definition file as shown in the plate lists: its path and the plate's dimensions (µm).
	/// </summary>
	public class PlateListItem
	{
		/// <summary>
		/// Dimensions of the plate and its wells (lengths in µm, volume in µl).
		/// </summary>
		public class PlateItemValue
		{
			public int HeightTolerance;
			public int PlateHeight;
			public int PlateHeightWithCover;
			public int SkirtHeight;
			public int PlateWidthX;
			public int PlateWidthY;
			public int WorkingVolume;
			public Rectangle RectWell;
			public PlateWellTopShape Topshape;
		}

		private string m_sFullPath;
		private string m_sName;
		private int m_iPlateSizeCols;
		private int m_iPlateSizeRows;
		private PlateItemValue m_oValue = new PlateItemValue();

		/// <summary>
		/// Item of the plate definition read from the file.
		/// </summary>
		public PlateListItem(string fullPath, GarlarioPlateDefinition plateDefinition)
		{
			m_sFullPath = fullPath;
			m_sName = plateDefinition.Name;

			DefinitionRectanglePlateBaseDimensions oPlate = plateDefinition.RectangleBaseDimensions;
			m_iPlateSizeCols = oPlate.NROfColumns;
			m_iPlateSizeRows = oPlate.NROfRows;
			m_oValue.PlateHeight = oPlate.Height;
			m_oValue.PlateHeightWithCover = oPlate.HeightWithCover;
			m_oValue.HeightTolerance = oPlate.HeightTolerance;
			m_oValue.SkirtHeight = oPlate.SkirtHeight;
			m_oValue.PlateWidthX = oPlate.OutsideX;
			m_oValue.PlateWidthY = oPlate.OutsideY;

			DefinitionWellBaseDimensions oWell = plateDefinition.WellBaseDimensions;
			m_oValue.WorkingVolume = oWell.WorkingVolume;
			m_oValue.RectWell = new Rectangle(0, 0, oWell.X, oWell.Y);
			m_oValue.Topshape = oWell.TopShape;
		}

		/// <summary>
		/// Full path of the plate definition file.
		/// </summary>
		public string FullPath
		{
			get { return m_sFullPath; }
		}

		/// <summary>
		/// File name without folder and extension; scripts name their plate by it.
		/// </summary>
		public string FilenameWithoutExtension
		{
			get { return Path.GetFileNameWithoutExtension(m_sFullPath); }
		}

		/// <summary>
		/// Number of wells.
		/// </summary>
		public int Size
		{
			get { return m_iPlateSizeCols * m_iPlateSizeRows; }
		}

		public int PlateHeight
		{
			get { return m_oValue.PlateHeight; }
		}

		public int PlateWidthX
		{
			get { return m_oValue.PlateWidthX; }
		}

		public int PlateWidthY
		{
			get { return m_oValue.PlateWidthY; }
		}

		public int PlateSizeCols
		{
			get { return m_iPlateSizeCols; }
		}

		public int PlateSizeRows
		{
			get { return m_iPlateSizeRows; }
		}

		/// <summary>
		/// All dimensions of the plate.
		/// </summary>
		public PlateItemValue PlateListItemValue
		{
			get { return m_oValue; }
		}

		/// <summary>
		/// The shown text: the plate's name, or the file name when the plate has none.
		/// </summary>
		public override string ToString()
		{
			return string.IsNullOrEmpty(m_sName) ? FilenameWithoutExtension : m_sName;
		}
	}
}
