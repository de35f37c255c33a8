using System;
using System.Collections;
using System.Xml;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// This class defines a collection of measurement parameters.
	/// </summary>
	public class MeasurementParams : ICloneable, IMeasurementParamList
	{
		#region MeasurementParamsEnumerator
		/// <summary>
		/// Usage: foreach (MeasurementParam param in oMeasurementParams)
		/// 
		/// By providing a GetEnumerator method that returns an IEnumerator interface, 
		/// the C#, Visual Basic .NET, and JScript compilers allow the use of foreach 
		/// constructs for iterating over the elements of a class. 
		/// </summary>
		public class MeasurementParamsEnumerator
		{
			// Enumerators are positioned before the first element until the first MoveNext() call.
 			int nIndex;
  			/// <summary>
  			/// The enumerator reads the live list, so adding parameters while looping changes how
  			/// many items are visited.
  			/// </summary>
  			MeasurementParams collection;

			/// <summary>
			/// Constructor
			/// </summary>
			public MeasurementParamsEnumerator(MeasurementParams coll)
			{
				collection = coll;
				// Starting at -1 means the first MoveNext moves to index 0; reading Current before
				// that throws IndexOutOfRangeException through the indexer.
				nIndex = -1;
			}

			public bool MoveNext()
			{
				nIndex++;
				// The count is checked again on every step, so an empty list ends the loop on the
				// first call.
				return (nIndex < collection.ParamList.Count);
			}

			public MeasurementParam Current
			{
				get
				{
					return (collection[nIndex]);
				}
			}
		}
		#endregion

		public MeasurementParams()
		{
			m_oParamList = new ArrayList();
		}

		/// <summary>
		/// Null entries in the argument array are skipped; passing a null array itself throws in
		/// the foreach.
		/// </summary>
		public MeasurementParams(params MeasurementParam[] oParams)
		{
			m_oParamList = new ArrayList();
			foreach (MeasurementParam oParam in oParams)
			{
				if (oParam != null)
				{
					AddParam(oParam);
				}
			}
		}
		#region ICloneable interface
		/// <summary>
		/// Shallow copy: the new list holds the same MeasurementParam objects, so changing a
		/// parameter in the clone also changes it in the original.
		/// </summary>
		public object Clone()
		{
			MeasurementParams oParams = new MeasurementParams();
			oParams.m_oParamList = new ArrayList(m_oParamList);
			return oParams;
		} 
		#endregion

		#region IEnumerable interface
		/// <summary>
		/// A public GetEnumerator with MoveNext and Current is enough for foreach, even though
		/// IEnumerable is not implemented.
		/// </summary>
		public MeasurementParams.MeasurementParamsEnumerator GetEnumerator()
		{
			return new MeasurementParamsEnumerator(this);
		}
		#endregion
		#region IMeasurementParamList interface
		/// <summary>
		/// Add a measurement parameter to list
		/// </summary>
		public void AddParam(MeasurementParam oParam)
		{
			// Null parameters are ignored so the list never holds null entries added through this
			// path.
			if (oParam != null)
				m_oParamList.Add(oParam);
		}

		/// <summary>
		/// Add a measurement parameter to list
		/// </summary>
		public void AddParamRange(MeasurementParams oParams)
		{
			// A null range is ignored; when the source is this same collection, the loop keeps
			// finding new items and never ends.
			if (oParams != null)
			{
				foreach (MeasurementParam objParam in oParams)
				{
					m_oParamList.Add(objParam);
				}
			}
		}
		
		/// <summary>
		/// Returns Xml representation of a collection of parameters
		/// </summary>
		public void GetXml(System.Xml.XmlWriter oWriter)
		{
			oWriter.WriteStartElement(m_sTagMeasParams);

			for (int i = 0; i < m_oParamList.Count; i++)
			{
				// The as-cast skips any entry that is not a MeasurementParam instead of throwing.
				MeasurementParam objMeasurementParam = m_oParamList[i] as MeasurementParam;
				if (objMeasurementParam != null)
				{
					objMeasurementParam.GetXml(oWriter);
				}
			}

			oWriter.WriteEndElement();
		}

		/// <summary>
		/// Returns the live list, so callers can add entries of any type and bypass the null check
		/// in AddParam.
		/// </summary>
		public ArrayList ParamList
		{
			get { return m_oParamList; }
		}		
		#endregion

		/// <summary>
		/// Given an index, get or set an individual MeasurementParam of this collection
		/// </summary>
		public MeasurementParam this[int nIndex]
		{
			get
			{
				// Bounds are checked here so a bad index throws IndexOutOfRangeException rather
				// than ArgumentOutOfRangeException from ArrayList.
				if (nIndex < 0 || nIndex >= m_oParamList.Count)
					throw new IndexOutOfRangeException();
				return (MeasurementParam)m_oParamList[nIndex];
			}
		}

		/// <summary>
		/// Parse Xml to return collection of parameters
		/// </summary>
		public static MeasurementParams ParseXml(System.String sXml)
		{
			MeasurementParams oMeasurementParams = new MeasurementParams();
			if (sXml != null && sXml != string.Empty)
			{
				// XmlNodeType.Element lets the inner content of MeasParams, which may hold several
				// MeasParam siblings, be parsed as one fragment.
				XmlTextReader oXmlTextReader = new XmlTextReader(sXml, XmlNodeType.Element, null);
				oXmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
				bool bMore = oXmlTextReader.Read();
				while (bMore)
				{
					string sNodeName = oXmlTextReader.Name;
					if (sNodeName.Length == 0)
					{
						bMore = oXmlTextReader.Read();
						continue;
					}

					if (sNodeName == MeasurementParam.m_sTagMeasParam && oXmlTextReader.NodeType == XmlNodeType.Element)
					{
						// ReadOuterXml keeps the MeasParam tag with its attributes, which
						// MeasurementParam.ParseXml needs, and moves past the element.
						string sMeasParam = oXmlTextReader.ReadOuterXml();
						if (sMeasParam != string.Empty)
							oMeasurementParams.AddParam(MeasurementParam.ParseXml(sMeasParam));
						bMore = !oXmlTextReader.EOF;
					}
					else
						bMore = oXmlTextReader.Read();
				}
			}
			return oMeasurementParams;
		}

		#region Members
		/// <summary>
		/// The parameter list implemented as dynamic array
		/// </summary>
		private ArrayList m_oParamList;

		/// <summary>
		/// Const for MeasParams
		/// </summary>
		public const string m_sTagMeasParams = "MeasParams";
		#endregion
	}
}
