namespace Garlario.At.Measurement.Grid
{
	using System;
	
	/// <summary>
	///	One position in the table grid
	/// </summary>
	public class GridPosition : ICloneable
	{
		private int m_iCoordX;
		private int m_iCoordY;
		private int m_iGridX;
		private int m_iGridY;
		private string m_iGridPosName;
	
		/// <summary>
		/// Default Construktor
		/// </summary>
		public GridPosition()
		{
			// Default name is NO_POS_NAME = this GridPosition will not be considered!
			m_iGridPosName = "NO_POS_NAME";
		}

		/// <summary>
		/// Constructor with inizialisation parameters
		/// </summary>
		/// <param name="iCoordX"></param>
		/// <param name="iCoordY"></param>
		/// <param name="iGridX"></param>
		/// <param name="iGridY"></param>
		/// <param name="sPosName"></param>
		public GridPosition(int iCoordX, int iCoordY, int iGridX, int iGridY, string sPosName)
		{
			m_iCoordX    = iCoordX;
			m_iCoordY    = iCoordY;
			m_iGridX     = iGridX;
			m_iGridY     = iGridY;
			m_iGridPosName = sPosName;
		}

		/// <summary>
		/// Set/Get CoordinateX - Position of table in X coordinates
		/// </summary>
		public int CoordinateX
		{
			get
			{
				return m_iCoordX;
			}
			set
			{
				m_iCoordX = value;
			}
		}

		/// <summary>
		/// Set/Get CoordinateY - Position of table in Y coordinates
		/// </summary>
		public int CoordinateY
		{
			get
			{
				return m_iCoordY;
			}
			set
			{
				m_iCoordY = value;
			}
		}

		/// <summary>
		/// Set/Get GridX - Grid index of X coordinate
		/// </summary>
		public int GridX
		{
			get
			{
				return m_iGridX;
			}
			set
			{
				m_iGridX = value;
			}
		}

		/// <summary>
		/// Set/Get GridY - Grid index of Y coordinate
		/// </summary>
		public int GridY
		{
			get
			{
				return m_iGridY;
			}
			set
			{
				m_iGridY = value;
			}
		}

		/// <summary>
		/// Set GridPosName - Optional user defined name for this grid position
		/// </summary>
		public string GridPosName
		{
			get
			{
				return m_iGridPosName;
			}
			set
			{
				m_iGridPosName = value;
			}
		}

        /// <summary>
        /// Clones this instance of GridPosition and returns a
        /// cloned GridPosition object.
        /// </summary>
        /// <returns>Returns CloneGridPosition object cloned from this GridPosition instance.</returns>
        public object Clone()
        {
            // Every field is a value type or an immutable string, so copying them gives an
            // independent instance.
            GridPosition cloneGridPosition = new GridPosition();

            cloneGridPosition.m_iCoordX = m_iCoordX;
			cloneGridPosition.m_iCoordY = m_iCoordY;
			cloneGridPosition.m_iGridX = m_iGridX;
			cloneGridPosition.m_iGridY = m_iGridY;
			cloneGridPosition.m_iGridPosName = m_iGridPosName;
             
            return cloneGridPosition;
        }
    }
}
