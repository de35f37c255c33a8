namespace Garlario.At.Common.Results
{		
	/// <summary>
	/// Requirement for measurement data. Serializes measurement
	/// values to standardized format (XML).
	/// </summary>
	public interface IMcsSendable
	{
		/// <summary>
		/// Returns the object serialized as XML text, the form exchanged between modules.
		/// </summary>
		string GetXml();
	}
}
