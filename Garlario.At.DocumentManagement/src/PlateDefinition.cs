using System.Drawing;
using System.Xml;
using Garlario.At.Common.Xml;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// Labware definition (content of a *.pdfx file). All lengths are in µm.
	/// </summary>
	public class GarlarioPlateDefinition : IXmlSupport
	{
		/// <summary>Name of the plate.</summary>
		public string Name { get; set; }

		/// <summary>Maker.</summary>
		public string Manufacturer { get; set; }

		/// <summary>Material.</summary>
		public string Material { get; set; }

		/// <summary>Colour of the plate.</summary>
		public Color Color { get; set; }

		/// <summary>Colour as text.</summary>
		public string ColorDescription { get; set; }

		/// <summary>Remark.</summary>
		public string Comment { get; set; }

		/// <summary>Outer dimensions and well grid.</summary>
		public DefinitionRectanglePlateBaseDimensions RectangleBaseDimensions { get; set; } = new DefinitionRectanglePlateBaseDimensions();

		/// <summary>Dimensions of one well.</summary>
		public DefinitionRectangleWellBaseDimensions WellBaseDimensions { get; set; } = new DefinitionRectangleWellBaseDimensions();

		/// <summary>Creates the element of this definition through the given document.</summary>
		public XmlNode GetXmlNode(Document xmlHandler)
		{
			return XmlPersistence.Write(this, xmlHandler);
		}

		/// <summary>Reads this definition back from its element.</summary>
		public void SetXmlNode(XmlNode node)
		{
			XmlPersistence.ReadInto(this, node);
		}
	}

	/// <summary>
	/// Outer dimensions of a rectangular plate and its well grid (µm).
	/// </summary>
	public class DefinitionRectanglePlateBaseDimensions
	{
		/// <summary>Number of well rows.</summary>
		public int NROfRows { get; set; }

		/// <summary>Number of well columns.</summary>
		public int NROfColumns { get; set; }

		/// <summary>Distance of the first column's centres from the left edge.</summary>
		public int FirstColumnDistanceX { get; set; }

		/// <summary>Distance of the last column's centres from the left edge.</summary>
		public int LastColumnDistanceX { get; set; }

		/// <summary>Distance of the first row's centres from the top edge.</summary>
		public int FirstRowDistanceY { get; set; }

		/// <summary>Distance of the last row's centres from the top edge.</summary>
		public int LastRowDistanceY { get; set; }

		/// <summary>Same as FirstRowDistanceY.</summary>
		public int FirstColumnDistanceY
		{
			get { return FirstRowDistanceY; }
		}

		/// <summary>Same as LastRowDistanceY.</summary>
		public int LastColumnDistanceY
		{
			get { return LastRowDistanceY; }
		}

		/// <summary>Outer length.</summary>
		public int OutsideX { get; set; }

		/// <summary>Outer width.</summary>
		public int OutsideY { get; set; }

		/// <summary>Height of the plate.</summary>
		public int Height { get; set; }

		/// <summary>Height with cover.</summary>
		public int HeightWithCover { get; set; }

		/// <summary>Allowed deviation of the height.</summary>
		public int HeightTolerance { get; set; }

		/// <summary>Height of the skirt.</summary>
		public int SkirtHeight { get; set; }
	}

	/// <summary>
	/// Dimensions of one well (µm).
	/// </summary>
	public class DefinitionWellBaseDimensions
	{
		/// <summary>Shape of the opening.</summary>
		public PlateWellTopShape TopShape { get; set; }

		/// <summary>Shape of the bottom.</summary>
		public PlateWellBottomShape BottomShape { get; set; }

		/// <summary>Size of the opening in x.</summary>
		public int X { get; set; }

		/// <summary>Size of the opening in y.</summary>
		public int Y { get; set; }

		/// <summary>Depth.</summary>
		public int Z { get; set; }

		/// <summary>Size of the bottom in x.</summary>
		public int BottomX { get; set; }

		/// <summary>Size of the bottom in y.</summary>
		public int BottomY { get; set; }

		/// <summary>Working volume in µl.</summary>
		public int WorkingVolume { get; set; }
	}

	/// <summary>
	/// Dimensions of a well of a rectangular plate.
	/// </summary>
	public class DefinitionRectangleWellBaseDimensions : DefinitionWellBaseDimensions
	{
	}
}
