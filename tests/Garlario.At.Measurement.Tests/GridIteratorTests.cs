/*
 * Checks the order and coordinates in which the grid iterators visit the wells of a 96-well plate
 * and the spots inside one well. Each walk starts from First, or from Next on the four-channel
 * iterator, and calls Next until it returns null, collecting well names or coordinates to compare.
 * Several enum spellings are passed that select the same kind of walk. Wells outside the plate
 * must throw, and an empty selection yields no item.
 */
using System.Collections.Generic;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Xunit;

namespace Garlario.At.Measurement.Tests
{
    /// <summary>
    /// Walk order of the plate iterators, with the enum spellings the measurements pass.
    /// </summary>
    public class GridIteratorTests
    {
        // 96-well plate: 9 mm pitch
        private static DefinitionRectanglePlateBaseDimensions Plate96()
        {
            // Outer well centres give (113380 - 14380) / 11 = 9000 across the 12 columns and
            // (74240 - 11240) / 7 = 9000 down the 8 rows.
            DefinitionRectanglePlateBaseDimensions oPlate = new DefinitionRectanglePlateBaseDimensions();
            oPlate.NROfRows = 8;
            oPlate.NROfColumns = 12;
            oPlate.FirstColumnDistanceX = 14380;
            oPlate.LastColumnDistanceX = 113380;
            oPlate.FirstRowDistanceY = 11240;
            oPlate.LastRowDistanceY = 74240;
            return oPlate;
        }

        private static List<string> Walk(IIterator oIterator, GridPathItem oItem)
        {
            List<string> oItems = new List<string>();
            // The first item comes from the caller's First call; the loop then advances with Next
            // until null, so a null first item gives an empty list.
            for (; oItem != null; oItem = oIterator.Next())
            {
                List<string> oWells = new List<string>();
                foreach (GridPosition oPosition in oItem.GridPositions)
                {
                    oWells.Add(oPosition.GridPosName);
                }
                // Wells of one item are joined with commas, and the test joins the items with "|".
                oItems.Add(string.Join(",", oWells));
            }
            return oItems;
        }

        [Theory]
        // the plate measurements (MeasurementCommon): row by row, serpentine, one well or one row per item
        [InlineData(IterationStart.TopLeft, IterationDirection.XFastest, IterationStepping.WellLoop, IterationOptimization.ToBottom, "A1:B3", "A1|A2|A3|B3|B2|B1")]
        [InlineData(IterationStart.TopLeft, IterationDirection.XFastest, IterationStepping.OnTheFlyLoop, IterationOptimization.ToBottom, "A1:B3", "A1,A2,A3|B3,B2,B1")]
        // absorbance with injections: column by column, snake
        [InlineData(IterationStart.TOP_LEFT, IterationDirection.VERTICAL, IterationStepping.SINGLE, IterationOptimization.SNAKE, "A1:B2", "A1|B1|B2|A2")]
        // dispensing: every row from the left, blocks in the given order
        [InlineData(IterationStart.StartTopLeftCorner, IterationDirection.RightDown, IterationStepping.Product, IterationOptimization.MultiSelect, "B1:C2|A5:A5", "B1|B2|C1|C2|A5")]
        [InlineData(IterationStart.RightBottom, IterationDirection.Rowwise, IterationStepping.Position, IterationOptimization.Unidirectional, "A1:B2", "B2|B1|A2|A1")]
        public void WalksTheSelectionInOrder(IterationStart eStart, IterationDirection eDirection, IterationStepping eStepping, IterationOptimization eOptimization, string sRange, string sExpected)
        {
            MultiSelectionGridIterator oIterator = new MultiSelectionGridIterator(Plate96());
            // Serpentine rows give A1..A3, then B3,B2,B1. The vertical snake goes down A1,B1 and
            // back up B2,A2. Multi-select walks block B1:C2 row by row before A5. Starting bottom
            // right without reversing gives B2,B1,A2,A1.
            List<string> oItems = Walk(oIterator, oIterator.First(eStart, eDirection, eStepping, eOptimization, sRange));

            Assert.Equal(sExpected, string.Join("|", oItems));
        }

        [Fact]
        public void PositionsAreInterpolatedBetweenTheOuterWells()
        {
            RectangularGridIterator oIterator = new RectangularGridIterator(Plate96());
            // Row index 7 and column indices 10 to 11 are zero-based, so the line runs from H11 to
            // H12.
            GridPathItem oItem = oIterator.First(IterationStart.LeftTop, IterationDirection.Rowwise, IterationStepping.Line, IterationOptimization.Bidirectional, 7, 10, 7, 11);

            Assert.Equal(2, oItem.Points);
            Assert.Equal("H11", oItem.From.GridPosName);
            // From X is 14380 + 10 * 9000 = 104380 and Y is 11240 + 7 * 9000 = 74240. To X is
            // 14380 + 11 * 9000 = 113380. This single item covers both wells, so Next then returns
            // null.
            Assert.Equal(104380, oItem.From.CoordinateX);
            Assert.Equal(74240, oItem.From.CoordinateY);
            Assert.Equal(113380, oItem.To.CoordinateX);
            Assert.Null(oIterator.Next());
        }

