/*
 * Walks a grid of selected cells with several channels at once, each channel a fixed number of
 * rows below the first, and hands out one GridPathItem per Next call that carries every channel's
 * position with physical coordinates. The constructor derives the row and column pitches from the
 * corner positions. The first Next runs Initialize, which builds the selection bit arrays from the
 * '|'-separated range string, places the channel rows by matching multiples of the row pitch to
 * the channel spacing within 100 units, and moves to the first row. In rowwise mode each call
 * returns the whole span of a row group and then advances; otherwise each call returns one column,
 * and the group advances only when it is used up. The travel direction flips with every row, so
 * the path is serpentine, and cells that have been handed out are cleared so later rows do not
 * repeat them. InverseDirection and CanMoveY are read in Initialize, so they take effect only if
 * set before the first Next.
 */
using System;
using System.Collections;
using Garlario.At.Common;
using System.Diagnostics;

namespace Garlario.At.Measurement.Grid
{
    /// <summary>
    /// Implements IIterator and keeps all traversal state in fields; nothing resets m_bInitialized,
    /// so one instance serves one pass over the grid.
    /// </summary>
    public class FourChannelGridIterator : IIterator
    {
        #region members
        /// <summary>
        /// contains detailed information about the cells to measure
        /// </summary>
        private BitArray m_oUsedRows;
        /// <summary>
        /// contains detailed information about the cells to measure
        /// </summary>
        private BitArray[] m_oCellsToMeasure;
        /// <summary>
        /// Grid size as given; the selection arrays get more rows than m_iNrOfRows when CanMoveY is
        /// set, see Initialize.
        /// </summary>
        private int m_iNrOfRows;
        private int m_iNrOfCols;

        /// <summary>
        /// Physical corner positions; GridRowPosition and GridColumnPosition offset from the top
        /// and left ones.
        /// </summary>
        private int m_iLeftPosition;
        private int m_iRightPosition;
        private int m_iTopPosition;
        private int m_iBottomPosition;
        /// <summary>
        /// Pitches in position units: the corner span divided by count minus one, and the row pitch
        /// may then be adjusted by the constructor so the channel spacing is a whole multiple of
        /// it.
        /// </summary>
        private int m_iDistanceBetweenRows;
        private int m_iDistanceBetweenCols;
        /// <summary>
        /// Set by the first Next so that Initialize runs once.
        /// </summary>
        private bool m_bInitialized = false;
        /// <summary>
        /// the current row contains which rows will be used in the next iteration step
        /// </summary>
        private int[] m_iCurrentRow;

        /// <summary>
        /// Column index of the scan; it starts at -1 (or at m_iNrOfCols when inverse) so the first
        /// step in MoveToNextUnreadRow lands on the edge column, and after a row is finished it
        /// sits one step past the far edge.
        /// </summary>
        private int m_iCurrentCol;
        /// <summary>
        /// one row is the amount of space between to wells(this is the default value) 
        /// the value is set to -1 which means "moving to the left".If the step one step to the right is implemented this value is set to 1.
        /// </summary>
        private int m_iRowDirection;
        /// <summary>
        /// the spacer between two nest connectors
        /// </summary>
        private int m_iDistanceBetweenChannels;
        /// <summary>
        /// the number of channels.
        /// </summary>
        private int m_iNrOfChannels;
        /// <summary>
        /// the range
        /// </summary>
        private string m_sRange;
       /// <summary>
       /// if true the direction will be inversed
       /// </summary>
        private bool m_bInverseDirection = false;
         /// <summary>
        /// if true rowwise else collumwise
        /// </summary>
        private bool m_bRowwise;
        /// <summary>
        /// Scan can only be move in the y coordinate if true
        /// </summary>
        private bool m_bCanMoveY;

