namespace Garlario.At.Measurement.Server.Actions
{
	using System.Collections.Generic;

	/// <summary>
	/// Collection of RatioReadingLabels.
	/// </summary>
	public class RatioReadingLabelList : List<RatioReadingLabelBase>
    {
    }
}
