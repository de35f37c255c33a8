using System;
using Garlario.At.DocumentManagement;

namespace Garlario.At.Measurement.Grid
{
    /// <summary>
    /// Iterates the selected blocks of a plate for a reader with several reading channels when all
    /// wells are read with one (preferred) channel. Positions are given for the first channel, so
    /// each well's Y position is shifted by the distance of the preferred channel from the first.
    /// Channels are counted from 1.
    /// </summary>
    public class DedicatedChannelIterator : IIterator
    {
        private readonly MultiSelectionGridIterator m_oIterator;
        private readonly int m_iOffsetY;

        public DedicatedChannelIterator(DefinitionRectanglePlateBaseDimensions plateDimensions, int iDistanceBetweenChannels, int iPreferredChannel)
        {
            m_oIterator = new MultiSelectionGridIterator(plateDimensions);
            m_iOffsetY = (iPreferredChannel - 1) * iDistanceBetweenChannels;
        }

        public IterationDirection Direction
        {
            get { return m_oIterator.Direction; }
        }

        /// <summary>
        /// True when a well of the selection (with its read spots, if read several times) lies
        /// beyond the Y position the first channel reaches.
        /// </summary>
        public static bool IsDedicatedChannelNecessary(GarlarioPlateDefinition plate, int iMaxYPosForFirstChannel, IterationStart eStart,
            IterationDirection eDirection, IterationStepping eStepping, IterationOptimization eOptimization, string sMultiRange, bool bMultipleReadsPerWell)
        {
            int iMargin = bMultipleReadsPerWell ? plate.WellBaseDimensions.Y / 2 : 0;
            MultiSelectionGridIterator oIterator = new MultiSelectionGridIterator(plate.RectangleBaseDimensions);
            for (GridPathItem oItem = oIterator.First(eStart, eDirection, eStepping, eOptimization, sMultiRange); oItem != null; oItem = oIterator.Next())
            {
                foreach (GridPosition oPosition in oItem.GridPositions)
                {
                    if (oPosition.CoordinateY + iMargin > iMaxYPosForFirstChannel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public GridPathItem First(IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping, IterationOptimization eOptimization, string sMultiRange)
        {
            return Shift(m_oIterator.First(eStart, eDirection, eStepping, eOptimization, sMultiRange));
        }

        public GridPathItem Next()
        {
            return Shift(m_oIterator.Next());
        }

        private GridPathItem Shift(GridPathItem oItem)
        {
            if (oItem != null)
            {
                foreach (GridPosition oPosition in oItem.GridPositions)
                {
                    oPosition.CoordinateY -= m_iOffsetY;
                }
            }
            return oItem;
        }
    }
}