        /// <summary>
        /// Used only in rowwise mode: set once MoveToNextUnreadRow reports no further row, after
        /// which Next returns null.
        /// </summary>
        private bool m_bFinished = false;
        #endregion
        #region c'tor
        /// <summary>
        /// This class iterates by taking severals rows at oncce.
        /// </summary>
        /// <param name="numberOfRows"></param>
        /// <param name="leftPosition"></param>
        /// <param name="topPosition"></param>
        /// <param name="rightPosition"></param>
        /// <param name="bottomPosition"></param>
        public FourChannelGridIterator(int iNrOfChannels, int iDistanceBetweenChannels, int numberOfRows, int numberOfColumns, int leftPosition, int topPosition, int rightPosition, int bottomPosition, string sRange, bool bRowwise)
        {
            // These checks run only in debug builds, and channel count and spacing are not checked
            // here. The pitch divisions below need at least two rows and two columns.
            Debug.Assert(numberOfRows > 0, "Number of rows must be greater than '0'");
            Debug.Assert(numberOfColumns > 0, "Number of columns must be greater than '0'");
            Debug.Assert(topPosition > 0, "Top position must be greater than '0'");
            Debug.Assert(bottomPosition > 0, "Bottom position must be greater than '0'");
            Debug.Assert(rightPosition > 0, "Right position must be greater than '0'");
            Debug.Assert(leftPosition > 0, "Left position must be greater than '0'");
            Debug.Assert(rightPosition > leftPosition, "Right position must be greater than the left position");
            Debug.Assert(bottomPosition > topPosition, "Bottom position must be greater than the top position");
            Debug.Assert(!string.IsNullOrEmpty(sRange), "Range must not be null or empty");
        
            m_iNrOfRows = numberOfRows;
            m_iNrOfCols = numberOfColumns;
            m_iNrOfChannels = iNrOfChannels;

            m_iLeftPosition = leftPosition;
            m_iRightPosition = rightPosition;
            m_iTopPosition = topPosition;
            m_iBottomPosition = bottomPosition;
            // Example: top 100, bottom 8200 and 10 rows give 8100 / 9 = 900 per row; the integer
            // division drops any remainder.
            m_iDistanceBetweenRows = (bottomPosition - topPosition) / (numberOfRows - 1);
            m_iDistanceBetweenCols = (rightPosition - leftPosition) / (numberOfColumns - 1);

            m_iDistanceBetweenChannels = iDistanceBetweenChannels;

            // One slot per channel holding that channel's current row. Slot 0 starts at -1 so the
            // first increment reaches row 0; the other slots are filled by InitializeCurrentRow.
            m_iCurrentRow = new int[iNrOfChannels];
            m_iCurrentRow[0] = -1;
            m_iCurrentCol = -1;

            // This -1 is flipped to +1 by the first MoveToNextUnreadRow, so a normal run starts
            // left to right.
            m_iRowDirection = -1;
            m_bRowwise = bRowwise;
            m_sRange = sRange;

            // hack to avoid "baking" problems
            if (m_iDistanceBetweenChannels % m_iDistanceBetweenRows != 0)
            {
                // When the channel spacing is not a whole multiple of the row pitch, the pitch is
                // replaced by the spacing divided by the nearest whole ratio, with ties rounded to
                // even. Example: spacing 4500 and pitch 899 give a ratio of 5.0056, rounded to 5,
                // so the new pitch is 900 and the channel rows land on exact grid rows.
                decimal division = Math.Round(((decimal)m_iDistanceBetweenChannels / (decimal)m_iDistanceBetweenRows), MidpointRounding.ToEven);
                m_iDistanceBetweenRows = (int)((decimal)m_iDistanceBetweenChannels / division);
            }
        }
       #endregion
        #region IIterator Members
        public IterationDirection Direction
        {
            // Always reports Rowwise, whichever mode m_bRowwise selects.
            get { return IterationDirection.Rowwise; }
        }
        public bool InverseDirection
        {
            // Read only in Initialize, so changing it after the first Next has no effect.
            set { m_bInverseDirection = value; }
            get { return m_bInverseDirection; }
        }

        public bool CanMoveY
        {
            // Read in Initialize to size the selection arrays, and in every MoveToNextUnreadRow to
            // skip rows not in use.
            get { return m_bCanMoveY; }
            set { m_bCanMoveY = value; }
        }

