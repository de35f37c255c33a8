/*
 * Holds the results of one measured well and turns them into an XML fragment and back. The results
 * are position arrays, identifiers, cycle and label information, and a string-keyed dictionary of
 * values. GetXml writes a WellData element with attributes first, then Seq, MultiPacket, Name,
 * Row, Col and Datas children; arrays are written recursively by WriteArray and
 * WriteArrayDimensions. ParseXml reads that shape with a forward-only XmlTextReader, handing Datas
 * to ReadDictionary and each array to ReadArray, which walks Dim elements through
 * ReadArrayDimensions. Clone and the copy constructor duplicate the position arrays but share the
 * dictionary values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.ComponentModel;

namespace Garlario.At.Common.Results
{
    /// <summary>
    /// Well object containing data and well information in the form of a 
    /// dictionary.
    /// 
    /// KNOWN DATA:
    /// ###################################################################
    /// Stuff for a signal scan measurement:
    ///
    /// m_sTagVALUE
    /// m_sTagTICKER
    /// m_sTagCOUNTS
    /// m_sTagVALIDATION
    /// ###################################################################
    /// </summary>
    public class WellData : IMcsSendable, ICloneable, IDisposable
    {
        #region constructor

        /// <summary>
        /// Leaves the Guid at its default and the sequence number at 0. ParseXml and Clone start
        /// from this constructor and then fill in the fields.
        /// </summary>
        public WellData ()
        {
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one also takes a sequence number from
        /// Sequence.GenerateSequenceNumber.
        /// </summary>
        public WellData (Guid oGuid)
        {
            m_oGuid = oGuid;
            m_nSequenceNumber = Sequence.GenerateSequenceNumber();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public WellData(WellData other)
        {
            // simple value types 
            m_oGuid = new Guid(other.m_oGuid.ToByteArray());
            // Cloning the arrays means the Row, Col and WellIdentifier setters on the copy do not
            // write into the source's arrays. Their elements are numbers or immutable strings, so
            // a shallow array clone is enough for that.
            m_nRows = (uint[])other.m_nRows.Clone();
            m_nCols = (uint[])other.m_nCols.Clone();
            m_nLabelId = other.m_nLabelId;
            m_nMeasurementNumber = other.m_nMeasurementNumber;
            m_sCycleInfo = other.m_sCycleInfo;
            m_sDataName = other.m_sDataName;
            m_sWellIdentifiers = (string[])other.m_sWellIdentifiers.Clone();
            m_nSequenceNumber = other.m_nSequenceNumber;
            m_sMultiPacketInfo = other.m_sMultiPacketInfo;

            // copy dictionary entries (values are shared by reference)
            Dictionary<string, object>.KeyCollection keys = other.m_oDataDictionary.Keys;
            // Keys whose value is null are copied as well, so the copy has exactly the source's
            // key set.
            foreach(string s in keys)
            {
                object o = null;
                if (other.m_oDataDictionary.TryGetValue(s, out o)) 
                {
                    m_oDataDictionary.Add(s, o);
                }
            }
        }  
       
        #endregion

        #region destructor

        ~WellData ()
        {
            // false marks the call as coming from the finalizer rather than from Dispose.
            dispose (false);
        }

        #endregion

        #region dispose

        public void Dispose ()
        {
            dispose (true);

            // Keeps the finalizer from running again after an explicit Dispose.
            System.GC.SuppressFinalize (this);
        }

        public void dispose (bool bDispose)
        {
            if (bDispose)
            {
            }
        }

        #endregion

        #region  interface ICloneable

        public object Clone ()
        {
            // Built on the parameterless constructor, so no new sequence number is drawn; this
            // instance's number is copied below instead.
            WellData oClone = new WellData ();

            oClone.m_oGuid = new Guid (m_oGuid.ToByteArray ());
            
            oClone.m_nRows = (uint[])m_nRows.Clone( );
            oClone.m_nCols = (uint[])m_nCols.Clone( );

            oClone.m_nLabelId = m_nLabelId;
            oClone.m_nMeasurementNumber = m_nMeasurementNumber;
            oClone.m_sCycleInfo = m_sCycleInfo;
            oClone.m_sDataName = m_sDataName;
            oClone.m_sWellIdentifiers = (string[])m_sWellIdentifiers.Clone();            
            oClone.m_nSequenceNumber = m_nSequenceNumber;
            oClone.m_sMultiPacketInfo = m_sMultiPacketInfo;

            // copy dictionary entries (values are shared by reference)
            Dictionary<string, object>.KeyCollection keys = this.m_oDataDictionary.Keys;
            foreach (string s in keys)
            {
                object o = null;
                if (this.m_oDataDictionary.TryGetValue(s, out o))
                {                   
                    oClone.m_oDataDictionary.Add(s, o);
                }
            }

            return oClone;
        }

        #endregion

        #region  control

        /// <summary>
        /// Element and attribute names of the XML form. m_sTagName and m_sTagDataName are both Name
        /// but do not collide: the first is an element under WellData, the second an attribute of
        /// Datas. ParseXml reads elements and attributes in separate switches.
        /// </summary>
        public const string m_sTagWellData = "WellData";
        public const string m_sTagGuid = "Guid";
        public const string m_sTagCycle = "Cycle";
        public const string m_sTagNumber = "Number";
        public const string m_sTagName = "Name";
        public const string m_sTagRow = "Row";
        public const string m_sTagCol = "Col";
        public const string m_sTagDatas = "Datas";
        public const string m_sTagData = "Data";        
        public const string m_sTagDataName = "Name";
        public const string m_sTagLabelId = "ID";  

        // the TagData fields named below are specific to the signal scan measurement types.
        public const string m_sTagVALUE = "SCAN.SIGNAL.VALUE";
        public const string m_sTagTICKER = "SCAN.SIGNAL.TICKER";
        public const string m_sTagCOUNTS = "SCAN.SIGNAL.COUNTS";
        public const string m_sTagVALIDATION = "SCAN.SIGNAL.VALIDATION";


        /// <summary>
        /// Names used inside Datas and arrays. Each entry is a Dict with Key and Type attributes,
        /// holding either a Val for a scalar or an Array with Type and Size. Inside an Array, one
        /// Dim per level carries a Len attribute.
        /// </summary>
        public const string m_sTagEntry = "Dict";
        public const string m_sTagType = "Type";
        public const string m_sTagSize = "Size";
        public const string m_sTagKey = "Key";
        public const string m_sTagValue = "Val";
        public const string m_sTagArray = "Array";
        public const string m_sTagDim = "Dim";  

        private const string m_sTagDataPrefix = "Data";
        /// <summary>
        /// Written as the Len attribute of every Dim and read back from it. ReadDictionary also
        /// accepts it on a Dict.
        /// </summary>
        private const string m_sTagLength = "Len";
        public const string m_sTagSequence = "Seq";
        private const string m_sTagMultiPacket = "MultiPacket"; 
        
        private const string m_sArrayPostfix = "[...]";

        /// <summary>
        /// Reference type names for object validation.
        /// </summary>
        internal class Types
        {
            /// <summary>
            /// These are compared with Type.Name, the name without namespace. An int[] value has
            /// the Name Int32[], so it does not match INT32 and is serialized as an array.
            /// </summary>
            internal const string BOOLEAN = "Boolean";
            internal const string STRING = "String";
            internal const string INT16 = "Int16";
            internal const string INT32 = "Int32";
            internal const string DOUBLE = "Double";
            internal const string DATETIME = "DateTime";
        }

        #endregion

        #region  raw data

        private Guid m_oGuid;
        private string m_sCycleInfo = string.Empty;
        private UInt32 m_nMeasurementNumber = 0;
        /// <summary>
        /// The three position arrays start with one slot each, so Row, Col and WellIdentifier work
        /// on a freshly built instance.
        /// </summary>
        private string[] m_sWellIdentifiers = new string[1];
        private UInt32[] m_nRows = new UInt32[1];
        private UInt32[] m_nCols = new UInt32[1];
        private string m_sDataName = string.Empty;
        private int m_nLabelId = 0;
        private UInt64 m_nSequenceNumber = 0;
        private string m_sMultiPacketInfo = string.Empty;

        /// <summary>
        /// Values may be scalars of the six Types names, arrays of value types or strings, or null.
        /// GetSubXml skips null values and throws on anything else.
        /// </summary>
        private Dictionary<string, object> m_oDataDictionary = new Dictionary<string, object>();

        #endregion

        #region  properties

        public Guid Guid
        {
            get
            {
                return m_oGuid;
            }

            set
            {
                m_oGuid = value;
            }
        }

        public string CycleInfo
        {
            get 
            {
                return m_sCycleInfo; 
            }

            set 
            {
                m_sCycleInfo = value;
            }
        }

        public UInt32 MeasurementNumber
        {
            get
            {
                return m_nMeasurementNumber;
            }

            set
            {
                m_nMeasurementNumber = value;
            }
        }
        
        /// <summary>
        /// Returns the first name of the well identifier.
        /// </summary>
        public string WellIdentifier
        {
            get
            {
                // Reads or writes element 0. The initial array has one slot, but an empty array
                // assigned through WellIdentifiers makes this throw IndexOutOfRangeException.
                return m_sWellIdentifiers[0];
            }

            set
            {
                m_sWellIdentifiers[0] = value;
            }
        }

        /// <summary>
        /// Returns all name of the well identifier in order from high to low dimension.
        /// </summary>
        public string[] WellIdentifiers
        {
            get
            {
                // Returns the stored array itself, not a copy, so changing its elements changes
                // this well.
                return m_sWellIdentifiers;
            }

            set
            {
                m_sWellIdentifiers = value;
            }
        }

        /// <summary>
        /// Returns the first row in the array
        /// </summary>
        public UInt32 Row
        {
            get
            {
                // Element 0 of the rows array; an empty array set through Rows makes this throw
                // IndexOutOfRangeException.
                return m_nRows[0];
            }

            set
            {
                m_nRows[0] = value;
            }
        }

        /// <summary>
        /// Returns all the rows in order from high to low dimension.
        /// </summary>
        public UInt32[] Rows
        {
            get
            {
                // Returns the live array, so edits by callers change this object and are
                // serialized.
                return m_nRows;
            }

            set
            {
                m_nRows = value;
            }
        }
        /// <summary>
        /// Returns the first column in the array
        /// </summary>
        public UInt32 Col
        {
            get
            {
                // Element 0 of the columns array; the same empty-array rule as Row applies.
                return m_nCols[0];
            }

            set
            {
                m_nCols[0] = value;
            }
        }

        /// <summary>
        /// Returns all the columns in order from high to low dimension.
        /// </summary>
        public UInt32[] Columns
        {
            get
            {
                return m_nCols;
            }

            set
            {
                m_nCols = value;
            }
        }

        public string DataName 
        {
            get 
            { 
                return m_sDataName; 
            } 

            set 
            { 
                m_sDataName = value; 
            }
        }

        public int LabelId
        {
            get 
            { 
                return m_nLabelId; 
            }

            set 
            { 
                m_nLabelId = value; 
            }
        }

        /// <summary>
        /// Has only a getter, so callers add and remove entries on the single dictionary this
        /// object owns.
        /// </summary>
        public Dictionary<string, object> DataDictionary
        {
            get
            { 
                return m_oDataDictionary;
            }
        }

        /// <summary>
        /// Returns the signal value array from the data dictionary.
        /// </summary>
        public int[] DataArray
        {
            get
            {
                // Returns null both when the key is missing and when the stored value is not an
                // int[], because the as cast yields null. For example, a double[] under
                // SCAN.SIGNAL.VALUE gives null.
                object o = null;
                if (m_oDataDictionary.TryGetValue(WellData.m_sTagVALUE, out o))
                {
                    int[] signalvalue = (m_oDataDictionary[WellData.m_sTagVALUE] as int[]);
                    return signalvalue;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the forward time array from the data dictionary.
        /// </summary>
        public int[] TimeArray
        {
            get
            {
                object o = null;
                // Same lookup and null rules as DataArray, under the ticker key.
                if (m_oDataDictionary.TryGetValue(WellData.m_sTagTICKER, out o))
                {
                    int[] time = (m_oDataDictionary[WellData.m_sTagTICKER] as int[]);
                    return time;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the counts array from the data dictionary.
        /// </summary>
        public int[] CountArray
        {
            get
            {
                object o = null;
                // Same lookup and null rules as DataArray, under the counts key.
                if (m_oDataDictionary.TryGetValue(WellData.m_sTagCOUNTS, out o))
                {
                    int[] counts = (m_oDataDictionary[WellData.m_sTagCOUNTS] as int[]);
                    return counts;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the validation class or array from the data dictionary.
        /// </summary>
        public string[] ValidationArray
        {
            get
            {
                // Type could be single value "" or "Err" or array of zero
                // length which indicates no data
                object o = null;
                if (m_oDataDictionary.TryGetValue(WellData.m_sTagVALIDATION, out o))
                {
                    // A single string such as Err comes back wrapped as a one-element array. A
                    // stored string[] is returned as is, and any other type yields null from the
                    // as cast.
                    if (o.GetType() == typeof(String))
                    {
                        string[] st = { o as string };
                        return st;
                    }
                    else
                    {
                        string[] validation = (o as string[]);
                        return validation;
                    }
                }
                return null;                
            }
        }

        /// <summary>
        /// Serialized as the Seq child element rather than an attribute, and restored from it by
        /// ParseXml.
        /// </summary>
        public UInt64 SequenceNumber 
        {
            get 
            {
                return m_nSequenceNumber;
            }

            set 
            {
                m_nSequenceNumber = value;
            }
        }

        /// <summary>
        /// Written as its own MultiPacket element; an empty string round-trips as an empty element.
        /// </summary>
        public string MultiPacketInfo 
        {
            get 
            {
                return m_sMultiPacketInfo;
            }

            set 
            {
                m_sMultiPacketInfo = value;
            }
        }

        #endregion

        #region  XML Serialization

        /// <summary>
        /// Converts all relevent objects to xml strings.
        /// </summary>
        /// <returns></returns>
        public string GetXml()
        {
            XmlWriterSettings oXmlWriterSettings = new XmlWriterSettings();
            oXmlWriterSettings.Indent = true;
            // Fragment conformance lets the output be a bare WellData element without an XML
            // declaration. Indentation adds whitespace nodes, which the parser skips because their
            // names are empty.
            oXmlWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
            oXmlWriterSettings.Encoding = Encoding.UTF8;
            oXmlWriterSettings.CloseOutput = true;

            System.Text.StringBuilder oSb = new System.Text.StringBuilder(100);

            string sXmlString;

            using (XmlWriter oWriter = XmlWriter.Create(oSb, oXmlWriterSettings))
            {
                // Uses this instance's own Guid as the attribute value.
                GetXml(oWriter, this.m_oGuid);
                // The writer buffers its output, so Flush must come before reading the
                // StringBuilder; otherwise the tail of the XML would be missing.
                oWriter.Flush();
                sXmlString = oSb.ToString();
                oWriter.Close();
            }

            oSb = null;
            oXmlWriterSettings = null;

            return sXmlString;
        }

        /// <summary>
        /// Converts all relevent objects to xml strings.
        /// </summary>
        public void GetXml(XmlWriter oWriter)
        {
            // Writes no Guid attribute, so ParseXml of this output leaves Guid at its default.
            oWriter.WriteStartElement(m_sTagWellData);
            GetSubXml(oWriter);
            oWriter.WriteEndElement();
        }

        /// <summary>
        /// Converts all relevent objects to xml strings.
        /// </summary>
        public void GetXml(XmlWriter oWriter, Guid oGuid)
        {
            oWriter.WriteStartElement(m_sTagWellData);

            // preface the xml with the guid
            oWriter.WriteAttributeString( m_sTagGuid, XmlConvert.ToString( oGuid ) );

            GetSubXml(oWriter);
            oWriter.WriteEndElement(  );
        }

        /// <summary>
        /// Writes one Dim per level, with Len set to that level's length, and recurses down to the
        /// last dimension. There each value becomes a Val or a nested Array. dims is one index
        /// buffer shared by all levels; each level sets its own slot before descending. Example: a
        /// 2x3 int array gives an outer Dim Len 2 holding two Dim Len 3, each with three Val.
        /// </summary>
        private void WriteArrayDimensions(XmlWriter oWriter, Array arr, int[] dims, int currDim)
        {
            oWriter.WriteStartElement(m_sTagDim);

                oWriter.WriteAttributeString(
                    m_sTagLength, XmlConvert.ToString( arr.GetLength(currDim)));

                if (currDim < dims.Length - 1)
                {
                    for (int i = 0; i < arr.GetLength(currDim); i++)
                    {
                        dims[currDim] = i;
                        this.WriteArrayDimensions(oWriter, arr, dims, currDim+1);
                    }
                }
                else
                {
                    // arr.Rank - 1 equals currDim at this point, because dims has one slot per
                    // rank.
                    for (int j = 0; j < arr.GetLength(arr.Rank - 1); j++)
                    {
                        dims[arr.Rank - 1] = j;
                        object o = arr.GetValue(dims);
                        Array otherarr = o as Array;

                        // A null element is written as an empty Val. A nested array, as in a
                        // jagged int[][], is written as a complete Array element of its own.
                        if (otherarr == null)
                        {
                            oWriter.WriteElementString(m_sTagValue, o == null ? string.Empty : o.ToString());
                        }
                        else
                        {
                            this.WriteArray(oWriter, otherarr);
                        }
                    }
                }
            oWriter.WriteEndElement();
        }

        /// <summary>
        /// Type holds the full runtime type name and Size the length of every dimension; ReadArray
        /// rebuilds the array from these two attributes. Example: Rows with one element gives Type
        /// System.UInt32[] and Size [1]. A 2x3 int array gives System.Int32[,] and [2,3].
        /// </summary>
        private void WriteArray(XmlWriter oWriter, Array arr)
        {                 
            oWriter.WriteStartElement(m_sTagArray);

            string sArrayType = arr.GetType().FullName;
            System.Text.StringBuilder oSb = new System.Text.StringBuilder(50);
            oSb.Append('[');
            for (int i = 0; i < arr.Rank; i++)                 
            {                 
                if (i > 0)                  
                {
                    oSb.Append(',');                     
                }
                oSb.Append(arr.GetLength(i));
            }
            oSb.Append(']');

            oWriter.WriteAttributeString(m_sTagType, sArrayType);
            oWriter.WriteAttributeString(m_sTagSize, oSb.ToString());

            // Starts the shared index buffer at all zeros, with one slot per dimension.
            int[] dims = new int[arr.Rank];

            this.WriteArrayDimensions(oWriter, arr, dims, 0);

            oWriter.WriteEndElement();
        }

        /// <summary>
        /// This method does the actual Xml SerializeStart
        /// </summary>
        /// <param name="oWriter"></param>
        private void GetSubXml( XmlWriter oWriter  )
        {
            // complete information about the well 
            oWriter.WriteAttributeString( m_sTagLabelId, XmlConvert.ToString( m_nLabelId) );
            // ID, Cycle and Number are attributes of the WellData element that the caller opened.
            // They must come before the first child element, which is written just below.
            oWriter.WriteAttributeString( m_sTagCycle, m_sCycleInfo );
            oWriter.WriteAttributeString( m_sTagNumber, XmlConvert.ToString( m_nMeasurementNumber ) );
            oWriter.WriteElementString( m_sTagSequence, XmlConvert.ToString( m_nSequenceNumber ) );
            oWriter.WriteElementString( m_sTagMultiPacket, m_sMultiPacketInfo );

            // write out the array for row, col, wellidentifier
            oWriter.WriteStartElement(m_sTagName);
            // Each position array sits in its own wrapper element, Name, Row or Col, which
            // ParseXml uses to route the array to the matching property.
            this.WriteArray(oWriter, this.m_sWellIdentifiers);
            oWriter.WriteEndElement();

            oWriter.WriteStartElement(m_sTagRow);
            this.WriteArray(oWriter, this.m_nRows);
            oWriter.WriteEndElement();

            oWriter.WriteStartElement(m_sTagCol);
            this.WriteArray(oWriter, this.m_nCols);
            oWriter.WriteEndElement();

            // write out the dictionary
            oWriter.WriteStartElement( m_sTagDatas );
                // The data name is an attribute of Datas, separate from the Name element written
                // above.
                oWriter.WriteAttributeString( m_sTagDataName, m_sDataName );                

                Dictionary<string, object>.KeyCollection keys = m_oDataDictionary.Keys;
                foreach (string key in keys)                 
                {
                    Object o = null;

                    if (m_oDataDictionary.TryGetValue(key, out o))
                    {                   
                        // Null values are left out entirely. After ParseXml, such a key is missing
                        // from the dictionary rather than present with null.
                        if (o != null)
                        {
                            oWriter.WriteStartElement(m_sTagEntry);

                            oWriter.WriteAttributeString(m_sTagKey, key);
                            // Type holds the short type name, and ReadDictionaryEntryValues
                            // dispatches Val content on it. Arrays are recognized by their Array
                            // element, whatever this attribute says.
                            oWriter.WriteAttributeString(m_sTagType, o.GetType().Name);

                            // switch on type to serialize
                            switch (o.GetType().Name)
                            {
                                case Types.BOOLEAN:

                                    bool b = (bool)o;
                                    oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(b));
                                    break;

                                case Types.STRING:

                                    string str = (string)o;
                                    oWriter.WriteElementString(m_sTagValue, str);
                                    break;

                                case Types.INT16:

                                    short sht = (short)o;
                                    oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(sht));
                                    break;

                                case Types.INT32:

                                    Int32 i = (Int32)o;
                                    oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(i));
                                    break;

                                case Types.DOUBLE:

                                    double d = (double)o;
                                    oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(d));
                                    break;

                                case Types.DATETIME:

                                    DateTime dt = (DateTime)o;
                                    // The value is converted to UTC before writing, so a local
                                    // time is shifted by the machine's offset.
                                    oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(dt, XmlDateTimeSerializationMode.Utc));
                                    break;

                                default:

                                    // Any array, including the int[] signal arrays, goes through
                                    // WriteArray. Any other type throws
                                    // TypeInitializationException naming the full type, and output
                                    // written so far stays in the writer.
                                    Array arr = o as Array;
                                    if (arr != null)
                                    {
                                        this.WriteArray(oWriter, arr);
                                    }
                                    else
                                    {
                                        // unknown type
                                        throw new TypeInitializationException(o.GetType().FullName, null);
                                    }
                                    break;
                            }
                            oWriter.WriteEndElement();                            
                        }                     
                    }                     
                }                 
            oWriter.WriteEndElement();             
        }           
        

        /// <summary>
        /// Converts all xml strings to objects.
        /// </summary>
        public static WellData ParseXml(string sXml)
        {
            WellData oWellData = new WellData();
            // Null or empty input yields a default WellData rather than an error.
            if (string.IsNullOrEmpty(sXml)) return oWellData; // nothing to parse

            // XmlNodeType.Element parses the string as a fragment. Prohibiting DTDs makes a
            // DOCTYPE throw, and the null resolver keeps external references from being loaded.
            XmlTextReader oXmlReader = new XmlTextReader(sXml, XmlNodeType.Element, null);
            oXmlReader.DtdProcessing = DtdProcessing.Prohibit;
            oXmlReader.XmlResolver = null;
            while( oXmlReader.Read() )
            {
                // Whitespace and text nodes have empty names, and indented output is full of them.
                if(oXmlReader.Name.Length == 0) continue; // bad xml

                // Only start elements are dispatched; end tags such as the close of Name fall
                // through.
                if( !oXmlReader.IsStartElement() ) // we only want children
				    continue;

                switch( oXmlReader.Name )
                {
                    case m_sTagWellData: /* get attributes */
					
                        // Attributes absent from the XML leave their fields at the values set by
                        // the parameterless constructor.
                        if( oXmlReader.HasAttributes )
                        {
                            while( oXmlReader.MoveToNextAttribute() )
                            {
                                switch( oXmlReader.Name )
                                {
                                    case m_sTagGuid:
                                        oWellData.Guid = XmlConvert.ToGuid( oXmlReader.Value );
                                        break;
                                
                                    case m_sTagCycle:
                                        oWellData.CycleInfo = oXmlReader.Value;
                                        break;

                                    case m_sTagLabelId:
                                        oWellData.LabelId = XmlConvert.ToInt32( oXmlReader.Value );
                                        break;

                                    case m_sTagNumber:
                                        oWellData.MeasurementNumber = XmlConvert.ToUInt32( oXmlReader.Value );
                                        break;
                                }
                            }
                        }
                        break;

                    case m_sTagName:
                        // ReadArray returns an Array that is cast to the property type. An Array
                        // whose Type is not string[] throws InvalidCastException here, and a null
                        // from a malformed Array sets the property to null.
                        oWellData.WellIdentifiers = (string[])ReadArray(oXmlReader);
                        break;

                    case m_sTagRow:
                        oWellData.Rows = (UInt32[])ReadArray(oXmlReader);
                        break;

                    case m_sTagCol:
                        oWellData.Columns = (UInt32[])ReadArray(oXmlReader);
                        break;

                    case m_sTagSequence:
                        // ReadString takes the element's text, and XmlConvert.ToUInt64 throws
                        // FormatException on anything but an unsigned integer.
                        oWellData.SequenceNumber = XmlConvert.ToUInt64( oXmlReader.ReadString() );
                        break;

                    case m_sTagMultiPacket:
                        oWellData.MultiPacketInfo = oXmlReader.ReadString();                        
                        break;

                    case m_sTagDatas: /* get attributes */

                        if( oXmlReader.HasAttributes )
                        {
                            while( oXmlReader.MoveToNextAttribute() )
                            {
                                switch( oXmlReader.Name )
                                {
                                    case m_sTagDataName:
                                        oWellData.DataName = oXmlReader.Value;
                                        break;                                    
                                }
                            }
                        } 

                        // Called while the reader sits on the last Datas attribute;
                        // ReadDictionary's first Read moves on to the entries.
                        ReadDictionary(oXmlReader, oWellData);

                        break;
                } 
            }
            
            oXmlReader.Close( );
            oXmlReader = null;

            return oWellData;
        }

        /// <summary>
        /// Part of Parsing XML, creates the dictionary.
        /// </summary>
        /// <param name="oXmlReader"></param>
        private static void ReadDictionary(XmlTextReader oXmlReader, WellData oWellData)
        {
            string sKey = string.Empty;
            string sType = "";  // this needs to stay empty to cause a failed dispatch by default
            int nLength = 0;

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name.Length == 0) continue; // bad xml

                switch (oXmlReader.Name)
                {
                    // Only a Dict start element with attributes begins an entry. Dict nodes that
                    // are not start elements are passed over.
                    case m_sTagEntry: /* get attributes */

                        if (oXmlReader.IsStartElement())
                        {
                            if (oXmlReader.HasAttributes)
                            {
                                while (oXmlReader.MoveToNextAttribute())
                                {
                                    switch (oXmlReader.Name)
                                    {
                                        case m_sTagKey:
                                            sKey = oXmlReader.Value;
                                            break;

                                        case m_sTagType:
                                            sType = oXmlReader.Value;
                                            break;

                                        case m_sTagLength:
                                            // Len is optional on a Dict; without it, nLength stays
                                            // 0.
                                            nLength = XmlConvert.ToInt32(oXmlReader.Value);
                                            break;
                                    }
                                }

                                ReadDictionaryEntryValues(oXmlReader, oWellData, sKey, sType, nLength);
                            }
                        }
                        break;

                    // The first named node that is not Dict ends the dictionary and returns
                    // control to ParseXml. Normally that node is the Datas end tag.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Reads the actual values to be inserted into the dictionary.
        /// </summary>
        /// <param name="oXmlReader"></param>
        /// <param name="oWellData"></param>
        /// <param name="sKey"></param>
        /// <param name="sType"></param>
        /// <param name="nLength"></param>
        private static void ReadDictionaryEntryValues(XmlTextReader oXmlReader, WellData oWellData, string sKey, string sType, int nLength)
        {
            // An entry without a Key or Type is not stored.
            if (sKey == string.Empty || sType == string.Empty) return;

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name.Length == 0) continue; // bad xml

                switch (oXmlReader.Name)
                {
                    case m_sTagValue:

                        // Type names outside the six listed, such as Int32[] for an array entry,
                        // ignore Val here; their content arrives as an Array element instead.
                        switch (sType)
                        {
                            case Types.BOOLEAN:
                                // DataDictionary.Add throws ArgumentException if the same key
                                // appears in two Dict entries.
                                oWellData.DataDictionary.Add(sKey, XmlConvert.ToBoolean(oXmlReader.ReadString()));
                                break;

                            case Types.STRING:
                                oWellData.DataDictionary.Add(sKey, oXmlReader.ReadString());
                                break;

                            case Types.INT16:
                                oWellData.DataDictionary.Add(sKey, XmlConvert.ToInt16(oXmlReader.ReadString()));
                                break;

                            case Types.INT32:
                                oWellData.DataDictionary.Add(sKey, XmlConvert.ToInt32(oXmlReader.ReadString()));
                                break;

                            case Types.DOUBLE:
                                oWellData.DataDictionary.Add(sKey, XmlConvert.ToDouble(oXmlReader.ReadString()));
                                break;

                            case Types.DATETIME:
                                ReadDateTime(oXmlReader, oWellData, sKey);
                                break;

                            default:
                                break;
                        }
                        break;

                    case m_sTagArray:

                        if (oXmlReader.IsStartElement())
                        {
                            // The array is stored under the entry key. ReadArray leaves the reader
                            // on the Array end tag, and the next named node, normally the Dict end
                            // tag, ends the entry through the default case.
                            Array arr = ReadArray(oXmlReader);
                            oWellData.DataDictionary.Add(sKey, arr);
                        }
                        break;

                   default:
                        return;
                }
            }
        }

        /// <summary>
        /// Reads the Val text and parses it with System.Convert.ToDateTime, which throws
        /// FormatException for text it cannot read.
        /// </summary>
        private static void ReadDateTime(XmlTextReader oXmlReader, WellData oWellData, string sKey)
        {
            string sDateTime = oXmlReader.ReadString();
            DateTime oDateTime = System.Convert.ToDateTime(sDateTime);
            oWellData.DataDictionary.Add(sKey, oDateTime);
        }

        /// <summary>
        /// Read an array of ints from the xml.
        /// </summary>
        /// <param name="oXmlReader"></param>
        /// <param name="oWellData"></param>
        /// <param name="sKey"></param>
        /// <param name="nLength"></param>
        private static void ReadIntArray(XmlTextReader oXmlReader, WellData oWellData, string sKey, int nLength)
        {
            // Collects Val contents from the current node onward until nLength values are held or
            // the reader runs out, so the array length is the number actually found. Example:
            // nLength 3 with two Val elements before the end gives a two-element array. nLength 0
            // stops at the first check, keeping only a Val the reader already sits on.
            System.Collections.ArrayList oArray = new System.Collections.ArrayList();

            do
            {
                if (oXmlReader.Name == WellData.m_sTagValue)
                {
                    oArray.Add(XmlConvert.ToInt32(oXmlReader.ReadString()));
                }
                if (oArray.Count >= nLength)
                {
                    break;
                }
            }
            while (oXmlReader.Read());


            // The count of elements in the arrayList is now the actual size of the time arraylist.
            int[] values = new int[oArray.Count];
            // CopyTo into an int[] works because every element added above is a boxed Int32.
            oArray.CopyTo(values);
 
            oWellData.DataDictionary.Add(sKey, values);
        }

        /// <summary>
        /// Read an array of doubles from the xml.
        /// </summary>
        /// <param name="oXmlReader"></param>
        /// <param name="oWellData"></param>
        /// <param name="sKey"></param>
        /// <param name="nLength"></param>
        private static void ReadDoubleArray(XmlTextReader oXmlReader, WellData oWellData, string sKey, int nLength)
        {
            System.Collections.ArrayList oArray = new System.Collections.ArrayList();

            do
            {
                if (oXmlReader.Name == WellData.m_sTagValue)
                {
                    oArray.Add(XmlConvert.ToDouble(oXmlReader.ReadString()));
                }
                if (oArray.Count >= nLength)
                {
                    break;
                }
            }
            while (oXmlReader.Read());


            // The count of elements in the arrayList is now the actual size of the time arraylist.
            double[] values = new double[oArray.Count];
            oArray.CopyTo(values);

            oWellData.DataDictionary.Add(sKey, values);
        }

        /// <summary>
        /// Read an array of strings from the xml.
        /// </summary>
        /// <param name="oXmlReader"></param>
        /// <param name="oWellData"></param>
        /// <param name="sKey"></param>
        /// <param name="nLength"></param>
        private static void ReadStringArray(XmlTextReader oXmlReader, WellData oWellData, string sKey, int nLength)
        {
            // Same loop again, keeping the raw Val text; an empty Val gives an empty string.
            System.Collections.ArrayList oArray = new System.Collections.ArrayList();

            do
            {
                if (oXmlReader.Name == WellData.m_sTagValue)
                {
                    oArray.Add(oXmlReader.ReadString());
                }
                if (oArray.Count >= nLength)
                {
                    break;
                }
            }
            while (oXmlReader.Read());


            // The count of elements in the arrayList is now the actual size of the time arraylist.
            string[] values = new string[oArray.Count];
            oArray.CopyTo(values);

            oWellData.DataDictionary.Add(sKey, values);
        }

        /// <summary>
        /// Mirrors WriteArrayDimensions. Each Dim start element supplies a Len; inner levels
        /// recurse once per index, and the last level fills one slot per Len from the next Val or
        /// Array. The method returns on a Dim end tag or any other named node, which is how each
        /// recursive call hands control back to its parent. Example: Len 2 over two Len 3 levels
        /// fills indexes [0,0] through [1,2] of a 2x3 array.
        /// </summary>
        private static void ReadArrayDimensions(XmlTextReader oXmlReader, Array arr, Type itemType, int[] dims, int currDim)
        {
            // Looked up on the first Val of each call and reused for the rest of that call.
            TypeConverter itemConverter = null;

            while (oXmlReader.Read())
            {
                if (oXmlReader.Name.Length == 0) continue; // bad xml

                switch (oXmlReader.Name)
                {
                    case m_sTagDim:

                        if (!oXmlReader.IsStartElement()) return;

                        int arrayLength = 0;

                        if (oXmlReader.HasAttributes)
                        {
                            while (oXmlReader.MoveToNextAttribute())
                            {
                                switch (oXmlReader.Name)
                                {
                                    case m_sTagLength:
                                        arrayLength = XmlConvert.ToInt32(oXmlReader.Value);
                                        break;
                                }
                            }
                        }


                        // dims arrives holding the lengths from ReadArray and is overwritten with
                        // indexes as the levels are walked, so its length, not its contents, marks
                        // the last level.
                        if (currDim < dims.Length - 1)
                        {
                            for (int i = 0; i < arrayLength; i++)
                            {
                                dims[currDim] = i;

                                WellData.ReadArrayDimensions(oXmlReader, arr, itemType, dims, currDim+1);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < arrayLength; j++)
                            {
                                // read the next element, should be a m_sTagValue or m_sTagArray; if neither,
                                // we will just leave the array element null
                                while (oXmlReader.Read()) 
                                {
                                    if (oXmlReader.Name.Length == 0) continue; // bad xml

                                    if (oXmlReader.Name == m_sTagValue)
                                    {
                                        if (oXmlReader.IsStartElement())
                                        {
                                            dims[dims.Length - 1] = j;

                                            string s = oXmlReader.ReadString();

                                            if (itemConverter == null)
                                                itemConverter = TypeDescriptor.GetConverter(itemType);

                                            // ConvertFromString goes through the item type's
                                            // TypeConverter, for example the UInt32 converter for
                                            // Rows; text it cannot convert throws.
                                            Object o = itemConverter.ConvertFromString(s);

                                            arr.SetValue(o, dims);
                                        }
                                        break;
                                    }
                                    else if (oXmlReader.Name == m_sTagArray)
                                    {
                                        if (oXmlReader.IsStartElement())
                                        {
                                            dims[dims.Length - 1] = j;
                                        
                                            Array otherarr = ReadArray(oXmlReader);
                                            arr.SetValue(otherarr, dims);
                                        }
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    default: return;
                }
            }
        }

        /// <summary>
        /// Reads an Array element into a new zero-based array and leaves the reader on the matching
        /// Array end tag, so callers resume after it. Returns null when the element is an end tag,
        /// has no attributes, or lacks Type or Size.
        /// </summary>
        private static Array ReadArray(XmlTextReader oXmlReader)
        {
            string sArrayTypeSize = string.Empty;
            string sArrayDataType = string.Empty;

            // Skips forward from a wrapper such as Name or Row to the Array element itself.
            while (oXmlReader.Name != m_sTagArray)
			{
				oXmlReader.Read();
			}
			if (!oXmlReader.IsStartElement()) return null;
			if (!oXmlReader.HasAttributes) return null; 
            while (oXmlReader.MoveToNextAttribute())
            {
                switch (oXmlReader.Name)
                {
                    case m_sTagType:
                        sArrayDataType = oXmlReader.Value;
                        break;

                    case m_sTagSize:
                        sArrayTypeSize = oXmlReader.Value;
                        break;
                }
            }

            if (sArrayDataType == string.Empty) return null;
            if (sArrayTypeSize == string.Empty) return null;

            // Splitting on brackets and commas separates the element type name from the lengths.
            // Example: Type System.Int32[,] with Size [2,3] gives the name System.Int32 and the
            // lengths 2 and 3.
            string[] astrFirstCut = sArrayDataType.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);
            string[] szByDimension = sArrayTypeSize.Split(new char[] { '[', ',', ']' }, StringSplitOptions.RemoveEmptyEntries);

            List<int> szAllLengths = new List<int>();
            for (int i = 0; i < szByDimension.Length; i++)
            {                
                szAllLengths.Add(System.Convert.ToInt32(szByDimension[i]));
            }

            int[] szArrayAllLengths = szAllLengths.ToArray();
            int[] szLowerBounds = new int[szArrayAllLengths.Length];
            
            string typename = astrFirstCut[0];
                        
            // A jagged type such as System.Int32[][] splits to System.Int32, whose length equals
            // the index of [][. The item type therefore becomes System.Int32[]. For
            // System.Int32[], IndexOf returns -1 and the name stays as is.
            Boolean bIsMultiDimensional = (sArrayDataType.IndexOf("[][") == typename.Length);
            if (bIsMultiDimensional)
            {                   
                typename += "[]";
            }

            // Type.GetType with a namespace-qualified name and no assembly finds core library
            // types such as System.UInt32 or System.String. A name it cannot resolve gives null,
            // which IsSupportedItemType rejects.
            Type itemType = Type.GetType(typename);   
            if (!IsSupportedItemType(itemType))
            {
                throw new XmlException("Unsupported array element type: " + typename);
            }
            // All lower bounds are 0, matching the indexes WriteArrayDimensions used.
            Array arr = System.Array.CreateInstance(itemType, szArrayAllLengths, szLowerBounds);


            // The lengths array doubles as the index buffer during the read.
            WellData.ReadArrayDimensions(oXmlReader, arr, itemType, szArrayAllLengths, 0);

            // ReadArrayDimensions returns while on a Dim end tag, so this loop moves on to the
            // Array end tag.
            while (oXmlReader.Name != m_sTagArray)
            {
                oXmlReader.Read();
            }

            return arr;             
        }

        /// <summary>
        /// Strips array levels until it reaches a non-array type, then accepts only value types and
        /// string. For example, int[] and string pass, while object and an unresolved null type
        /// fail. A failing type stops ParseXml with XmlException before any array is created.
        /// </summary>
        private static bool IsSupportedItemType(Type itemType)
        {
            Type t = itemType;
            while (t != null && t.IsArray)
            {
                t = t.GetElementType();
            }
            return t != null && (t.IsValueType || t == typeof(string));
        }

        #endregion        
    }    
}
