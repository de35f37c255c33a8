/*
 * Plans the spots a beam reads inside one well and hands them out as an ordered sequence of
 * GridPathItem values. First settles the pattern, deriving it from the well X dimension when
 * Optimal is asked for. CalcGridPositionArray then works out the spot spacing and the counts that
 * fit, and CreateGridPositionArray lays out a GridPosition array indexed [x, y] with coordinates
 * centred on the well middle, naming each spot to read "READ" and every other cell "". For filled
 * patterns FillGridPositionArray names the gaps within each row, and ToGridPathItems orders the
 * named spots with RectangularGridIterator and two nearest-position searches and groups them into
 * path items. The resulting list and its enumerator live in fields, so Next continues whatever the
 * latest First call started, while GetOptimalPatternSpots and GetPatternSizes answer queries from
 * the same geometry without touching that sequence.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.Measurement.Grid
{
    /// <summary>
    /// Keeps one active sequence per instance; calling First again replaces the list and the
    /// enumerator, so two walks that must run side by side need two instances.
    /// </summary>
    public class MultipleReadsPerWellGridIterator
    {
        /// <summary>
        /// Ascending thresholds compared with m_iWellDimX to pick a size bracket; a width below the
        /// first value takes the 8x12 entries and one at or above the last takes the 2x3 entries.
        /// They share units with the beam diameter and edge distance, since those are subtracted
        /// from the well dimensions elsewhere.
        /// </summary>
        private const int iDiameter8x12 = 9000;
        private const int iDiameter6x8 = 14000;
        private const int iDiameter4x6 = 19000;
        private const int iDiameter3x4 = 25000;

        /// <summary>
        /// Pattern side length per bracket; First uses the chosen value as both the X and the Y
        /// count when the Optimal pattern is requested.
        /// </summary>
        private const int iPatternSize8x12 = 2;
        private const int iPatternSize6x8 = 4;
        private const int iPatternSize4x6 = 5;
        private const int iPatternSize3x4 = 7;
        private const int iPatternSize2x3 = 10;

        /// <summary>
        /// Spot counts reported by GetOptimalPatternSpots for circular wells, one per bracket; they
        /// are fixed table values, not counted from a built grid.
        /// </summary>
        private const int iSpotsCircla8x12 = 4;
        private const int iSpotsCircle6x8 = 12;
        private const int iSpotsCircle4x6 = 21;
        private const int iSpotsCircle3x4 = 37;
        private const int iSpotsCircle2x3 = 76;

        /// <summary>
        /// Square wells below the first threshold report this count; wider square wells report the
        /// bracket's pattern size squared instead of a table entry.
        /// </summary>
        private const int iSpotsSquare8x12 = 4;
      


        /// <summary>
        /// Decides between circle-based and square-based patterns for the Optimal choice and for
        /// the reported spot count; any value other than Circular counts as square.
        /// </summary>
        private MultipleReadsWell m_wellType;
        /// <summary>
        /// Well X dimension; it alone selects the size bracket, and it bounds the span of the
        /// Square, FilledSquare, XLine and XYLines layouts.
        /// </summary>
        private int m_iWellDimX = 0;
        /// <summary>
        /// Well Y dimension; it bounds the YLine and XYLines spans, enters the circle pitch through
        /// the larger of the two dimensions, and drives the default pattern size for every
        /// non-Single pattern.
        /// </summary>
        private int m_iWellDimY = 0;
        /// <summary>
        /// Beam diameter; it is the divisor when a pattern size of 0 is replaced by a default and
        /// when Avoid mode caps counts, so a value of 0 throws DivideByZeroException on those
        /// paths, and Avoid mode also uses it as the minimum spot spacing.
        /// </summary>
        private int m_iBeamDiameter = 0;
 	    /// <summary>
 	    /// The 1000 initializer is always overwritten by the constructor; later changes go through
 	    /// EdgeDistance and only affect layouts computed afterwards.
 	    /// </summary>
 	    private int m_iEdgeDistance = 1000;
        /// <summary>
        /// Built by First from a fresh grid; it is null when the latest layout had no named spot.
        /// </summary>
        private List<GridPathItem> m_gridPathItems = null;
        /// <summary>
        /// Cursor shared by First and Next; Next sets it to null once the list is exhausted.
        /// </summary>
        private IEnumerator<GridPathItem> m_gridPathItemsIterator = null;
        /// <summary>
        /// With Avoid, spacing is raised to at least one beam diameter and counts are reduced so
        /// the spots fit the span; any other value keeps the requested counts and the computed
        /// spacing, even if beams then overlap.
        /// </summary>
        private MultipleReadsGridOverlapping m_eOverlapping;
     

        /// <summary>
        /// Only stores the geometry; nothing is checked or computed until First,
        /// GetOptimalPatternSpots or GetPatternSizes is called.
        /// </summary>
        public MultipleReadsPerWellGridIterator(MultipleReadsWell wellType, int iWellDimX, int iWellDimY, int iBeamDiameter, int iEdgeDistance, MultipleReadsGridOverlapping eOverlapping)
        {
            m_wellType = wellType;
            m_iWellDimX = iWellDimX;
            m_iWellDimY = iWellDimY;
            m_iBeamDiameter = iBeamDiameter;
            m_iEdgeDistance = iEdgeDistance;
            m_eOverlapping = eOverlapping;
        }

        /// <summary>
        /// Wells narrower than the first threshold get the outline pattern and wider ones the
        /// filled version; a circular well with X dimension 8000 gives Circle, one with 9000 gives
        /// FilledCircle.
        /// </summary>
        private MultipleReadsGridPattern GetOptimalPatternType()
        {
            if (m_wellType == MultipleReadsWell.Circular)
            {
                if (m_iWellDimX < iDiameter8x12)
                    return MultipleReadsGridPattern.Circle;
                else
                    return MultipleReadsGridPattern.FilledCircle;
            }
            else
            {
                if (m_iWellDimX < iDiameter8x12)
                    return MultipleReadsGridPattern.Square;
                else
                    return MultipleReadsGridPattern.FilledSquare;
            }
        }

        /// <summary>
        /// Walks the thresholds from the smallest up and returns the first bracket whose bound
        /// exceeds the X dimension; 15000 is not below 9000 or 14000 but is below 19000, giving 5.
        /// The Y dimension plays no part.
        /// </summary>
        private int GetOptimalPatternSize()
        {
            if (m_iWellDimX < iDiameter8x12)
                return iPatternSize8x12;
            else if (m_iWellDimX < iDiameter6x8)
                return iPatternSize6x8;
            else if (m_iWellDimX < iDiameter4x6)
                return iPatternSize4x6;
            else if (m_iWellDimX < iDiameter3x4)
                return iPatternSize3x4;
            else
                return iPatternSize2x3;
        }

        /// <summary>
        /// Not used by First; the count comes from the constants and the size bracket rather than
        /// from a built layout. A square well with X dimension 12000 falls in the second bracket,
        /// size 4, and reports 16.
        /// </summary>
        public int GetOptimalPatternSpots()
        {
            if (m_wellType == MultipleReadsWell.Circular)
            {
                if (m_iWellDimX < iDiameter8x12)
                    return iSpotsCircla8x12;
                else if (m_iWellDimX < iDiameter6x8)
                    return iSpotsCircle6x8;
                else if (m_iWellDimX < iDiameter4x6)
                    return iSpotsCircle4x6;
                else if (m_iWellDimX < iDiameter3x4)
                    return iSpotsCircle3x4;
                else
                    return iSpotsCircle2x3;
            }
            else
            {
                if (m_iWellDimX < iDiameter8x12)
                    return iSpotsSquare8x12;
                else
                {
                    var iPatternSize = GetOptimalPatternSize();
                    return iPatternSize * iPatternSize;
                }
            }
        }

        // returns null if no iterator available
        public GridPathItem First(IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping, 
            IterationOptimization eOptimization, int iOriginX, int iOriginY, MultipleReadsGridPattern ePatternType, int iPatternSize)
        {
            // Optimal replaces both the pattern type and the size, so the size argument is ignored
            // then; the one size is passed for X and Y alike, though the layout code may still end
            // up with different counts per axis.
            if (ePatternType == MultipleReadsGridPattern.Optimal)
            {
                ePatternType = GetOptimalPatternType();
                iPatternSize = GetOptimalPatternSize();
            }
            // The array is local to this call; ToGridPathItems clears names in it while chaining
            // outlines, which stays inside the call because a new array is built each time.
            GridPosition[,] gridPositions = CreateGridPositionArray(ePatternType, iPatternSize, iPatternSize);

            // Only the filled patterns need the extra pass that names every gap between the
            // outermost named cells of each row before the spots are ordered.
            switch (ePatternType)
            {
                case MultipleReadsGridPattern.Single:
                case MultipleReadsGridPattern.Square:
                case MultipleReadsGridPattern.Circle:
                case MultipleReadsGridPattern.XLine:
                case MultipleReadsGridPattern.YLine:
                case MultipleReadsGridPattern.XYLines:
                    m_gridPathItems = ToGridPathItems(gridPositions, eStart, eDirection, eStepping, eOptimization, ePatternType);
                    break;

                case MultipleReadsGridPattern.FilledSquare:
                case MultipleReadsGridPattern.FilledCircle:
                    FillGridPositionArray(gridPositions);
                    m_gridPathItems = ToGridPathItems(gridPositions, eStart, eDirection, eStepping, eOptimization, ePatternType);
                    break;
            }
            // A new enumerator restarts the sequence over the new list, and the first item is
            // fetched through Next so both methods share the end-of-list handling; with no named
            // spot at all First returns null.
            if (m_gridPathItems != null)
            {
                m_gridPathItemsIterator = m_gridPathItems.GetEnumerator();
                return Next();
            }
            else
                return null;
        }

        /// <summary>
        /// Call only after a First that returned an item and stop at the first null: at the end the
        /// enumerator field is cleared, so a further call dereferences null and throws
        /// NullReferenceException.
        /// </summary>
        public GridPathItem Next()
        {
            if (m_gridPathItemsIterator.MoveNext())
                return m_gridPathItemsIterator.Current;
            else
            {
                m_gridPathItemsIterator = null;
                return null;
            }
        }
       
        /// <summary>
        /// Orders the named spots in one of two ways: for single, line and filled patterns a
        /// RectangularGridIterator visits every cell and the named ones are grouped, while for
        /// Square and Circle outlines the iterator only finds a starting spot and the rest is
        /// chained by nearest-neighbour search. Grouping follows eStepping: with Position each item
        /// takes one spot, otherwise spots stay together while their CoordinateY matches the item's
        /// last spot.
        /// </summary>
        private List<GridPathItem> ToGridPathItems(GridPosition[,] gridPositions, IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping, 
            IterationOptimization eOptimization, MultipleReadsGridPattern ePatternType)
        {
            List<GridPathItem> gridPathItems = new List<GridPathItem>();

            // iDimX * iDimY gridpositions, iDimY > 0
            int iDimX = gridPositions.GetLength(1);
            int iDimY = gridPositions.GetLength(0);
            // min - X/Y
            int iMinX = 0;
            int iMinY = 0;
            // max - X/Y
            int iMaxX = iDimX - 1;
            int iMaxY = iDimY - 1;

            // Iterate grid 
            switch (ePatternType)
            {
                case MultipleReadsGridPattern.Single:
                case MultipleReadsGridPattern.FilledSquare:
                case MultipleReadsGridPattern.FilledCircle:
                case MultipleReadsGridPattern.XLine:
                case MultipleReadsGridPattern.YLine:
                case MultipleReadsGridPattern.XYLines:
                    {
                        // The iterator's extent is taken from the coordinates of the first and the
                        // last array entry, which the layouts place at opposite corners, so it
                        // spans the whole grid.
                        RectangularGridIterator rectGridIterator = new RectangularGridIterator(iDimX, iDimY, gridPositions[iMinY, iMinX].CoordinateX, gridPositions[iMinY, iMinX].CoordinateY, 
                            gridPositions[iMaxY, iMaxX].CoordinateX, gridPositions[iMaxY, iMaxX].CoordinateY);
                        // Position stepping is forced so the iterator yields one cell at a time;
                        // the caller's eStepping is applied by the grouping below.
                        GridPathItem currentGridPathItem = rectGridIterator.First(eStart, eDirection, IterationStepping.Position, eOptimization, iMinX, iMinY, iMaxX, iMaxY);
                        GridPathItem gridPathItem = null;
                        while (currentGridPathItem != null)
                        {
                            GridPosition currentGridPos = gridPositions[currentGridPathItem.From.GridX, currentGridPathItem.From.GridY];
                            // Cells with an empty name are not read and are skipped.
                            if (currentGridPos.GridPosName.Length > 0)
                            {
                                if (gridPathItem == null)
                                {
                                    gridPathItem = new GridPathItem();
                                }
                                // With Position stepping the current item is pushed before every
                                // named spot is added, so each spot ends up in an item of its own;
                                // otherwise a new item starts only when the spot's CoordinateY
                                // differs from that of the item's last spot (To). Spots at Y =
                                // -1000, -1000 and 0 give two items, of two spots and one spot.
                                if (eStepping == IterationStepping.Position || (gridPathItem.Points > 0 && gridPathItem.To.CoordinateY != currentGridPos.CoordinateY))
                                {
                                    gridPathItems.Add(gridPathItem);
                                    gridPathItem = new GridPathItem();
                                }
                                gridPathItem.AddGridPosition(currentGridPos);
                            }
                            currentGridPathItem = rectGridIterator.Next();
                        }
                        // Flushes the last open item, which the loop itself never pushes.
                        if (gridPathItem != null && gridPathItem.Points > 0)
                        {
                            gridPathItems.Add(gridPathItem);
                        }
                        break;
                    }

                // For outlines the walk follows the ring instead of sweeping rows: the rectangular
                // iterator is consulted only until the first named spot, and the break after the
                // chain leaves the outer loop, so one chain is built from that spot.
                case MultipleReadsGridPattern.Square:
                case MultipleReadsGridPattern.Circle:
                    {
                        RectangularGridIterator rectGridIterator = new RectangularGridIterator(iDimX, iDimY, gridPositions[iMinY, iMinX].CoordinateX, gridPositions[iMinY, iMinX].CoordinateY,
                             gridPositions[iMaxY, iMaxX].CoordinateX, gridPositions[iMaxY, iMaxX].CoordinateY);
                        GridPathItem currentGridPathItem = rectGridIterator.First(eStart, eDirection, IterationStepping.Position, eOptimization, iMinX, iMinY, iMaxX, iMaxY);
                        GridPathItem gridPathItem = null;
                        while (currentGridPathItem != null)
                        {
                            GridPosition currentGridPos = gridPositions[currentGridPathItem.From.GridX, currentGridPathItem.From.GridY];
                            if (currentGridPos.GridPosName.Length > 0)
                            {
                                if (gridPathItem == null)
                                {
                                    gridPathItem = new GridPathItem();
                                }
                                if (eStepping == IterationStepping.Position || (gridPathItem.Points > 0 && gridPathItem.To.CoordinateY != currentGridPos.CoordinateY))
                                {
                                    gridPathItems.Add(gridPathItem);
                                    gridPathItem = new GridPathItem();
                                }
                                gridPathItem.AddGridPosition(currentGridPos);
                                // The name is kept before clearing because both searches match
                                // cells by this name; clearing marks the spot as visited so no
                                // later search returns it.
                                string gridPosName = currentGridPos.GridPosName;
                                currentGridPos.GridPosName = "";
                                // Each round jumps to the closest spot still carrying the name,
                                // measured from the item's last spot (To); the loop ends once no
                                // spot with that name remains, that is when every one has been
                                // visited.
                                while ((currentGridPos = GetNearestGridPosition(gridPositions, gridPathItem.To.GridX, gridPathItem.To.GridY, gridPosName)) != null)
                                {
                                    if (eStepping == IterationStepping.Position || (gridPathItem.Points > 0 && gridPathItem.To.CoordinateY != currentGridPos.CoordinateY))
                                    {
                                        // If we want to evolve we should evolve until we reached the border of the wall and not stop earlier !!!
                                        if (currentGridPos.GridY < gridPathItem.To.GridY && currentGridPos.GridY + 1 < iDimX)
                                        {
                                            // When the next spot lies on a lower row index than
                                            // the current one, the candidate is swapped for the
                                            // border spot that
                                            // GetNearestHorizontalBorderGridPosition finds in row
                                            // To.GridY + 1 from column To.GridX, if it finds one.
                                            GridPosition borderGridPos = GetNearestHorizontalBorderGridPosition(gridPositions, gridPathItem.To.GridX, gridPathItem.To.GridY + 1, gridPosName);
                                            if (borderGridPos != null)
                                                currentGridPos = borderGridPos;
                                        }

                                        gridPathItems.Add(gridPathItem);
                                        gridPathItem = new GridPathItem();
                                    }

                                    // A freshly started item moves its first spot to the closer
                                    // end of that spot's horizontal run of named cells, so each
                                    // row segment begins at an edge rather than in the middle.
                                    if (gridPathItem.Points == 0)
                                    {
                                        // evolve to border start position
                                        currentGridPos = GetNearestHorizontalBorderGridPosition(gridPositions, currentGridPos.GridX, currentGridPos.GridY, gridPosName);
                                    }

                                    // The border search returns null only when neither its start
                                    // cell nor any cell in that row carries the name; then nothing
                                    // is added this round.
                                    if (currentGridPos != null)
                                    {
                                        gridPathItem.AddGridPosition(currentGridPos);
                                        currentGridPos.GridPosName = "";
                                    }
                                }
                                // Ends the rectangular walk after the first chain; the chain has
                                // already consumed every spot with that name, so continuing the
                                // sweep would find nothing more.
                                break;
                            }
                            currentGridPathItem = rectGridIterator.Next();
                        }
                        // Flushes the item the chain left open.
                        if (gridPathItem != null && gridPathItem.Points > 0)
                        {
                            gridPathItems.Add(gridPathItem);
                        }
                        break;
                    }
            }
            // An empty list becomes null so First can report that there is nothing to iterate.
            if (gridPathItems.Count > 0)
                return gridPathItems;
            else
                return null;
        }

        // be aware of max positive distance from point A to point G:  A(0, 0), G(7, 9) => max dist 32768 (15 Bit)
        private GridPosition GetNearestGridPosition(GridPosition[,] gridPositions, int iStartX, int iStartY, string sGridPosName)
        {
            // Dimension 0 is the X index and dimension 1 the Y index, matching the [x, y] layout
            // built by CreateGridPositionArray; a start past either bound yields null.
            int iMaxX = gridPositions.GetLength(0);
            int iMaxY = gridPositions.GetLength(1);

            if (iStartX < iMaxX && iStartY < iMaxY)
            {
                double dMinDistance = double.MaxValue;
                int iX, iY;
                GridPosition nearestGridPosition = null;

                // Every cell is scanned, so each call costs the full grid size; distances use the
                // stored coordinates, not the grid indices, and the start cell is excluded even if
                // it still has the name.
                for (iY = 0; iY < iMaxY; iY++)
                {
                    for (iX = 0; iX < iMaxX; iX++)
                    {
                        GridPosition currentGridPos = gridPositions[iX, iY];

                        if (currentGridPos.GridPosName == sGridPosName && (iStartX != iX || iStartY != iY)) // be aware of the distince when distinct 0
                        {
                            int iDistX = gridPositions[iStartX, iStartY].CoordinateX - currentGridPos.CoordinateX;
                            int iDistY = gridPositions[iStartX, iStartY].CoordinateY - currentGridPos.CoordinateY;
                            double dDistance = Math.Sqrt(iDistX * iDistX + iDistY * iDistY);

                            // As the scan runs row by row, a tie keeps the first cell found unless
                            // a later one lies in the start row, and then the last such cell wins.
                            // With equal spacing, start (2,2) and its four neighbours named, (2,1)
                            // is found first, (1,2) and then (3,2) replace it, (2,3) does not, so
                            // (3,2) is returned.
                            if (dDistance < dMinDistance || (dDistance == dMinDistance && iY == iStartY))  // equal distances: prefer the position in the start row
                            {
                                dMinDistance = dDistance;
                                nearestGridPosition = currentGridPos;
                            }
                        }
                    }
                }
                return nearestGridPosition;
            }
            else
                return null;
        }

        // be aware of max positive distance from point A to point G:  A(0, 0), G(7, 9) => max dist 32768 (15 Bit)
        private GridPosition GetNearestHorizontalBorderGridPosition(GridPosition[,] gridPositions, int iStartX, int iStartY, string sGridPosName)
        {
            // Looks only along row iStartY and returns the closer of the run ends found to the
            // right and to the left. If the start cell has the name, each side walks while names
            // match and stops at the first mismatch, ending on the run's last cell or on the start
            // itself; if not, each side takes the first matching cell it meets. With a run at
            // columns 1 to 3 and start 2, right gives 3 and left gives 1, and as the left side
            // must be strictly closer, 3 is returned on this tie.
            int iMaxX = gridPositions.GetLength(0);
            int iMaxY = gridPositions.GetLength(1);

            if (iStartX < iMaxX && iStartY < iMaxY)
            {
                double dMinDistance = double.MaxValue;
                int iY = iStartY;
                GridPosition gridPosition = null;
                GridPosition nearestGridPosition = null;
                GridPosition startGridPosition = gridPositions[iStartX, iStartY].GridPosName == sGridPosName ? gridPositions[iStartX, iStartY] : null;
                GridPosition borderGridPosition = startGridPosition;

                // find border grid position to the right with the same gridpos name
                for (int iX = iStartX + 1; iX < iMaxX; iX++)
                {
                    gridPosition = gridPositions[iX, iY];

                    if (gridPosition.GridPosName == sGridPosName)
                    {
                        borderGridPosition = gridPosition;
                        if (startGridPosition == null)
                            break;
                    }
                    else if (borderGridPosition != null)
                        break;
                }
                if (borderGridPosition != null)
                {
                    int iDistX = gridPositions[iStartX, iStartY].CoordinateX - borderGridPosition.CoordinateX;
                    int iDistY = gridPositions[iStartX, iStartY].CoordinateY - borderGridPosition.CoordinateY;
                    double dDistance = Math.Sqrt(iDistX * iDistX + iDistY * iDistY);

                    if (dDistance < dMinDistance)
                    {
                        dMinDistance = dDistance;
                        nearestGridPosition = borderGridPosition;
                    }
                }
                // find border grid position to the left with the same gridpos name
                borderGridPosition = startGridPosition;
                for (int iX = iStartX - 1; iX >= 0; iX--)
                {
                    gridPosition = gridPositions[iX, iY];

                    if (gridPosition.GridPosName == sGridPosName)
                    {
                        borderGridPosition = gridPosition;
                        if (startGridPosition == null)
                            break;
                    }
                    else if (borderGridPosition != null)
                        break;
                }
                if (borderGridPosition != null)
                {
                    int iDistX = gridPositions[iStartX, iStartY].CoordinateX - borderGridPosition.CoordinateX;
                    int iDistY = gridPositions[iStartX, iStartY].CoordinateY - borderGridPosition.CoordinateY;
                    double dDistance = Math.Sqrt(iDistX * iDistX + iDistY * iDistY);

                    if (dDistance < dMinDistance)
                    {
                        dMinDistance = dDistance;
                        nearestGridPosition = borderGridPosition;
                    }
                }
                return nearestGridPosition;
            }
            else
                return null;
        }

        /// <summary>
        /// Lists the size choices for a pattern as "n x n" strings. Both sizes go in as 0, so
        /// CalcGridPositionArray substitutes its default and reports how many of those spots fit;
        /// outlines, filled patterns and XLine count up to the real X count, YLine up to the real Y
        /// count, and XYLines lists odd sizes only, matching the odd counts that layout keeps. A Y
        /// dimension of 6000 with a beam of 2000 gives a default of 9, so Circle offers "1 x 1"
        /// through "9 x 9".
        /// </summary>
        public string[] GetPatternSizes(MultipleReadsGridPattern ePatternType)
        {
            // three times more beams than all included wells in x or y { ePatternType = all }
            int iWellDistanceX, iWellDistanceY;
            int iRealPatternSizeX, iRealPatternSizeY;

            CalcGridPositionArray ( ePatternType, 0, 0, out iWellDistanceX, out iWellDistanceY, out iRealPatternSizeX, out iRealPatternSizeY);
            List<string> patternSizes = new List<string>();
            string sPatternSize;
            int iSize;

            switch (ePatternType)
            {
                case MultipleReadsGridPattern.Single:

                    sPatternSize = string.Format("{0} x {1}", 1, 1);
                    patternSizes.Add(sPatternSize);
                    break;

                case MultipleReadsGridPattern.Square:
                case MultipleReadsGridPattern.FilledSquare:
                case MultipleReadsGridPattern.Circle:
                case MultipleReadsGridPattern.FilledCircle:
                case MultipleReadsGridPattern.XLine:

                    for (iSize = 1; iSize <= iRealPatternSizeX; iSize++)
                    {
                        sPatternSize = string.Format("{0} x {1}", iSize, iSize);
                        patternSizes.Add(sPatternSize);
                    }
                    break;

                case MultipleReadsGridPattern.YLine:

                    for (iSize = 1; iSize <= iRealPatternSizeY; iSize++)
                    {
                        sPatternSize = string.Format("{0} x {1}", iSize, iSize);
                        patternSizes.Add(sPatternSize);
                    }
                    break;

                case MultipleReadsGridPattern.XYLines:

                    for (iSize = 1; iSize <= iRealPatternSizeX; iSize += 2)
                    {
                        sPatternSize = string.Format("{0} x {1}", iSize, iSize);
                        patternSizes.Add(sPatternSize);
                    }
                    break;
            }
            return patternSizes.ToArray();
        }

        /// <summary>
        /// Returns an array indexed [x, y] whose coordinates are offsets from the well centre.
        /// Square, line and filled-square layouts use the real counts and spacing from
        /// CalcGridPositionArray, while the circle layouts take the passed X size for both axes and
        /// derive their own pitch; any other pattern type, Optimal included, throws the
        /// parameter-out-of-range exception.
        /// </summary>
        private GridPosition[,] CreateGridPositionArray(MultipleReadsGridPattern ePatternType, int iPatternSizeX, int iPatternSizeY)
        {
            GridPosition[,] gridPositions = null;

            int iWellDistanceX;
            int iWellDistanceY;
            int iRealPatternSizeX;
            int iRealPatternSizeY;

            CalcGridPositionArray(ePatternType, iPatternSizeX, iPatternSizeY, out iWellDistanceX, out iWellDistanceY, out iRealPatternSizeX, out iRealPatternSizeY);

            gridPositions = new GridPosition[iRealPatternSizeX, iRealPatternSizeY];

            // The origin is used for any axis with a count of 1, so a lone spot sits at the
            // centre.
            System.Drawing.Point beamStart = new System.Drawing.Point(0, 0);

            switch (ePatternType)
            {
                case MultipleReadsGridPattern.Single:
					gridPositions[0, 0] = new GridPosition(beamStart.X, beamStart.Y, 0, 0, "READ");
                    break;

                case MultipleReadsGridPattern.Square:
                case MultipleReadsGridPattern.FilledSquare:
                    {
                        int i = 0;
                        int j = 0;
                        int iDeltaGridX = 0;
                        int iDeltaGridY = 0;
                        int iGridBeamX = 0;
                        int iGridBeamY = 0;

                        for (i = 0; i < iRealPatternSizeY; i++)
                        {
                            iDeltaGridY = iRealPatternSizeY > 1 ? iWellDistanceY * i : 0;
                            // Each axis starts at minus half the total span and steps by the
                            // spacing: spacing 3000 with 3 spots gives -3000, 0 and 3000, spacing
                            // 1000 with 4 spots gives -1500, -500, 500 and 1500. Integer division
                            // truncates the half-span toward zero, so an odd product leaves the
                            // grid one unit off centre.
                            iGridBeamY = iRealPatternSizeY > 1 ? ((-iWellDistanceY * (iRealPatternSizeY - 1)) / 2) + iDeltaGridY : beamStart.Y;

                            for (j = 0; j < iRealPatternSizeX; j++)
                            {
                                iDeltaGridX = iRealPatternSizeX > 1 ? iWellDistanceX * j : 0;
                                iGridBeamX = iRealPatternSizeX > 1 ? ((-iWellDistanceX * (iRealPatternSizeX - 1)) / 2) + iDeltaGridX : beamStart.X;

                                // Only the outer ring is named here; for FilledSquare,
                                // FillGridPositionArray names the interior later.
                                if (i == 0 || i == iRealPatternSizeY - 1 || j == 0 || j == iRealPatternSizeX - 1)
                                    gridPositions[j, i] = new GridPosition(iGridBeamX, iGridBeamY, j, i, "READ");
                                else
                                    gridPositions[j, i] = new GridPosition(iGridBeamX, iGridBeamY, j, i, "");
                            }
                        }
                        break;
                    }

                case MultipleReadsGridPattern.XLine:
                    {
                        int i = 0;
                        int iDeltaGridX = 0;
                        int iGridBeamX = 0;

                        for (int j = 0; j < iRealPatternSizeX; j++)
                        {
                            iDeltaGridX = iRealPatternSizeX > 1 ? iWellDistanceX * j : 0;
                            iGridBeamX = iRealPatternSizeX > 1 ? ((-iWellDistanceX * (iRealPatternSizeX - 1)) / 2) + iDeltaGridX : beamStart.X;

                            // The Y count is 1 for XLine, so every spot sits in row 0 with Y
                            // coordinate 0.
                            gridPositions[j, 0] = new GridPosition(iGridBeamX, i, j, 0, "READ");
                        }
                        break;
                    }

                case MultipleReadsGridPattern.YLine:
                    {
                        int j = 0;
                        int iDeltaGridY = 0;
                        int iGridBeamY = 0;

                        for (int i = 0; i < iRealPatternSizeY; i++)
                        {
                            iDeltaGridY = iRealPatternSizeY > 1 ? iWellDistanceY * i : 0;
                            iGridBeamY = iRealPatternSizeY > 1 ? ((-iWellDistanceY * (iRealPatternSizeY - 1)) / 2) + iDeltaGridY : beamStart.Y;

                            // YLine likewise has a single column, every spot with X coordinate 0.
                            gridPositions[0, i] = new GridPosition(j, iGridBeamY, 0, i, "READ");
                        }
                        break;
                    }

                case MultipleReadsGridPattern.XYLines:
                    {
                        int i = 0;
                        int j = 0;
                        int iDeltaGridX = 0;
                        int iDeltaGridY = 0;
                        int iGridBeamX = 0;
                        int iGridBeamY = 0;

                        for (i = 0; i < iRealPatternSizeY; i++)
                        {
                            iDeltaGridY = iRealPatternSizeY > 1 ? iWellDistanceY * i : 0;
                            iGridBeamY = iRealPatternSizeY > 1 ? ((-iWellDistanceY * (iRealPatternSizeY - 1)) / 2) + iDeltaGridY : beamStart.Y;

                            for (j = 0; j < iRealPatternSizeX; j++)
                            {
                                iDeltaGridX = iRealPatternSizeX > 1 ? iWellDistanceX * j : 0;
                                iGridBeamX = iRealPatternSizeX > 1 ? ((-iWellDistanceX * (iRealPatternSizeX - 1)) / 2) + iDeltaGridX : beamStart.X;

                                // Names the middle row and the middle column, each found from its
                                // own count. CalcGridPositionArray makes both counts odd, so a true
                                // centre exists.
                                if (i == iRealPatternSizeY / 2 || j == iRealPatternSizeX / 2)
                                    gridPositions[j, i] = new GridPosition(iGridBeamX, iGridBeamY, j, i, "READ");
                                else
                                    gridPositions[j, i] = new GridPosition(iGridBeamX, iGridBeamY, j, i, "");
                            }
                        }
                        break;
                    }

                // Draws the ring on an iSize by iSize index grid with the midpoint circle
                // algorithm, radius m = iSize / 2 around cell (m, m); for even sizes the positive
                // side is shifted back one cell (iX - 1) so the ring is symmetric about the point
                // between cells m - 1 and m. A size of 0 fails with an index exception on the even
                // branch.
                case MultipleReadsGridPattern.Circle:
                case MultipleReadsGridPattern.FilledCircle:
                    {

                        int m = iPatternSizeX / 2;
                        gridPositions = new GridPosition[iPatternSizeX, iPatternSizeX];
                        bool even = (iPatternSizeX % 2) == 0;

                        // Insert bounds in array since we do not redimensionalize the array coords
                        // The coord in the Reference surface still could be determined

                        // Version 2 (inserting boundaries as ROW / COL identifier (only array gidPositions is relevant) the
                        // data is provided accordingly in DevSystem / the corrdinates are determined based on the 
                        // data in gridposition and not coupled to the array
                        // Identification of border via GridX >= 0 or GridY >= 0 

                        int iSize = iPatternSizeX;
                        gridPositions = new GridPosition[iSize, iSize];
                        // Every cell gets a GridPosition with an empty name, so the later passes
                        // can read GridPosName on any cell; the coordinates set here are replaced
                        // by the rescaling pass below.
                        for (int i = 0; i < iSize; i++)
                            for (int j = 0; j < iSize; j++)
                                gridPositions[i, j] = new GridPosition(i, j, i, j, "");


                        int iX = m;
                        int iY = m;
                        // Midpoint circle state: iError is the decision value, iDeltaX and iDeltaY
                        // its running increments, and (y, x) the current octant point, starting at
                        // (0, m).
                        int iError = 1 - m;

                        int iDeltaX = 0;
                        int iDeltaY = -2 * m;
                        int y = 0;
                        int x = m;

                        // Size 1 is the centre spot alone and size 2 names all four cells, both
                        // without running the algorithm.
                        if (iPatternSizeX == 1)
                        {
                            // Spot is assumed to be in the WELL CENTER
                            // This spot is  always available independent of pattern size
                            gridPositions[0, 0] = new GridPosition(0, 0, 0, 0, "READ");
                        }
                        else if (iPatternSizeX == 2)
                        {
                            // Center spot for size == 2 is located in the lower left corner + remove center 
                            gridPositions[0, 0] = new GridPosition(0, 0, 0, 0, "READ");
                            gridPositions[1, 0] = new GridPosition(1, 0, 1, 0, "READ");
                            gridPositions[0, 1] = new GridPosition(0, 1, 0, 1, "READ");
                            gridPositions[1, 1] = new GridPosition(1, 1, 1, 1, "READ");
                        }
                        else
                        {
                            // Removed center spot if possible devision by 2 => center in the middle

                            if (even)
                            {
                                // Names the four axis points of the ring, one on each side of the
                                // centre, with the positive-side ones shifted back a cell for even
                                // sizes.
                                gridPositions[iX - 1, iY - 1 + m] = new GridPosition(iX - 1, iY - 1 + m, iX - 1, iY - 1 + m, "READ");
                                gridPositions[iX - 1, iY - m] = new GridPosition(iX - 1, iY - m, iX - 1, iY - m, "READ");
                                gridPositions[iX - 1 + m, iY - 1] = new GridPosition(iX - 1 + m, iY - 1, iX - 1 + m, iY - 1, "READ");
                                gridPositions[iX - m, iY - 1] = new GridPosition(iX - m, iY - 1, iX - m, iY - 1, "READ");
                            }
                            else
                            {
                                // Odd sizes put the axis points exactly m cells from the centre
                                // cell; the coordinate arguments are provisional, as the rescaling
                                // pass recomputes every coordinate from GridX and GridY.
                                gridPositions[iX, iY + m] = new GridPosition(iX, iY + m, iX, iY + m, "READ");
                                gridPositions[iX, iY - m] = new GridPosition(iX, iY + m, iX, iY - m, "READ");
                                gridPositions[iX + m, iY] = new GridPosition(iX + m, iY, iX + m, iY, "READ");
                                gridPositions[iX - m, iY] = new GridPosition(iX - m, iY, iX - m, iY, "READ");
                            }

                            // For size 5 (m = 2) the axis points are (2,4), (2,0), (4,2) and
                            // (0,2); the first round keeps x = 2, moves y to 1 and names (3,4),
                            // (1,4), (3,0), (1,0), (4,3), (0,3), (4,1) and (0,1); the second sets
                            // x = 1 and y = 2, which names the same cells again, and the loop
                            // stops. The ring is the 12 edge cells of the 5 by 5 grid without its
                            // corners.
                            while (y < x)
                            {
                                if (iError >= 0)
                                {
                                    x--;
                                    iDeltaY += 2;
                                    iError += iDeltaY;
                                }
                                y++;
                                iDeltaX += 2;
                                iError += (iDeltaX + 1);

                                if (iPatternSizeX > 2)
                                {
                                    // Switch even / odd

                                    if (even)
                                    {
                                        // Each step mirrors the octant point (y, x) into all eight
                                        // octants.
                                        gridPositions[iX - 1 + y, iY - 1 + x] = new GridPosition(iX - 1 + y, iY - 1 + x, iX - 1 + y, iY - 1 + x, "READ");
                                        gridPositions[iX - y, iY - 1 + x] = new GridPosition(iX - y, iY - 1 + x, iX - y, iY - 1 + x, "READ");

                                        gridPositions[iX - 1 + y, iY - x] = new GridPosition(iX - 1 + y, iY - x, iX - 1 + y, iY - x, "READ");
                                        gridPositions[iX - y, iY - x] = new GridPosition(iX - y, iY - x, iX - y, iY - x, "READ");

                                        gridPositions[iX - 1 + x, iY - 1 + y] = new GridPosition(iX - 1 + x, iY - 1 + y, iX - 1 + x, iY - 1 + y, "READ");
                                        gridPositions[iX - x, iY - 1 + y] = new GridPosition(iX - x, iY - 1 + y, iX - x, iY - 1 + y, "READ");

                                        gridPositions[iX - 1 + x, iY - y] = new GridPosition(iX - 1 + x, iY - y, iX - 1 + x, iY - y, "READ");
                                        gridPositions[iX - x, iY - y] = new GridPosition(iX - x, iY - y, iX - x, iY - y, "READ");
                                    }
                                    else
                                    {
                                        gridPositions[iX + y, iY + x] = new GridPosition(iX + y, iY + x, iX + y, iY + x, "READ");
                                        gridPositions[iX - y, iY + x] = new GridPosition(iX - y, iY + x, iX - y, iY + x, "READ");

                                        gridPositions[iX + y, iY - x] = new GridPosition(iX + y, iY - x, iX + y, iY - x, "READ");
                                        gridPositions[iX - y, iY - x] = new GridPosition(iX - y, iY - x, iX - y, iY - x, "READ");

                                        gridPositions[iX + x, iY + y] = new GridPosition(iX + x, iY + y, iX + x, iY + y, "READ");
                                        gridPositions[iX - x, iY + y] = new GridPosition(iX - x, iY + y, iX - x, iY + y, "READ");

                                        gridPositions[iX + x, iY - y] = new GridPosition(iX + x, iY - y, iX + x, iY - y, "READ");
                                        gridPositions[iX - x, iY - y] = new GridPosition(iX - x, iY - y, iX - x, iY - y, "READ");
                                    }
                                }
                            }
                        }

                        // translate beam positions to grid positions
                        double dBeamOffset = 1;
                        // calculate overall grid dibmeter (for the center to center best fit distance and grid sizes below 5x5)
                        double dGridDiameter = 1;
                        double dWellDistance = 1;
                        // For sizes from 2 up, the pitch dWellDistance is chosen so that the first
                        // named cell found while scanning the top-left quarter (i outer, j inner)
                        // lands on a circle whose diameter is the larger well dimension less both
                        // edge distances and one beam diameter; dBeamOffset is twice that cell's
                        // distance from the centre in grid steps, capped at iSize.
                        if (iPatternSizeX >= 2)
                        {
                            dBeamOffset = iPatternSizeX;

                            // For size 5 in a 20000 well with edge 1000 and beam 2000 the diameter
                            // is 16000; the first named cell is [0,1], two and one steps from the
                            // centre, so dBeamOffset = 2·√5 ≈ 4.472 and the pitch ≈ 3577.7,
                            // putting that cell √5 × 3577.7 ≈ 8000 from the centre, half the
                            // diameter.
                            dGridDiameter = Math.Max(m_iWellDimX, m_iWellDimY) - (2 * EdgeDistance) - m_iBeamDiameter;
                            bool bNonEmptyGridPosFound = false;
                            for (int i = 0; i < iSize / 2 + 1; i++)
                            {
                                for (int j = 0; j < iSize / 2 + 1; j++)
                                {
                                    if (!string.IsNullOrEmpty(gridPositions[i, j].GridPosName))
                                    {
                                        double dGridPosX = 0;
                                        double dGridPosY = 0;
                                        // Even sizes measure from the point between the two middle
                                        // cells, hence the half-step offset.
                                        if (even)
                                        {
                                            dGridPosX = (iSize / 2 - i - 0.5);
                                            dGridPosY = (iSize / 2 - j - 0.5);
                                        }
                                        else
                                        {
                                            dGridPosX = (iSize / 2 - i);
                                            dGridPosY = (iSize / 2 - j);
                                        }
                                        double dBeamRadiusGridPos = 2 * Math.Sqrt(dGridPosX * dGridPosX + dGridPosY * dGridPosY);
                                        dBeamOffset = Math.Min(dBeamOffset, dBeamRadiusGridPos);
                                        bNonEmptyGridPosFound = true;
                                        // The break leaves the inner loop and the flag leaves the
                                        // outer one, so only one cell is measured.
                                        break;
                                    }
                                }
                                if (bNonEmptyGridPosFound)
                                    break;
                            }

                            dWellDistance = dGridDiameter / dBeamOffset;
                        }
                        else
                        {
                            // Size 1 keeps its single spot at the centre and skips the rescaling
                            // pass.
                            gridPositions[0, 0].CoordinateX = 0;
                            gridPositions[0, 0].CoordinateY = 0;
                            break;
                        }

                        for (int i = 0; i < iSize; i++)
                        {
                            for (int j = 0; j < iSize; j++)
                            {
                                if (even)
                                {
                                    // Each coordinate is the pitch times the cell's index offset
                                    // from the centre, truncated toward zero by the int cast; for
                                    // size 5 with pitch 3577.7, GridX 0 gives (int)(-7155.4) =
                                    // -7155.
                                    gridPositions[i, j].CoordinateX = (int)(dWellDistance * (0.5 + gridPositions[i, j].GridX - iSize / 2));
                                    gridPositions[i, j].CoordinateY = (int)(dWellDistance * (0.5 + gridPositions[i, j].GridY - iSize / 2));
                                }
                                else
                                {
                                    gridPositions[i, j].CoordinateX = (int)(dWellDistance * (gridPositions[i, j].GridX - iSize / 2));
                                    gridPositions[i, j].CoordinateY = (int)(dWellDistance * (gridPositions[i, j].GridY - iSize / 2));
                                }
                            }
                        }

                        break;
                    }
                default:
                    throw Measurement.Common.MeasurementException.ParameterOutOfRange("MultipleReadsPerWell pattern type");
            }
            return gridPositions;
        }

        /// <summary>
        /// Raises the span to one beam diameter when it is narrower than the beam while the well
        /// itself is wider; otherwise the value is returned unchanged. With a beam of 2000 and a
        /// span of 1500, a well of 3000 gives 2000 and a well of 1800 keeps 1500.
        /// </summary>
        private int OptimizeRealWellDimensionX(int iRealWellDimX)
        {
            if (!(iRealWellDimX >= m_iBeamDiameter || m_iWellDimX <= m_iBeamDiameter))
                iRealWellDimX = m_iBeamDiameter;
            return iRealWellDimX;
        }
        /// <summary>
        /// Same rule on the Y axis.
        /// </summary>
        private int OptimizeRealWellDimensionY(int iRealWellDimY)
        {
            if (!(iRealWellDimY >= m_iBeamDiameter || m_iWellDimY <= m_iBeamDiameter))
                iRealWellDimY = m_iBeamDiameter;
            return iRealWellDimY;
        }

        /// <summary>
        /// When count times spacing exceeds the span, the count is capped at how many whole beam
        /// diameters fit into the span, and the caller recomputes the spacing from the returned
        /// count. With span 10000, beam 2000, spacing 2000 and 7 spots, 14000 exceeds 10000 and the
        /// count drops to 5; a span under one beam diameter gives 0.
        /// </summary>
        private int OptimizeRealPatternSizeX(int iRealPatternSizeX, int iWellDistanceX, int iRealWellDimX)
        {
            if (iWellDistanceX * iRealPatternSizeX > iRealWellDimX)
            {
                int iMaxPatternSizeX = iRealWellDimX / m_iBeamDiameter;
                if (iRealPatternSizeX > iMaxPatternSizeX)
                    iRealPatternSizeX = iMaxPatternSizeX;
                if (iRealPatternSizeX > 1)
                    iWellDistanceX = iRealWellDimX / iRealPatternSizeX;
                else
                    iWellDistanceX = 0;
            }
            return iRealPatternSizeX;
        }
        /// <summary>
        /// Same cap on the Y axis.
        /// </summary>
        private int OptimizeRealPatternSizeY(int iRealPatternSizeY, int iWellDistanceY, int iRealWellDimY)
        {
            if (iWellDistanceY * iRealPatternSizeY > iRealWellDimY)
            {
                int iMaxPatternSizeY = iRealWellDimY / m_iBeamDiameter;
                if (iRealPatternSizeY > iMaxPatternSizeY)
                    iRealPatternSizeY = iMaxPatternSizeY;
                if (iRealPatternSizeY > 1)
                    iWellDistanceY = iRealWellDimY / iRealPatternSizeY;
                else
                    iWellDistanceY = 0;
            }
            return iRealPatternSizeY;
        }

        /// <summary>
        /// Works out spot spacing and the counts that fit; every output starts at 0, and the Single
        /// and circle patterns leave both spacings at 0. For non-Single patterns a requested size
        /// of 0 becomes three times the integer ratio of the well Y dimension to the beam diameter,
        /// at least 1, on both axes.
        /// </summary>
        private void CalcGridPositionArray(MultipleReadsGridPattern ePatternType, int iPatternSizeX, int iPatternSizeY,
            out int iWellDistanceX, out int iWellDistanceY, out int iRealPatternSizeX, out int iRealPatternSizeY)
        {
            iWellDistanceX = 0;
            iWellDistanceY = 0;
            iRealPatternSizeX = 0;
            iRealPatternSizeY = 0;

            if (ePatternType != MultipleReadsGridPattern.Single)
            {
                if (iPatternSizeX == 0)
                    iPatternSizeX = Math.Max(1, (m_iWellDimY / m_iBeamDiameter) * 3);
                if (iPatternSizeY == 0)
                    iPatternSizeY = Math.Max(1, (m_iWellDimY / m_iBeamDiameter) * 3);
            }

            switch (ePatternType)
            {
                case MultipleReadsGridPattern.Single:
                    iWellDistanceX = 0;
                    iWellDistanceY = 0;
                    iRealPatternSizeX = 1;
                    iRealPatternSizeY = 1;
                    break;

                case MultipleReadsGridPattern.Square:
                case MultipleReadsGridPattern.FilledSquare:
                    {
                        // leave a little space (depended on the wall) on all sides
                        const double dAngle20Deg = 0.414213;
                        const double dSinus45 = 0.707106;
                        int iWellRadiusSquare = 0;
                        int iGridRadiusSquareX = 0;
                        int iGridRadiusSquareY = 0;

                        iWellRadiusSquare = m_iWellDimX;
                        // stay in the middle of the well
                        iGridRadiusSquareX = (int)((iWellRadiusSquare - 2 * EdgeDistance) * dSinus45) + (int)(m_iBeamDiameter * dAngle20Deg * dSinus45);

                        iGridRadiusSquareY = (int)((iWellRadiusSquare - 2 * EdgeDistance) * dSinus45) + (int)(m_iBeamDiameter * dAngle20Deg * dSinus45);

                        // Spacing spreads the spots over the span less one beam, and Math.Max(1, n
                        // - 1) keeps a single spot from dividing by zero. With X dimension 20000,
                        // edge 1000 and beam 2000 the span is 12727 + 585 = 13312; five spots give
                        // (13312 - 2000) / 4 = 2828, which Avoid keeps, and since 2828 × 5 = 14140
                        // exceeds the span the cap 13312 / 2000 = 6 applies and still allows 5.
                        iWellDistanceX = (iGridRadiusSquareX - m_iBeamDiameter) / Math.Max(1, iPatternSizeX - 1);
                        iWellDistanceY = (iGridRadiusSquareY - m_iBeamDiameter) / Math.Max(1, iPatternSizeY - 1);

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iWellDistanceX = Math.Max(iWellDistanceX, m_iBeamDiameter);
                            iWellDistanceY = Math.Max(iWellDistanceY, m_iBeamDiameter);
                        }
                        iRealPatternSizeX = iPatternSizeX;
                        iRealPatternSizeY = iPatternSizeY;

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iGridRadiusSquareX = OptimizeRealWellDimensionX(iGridRadiusSquareX);
                            iGridRadiusSquareY = OptimizeRealWellDimensionY(iGridRadiusSquareY);
                            iRealPatternSizeX = OptimizeRealPatternSizeX(iRealPatternSizeX, iWellDistanceX, iGridRadiusSquareX);
                            iRealPatternSizeY = OptimizeRealPatternSizeY(iRealPatternSizeY, iWellDistanceY, iGridRadiusSquareY);
                        }
                        // A reduced count is spread again over the same span, never closer than
                        // one beam diameter; only the Avoid path can lower the count.
                        if (iRealPatternSizeX < iPatternSizeX)
                            iWellDistanceX = Math.Max((iGridRadiusSquareX - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeX - 1), m_iBeamDiameter);
                        if (iRealPatternSizeY < iPatternSizeY)
                            iWellDistanceY = Math.Max((iGridRadiusSquareY - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeY - 1), m_iBeamDiameter);
                        break;
                    }
                case MultipleReadsGridPattern.XLine:
                    {
                        int iWellRadius = m_iWellDimX;
                        // The span is the well X dimension less both edge distances. With 10000,
                        // edge 1000, beam 2000 and 4 spots the spacing is (8000 - 2000) / 3 =
                        // 2000, so the centres run from -3000 to 3000 and the outer beam edges
                        // reach ±4000, half the span.
                        int iGridRadiusX = iWellRadius - 2 * EdgeDistance;

                        iWellDistanceX = (iGridRadiusX - m_iBeamDiameter) / Math.Max(1, iPatternSizeX - 1);

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iWellDistanceX = Math.Max(iWellDistanceX, m_iBeamDiameter);
                        }
                        iRealPatternSizeX = iPatternSizeX;
                        // The Y spacing and count are fixed at 1 because the line has a single
                        // row.
                        iWellDistanceY = 1;
                        iRealPatternSizeY = 1;

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iGridRadiusX = OptimizeRealWellDimensionX(iGridRadiusX);
                            iRealPatternSizeX = OptimizeRealPatternSizeX(iRealPatternSizeX, iWellDistanceX, iGridRadiusX);
                        }

                        if (iRealPatternSizeX < iPatternSizeX)
                            iWellDistanceX = Math.Max((iGridRadiusX - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeX - 1), m_iBeamDiameter);
                        break;
                    }
                case MultipleReadsGridPattern.YLine:
                    {
                        int iWellRadius = m_iWellDimY;
                        // Mirrors XLine on the Y axis, with the X spacing and count fixed at 1.
                        int iGridRadiusY = iWellRadius - 2 * EdgeDistance;

                        iWellDistanceX = 1;
                        iRealPatternSizeX = 1;
                        iWellDistanceY = (iGridRadiusY - m_iBeamDiameter) / Math.Max(1, iPatternSizeY - 1);

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iWellDistanceY = Math.Max(iWellDistanceY, m_iBeamDiameter);
                        }
                        iRealPatternSizeY = iPatternSizeY;
                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                           
                            iGridRadiusY = OptimizeRealWellDimensionY(iGridRadiusY);
                            iRealPatternSizeY = OptimizeRealPatternSizeY(iRealPatternSizeY, iWellDistanceY, iGridRadiusY);
                        }

                        if (iRealPatternSizeY < iPatternSizeY)
                            iWellDistanceY = Math.Max((iGridRadiusY - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeY - 1), m_iBeamDiameter);
                        break;
                    }
                case MultipleReadsGridPattern.XYLines:
                    {
                        int iWellRadiusX = m_iWellDimX;
                        int iGridRadiusX = iWellRadiusX - 2 * EdgeDistance;

                        iWellDistanceX = (iGridRadiusX - m_iBeamDiameter) / Math.Max(1, iPatternSizeX - 1);

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iWellDistanceX = Math.Max(iWellDistanceX, m_iBeamDiameter);
                        }
                        iRealPatternSizeX = iPatternSizeX;

                        int iWellRadiusY = m_iWellDimY;
                        int iGridRadiusY = iWellRadiusY - 2 * EdgeDistance;

                        iWellDistanceY = (iGridRadiusY - m_iBeamDiameter) / Math.Max(1, iPatternSizeY - 1);

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iWellDistanceY = Math.Max(iWellDistanceY, m_iBeamDiameter);
                        }
                        iRealPatternSizeY = iPatternSizeY;

                        if (m_eOverlapping == MultipleReadsGridOverlapping.Avoid)
                        {
                            iGridRadiusX = OptimizeRealWellDimensionX(iGridRadiusX);
                            iGridRadiusY = OptimizeRealWellDimensionY(iGridRadiusY);
                            iRealPatternSizeX = OptimizeRealPatternSizeX(iRealPatternSizeX, iWellDistanceX, iGridRadiusX);
                            iRealPatternSizeY = OptimizeRealPatternSizeY(iRealPatternSizeY, iWellDistanceY, iGridRadiusY);
                        }

                        // Even counts drop by one after any capping so the cross has a middle row
                        // and column; a requested 6 by 6 becomes 5 by 5, and the spacing is then
                        // recomputed below because the count is now below the request.
                        if ((iRealPatternSizeX % 2) == 0)
                        {
                            iRealPatternSizeX -= 1;
                        }

                        if ((iRealPatternSizeY % 2) == 0)
                        {
                            iRealPatternSizeY -= 1;
                        }

                        if (iRealPatternSizeX < iPatternSizeX)
                            iWellDistanceX = Math.Max((iGridRadiusX - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeX - 1), m_iBeamDiameter);
                        if (iRealPatternSizeY < iPatternSizeY)
                            iWellDistanceY = Math.Max((iGridRadiusY - m_iBeamDiameter) / Math.Max(1, iRealPatternSizeY - 1), m_iBeamDiameter);
                        break;
                    }
                case MultipleReadsGridPattern.Circle:
                case MultipleReadsGridPattern.FilledCircle:
                    {
                        // calculations for the spot map inside the circle is absolutely independant of pattern size thus:
                        // realpatternsize = parameter patternsize
                        iRealPatternSizeX = iPatternSizeX;
                        // The spacings stay at 0 here; CreateGridPositionArray derives the circle
                        // pitch itself.
                        iRealPatternSizeY = iPatternSizeY;
                        
                        // to sparse patterns are handled inside the calculation algos
                        break;
                    }
            }
        }

        /// <summary>
        /// In every row each named cell is joined to the rightmost named cell after it by naming
        /// all cells between them "READ", so the row ends up named from its first to its last named
        /// cell; a row with at most one named cell is unchanged. The ring row "READ", "", "",
        /// "READ" becomes four "READ" entries, and the later named cells repeat the scan without
        /// adding anything.
        /// </summary>
        private void FillGridPositionArray(GridPosition[,] gridPositions)
        {
            int iPatternSizeX = gridPositions.GetLength(0);
            int iPatternSizeY = gridPositions.GetLength(1);

            for (int i = 0; i < iPatternSizeY; i++)
            {
                for (int j = 0; j < iPatternSizeX; j++)
                {
                    if (gridPositions[j, i].GridPosName.Length > 0)
                    {
                        for (int k = iPatternSizeX - 1; k > j; k--)
                        {
                            if (gridPositions[k, i].GridPosName.Length > 0)
                            {
                                for (int l = j + 1; l < k; l++)
                                {
                                    gridPositions[l, i].GridPosName = "READ";
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read by the square and line span formulas and by the circle pitch; a change applies to
        /// the next First or GetPatternSizes call, not to a sequence already built.
        /// </summary>
        public int EdgeDistance
        {
            get
            {
                return m_iEdgeDistance;
            }
            set
            {
                m_iEdgeDistance = value;
            }
        }
    }
}