        /// <summary>
        /// Tells whether some whole multiple of the row pitch lies strictly within 100 units of the
        /// channel spacing, that is, whether the channels can sit on grid rows. Example: top 100,
        /// bottom 8200 and 10 rows give pitch 900; spacing 4500 is met at the fifth multiple, so
        /// the result is true. Spacing 4000 falls between 3600 and 4500, both outside 3900..4100,
        /// so the result is false.
        /// </summary>
        public static bool IsFourChannelIterationPossible(int iDistanceBetweenChannels, int numberOfRows,
                                                          int topPosition, int bottomPosition)
        {
            Debug.Assert(numberOfRows > 0, "Number of rows must be greater than '0'");
            Debug.Assert(topPosition > 0, "Top position must be greater than '0'");
            Debug.Assert(bottomPosition > 0, "Bottom position must be greater than '0'");
            Debug.Assert(iDistanceBetweenChannels > 0, "The distance beween two channels has to be greater than '0'");

            // Computed in double, unlike the constructor, so the pitch is neither truncated nor
            // adjusted here.
            double distanceBetweenRows = (double)bottomPosition - (double)topPosition;
            double devider = numberOfRows - 1;
            double regionBetweenRows = distanceBetweenRows / devider;

            double distanceToIterate = iDistanceBetweenChannels;
            double iOffsetPlus = distanceToIterate + 100;
            double iOffsetMinus = distanceToIterate - 100;

            double rowsToIterate = regionBetweenRows;

           // Steps through multiples of the pitch until it passes spacing+100; the first multiple
           // above spacing-100 within that bound answers true.
           for (; rowsToIterate < iOffsetPlus; rowsToIterate += regionBetweenRows)
           {
                if (rowsToIterate > iOffsetMinus)
                {
                    return true;
                }
            }
            return false;
        }

        public GridPathItem Next()
        {
            // Initializing lazily lets InverseDirection and CanMoveY, which are set after
            // construction, be honoured.
            if (!m_bInitialized)
            {
                Initialize();
            }
        
            GridPathItem gridPathItem;
            if (m_bRowwise)
            {
                if (m_bFinished)
                {
                    return null;
                }

                // GetNextRow returns null when the current row group has no selected cell left;
                // that null is returned as is, while m_bFinished still tells whether another row
                // exists.
                gridPathItem = GetNextRow();
                // Advances after taking the row, so the flag tells the next call whether a further
                // row exists.
                m_bFinished = !MoveToNextUnreadRow();

                return gridPathItem;
            }
            else
            {
                // Column mode: first try the next column in the current row group; if the group is
                // used up, move on and try once in the new group.
                gridPathItem = GetNextItemInRow();
                if (gridPathItem != null)
                {
                    return gridPathItem;
                }

                if (!MoveToNextUnreadRow())
                {
                    return null;
                }
                // Only one attempt is made in the new group; if that group has no selected cell,
                // this returns null.
                return GetNextItemInRow();
            }
        }

        #region private Methods
        /// <summary>
        /// if running inverse the current column has to be moved to the last column and the iteration direciton switched.
        /// </summary>
        private void Initialize()
        {
            // Set first, so that Initialize runs only once.
            m_bInitialized = true;
            if (m_bInverseDirection)
            {
                // Inverse: start one past the last column with direction +1. The flip in
                // MoveToNextUnreadRow then gives direction -1 and column m_iNrOfCols-1, so the
                // scan starts at the right edge.
                m_iCurrentCol = m_iNrOfCols;
                m_iRowDirection = -m_iRowDirection;              
            }

            // Y axis is moveable? 
            // If true, than the standard rows will be extended by the distance
            // between channels.
            int iHelper = m_bCanMoveY? 
                ((m_iNrOfChannels - 1) * (m_iDistanceBetweenChannels / m_iDistanceBetweenRows)) :  0;

            // With CanMoveY the arrays get extra rows for the lower channels to reach. Example: 4
            // channels, spacing 4500 and pitch 900 give 3 * 5 = 15 more rows.
            InitializeBitArrays(m_iNrOfRows + iHelper, m_iNrOfCols, m_sRange);

            // Place the channel rows, then take the first step, which brings channel 0 to its
            // first row and sets column and direction.
            InitializeCurrentRow();
            MoveToNextUnreadRow();
        }

