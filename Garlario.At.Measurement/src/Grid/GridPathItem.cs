using System.Collections.Generic;

namespace Garlario.At.Measurement.Grid
{
	/// <summary>
	/// One item in the machine's grid path
	/// (basically a wrapper around GridPositions) 
	/// </summary>
    public class GridPathItem
    {
        private readonly List<GridPosition> m_GridPositions = new List<GridPosition>();
        private bool m_bMultiChannel = false;
        private GridPosition m_oPositionTo = null;
        private int m_iCount = 0;

		/// <summary>
		/// Is this a multi channel grid path item?
		/// </summary>
        public bool MultiChannel
        {
            get
            {
                return m_bMultiChannel;
            }
            set
            {
                m_bMultiChannel = value;
                // Only freezes the end point and count the first time multi channel is switched on
                // with positions present and no To set yet; later additions do not move To or
                // Points.
                if ((m_bMultiChannel == true) && (m_oPositionTo == null) && (m_GridPositions.Count > 0))
                {
                    // Example: with 4 positions, To becomes the fourth one and Points becomes 4.
                    m_oPositionTo = m_GridPositions[m_GridPositions.Count - 1];
                    m_iCount = m_GridPositions.Count;
                }

            }
        }

		/// <summary>
		/// First GridPosition
		/// </summary>
        public GridPosition From
        {
            get
            {
                // Throws ArgumentOutOfRangeException when the list is empty.
                return m_GridPositions[0];
            }
        }

		/// <summary>
		/// Last GridPosition
		/// </summary>
        public GridPosition To
        {
            get
            {
                if (m_bMultiChannel)
                {
                    // In multi channel mode this is the frozen or explicitly set end point and may
                    // be null if To was never set.
                    return m_oPositionTo;
                }
                else
                {
                    // Throws when the list is empty.
                    return m_GridPositions[m_GridPositions.Count-1];
                }
            }
            set
            {
                // The stored value is only read back while MultiChannel is true.
                m_oPositionTo = value;
            }
        }
        /// <summary>
        /// How many total GridPositions are in this object?
        /// </summary>
        public int Points
        {
            get
            {
                if (MultiChannel)
                    return m_iCount;
                return m_GridPositions.Count;
            }
            set
            {
                // The stored count is only read back while MultiChannel is true.
                m_iCount = value;
            }
        }

        /// <summary>
        /// List of all GridPosition in this object
        /// </summary>
        public List<GridPosition> GridPositions
        {
            get
            {
                // The live list is returned, so callers can change it directly.
                return m_GridPositions;
            }
        }

        /// <summary>
        /// Add a GridPosition to GridPositions list
        /// </summary>
		/// <param name="iCoordX"></param>
		/// <param name="iCoordY"></param>
		/// <param name="iGridX"></param>
		/// <param name="iGridY"></param>
		/// <param name="sPosName"></param>
       	public void AddGridPosition(int iCoordX, int iCoordY, int iGridX, int iGridY, string sPosName)
		{
			m_GridPositions.Add(new GridPosition(iCoordX, iCoordY, iGridX, iGridY, sPosName));
		}

        /// <summary>
        /// Add a GridPosition to GridPositions list
        /// </summary>
		/// <param name="gridPos"></param>
       	public void AddGridPosition(GridPosition gridPos)
		{
			m_GridPositions.Add(gridPos);
		}

		/// <summary>
		/// Add GridPositions collection to GridPositions list
		/// </summary>
		/// <param name="gridPositions"></param>
        public void AddGridPositions(System.Collections.Generic.IEnumerable<GridPosition> gridPositions)
        {
            m_GridPositions.AddRange(gridPositions);
        }
    }
}
