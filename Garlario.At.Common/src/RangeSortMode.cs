namespace Garlario.At.Common
{
	/// <summary>
	/// defines if a range has to be sorted after insert
	/// </summary>
	public enum RangeSortMode
	{
		/// <summary>
		/// the list of values is sorted after new setup
		/// </summary>
		Sorted,
		/// <summary>
		/// the list of values will not be sorted
		/// </summary>
		Unsorted,
		/// <summary>
		/// same as Unsorted: order and duplicates are kept
		/// </summary>
		None = Unsorted,
		/// <summary>
		/// same as Unsorted: order and duplicates are kept
		/// </summary>
		Maintain = Unsorted
	}
}