        /// <summary>
        /// Initializes the bit arrays which determine if a measurement has to be done
        /// </summary>
        /// <param name="numberOfRows">number of rows</param>
        /// <param name="numberOfColumns">number of columns</param>
        /// <param name="sRange">a string which contains information about the wells which are to be measured</param>
        private void InitializeBitArrays(int numberOfRows, int numberOfColumns, string sRange)
        {
            // All flags start false. Only cells named in sRange become true, and a row is marked
            // used when any of its cells is.
            m_oUsedRows = new BitArray(numberOfRows, false);
            m_oCellsToMeasure = new BitArray[numberOfRows];
            for (int index = 0; index < m_oCellsToMeasure.Length; index++)
                m_oCellsToMeasure[index] = new BitArray(numberOfColumns, false);

            // sRange is a list of ranges separated by '|' with empty pieces dropped; StringRange
            // splits each piece into First and Last cell names.
            string[] r_Ranges = sRange.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string r in r_Ranges)
            {
                int iTopRow = 0;
                int iLeftRow = 0;
                int iBottomRow = 0;
                int iRightRow = 0;
                StringRange stringRange = new StringRange(r);
                // The cell names become row and column indices; the variables named Left and Right
                // hold columns.
                GridPositionName.AlphaNumericStringToNumerics(stringRange.First, GridBasedTo.RowsOneAndColsZero, ref iTopRow, ref iLeftRow);
                GridPositionName.AlphaNumericStringToNumerics(stringRange.Last, GridBasedTo.RowsOneAndColsZero, ref iBottomRow, ref iRightRow);

            
                // Marks the inclusive rectangle between First and Last; if Last lies above or left
                // of First, nothing is marked. An index past the array size throws.
                for (int cRow = iTopRow; cRow <= iBottomRow; cRow++)
                {
                    for (int cCol = iLeftRow; cCol <= iRightRow; cCol++)
                    {
                        m_oCellsToMeasure[cRow][cCol] = true;
                        m_oUsedRows[cRow] = true;
                    }
                }

                // Debug dumps, repeated after each range.
                PrintDebug_CellsToMeasure();
                PrintDebug_UsedRows();
            }
        }

        //Initializes current row
        private void InitializeCurrentRow()
        {
            // Channel 0 starts at -1 so the increment in MoveToNextUnreadRow brings it to row 0.
            // Each other channel k is placed k channel spacings further down and stored one less,
            // for the same reason.
            m_iCurrentRow[0] = -1;
           
            // A tolerance value is used for avoiding falsely determination
            // of rows due to rounding
            int iOffsetPlus = m_iDistanceBetweenChannels + 100;
            int iOffsetMinus = m_iDistanceBetweenChannels - 100;

            // rowsToIterate is the distance from row 0 to row iRowIndex. The window (spacing-100,
            // spacing+100) moves on by one spacing each time a channel is passed.
            int rowsToIterate = m_iDistanceBetweenRows;
            int iChannelIndex = 1;
            int iRowIndex = 1;
            int iHelper = 1;

            for (; iChannelIndex < m_iNrOfChannels && iRowIndex < m_iNrOfRows;  iRowIndex++, rowsToIterate += m_iDistanceBetweenRows)
            {
                // Once the distance passes the lower bound the channel index advances, but the row
                // is recorded only when it is also below the upper bound. Example: pitch 900,
                // spacing 4500, 4 channels and 20 rows: rows 5, 10 and 15 match and are stored as
                // 4, 9 and 14, giving 0, 5, 10 and 15 after the first step.
                if (rowsToIterate > iOffsetMinus)
                {
                    if (rowsToIterate < iOffsetPlus)
                    {
                        m_iCurrentRow[iChannelIndex] = iRowIndex - 1;
                        iHelper++;
                    }
                    iOffsetMinus += m_iDistanceBetweenChannels;
                    iOffsetPlus += m_iDistanceBetweenChannels;
                    iChannelIndex++;
                }
            }

            // Loop through all channels and check if all channels has been initalized
            if (iHelper < m_iNrOfChannels)
            {
                // Set not initalized row values to a value beyond a row
                for (int i = iHelper; i < m_iNrOfChannels; i++)
                {
                    // Channels that found no row within m_iNrOfRows are pushed beyond the grid.
                    // With 10 rows in the example above only row 5 matches, so channels 2 and 3
                    // get 11. Rows at or past the array size count as not selected elsewhere.
                    m_iCurrentRow[i] = m_iNrOfRows + 1;
                }
            }

            PrintDebug_CurrentRow();
        }

