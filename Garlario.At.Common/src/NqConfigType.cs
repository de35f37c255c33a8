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
		MarkerTypeAny = MarkerType1 + MarkerType2,
		/// <summary>
		/// markers of the labeling steps
		/// </summary>
		Quench_Marker = 1<<3,
		Dissoc_Marker = 1<<4,
		/// <summary>
		/// samples of the quantification steps
		/// </summary>
		Standard = 1<<5,
		FluorescenceIntensity = 1<<6,
		FluorescenceConcentration = 1<<7,
		NucleicAcidGeneral = 1<<8,
		// Spellings other parts use.
		Unknown = None,
		Sample = SampleType,
		Marker = MarkerType1
	};
}
