using System;
using System.Linq;
using Garlario.At.DocumentManagement;
using Garlario.At.Common;

namespace Garlario.At.Measurement.Grid
{
    /// <summary>
    /// The MultiSelectionGridIterator enables the iteration over multiple grid selection ranges
    /// for usage in 'all well selection' within a retractable grid container
    /// 
    /// 2012-02-13: implement only 'basic' iterator funtionality needed for container collect/recollect sequence
    /// </summary>
    public class MultiSelectionGridIterator : IIterator
    {
        private DefinitionRectanglePlateBaseDimensions m_oPlateDimensions;

        // complete list of block ranges e.g. { "D4/B7", "A9/B12", "A1/C3" }
        private string[] m_oBlockRanges = null;

        // current iterator and block idx
        private RectangularGridIterator m_oIterator = null;
        private int m_iCurrentBlock = 0;

        // private iteration cache
        private IterationStart m_eStart = IterationStart.LeftTop;
        private IterationDirection m_eDirection = IterationDirection.Rowwise;
        private IterationStepping m_eStepping = IterationStepping.Position;
        private IterationOptimization m_eOptimization = IterationOptimization.Bidirectional;
                
        /// <summary>
        /// Zero-based bounds of the block being walked, filled in by StartNewBlock.
        /// </summary>
        private int m_iStartRow = 0;
        private int m_iStartColumn = 0;
        private int m_iEndRow = 0;
        private int m_iEndColumn = 0;                

        /// <summary>
        /// constructor using a plate dimensions definition object
        /// </summary>
        public MultiSelectionGridIterator(DefinitionRectanglePlateBaseDimensions plateDimensions)
        {
            m_oPlateDimensions = plateDimensions;            
        }

        /// <summary>
        /// Builds the plate geometry from row and column counts and the outer well distances.
        /// </summary>
        public MultiSelectionGridIterator(int numberOfRows, int numberOfColumns, int leftPosition, int topPosition, int rightPosition, int bottomPosition)
        {
            m_oPlateDimensions = new DefinitionRectanglePlateBaseDimensions();
            m_oPlateDimensions.NROfRows = numberOfRows;
            m_oPlateDimensions.NROfColumns = numberOfColumns;
            m_oPlateDimensions.FirstColumnDistanceX = leftPosition;
            m_oPlateDimensions.FirstRowDistanceY = topPosition;
            m_oPlateDimensions.LastColumnDistanceX = rightPosition;
            m_oPlateDimensions.LastRowDistanceY = bottomPosition;
        }

        public IterationDirection Direction
        {
            get { return m_eDirection; }
        }

        /// <summary>
        /// Set up the iterator and return the first grid position
        /// </summary>
        /// <param name="eStart">Start corner</param>
        /// <param name="eDirection">Scan direction</param>
        /// <param name="eStepping">Stepping</param>
        /// <param name="eOptimization">Iteration optimization</param>        
        /// <param name="sSelection">Block ranges separated by '|'</param>
        /// <returns>First pipetting position</returns>
        public GridPathItem First(IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping,
                                  IterationOptimization eOptimization, string sSelection)
        {
            // A null or empty selection returns null and leaves the settings and blocks from any
            // earlier call unchanged.
            if (String.IsNullOrEmpty(sSelection))
                return null;

            // These settings are cached because every later block is walked with the same start
            // corner, direction, stepping and optimization.
            m_eStart = eStart;
            m_eDirection = eDirection;
            m_eStepping = eStepping;
            m_eOptimization = eOptimization;

            // Empty segments are dropped, so "A1/C3||D4/B7" yields two blocks, which are walked in
            // the order given.
            m_oBlockRanges = sSelection.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            m_iCurrentBlock = 0;

            // Iteration always begins with the first listed block, whatever its position on the
            // plate.
            return StartNewBlock(m_oBlockRanges[0]);
        }

        /// <summary>
        /// Set up new iterator for block and return the first grid position
        /// </summary>        
        /// <param name="sBlock">Block to iterate over</param>                
        /// <returns>First grid position</returns>
        private GridPathItem StartNewBlock(string sBlock)
        {
            // Each block is a range whose First and Last are the two corner well ids.
            StringRange oBlockRange = new StringRange(sBlock);

            // convert corner well ids to row/col for inner block iterator            
            GridPositionName.AlphaNumericStringToNumerics(oBlockRange.First, GridBasedTo.ZeroBased, ref m_iStartRow, ref m_iStartColumn);
            // The corner ids are converted zero-based, and the result overwrites the previous
            // block's bounds.
            GridPositionName.AlphaNumericStringToNumerics(oBlockRange.Last, GridBasedTo.ZeroBased, ref m_iEndRow, ref m_iEndColumn);

            // create iterator for sepcified block
            m_oIterator = new RectangularGridIterator(m_oPlateDimensions);

            // Each block gets a fresh inner iterator, so any serpentine state from bidirectional
            // optimization starts over at this block's start corner.
            return m_oIterator.First(m_eStart, m_eDirection, m_eStepping, m_eOptimization,
                                          m_iStartRow, m_iStartColumn, m_iEndRow, m_iEndColumn);            
        }

        /// <summary>
        /// Get the next position
        /// </summary>
        /// <returns>Next pipetting position</returns>
        public GridPathItem Next()
        {
            // Calling Next before First has set up a block returns null.
            if (m_oIterator == null)
                return null;

            GridPathItem item = m_oIterator.Next();

            // A null item means the current block is used up, so iteration moves on to the next
            // listed block.
            if (item == null)
            {
                // check for further block to iterate
                m_iCurrentBlock++;
                // Once past the last block, item stays null on this and every later call.
                if (m_iCurrentBlock < m_oBlockRanges.Length)
                {                   
                    item = StartNewBlock(m_oBlockRanges[m_iCurrentBlock]);
                }
            }

            return item;
        }
    }
}
