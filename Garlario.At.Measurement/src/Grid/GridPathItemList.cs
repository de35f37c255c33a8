namespace Garlario.At.Measurement.Grid
{
	using System.Collections.Generic;

	/// <summary>
	/// Collection of GridPathItems - basically the complete
	///	grid path of the machine
	/// </summary>
	public class GridPathItemList : List<GridPathItem>
    {
		/// <summary>
		/// Count of GridPositions
		/// </summary>
		public int CountPositions 
		{
			get 
			{
				int iCount = 0;
				// Counts positions across all items without regard to MultiChannel, so it can
				// differ from the sum of Points.
				foreach (GridPathItem oItem in this)
				{
					foreach(GridPosition oPosition in oItem.GridPositions)
					{
						++iCount;
					}
				}
				return iCount;
			}
		}
	}
}
