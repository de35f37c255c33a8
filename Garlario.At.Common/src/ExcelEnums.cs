/*
 * Enumerations for Excel alignment, cell style, chart type, gallery type and plot direction, with
 * every member pinned to an explicit integer so reordering members never changes a value.
 */
namespace Garlario.At.Common
{
	/// <summary>
	/// No member is zero, so a default ExcelAlignment holds a value that matches none of these
	/// names.
	/// </summary>
	public enum ExcelAlignment
	{
		Left = -4131,
		Center = -4108,
		Right = -4152
	}

	/// <summary>
	/// Values run 0 to 5 in order, and General is what an unset field holds.
	/// </summary>
	public enum ExcelCellStyle
	{
		General = 0,
		Number = 1,
		Date = 2,
		Time = 3,
		Percentage = 4,
		Text = 5
	}

	/// <summary>
	/// Values run from 51 to 112 except Bubble, and 0 has no name, so a cast from an arbitrary int
	/// can give an unnamed value.
	/// </summary>
	public enum ExcelChartType
	{
		ColumnClustered = 51,
		ColumnStacked = 52,
		ColumnStacked100 = 53,
		ColumnClustered3D = 54,
		ColumnStacked3D = 55,
		ColumnStacked3D100 = 56,
		BarClustered = 57,
		BarStacked = 58,
		BarStacked100 = 59,
		BarClustered3D = 60,
		BarStacked3D = 61,
		BarStacked3D100 = 62,
		LineStacked = 63,
		LineStacked100 = 64,
		LineMarkers = 65,
		LineMarkersStacked = 66,
		LineMarkersStacked100 = 67,
		PieOfPie = 68,
		PieExploded = 69,
		PieExploded3D = 70,
		BarOfPie = 71,
		XYScatterSmooth = 72,
		XYScatterSmoothNoMarkers = 73,
		XYScatterLines = 74,
		XYScatterLinesNoMarkers = 75,
		AreaStacked = 76,
		AreaStacked100 = 77,
		AreaStacked3D = 78,
		AreaStacked3D100 = 79,
		DoughnutExploded = 80,
		RadarMarkers = 81,
		RadarFilled = 82,
		Surface = 83,
		SurfaceWireframe = 84,
		SurfaceTopView = 85,
		SurfaceTopViewWireframe = 86,
		/// <summary>
		/// Bubble sits outside the run at 15, while Bubble3DEffect continues it at 87.
		/// </summary>
		Bubble = 15,
		Bubble3DEffect = 87,
		StockHLC = 88,
		StockOHLC = 89,
		StockVHLC = 90,
		StockVOHLC = 91,
		CylinderColClustered = 92,
		CylinderColStacked = 93,
		CylinderColStacked100 = 94,
		CylinderBarClustered = 95,
		CylinderBarStacked = 96,
		CylinderBarStacked100 = 97,
		CylinderCol = 98,
		ConeColClustered = 99,
		ConeColStacked = 100,
		ConeColStacked100 = 101,
		ConeBarClustered = 102,
		ConeBarStacked = 103,
		ConeBarStacked100 = 104,
		ConeCol = 105,
		PyramidColClustered = 106,
		PyramidColStacked = 107,
		PyramidColStacked100 = 108,
		PyramidBarClustered = 109,
		PyramidBarStacked = 110,
		PyramidBarStacked100 = 111,
		PyramidCol = 112
	}

	/// <summary>
	/// Positive and negative values are mixed here, and 0 has no member.
	/// </summary>
	public enum ExcelGalleryType
	{
		Area = 1,
		Bar = 2,
		Column = 3,
		Line = 4,
		Pie = 5,
		Radar = -4151,
		XYScatter = -4169,
		Combination = -4111,
		Area3D = -4098,
		Bare3D = -4099,
		Column3D = -4100,
		Line3D = -4101,
		Pie3D = -4102,
		Surface3D = -4103,
		Doughnut = -4120,
		DefaultAutoFormat = -1
	}

	/// <summary>
	/// Because 0 has no name, a default ExcelPlotBy is neither Rows nor Columns.
	/// </summary>
	public enum ExcelPlotBy
	{
		Rows = 1,
		Columns = 2
	}
}
