using System;

namespace Garlario.At.Common.MathLib.Statistic
{
	/// <summary>
	/// Descriptive statistics over arrays of values.
	/// </summary>
	public static class Statistic
	{
		public static double[] ToDouble(int[] values)
		{
			return Array.ConvertAll(values, v => (double)v);
		}

		public static double Min(double[] values)
		{
			double min = double.MaxValue;
			foreach (double v in values) {
				min = Math.Min(min, v);
			}
			return min;
		}

		public static double Max(double[] values)
		{
			double max = double.MinValue;
			foreach (double v in values) {
				max = Math.Max(max, v);
			}
			return max;
		}

		/// <summary>
		/// NaN for an empty array.
		/// </summary>
		public static double Mean(double[] values)
		{
			double sum = 0;
			foreach (double v in values) {
				sum += v;
			}
			return sum / values.Length;
		}

		/// <summary>
		/// Sample standard deviation (divides by n - 1); NaN for fewer than two values.
		/// </summary>
		public static double Std(double[] values)
		{
			double mean = Mean(values);
			double sum = 0;
			foreach (double v in values) {
				sum += (v - mean) * (v - mean);
			}
			return Math.Sqrt(sum / (values.Length - 1));
		}
	}
}