        [Fact]
        public void WellOutsideThePlateOrEmptySelection()
        {
            MultiSelectionGridIterator oIterator = new MultiSelectionGridIterator(Plate96());

            Assert.Throws<MeasurementException>(() => oIterator.First(IterationStart.TopLeft, IterationDirection.XFastest, IterationStepping.WellLoop, IterationOptimization.ToBottom, "A1:I3"));
            Assert.Throws<MeasurementException>(() => oIterator.First(IterationStart.TopLeft, IterationDirection.XFastest, IterationStepping.WellLoop, IterationOptimization.ToBottom, "A13"));
            // an empty selection walks nothing
            Assert.Null(oIterator.First(IterationStart.TopLeft, IterationDirection.XFastest, IterationStepping.WellLoop, IterationOptimization.ToBottom, ""));
        }
    }

    /// <summary>
    /// Spots read inside one well, and several channels reading rows at once.
    /// </summary>
    public class MultiSpotIteratorTests
    {
        /// <summary>
        /// Channels two rows apart: half of the eight channels lie beyond the plate's last row.
        /// </summary>
        [Fact]
        public void ChannelsBeyondThePlateReadEachSelectedWellOnceColumnByColumn()
        {
            // A channel spacing of 18000 is two 9000 pitches, so eight channels span 7 * 18000 =
            // 126000, twice the 63000 between the first and last row.
            FourChannelGridIterator oIterator = new FourChannelGridIterator(8, 18000, 8, 12, 14380, 11240, 113380, 74240, "A1:H2", false);
            List<string> oWells = new List<string>();
            for (GridPathItem oItem = oIterator.Next(); oItem != null; oItem = oIterator.Next())
            {
                foreach (GridPosition oPosition in oItem.GridPositions)
                {
                    // Positions whose name ends with "_NOT_SELECTED" are not wells of the
                    // selection and are skipped.
                    if (!oPosition.GridPosName.EndsWith("_NOT_SELECTED"))
                    {
                        oWells.Add(oPosition.GridPosName);
                    }
                }
            }
            // Sorted because only the set of wells is compared; a repeated name would still fail
            // the comparison, so each selected well must be read exactly once.
            oWells.Sort();

            Assert.Equal("A1,A2,B1,B2,C1,C2,D1,D2,E1,E2,F1,F2,G1,G2,H1,H2", string.Join(",", oWells));
        }

        private static List<GridPosition> Spots(MultipleReadsGridPattern ePattern, int iWellDimX, int iWellDimY, MultipleReadsGridOverlapping eOverlapping, int iSize)
        {
            // Collects the spots of every item from First until Next returns null, for a square
            // well at position 0,0.
            MultipleReadsPerWellGridIterator oIterator = new MultipleReadsPerWellGridIterator(MultipleReadsWell.Square, iWellDimX, iWellDimY, 1000, 500, eOverlapping);
            List<GridPosition> oSpots = new List<GridPosition>();
            for (GridPathItem oItem = oIterator.First(IterationStart.centerOfGrid, IterationDirection.horizontal, IterationStepping.horizontal,
                IterationOptimization.FastestRun, 0, 0, ePattern, iSize); oItem != null; oItem = oIterator.Next())
            {
                oSpots.AddRange(oItem.GridPositions);
            }
            return oSpots;
        }

        [Theory]
        [InlineData(MultipleReadsGridPattern.XLine)]
        [InlineData(MultipleReadsGridPattern.YLine)]
        public void LinePatternReadsEverySpot(MultipleReadsGridPattern ePattern)
        {
            // Size 3 in a 7000 by 7000 well with overlap allowed gives three spots for either
            // line.
            Assert.Equal(3, Spots(ePattern, 7000, 7000, MultipleReadsGridOverlapping.Allowed, 3).Count);
        }

        /// <summary>
        /// A narrow well leaves room for fewer spots along Y than along X; both lines of the cross
        /// still run through the well centre.
        /// </summary>
        [Fact]
        public void CrossRunsThroughTheCentreOfANarrowWell()
        {
            List<GridPosition> oSpots = Spots(MultipleReadsGridPattern.XYLines, 9000, 5000, MultipleReadsGridOverlapping.Avoid, 7);

            // Seven spots fit along X in the 9000 width and three along Y in the 5000 height, with
            // the shared centre counted once: 7 + 3 - 1 = 9.
            Assert.Equal(7 + 3 - 1, oSpots.Count);
            // With the well at 0,0, every spot lies on one of the two axes through the centre.
            Assert.All(oSpots, oSpot => Assert.True(oSpot.CoordinateX == 0 || oSpot.CoordinateY == 0));
        }
    }
}
