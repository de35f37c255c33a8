/*
 * Holds a named configuration of extinction coefficients keyed by NqValue, whose expected keys
 * depend on the configuration type. Sample configurations carry Abs1, Abs2 and AbsRef, marker
 * configurations also carry Dye1, and None carries none. Equality and hashing use the name plus
 * the AbsRef wavelength, except for None configurations, which are identified by name alone.
 * Ordering sorts by name, then by AbsRef wavelength.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.Common
{
	/// <summary>
	/// NanoQuant configuration.
	/// </summary>
	public class NqConfig : IComparable<NqConfig>
	{
		/// <summary>
		/// These set the required array lengths for the array constructor and the initial
		/// dictionary capacities: three coefficients for samples and four for markers.
		/// </summary>
		public const int ItemsInSample = 3;
		public const int ItemsInMarker = 4;

		string m_sName;
		NqConfigType m_eType;
		Dictionary<NqValue, NqExtinctionCoefficient> m_All;

		/// <summary>
		/// Name of the configuration.
		/// </summary>
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		/// <summary>
		/// Type of the configuration.
		/// </summary>
		public NqConfigType Type
		{
			get { return m_eType; }
			set { m_eType = value; }
		}

		/// <summary>
		/// Keys of the configuration.
		/// (The keys of the stored extinction coefficiencts.)
		/// </summary>
		public NqValue[] Keys
		{
			get
			{
				// Returns a new array on each call, so changing it does not alter the stored keys.
				List<NqValue> arrs = new List<NqValue>(m_All.Keys);
				return arrs.ToArray();
			}
		}

		/// <summary>
		/// Access on values.
		/// </summary>
		/// <param name="val">The key of the extintion coefficient.</param>
		/// <returns>The extinction coefficient.</returns>
		public NqExtinctionCoefficient this[NqValue val]
		{
			// Reading a missing key throws KeyNotFoundException. Writing adds the key or replaces
			// its coefficient.
			get	{ return m_All[val]; }
			set {
				if (m_All.ContainsKey(val)) {
					m_All[val] = value;
				} else {
					m_All.Add(val, value);
				}
			}
		}

		public NqConfig(string name, NqConfigType type)
		{
			m_sName = name;
			m_eType = type;
			// Any NqConfigType value outside these cases throws, so the array constructor, which
			// chains here, rejects it before reaching its own switch.
			switch (m_eType) {
				case NqConfigType.SampleType:
					m_All = new Dictionary<NqValue, NqExtinctionCoefficient>(ItemsInSample);
					break;
				case NqConfigType.MarkerType1:
				case NqConfigType.MarkerType2:
				case NqConfigType.MarkerTypeAny:
					m_All = new Dictionary<NqValue, NqExtinctionCoefficient>(ItemsInMarker);
					break;
				case NqConfigType.None:
					m_All = new Dictionary<NqValue, NqExtinctionCoefficient>(0);
					break;
				default:
					throw new ApplicationException("You can't use NqConfiguration like that.");
			}
		}

		public NqConfig(string name, NqConfigType type, NqExtinctionCoefficient[] extinctions) : this(name, type)
		{
			// The dictionary made by the chained constructor is replaced here. For None no case
			// applies, so the empty dictionary stays and extinctions is ignored.
			switch (type) {
				case NqConfigType.SampleType:
					if (extinctions.Length != ItemsInSample)
						throw new ApplicationException("Wrong number of ExtinctionCoefficients in ConcentrationParameter (should be " + ItemsInSample.ToString() + ")");
					m_All = new Dictionary<NqValue, NqExtinctionCoefficient>(ItemsInSample);
					// Each coefficient is rebuilt from its wavelength and absorbtion as a new
					// instance. Array order maps to Abs1, Abs2 and AbsRef.
					m_All.Add(NqValue.Abs1, new NqExtinctionCoefficient(extinctions[0].Wavelength, extinctions[0].Absorbtion));
					m_All.Add(NqValue.Abs2, new NqExtinctionCoefficient(extinctions[1].Wavelength, extinctions[1].Absorbtion));
					m_All.Add(NqValue.AbsRef, new NqExtinctionCoefficient(extinctions[2].Wavelength, extinctions[2].Absorbtion));
					break;
				case NqConfigType.MarkerType1:
				case NqConfigType.MarkerType2:
				case NqConfigType.MarkerTypeAny:
					if (extinctions.Length != ItemsInMarker)
						throw new ApplicationException("Wrong number of ExtinctionCoefficients in ConcentrationParameter (should be " + ItemsInMarker.ToString() + ")");
					m_All = new Dictionary<NqValue, NqExtinctionCoefficient>(ItemsInMarker);
					// Marker order is Dye1 first, then Abs1, Abs2 and AbsRef.
					m_All.Add(NqValue.Dye1, new NqExtinctionCoefficient(extinctions[0].Wavelength, extinctions[0].Absorbtion));
					m_All.Add(NqValue.Abs1, new NqExtinctionCoefficient(extinctions[1].Wavelength, extinctions[1].Absorbtion));
					m_All.Add(NqValue.Abs2, new NqExtinctionCoefficient(extinctions[2].Wavelength, extinctions[2].Absorbtion));
					m_All.Add(NqValue.AbsRef, new NqExtinctionCoefficient(extinctions[3].Wavelength, extinctions[3].Absorbtion));
					break;
			}
		}
		
		public override string ToString()
		{
			return m_sName;
		}

		#region IEquatable<NqConfiguration> Members

		public override bool Equals(object obj)
		{
			NqConfig oth = obj as NqConfig;
			if (oth == null) {
				return false;
			}
			// When both configurations are None, the names alone decide.
			if (this.Type == NqConfigType.None && oth.Type == NqConfigType.None) {
				return this.Name.Equals(oth.Name);
			}
			return this.Name.Equals(oth.Name) && this[NqValue.AbsRef].Wavelength.Equals(oth[NqValue.AbsRef].Wavelength);		// OD got no typical Wavelength
		}

		#endregion

		/// <summary>
		/// Uses the same fields as Equals, so configurations that compare equal also hash equal.
		/// </summary>
		public override int GetHashCode()
		{
			if (this.Type == NqConfigType.None) {
				return this.Name.GetHashCode();
			}
			return this.Name.GetHashCode() ^ this[NqValue.AbsRef].Wavelength.GetHashCode();
		}

		#region IComparable<NqConfiguration> Members

		public int CompareTo(NqConfig other)
		{
			// String.CompareTo is culture-sensitive, so name order follows the current culture.
			int nameRes = m_sName.CompareTo(other.m_sName);
			if (nameRes == 0) {
				// On equal names, sort according to increasing main wavelength.
				return this[NqValue.AbsRef].Wavelength.CompareTo(other[NqValue.AbsRef].Wavelength);
			}
			return nameRes;
		}

		#endregion
	}
}
