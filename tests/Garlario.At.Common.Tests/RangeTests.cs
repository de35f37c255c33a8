/*
 * Exercises the range and grid-name helpers. NumRange is parsed from start~end:step text, from a
 * '|' list or from plain numbers. StringRange keeps its corner names as written. GridPositionName
 * converts between well names and row and column numbers.
 */
using Garlario.At.Common;
using Xunit;

namespace Garlario.At.Common.Tests
{
	public class RangeTests
	{
		[Fact]
		public void RegularRangeIsParsedAndIterated()
		{
			// With step 3 from 0, the next value 12 passes the end 10, so iteration stops at 9.
			// Exists(10) is false because 10 is inside the bounds but is not a stepped value.
			NumRange range = new NumRange("0~10:3");
			Assert.Equal(new[] { 0, 3, 6, 9 }, range.ToArray());
			Assert.Equal(new[] { 0, 3, 6, 9 }, System.Linq.Enumerable.ToArray(range));
			Assert.Equal(4, range.Count);
			Assert.Equal(0, range.First);
			Assert.Equal(6, range[2]);
			Assert.True(range.Exists(9));
			Assert.False(range.Exists(10));
			Assert.Equal("0~10:3", range.ToString());
		}

		[Fact]
		public void ListKeepsOrderAndDuplicates()
		{
			// A '|' list keeps input order and the repeated 8, so Last is 8 while Min is 2.
			// IndexOf gives the first matching position, or -1 when the value is absent.
			NumRange range = new NumRange("8|2|8");
			Assert.Equal(new[] { 8, 2, 8 }, range.ToArray());
			Assert.Equal(2, range.Min);
			Assert.Equal(8, range.Last);
			Assert.Equal(1, range.IndexOf(2));
			Assert.Equal(-1, range.IndexOf(5));
			Assert.Equal("8|2|8", range.ToString());

			NumRange sorted = new NumRange(new[] { 8, 2, 8 }, RangeSortMode.Sorted);
			Assert.Equal(new[] { 2, 8, 8 }, sorted.ToArray());
		}

		[Fact]
		public void SingleValueRangeAndListParsedOverRegularRange()
		{
			NumRange single = new NumRange("5~5");
			Assert.Equal(new[] { 5 }, single.ToArray());
			Assert.True(single.Exists(5));

			NumRange range = new NumRange(0, 10, 2);
			// Parse replaces the earlier 0..10 step 2 values with the list, so 4, which used to be
			// a member, no longer exists.
			range.Parse("3|7");
			Assert.Equal(new[] { 3, 7 }, range.ToArray());
			Assert.Equal(2, range.Count);
			Assert.False(range.Exists(4));
			Assert.Equal("3|7", range.ToString());
		}

		[Fact]
		public void StringRangeKeepsCornersAndIntervalChecksBounds()
		{
			StringRange wells = new StringRange("A1~C4");
			Assert.Equal("A1", wells.First);
			Assert.Equal("C4", wells.Last);

			NumRange interval = new NumRange(100, 200);
			Assert.True(interval.Exists(150));
			Assert.False(interval.Exists(201));
			Assert.Equal(200, interval.Max);
		}

		[Fact]
		public void WellNamesConvertToZeroAndOneBasedNumbers()
		{
			int row = 0, col = 0;
			// Rows are the letters and columns the digits. C is the third letter, so its
			// zero-based row is 2, and column 4 becomes 3. Counted one-based, A..Z are 1..26 and
			// AA is 27, so AB gives row 28.
			GridPositionName.AlphaNumericStringToNumerics("C4", GridBasedTo.ZeroBased, ref row, ref col);
			Assert.Equal(2, row);
			Assert.Equal(3, col);
			GridPositionName.AlphaNumericStringToNumerics("AB12", GridBasedTo.One, ref row, ref col);
			Assert.Equal(28, row);
			Assert.Equal(12, col);
			// Without a base argument the numbers are taken as zero-based. Row 31 runs past A..Z
			// (0..25) and AA..AE (26..30) to AF, and column 47 gives 48.
			Assert.Equal("AF48", GridPositionName.NumericsToAlphaNumericString(31, 47));
			Assert.Equal("A1", GridPositionName.NumericsToAlphaNumericString(1, 1, GridBasedTo.OneBased));
			Assert.Throws<System.FormatException>(() => GridPositionName.AlphaNumericStringToNumerics("12", GridBasedTo.Zero, ref row, ref col));
		}
	}
}