        //Create a grid path item when having more than one channel
        private GridPathItem CreateGridPathItem(int iColumn, int[] iRow)
        {
            // One position per channel at the same column, in channel order. A row that is out of
            // range or not selected still gets a position, with its name suffixed by
            // _NOT_SELECTED.
            GridPathItem gridPathItem = new GridPathItem();
            for (int index = 0; index < iRow.Length; index++)
            {
                if (iRow[index] < m_oCellsToMeasure.Length && m_oCellsToMeasure[iRow[index]][iColumn])
                {
                    gridPathItem.AddGridPosition(new GridPosition(GridColumnPosition(iColumn), GridRowPosition(iRow[index]), iColumn, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], iColumn, GridBasedTo.RowsOneAndColsZero)));
                }
                else
                {
                    gridPathItem.AddGridPosition(new GridPosition(GridColumnPosition(iColumn), GridRowPosition(iRow[index]), iColumn, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], iColumn, GridBasedTo.RowsOneAndColsZero) + "_NOT_SELECTED"));
                }
            }

            gridPathItem.MultiChannel = true;
            // The target is channel 0's position, and each item counts one point.
            gridPathItem.To = gridPathItem.GridPositions[0];
            gridPathItem.Points = 1;
            return  gridPathItem;
        }

        //Create a grid path row item when haveing more than one channel
        private GridPathItem CreateGridPathRowItem(int iMinCol, int iMaxCol, int[] iRow)
        {
            // Despite the names, iMinCol is the start column and iMaxCol the end column;
            // GetNextRow swaps them when moving left. Positions are added column by column, with
            // all channels for each column.
            GridPathItem gridPathItem = new GridPathItem();
            if (iMinCol < iMaxCol)
            {

                for (int cCol = iMinCol; cCol <= iMaxCol; cCol++)
                {
                    for (int index = 0; index < iRow.Length; index++)
                    {
                        GridPosition position;
                        if (iRow[index] < m_oCellsToMeasure.Length && m_oCellsToMeasure[iRow[index]][cCol])
                        {
                            position = new GridPosition(GridColumnPosition(cCol), GridRowPosition(iRow[index]), cCol, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], cCol, GridBasedTo.RowsOneAndColsZero));
                        }
                        else
                        {
                            position = new GridPosition(GridColumnPosition(cCol), GridRowPosition(iRow[index]), cCol, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], cCol, GridBasedTo.RowsOneAndColsZero) + "_NOT_SELECTED");
                        }
                        gridPathItem.AddGridPosition(position);

                        if (iMaxCol == cCol && index == 0)
                        {
                            // To is channel 0's position at the end column.
                            gridPathItem.To = position;
                        }
                    }
                }

                // Points counts columns: start 2 and end 5 give 4 points and, with 4 channels, 16
                // positions.
                gridPathItem.Points = iMaxCol - iMinCol + 1;

            }
            else
            {
                // Descending walk. It is also taken when start equals end, which gives a single
                // column with 1 point.
                for (int cCol = iMinCol; cCol >= iMaxCol; cCol--)
                {
                    for (int index = 0; index < iRow.Length; index++)
                    {
                        GridPosition position;
                        if (iRow[index] < m_oCellsToMeasure.Length && m_oCellsToMeasure[iRow[index]][cCol])
                        {
                            position = new GridPosition(GridColumnPosition(cCol), GridRowPosition(iRow[index]), cCol, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], cCol, GridBasedTo.RowsOneAndColsZero));
                        }
                        else
                        {
                            position = new GridPosition(GridColumnPosition(cCol), GridRowPosition(iRow[index]), cCol, iRow[index], GridPositionName.NumericsToAlphaNumericString(iRow[index], cCol, GridBasedTo.RowsOneAndColsZero) + "_NOT_SELECTED");
                        }
                        gridPathItem.AddGridPosition(position);
                        if (iMaxCol == cCol && index == 0)
                        {
                            gridPathItem.To = position;
                        }
                    }
                }

                gridPathItem.Points = iMinCol - iMaxCol + 1;
            }

            gridPathItem.MultiChannel = true;
            return gridPathItem;
        }

        private int GridRowPosition(int row)
        {
            // Physical y of a row: top 100, pitch 900 and row 5 give 4600. Uses the possibly
            // adjusted pitch and also yields values for rows past the grid.
            return m_iTopPosition + (row * m_iDistanceBetweenRows);
        }

        private int GridColumnPosition(int column)
        {
            // Physical x of a column, from the left position and the column pitch.
            return m_iLeftPosition + (column * m_iDistanceBetweenCols);
        }


        private bool MoveToNextUnreadRow()
        {
            // The whole channel group moves down by one row, keeping the spacing between channels.
            for (int index = 0; index < m_iCurrentRow.Length; index++)
            {
                m_iCurrentRow[index]++;
            }
            if (CanMoveY)
            {
                // With CanMoveY, rows whose used flag is false, because they are unselected or
                // already covered by a channel, are skipped. Only channel 0's row is checked.
                while ((m_iCurrentRow[0] < m_oUsedRows.Length) && (m_iCurrentRow[0] >= 0) && !m_oUsedRows[m_iCurrentRow[0]])
                {
                    for (int index = 0; index < m_iCurrentRow.Length; index++)
                    {
                        m_iCurrentRow[index]++;
                    }               
                }
            }
            

            // Only channel 0's row decides the end; lower channels may already be past the grid.
            if (m_iCurrentRow[0] >= m_oUsedRows.Length || (m_iCurrentRow[0] < 0))
            {
                Debug.WriteLine("MoveToNextUnreadRow returns: false");
                return false;
            }

            // Clear the used flags of the rows this group covers, so later steps with CanMoveY
            // skip them.
            MarkRowAndFollowing(m_iCurrentRow[0]);
           
            // Serpentine path: flip the direction and step once. After a finished row the column
            // sits one past the edge, so this brings it back onto the edge column; for example,
            // direction +1 ending at m_iNrOfCols becomes -1 at m_iNrOfCols-1.
            m_iRowDirection = -m_iRowDirection;
            m_iCurrentCol += m_iRowDirection;


            PrintDebug_CurrentRow();
            PrintDebug_CurrentCol();

            return true;
        }

        private void MarkRowAndFollowing(int iCurrentRow)
        {
            // Clears the used flag of channel 0's row and of each row within 100 units of a whole
            // channel spacing below it, one per further channel, with the same window logic as
            // InitializeCurrentRow. Example: row 0, pitch 900, spacing 4500 and 4 channels clear
            // rows 0, 5, 10 and 15. Only rows below m_iNrOfRows are searched, not the extra rows.
            m_oUsedRows[iCurrentRow] = false;

            int iOffsetPlus = m_iDistanceBetweenChannels + 100;
            int iOffsetMinus = m_iDistanceBetweenChannels - 100;

            int rowsToIterate = m_iDistanceBetweenRows;
            int iChannelIndex = 1;

            for (int iIndexRow = iCurrentRow + 1; iChannelIndex < m_iNrOfChannels && iIndexRow < m_iNrOfRows; iIndexRow++, rowsToIterate += m_iDistanceBetweenRows)
            {
                if (rowsToIterate > iOffsetMinus)
                {
                    if (rowsToIterate < iOffsetPlus)
                    {
                        m_oUsedRows[iIndexRow] = false;
                    }
                    iOffsetMinus += m_iDistanceBetweenChannels;
                    iOffsetPlus += m_iDistanceBetweenChannels;
                    iChannelIndex++;
                }
            }
        }

        private GridPathItem GetNextRow()
        {
            // Skip columns in the travel direction where no channel row has a selected cell.
            for (; m_iCurrentCol < m_oCellsToMeasure[m_iCurrentRow[0]].Length && m_iCurrentCol >= 0 && !AnyCellToMeasure(m_iCurrentRow, m_iCurrentCol); m_iCurrentCol += m_iRowDirection)
                ; // skip unusedCells

            // Ran off the edge, so the group has nothing left. The column stays one past the edge
            // for the flip in MoveToNextUnreadRow.
            if (m_iCurrentCol >= m_oCellsToMeasure[m_iCurrentRow[0]].Length || m_iCurrentCol < 0)
            {
                return null;
            }                       

            int iMaxCol = m_iCurrentCol;
            int iMinCol = m_iCurrentCol;
            // Scan to the far edge, recording the outermost selected columns. The item spans every
            // column in between, gaps included, and the column ends one past the edge.
            for (; m_iCurrentCol < m_oCellsToMeasure[m_iCurrentRow[0]].Length && m_iCurrentCol >= 0; m_iCurrentCol += m_iRowDirection)
            {
                if (AnyCellToMeasure(m_iCurrentRow, m_iCurrentCol))
                {
                    iMaxCol = Math.Max(m_iCurrentCol, iMaxCol);
                    iMinCol = Math.Min(m_iCurrentCol, iMinCol);
                }
            }
            GridPathItem gridPathItemRow;
            // The columns are passed in travel order so the path runs from start to end.
            if (m_iRowDirection > 0)
            {
                gridPathItemRow = CreateGridPathRowItem(iMinCol, iMaxCol, m_iCurrentRow);
            }
            else
            {
                gridPathItemRow = CreateGridPathRowItem(iMaxCol, iMinCol, m_iCurrentRow);
            }

            // Clear every handed-out cell, including those of lower channels, so rows reached
            // later by channel 0 do not repeat them.
            for (int iIndexCol = iMinCol; iIndexCol <= iMaxCol; iIndexCol++)
            {
                for (int iIndexRow = 0; iIndexRow < m_iCurrentRow.Length; iIndexRow++)
                {
                    if (m_iCurrentRow[iIndexRow] < m_oCellsToMeasure.Length)
                        m_oCellsToMeasure[m_iCurrentRow[iIndexRow]][iIndexCol] = false;
                }
            }

            return gridPathItemRow;
        }

        private GridPathItem GetNextItemInRow()
        {
            // Column mode: find the next column with any selected cell, return it as one item and
            // clear it. The column is not advanced, so the next call's skip loop steps past the
            // cleared column.
            for (; m_iCurrentCol < m_oCellsToMeasure[m_iCurrentRow[0]].Length && m_iCurrentCol >= 0 && !AnyCellToMeasure(m_iCurrentRow, m_iCurrentCol); m_iCurrentCol += m_iRowDirection)
                ; // skip unusedCells

            if (m_iCurrentCol >= m_oCellsToMeasure[m_iCurrentRow[0]].Length || m_iCurrentCol < 0)
            {
                return null;
            }

            GridPathItem gridPathItem = CreateGridPathItem(m_iCurrentCol, m_iCurrentRow);

            for (int index = 0; index < m_iCurrentRow.Length; index++)
            {
                if (m_iCurrentRow[index] < m_oCellsToMeasure.Length)
                    m_oCellsToMeasure[m_iCurrentRow[index]][m_iCurrentCol] = false;
            }

            return gridPathItem;
        }

        private bool AnyCellToMeasure(int[] iCurrentRow, int iCurrentCol)
        {
            // True when any channel's row, if within the arrays, has the column selected. It reads
            // m_iCurrentRow and m_iCurrentCol instead of its parameters; every caller passes those
            // same fields.
            for (int index = 0; index < iCurrentRow.Length; index++)
            {
                if (m_iCurrentRow[index] < m_oCellsToMeasure.Length)
                    if (m_oCellsToMeasure[m_iCurrentRow[index]][m_iCurrentCol])
                        return true;
            }
            return false;
        }

        //Debugging methods
        private void PrintDebug_CellsToMeasure()
        {
            // Debug output only: Debug.Write calls are dropped from builds without DEBUG. Prints
            // one line of 0 and 1 per row.
            Debug.WriteLine("Cells to measure");
            for (int i = 0; i < m_oCellsToMeasure.Length; i++)
            {
                Debug.WriteLine("");
                Debug.Write("Row=" + i + "\t");
                for (int j = 0; j < m_oCellsToMeasure[i].Length; j++)
                {
                    Debug.Write(m_oCellsToMeasure[i][j] ? 1 : 0);
                }
            }
        }

        private void PrintDebug_UsedRows()
        {
            // All used flags are printed on one line, in row order.
            Debug.WriteLine("UsedRows=");
            for (int i = 0; i < m_oUsedRows.Length; i++)
            {
                Debug.Write(m_oUsedRows[i] ? 1 : 0);
            }
        }

        private void PrintDebug_CurrentRow()
        {
            // Prints each channel's current row, tab-separated.
            Debug.WriteLine("");
            Debug.WriteLine("CurrentRow");
            for (int i = 0; i < m_iCurrentRow.Length; i++)
            {
                Debug.Write(m_iCurrentRow[i] + "\t");
            }

        }

        private void PrintDebug_CurrentCol()
        {
            Debug.WriteLine("");
            // Prints the current column index, which can be -1 or m_iNrOfCols between rows.
            Debug.WriteLine("CurrentCol=" + m_iCurrentCol);
        }
        #endregion
        #endregion
    }
}
