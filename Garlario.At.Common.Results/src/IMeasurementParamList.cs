using Garlario.At.Common.Results;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// This interface defines a method to stream a collection of measurement parameters.
	///
	/// Do not expect IPrintParamList to have any default implementation or
	/// backwards-compatibility from one version to another or even within a release!
	/// </summary>
	public interface IMeasurementParamList
	{
		/// <summary>
		/// Add a measurement parameter to list
		/// </summary>
		void AddParam(MeasurementParam oParam);

		/// <summary>
		/// Add a collection of measurement parameters
		/// </summary>
		void AddParamRange(MeasurementParams oParams);

		/// <summary>
		/// Returns an enumerator over all measurement parameters of the list
		/// </summary>
		MeasurementParams.MeasurementParamsEnumerator GetEnumerator();

		/// <summary>
		/// Stream an instance of IPrintParamList's object data to an XML file
		/// </summary>
		/// <param name="oWriter">The XmlWriter stream to which the object is serialized</param>
		void GetXml(System.Xml.XmlWriter oWriter);

		/// <summary>
		/// Allows indexing with the [] operator to deliver IPrintParam objects from list
		/// </summary>
		MeasurementParam this[int nIndex]
        {
            // Read only, so parameters are added only through AddParam or AddParamRange.
            get;
        }
	}
}
