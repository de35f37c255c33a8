namespace Garlario.At.Common
{
	/// <summary>
	/// Tells whether grid indexes start at zero or at one.
	/// </summary>
	public enum GridBasedTo
	{
		Zero = 0,
		One = 1,
		// Spellings other parts use.
		ZeroBased = Zero,
		OneBased = One,
		/// <summary>row 0 is the first letter</summary>
		GridBasedWellPosition1 = Zero,
		/// <summary>corners compared with the plate size (rows and columns counted from one)</summary>
		TopLeftBottomRight = One,
		NaturalIndex = One,
		/// <summary>the four-channel iterator indexes its zero-based cell arrays with it, so "A1" is (0, 0)</summary>
		RowsOneAndColsZero = Zero
	}
}
