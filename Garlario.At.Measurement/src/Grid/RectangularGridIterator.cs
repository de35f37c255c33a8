/*
 * Builds a complete walk over one rectangular block of plate wells in First and hands it out item
 * by item through Next. First checks both corner wells and the stepping and optimization values,
 * then orders the corners into top, bottom, left and right. It fills a queue of GridPathItems in
 * walking order; Next only dequeues, so each First discards what was left of the previous walk.
 * Each well's X and Y position is interpolated linearly between the plate's first and last column
 * and row distances.
 */
using System;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Grid
{
    /// <summary>
    /// Iterates over the wells of one rectangular block of a plate.
    /// Rowwise walks row by row, Columnwise column by column, starting at the given corner.
    /// Bidirectional turns round at the end of every row (column), Unidirectional starts every row
    /// (column) on the same side. Position stepping gives one well per GridPathItem, Line stepping
    /// one row (column) segment per GridPathItem.
    /// Rows and columns are zero-based; positions are interpolated between the first and the last
    /// well of the plate.
    /// </summary>
    public class RectangularGridIterator : IIterator
    {
        /// <summary>
        /// Held by reference and read during First. With the first constructor, changes made to the
        /// caller's object after construction show up in later walks.
        /// </summary>
        private readonly DefinitionRectanglePlateBaseDimensions m_oPlateDimensions;
        private IterationDirection m_eDirection = IterationDirection.Rowwise;
        private readonly Queue<GridPathItem> m_oPathItems = new Queue<GridPathItem>();

        /// <summary>
        /// constructor using a plate dimensions definition object
        /// </summary>
        public RectangularGridIterator(DefinitionRectanglePlateBaseDimensions plateDimensions)
        {
            m_oPlateDimensions = plateDimensions;
        }

        /// <summary>
        /// Builds its own dimensions, so positions interpolate from (leftPosition, topPosition) to
        /// (rightPosition, bottomPosition).
        /// </summary>
        public RectangularGridIterator(int numberOfRows, int numberOfColumns, int leftPosition, int topPosition, int rightPosition, int bottomPosition)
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
        /// Set up the iterator over the block between the two corner wells and return the first item.
        /// </summary>
        public GridPathItem First(IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping,
                                  IterationOptimization eOptimization, int iStartRow, int iStartColumn, int iEndRow, int iEndColumn)
        {
            int iRows = m_oPlateDimensions.NROfRows;
            int iColumns = m_oPlateDimensions.NROfColumns;

            // Both corner wells must lie on the plate. The exception names the offending well from
            // its zero-based row and column.
            if (iStartRow < 0 || iStartColumn < 0 || iStartRow >= iRows || iStartColumn >= iColumns)
            {
                throw new MeasurementException(MeasurementLocalization.ERR_RECTANGULAR_ITERATION_START,
                    GridPositionName.NumericsToAlphaNumericString(iStartRow, iStartColumn, GridBasedTo.ZeroBased));
            }
            if (iEndRow < 0 || iEndColumn < 0 || iEndRow >= iRows || iEndColumn >= iColumns)
            {
                throw new MeasurementException(MeasurementLocalization.ERR_RECTANGULAR_ITERATION_END,
                    GridPositionName.NumericsToAlphaNumericString(iEndRow, iEndColumn, GridBasedTo.ZeroBased));
            }
            // Only Position and Line shape the loop below, so other stepping values are refused
            // before the queue is touched.
            if (eStepping == IterationStepping.Undefined)
            {
                eStepping = IterationStepping.Position;
            }
            else if (eStepping != IterationStepping.Position && eStepping != IterationStepping.Line)
            {
                throw new MeasurementException(MeasurementLocalization.ERR_ITERATION_STEPPING, eStepping);
            }
            // Any direction other than Columnwise, Undefined included, walks rowwise.
            m_eDirection = (eDirection == IterationDirection.Columnwise) ? IterationDirection.Columnwise : IterationDirection.Rowwise;
            // Free is accepted, but only Bidirectional changes the walk below, so Free walks the
            // same way as Unidirectional.
            if (eOptimization != IterationOptimization.Bidirectional && eOptimization != IterationOptimization.Unidirectional && eOptimization != IterationOptimization.Free)
            {
                throw new MeasurementException(m_eDirection == IterationDirection.Rowwise ? MeasurementLocalization.ERR_ROW_OPTIMIZATION : MeasurementLocalization.ERR_COLUMN_OPTIMIZATION, eOptimization);
            }

            // Corners may be given in either order; naming the two opposite wells either way gives
            // the same block.
            int iTop = Math.Min(iStartRow, iEndRow);
            int iBottom = Math.Max(iStartRow, iEndRow);
            int iLeft = Math.Min(iStartColumn, iEndColumn);
            int iRight = Math.Max(iStartColumn, iEndColumn);
            // A start value other than the right or bottom ones begins at the left and top of the
            // block.
            bool bFromRight = (eStart == IterationStart.RightTop || eStart == IterationStart.RightBottom);
            bool bFromBottom = (eStart == IterationStart.LeftBottom || eStart == IterationStart.RightBottom);
            bool bRowwise = (m_eDirection == IterationDirection.Rowwise);

            // outer lines are rows (rowwise) or columns (columnwise), inner steps go along a line
            int iOuterFirst = bRowwise ? (bFromBottom ? iBottom : iTop) : (bFromRight ? iRight : iLeft);
            // Example: rows 0 to 1, columns 0 to 2, LeftTop, Rowwise, Bidirectional and Position
            // give (row, column) (0,0), (0,1), (0,2), (1,2), (1,1), (1,0). Line stepping gives two
            // items of three wells each.
            int iOuterLast = bRowwise ? (bFromBottom ? iTop : iBottom) : (bFromRight ? iLeft : iRight);
            int iInnerFirst = bRowwise ? (bFromRight ? iRight : iLeft) : (bFromBottom ? iBottom : iTop);
            int iInnerLast = bRowwise ? (bFromRight ? iLeft : iRight) : (bFromBottom ? iTop : iBottom);
            int iOuterStep = iOuterLast >= iOuterFirst ? 1 : -1;

            m_oPathItems.Clear();
            // Both loops include their last value and stop by break after handling it. This lets
            // them run in either direction, and a single-row or single-column block still gives
            // one line.
            for (int iOuter = iOuterFirst; ; iOuter += iOuterStep)
            {
                // Recomputed on every line because the bidirectional swap below reverses the inner
                // bounds.
                int iInnerStep = iInnerLast >= iInnerFirst ? 1 : -1;
                GridPathItem oLine = null;
                for (int iInner = iInnerFirst; ; iInner += iInnerStep)
                {
                    int iRow = bRowwise ? iOuter : iInner;
                    int iColumn = bRowwise ? iInner : iOuter;
                    // With Line stepping one item collects a whole line; with Position stepping
                    // every well opens a new item.
                    if (oLine == null || eStepping == IterationStepping.Position)
                    {
                        oLine = new GridPathItem();
                        m_oPathItems.Enqueue(oLine);
                    }
                    // X comes from the column and Y from the row, whatever the walking direction.
                    oLine.AddGridPosition(ColumnPosition(iColumn), RowPosition(iRow), iColumn, iRow,
                        GridPositionName.NumericsToAlphaNumericString(iRow, iColumn, GridBasedTo.ZeroBased));
                    if (iInner == iInnerLast)
                    {
                        break;
                    }
                }
                // serpentine: the next line is walked back
                if (eOptimization == IterationOptimization.Bidirectional)
                {
                    int iSwap = iInnerFirst;
                    iInnerFirst = iInnerLast;
                    iInnerLast = iSwap;
                }
                if (iOuter == iOuterLast)
                {
                    break;
                }
            }

            // The queue is never empty here, because the block always holds at least the start
            // well.
            return Next();
        }

        /// <summary>
        /// Next item, null at the end.
        /// </summary>
        public GridPathItem Next()
        {
            // Also returns null when First has not been called yet.
            return m_oPathItems.Count > 0 ? m_oPathItems.Dequeue() : null;
        }

        private int RowPosition(int iRow)
        {
            int iRows = m_oPlateDimensions.NROfRows;
            // With fewer than two rows there is no spacing to interpolate, and dividing by iRows -
            // 1 would divide by zero.
            if (iRows < 2)
            {
                return m_oPlateDimensions.FirstRowDistanceY;
            }
            // Example: with 8 rows, the first row at 1000 and the last at 8000, row 3 gives 1000 +
            // 3 * 7000 / 7 = 4000. The product is formed as long so it cannot overflow int, and
            // the division truncates toward zero.
            return m_oPlateDimensions.FirstRowDistanceY + (int)((long)iRow * (m_oPlateDimensions.LastRowDistanceY - m_oPlateDimensions.FirstRowDistanceY) / (iRows - 1));
        }

        private int ColumnPosition(int iColumn)
        {
            int iColumns = m_oPlateDimensions.NROfColumns;
            if (iColumns < 2)
            {
                return m_oPlateDimensions.FirstColumnDistanceX;
            }
            return m_oPlateDimensions.FirstColumnDistanceX + (int)((long)iColumn * (m_oPlateDimensions.LastColumnDistanceX - m_oPlateDimensions.FirstColumnDistanceX) / (iColumns - 1));
        }
    }
}
