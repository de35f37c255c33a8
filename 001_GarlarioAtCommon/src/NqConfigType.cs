using System;


namespace Garlario.At.Common
{
	/// <summary>
	/// Available nanoquant blankings
	/// </summary>
	[Flags]
	public enum NqConfigType
	{
		/// <summary>
		/// Not defined Nq Marker Type 
		/// </summary>
		None,
		/// <summary>
		/// sample, native blanking for each sample
		/// </summary>
		SampleType = 1<<0,
		/// <summary>
		/// once at the beginning, before measuring marker type 1
		/// </summary>
		MarkerType1 = 1<<1,
		/// <summary>
		/// once at the beginning, before measuring marker type 2
		/// </summary>
		MarkerType2 = 1<<2,
		/// <summary>
		/// MarkerType1 + MarkerType2
		/// </summary>
		MarkerTypeAny = MarkerType1 + MarkerType2
	};
}
