using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Garlario.At.DocumentManagement;


namespace Garlario.At.Common.Results
{
	#region - ActivityNotification -

	/// <summary>
	/// This class stores an arbitrary number of string based dictionary entries 
	/// and is used within ActivityNotificationContainer for status and data transfers
	/// </summary>
	public class ActivityNotification : IMcsSendable, ICloneable
	{
		/// <summary>Begin of the information dictionary as an xml string (&lt;ActivityNotification Guid=...&gt;"</summary>
		public	 const string m_sTagActivityNotification = "ActivityNotification";
		/// <summary>Activity/action part of the guid. (&lt;Guid>...&lt;/Guid&gt;)</summary>
		public	 const string m_sTagGuid                 = "Guid";
		/// <summary>Activity/action part of the ID... (&lt;ID>...&lt;/ID&gt;)</summary>
		public	 const string m_sTagID                   = "ID";
		/// <summary>(&lt;TimeStamp>...&lt;/TimeStamp&gt;)</summary>
		public	 const string m_sTagTimeStamp            = "TimeStamp";
		/// <summary>(&lt;Dict>...&lt;/Dict&gt;)</summary>
		public	 const string m_sTagEntry                = "Dict";
		/// <summary>(&lt;Type>...&lt;/Type&gt;)</summary>
		public	 const string m_sTagType                 = "Type";
		/// <summary>(&lt;Key>...&lt;/Key&gt;)</summary>
		public	 const string m_sTagKey                  = "Key";
		/// <summary>(&lt;Val>...&lt;/Val&gt;)</summary>
		public	 const string m_sTagValue                = "Val";
		/// <summary>Script sequence tag. (&lt;Seq&gt;)</summary>
		public	 const string m_sTagSequence             = "Seq";


		/// <summary>
		/// Different tags used for activities (Cycle_Start, Cycle_End...)
		/// </summary>
		public class ActionTag
		{
			/// <summary>Cycle start.</summary>
			public	 const string CYCLE_START                 = "Cycle_Start";
			/// <summary>Waiting before the start of a cycle (measurement script without loop).</summary>
			public	 const string CYCLE_WAIT                  = "Cycle_Wait";
			/// <summary>Start of labelling preparation.</summary>
			public	 const string LABEL_PREPARE               = "Label_Prepare";
			/// <summary>Start of labelling procedure.</summary>
			public	 const string LABEL_START                 = "Label_Start";
			/// <summary>Process percentage data.</summary>
			public	 const string PERCENT_COMPLETED           = "Percent_Completed";
			/// <summary>Error string while aborting a script.</summary>
			public	 const string ERROR_INFO                  = "Error_Info";
			/// <summary>Measurement engine finished measurement.</summary>
			public	 const string MEASUREMENT_FINISHED        = "Measurement_Finished";
			/// <summary>Script end (success or failure). </summary>
			public	 const string SCRIPT_FINISHED             = "Script_Finished";
			/// <summary>Waiting till time elapses.</summary>
			public	 const string WAIT                        = "Wait";
			/// <summary>Shaking till time elapses.</summary>
			public	 const string SHAKING                     = "Shaking";
			/// <summary>Temperature setting.</summary>
			public	 const string TEMPERATURE                 = "Temperature";
			/// <summary>Waiting till temperature is reached.</summary>
			public	 const string TEMPERATURE_WAIT            = "Temperature_Wait";
			/// <summary>Checking abort condition.</summary>
			public	 const string CHECK                       = "Check";
			/// <summary>Plate movement.</summary>
			public	 const string MOVEMENT                    = "Movement";
			/// <summary>Dilution by injecting solution.</summary>
			public	 const string DISPENSE                    = "Dispense";
			/// <summary>Injection by external device / LiHa.</summary>
			public	 const string INJECT                      = "Inject";
			/// <summary>Refill a syringe.</summary>
			public	 const string REFILL                      = "Refill";
			/// <summary>Prime a syringe.</summary>
			public	 const string PRIME                       = "Prime";
			/// <summary>Wash a syringe.</summary>
			public	 const string WASH                        = "Wash";
			/// <summary>Backflush a syringe.</summary>
			public	 const string BACKWASH                    = "Backflush";
			/// <summary>Start endpoint measurement.</summary>
			public   const string ENDPOINT_START              = "Endpoint_Start";
			/// <summary>End endpoint measurement.</summary>
			public   const string ENDPOINT_END                = "Endpoint_End";
			/// <summary>Start kinetic measurement.</summary>
			public   const string KINETIC_START               = "Kinetic_Start";
			/// <summary>End kinetic measurement.</summary>
			public   const string KINETIC_END                 = "Kinetic_End";
			/// <summary>Start scan measurement.</summary>
			public   const string SCAN_START                  = "Scan_Start";
			/// <summary>End scan measurement.</summary>
			public   const string SCAN_END                    = "Scan_End";

			#region G-factor actions

			/// <summary>
			/// Start of the g-factor measurement
			/// </summary>
			public   const string GFACTOR_MEASUREMENT_START   = "GFactor_Start";
			/// <summary>
			/// End of the g-factor measurement
			/// </summary>
			public   const string GFACTOR_MEASUREMENT_END     = "GFactor_End";
			/// <summary>
			/// Start of the g-factor optimization
			/// </summary>
			public   const string GFACTOR_OPTIMIZING_START    = "GFactorOptimizing_Start";

			#endregion

			#region - Cuvette -

			/// <summary>
			/// Start of the incubation process for cuvette samples.
			/// </summary>
			public	 const string INCUBATION_STARTED          = "Incubation_Started";
			/// <summary>
			/// End of the incubation process for cuvette samples
			/// </summary>
			public	 const string INCUBATION_FINISHED         = "Incubation_Finished";
			/// <summary>
			/// First cuvette measurement action (there will be one per cuvette group)
			/// </summary>
			public	 const string CUVETTE_START               = "Cuvette_Start";
			/// <summary>
			/// An intermediate cuvette measurement action (only if there are more than
			/// one cuvette to be measured at the same time)
			/// </summary>
			public	 const string CUVETTE_RUN                 = "Cuvette_Run";
			/// <summary>
			/// Last cuvette measurement action (there will be one per measurement procedure)
			/// </summary>
			public	 const string CUVETTE_END                 = "Cuvette_End";
			/// <summary>
			/// An Intermediate cuvette measurement action sent when the g-factor has started
			/// measuring one of its cuvettes
			/// </summary>
			public	 const string CUVETTE_CURRENT_FINISHED    = "Cuvette_Current_Finished";

			#endregion //Cuvette

			#region - Plate Array -

			/// <summary>
			/// Start cycle event when executing an array without a loop.
			/// </summary>
			public   const string PLATEMEASUREMENT_STARTCYCLE = "Plate_Measurement_Start_Cycle";
			/// <summary>
			/// End cycle event when executing an array without a loop.
			/// </summary>
			public	 const string PLATEMEASUREMENT_ENDCYCLE   = "Plate_Measurement_End_Cycle";
			/// <summary>
			/// Preparation of a Polarization-label signal.
			/// </summary>
			public	 const string FLUORESCENCEPOLARIZATION_PREPARATION = "Fluorescence_Polarization_Preparation";

			#endregion

			#region - Custom -

			/// <summary>
			/// Custom message.
			/// </summary>
			public   const string CUSTOM_ACTION             = "Custom Action";

			#endregion

			#region - Gain Optimization-

			/// <summary>
			/// Gain optimizing has started.
			/// </summary>
			public   const string GAIN_OPTIMIZING_START     = "GainOptimizing_Start";
			/// <summary>
			/// Gain optimizing has ended.
			/// </summary>
			public   const string GAIN_OPTIMIZING_END       = "GainOptimizing_End";

			#endregion

			#region - Z-Optimization-

			/// <summary>
			/// Z-Optimizing has started
			/// </summary>
			public   const string ZOPTIMIZING_START         = "ZOptimizing_Start";
			/// <summary>
			/// Z-Optimizing has ended
			/// </summary>
			public   const string ZOPTIMIZING_END           = "ZOptimizing_End";
			/// <summary>
			/// Z-Optimizing Scan has started
			/// </summary>
			public   const string ZOPTIMIZING_SCAN_START    = "ZOptimizing_Scan_Start";
			/// <summary>
			/// Z-Optimizing Scan has ended
			/// </summary>
			public   const string ZOPTIMIZING_SCAN_END      = "ZOptimizing_Scan_End";

			#endregion

			#region - Barcode -

			/// <summary>
			/// MeasurementScript has read a barcode for a plate
			/// </summary>
			public   const string BARCODE                   = "Barcode";
			/// <summary>
			/// MeasurementScript has read a barcode for a plate using the barcode-reader
			/// </summary>
			public   const string BARCODE_READER            = "Barcode_Reader";
			/// <summary>
			/// MeasurementScript has read a barcode for a plate using the barcode-stacker
			/// </summary>
			public   const string BARCODE_STACKER           = "Barcode_Stacker";

			#endregion
		
			#region - Ratio Label Optimizing -

			/// <summary>
			/// Ratio label optimizing has started
			/// </summary>
			public   const string RATIOLABELOPTIMIZING_START  = "RatioLabelOptimizing_Start";
			/// <summary>
			/// Ratio label optimizing has ended
			/// </summary>
			public   const string RATIOLABELOPTIMIZING_END    = "RatioLabelOptimizing_End";

			#endregion

			#region - Misc -

			/// <summary>
			/// The mirror and sources have been prepared for a new measurement
			/// </summary>
			public   const string MIRROR_PREPARED            = "Mirror_Prepared";
			/// <summary>
			/// The stacker started preparations for moving plates
			/// </summary>
			public   const string STACKER_PREPARE			 = "Stacker_Prepare";
			/// <summary>
			/// The stacker has loaded a new plate
			/// </summary>
			public   const string STACKER_LOAD_PLATE     	 = "Stacker_Load_Plate";
			/// <summary>
			/// The stacker is finished working (currently used to stop device reader after using the external adapter)
			/// </summary>
			public   const string STACKER_FINISH     	  	 = "Stacker_Finish";
			#endregion
		}

		// The action names the result output compares the first key with; each is the ActionTag
		// the measurement server sends.
		public const string ACTION_CYCLE_START = ActionTag.CYCLE_START;
		public const string ACTION_CYCLE_WAIT_FOR_DURATION = ActionTag.CYCLE_WAIT;
		public const string ACTION_WAIT_FOR_DURATION = ActionTag.WAIT;
		public const string ACTION_WAIT_FOR_TEMPERATURE = ActionTag.TEMPERATURE_WAIT;
		public const string ACTION_LABEL_START = ActionTag.LABEL_START;
		public const string ACTION_MEAS_SHAKING = ActionTag.SHAKING;
		public const string ACTION_DISPENSE = ActionTag.DISPENSE;
		public const string ACTION_INJECT = ActionTag.INJECT;
		public const string ACTION_REFILL = ActionTag.REFILL;
		public const string ACTION_GFACTOR_MEASUREMENT_START = ActionTag.GFACTOR_MEASUREMENT_START;
		public const string ACTION_GFACTOR_OPTIMIZING_START = ActionTag.GFACTOR_OPTIMIZING_START;
		public const string ACTION_BARCODE = ActionTag.BARCODE;
		public const string ACTION_BARCODE_READER = ActionTag.BARCODE_READER;
		public const string ACTION_BARCODE_STACKER = ActionTag.BARCODE_STACKER;
		public const string ACTION_INCUBATION_STARTED = ActionTag.INCUBATION_STARTED;
		public const string ACTION_MEASUREMENT_FINISHED = ActionTag.MEASUREMENT_FINISHED;
		public const string ACTION_CUVETTE_START = ActionTag.CUVETTE_START;
		public const string ACTION_CUVETTE_RUN = ActionTag.CUVETTE_RUN;
		public const string ACTION_CUVETTE_END = ActionTag.CUVETTE_END;
		public const string ACTION_CUVETTE_CURRENT_FINISHED = ActionTag.CUVETTE_CURRENT_FINISHED;
		public const string ACTION_PLATE_MEASUREMENT_START_CYCLE = ActionTag.PLATEMEASUREMENT_STARTCYCLE;
		public const string ACTION_CUSTOM_ACTION = ActionTag.CUSTOM_ACTION;
		public const string ACTION_MOVEMENT = ActionTag.MOVEMENT;
		public const string ACTION_TEMPERATURE = ActionTag.TEMPERATURE;
		public const string ACTION_Z_OPTIMIZING_START = ActionTag.ZOPTIMIZING_START;
		public const string ACTION_Z_OPTIMIZING_SCAN_START = ActionTag.ZOPTIMIZING_SCAN_START;
		public const string ACTION_Z_OPTIMIZING_SCAN_END = ActionTag.ZOPTIMIZING_SCAN_END;
		public const string ACTION_GAIN_OPTIMIZING_START = ActionTag.GAIN_OPTIMIZING_START;
		public const string ACTION_MIRROR_PREPARED = ActionTag.MIRROR_PREPARED;

		/// <summary>
		/// Different type tags used 
		/// </summary>
		internal class Types
		{
			/// <summary>
			/// Type tag: String
			/// </summary>
			internal const string STRING                  = "String";   

			/// <summary>
			/// Type tag: Integer
			/// </summary>
			internal const string INT32                  = "Int32";   

			/// <summary>
			/// Type tag: DateTime
			/// </summary>
			internal const string DATETIME               = "DateTime";      

			/// <summary>
			/// Type tag: TimeSpan
			/// </summary>
			internal const string TIMESPAN               = "TimeSpan";          
		}

		#region - Private Member Variables -
		/// <summary>
		/// Writer, settings and buffer are built only by Init. Every constructor path, including
		/// Clone and ParseXml, must call it before the parameterless GetXml is used.
		/// </summary>
		private System.Xml.XmlWriter              m_oXmlWriter;
		private System.Xml.XmlWriterSettings      m_oWriterSettings;
		private StringBuilder                     m_oContent;
		private Guid                              m_oGuid;
		private int                               m_nID;
		private DateTime                          m_oTimeStamp;
		private Dictionary<string, object>        m_oActivityDictionary  = new Dictionary<string, object>();
		private ulong                             m_nSequenceNumber      = 0;
		#endregion //Private Member Variables

		#region - Constructors -
		/// <summary>
		/// Unlike the public constructor, this one draws no sequence number, and the time stamp
		/// stays at its default. Callers copy or parse those values in afterwards.
		/// </summary>
		private ActivityNotification()
		{ 
		}

		/// <summary>
		/// Initializes a new instance with the guid of the executing activity, the current time
		/// and a newly generated sequence number.
		/// </summary>
		/// <param name="oGuid">The guid of the executing activity (Can be Guid.Empty!)</param>
		public ActivityNotification(Guid oGuid)
		{
			m_oGuid = oGuid;
			m_oTimeStamp = System.DateTime.Now;
			// Each new notification gets its own sequence number. Clone copies it instead, so a
			// clone shares the number of its source.
			m_nSequenceNumber = Sequence.GenerateSequenceNumber();
			Init();
		}

		private void Init()
		{
			m_oWriterSettings = new XmlWriterSettings();
			m_oWriterSettings.Indent = true;
			// Fragment conformance lets the writer take element content without a single document
			// root.
			m_oWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
			m_oWriterSettings.Encoding = System.Text.Encoding.UTF8;

			m_oContent = new StringBuilder(100);
			m_oXmlWriter = XmlWriter.Create(m_oContent, m_oWriterSettings);
		}
		#endregion //Constructors

		/// <summary>
		/// Clones the entry dictionary and our other properties. The dictionary values
		/// are copied by reference.
		/// </summary>
		/// <returns>The cloned instance</returns>
		public object Clone()
		{
			ActivityNotification result = new ActivityNotification();
			result.Init();
			// Builds a Guid with the same value from its 16 bytes.
			result.m_oGuid = new Guid(m_oGuid.ToByteArray());
			result.m_nID   = m_nID;

			result.m_nSequenceNumber = m_nSequenceNumber;

			result.m_oTimeStamp = new DateTime(m_oTimeStamp.Ticks);
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			object o;
			foreach (string k in keys)
			{
				o = null;
				if (m_oActivityDictionary.TryGetValue(k, out o))
				{
					// Keys are copied, but the value objects are shared with the source. Value
					// types (Int32, DateTime, TimeSpan) are boxed copies. Strings are immutable,
					// so sharing them changes nothing.
					result.m_oActivityDictionary.Add(k, o);
				}

			}

			return result;
		}

		#region - Public Members -



		/// <summary>
		/// Guid to identify this instance uniquely and allow denying interfering its originating executing activity to respond
		/// with nonsense
		/// </summary>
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

		/// <summary>
		/// Gets or sets the numerical ID of this instance
		/// </summary>
		public int ID
		{
			get
			{
				return m_nID;
			}
			set
			{
				m_nID = value;
			}
		}

		/// <summary>
		/// Gets or sets the time stamp of this information instance
		/// </summary>
		public DateTime TimeStamp
		{
			get
			{
				return m_oTimeStamp;
			}
			set
			{
				m_oTimeStamp = value;
			}
		}

		/// <summary>
		/// Gets or sets sequence number (not used if 0)
		/// </summary>
		public ulong SequenceNumber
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
		/// Returns the underlying dictionary
		/// </summary>
		public Dictionary<string, object> ActivityDictionary
		{
			get
			{
				return m_oActivityDictionary;
			}
		}

        #endregion //Public Members
        #region get xml

		/// <summary>
		/// Returns the xml representation of the dictionary thread safe.
		/// </summary>
        /// <returns>The xml representation of the object.</returns>
		public string GetXml()
		{
			// Writes into the buffer created by Init, using the stored Guid as the attribute.
			Init();
			GetXml(m_oXmlWriter, m_oGuid);
			m_oXmlWriter.Flush();
			return m_oContent.ToString();
		}


        /// <summary>
        /// Returns the xml representation of the dictionary not thread safe.
        /// </summary>
        /// <param name="oWriter">The xml writer.</param>
		public void GetXml(XmlWriter oWriter)
		{
			// The Guid attribute is not written here, and the method takes no lock. Only the ID
			// attribute and the child elements appear.
			oWriter.WriteStartElement(m_sTagActivityNotification);
			GetSubXml(oWriter);
			oWriter.WriteEndElement();
		}

		/// <summary>
		/// Returns the xml representation of the dictionary thread safe.
		/// </summary>
		/// <param name="oWriter">The xml writer.</param>
		/// <param name="oGuid">The guid to use.</param>
        public void GetXml(XmlWriter oWriter, Guid oGuid)
		{
			oWriter.WriteStartElement(m_sTagActivityNotification);
			#region - thread synchronized section -
			// The lock covers the attribute and the dictionary walk. The start and end element
			// calls stay outside it.
			lock (this)
			{
				// Attributes must be written before any child element. The Guid and the ID
				// attribute in GetSubXml therefore come before Seq.
				oWriter.WriteAttributeString(m_sTagGuid, System.Xml.XmlConvert.ToString(oGuid));
				GetSubXml(oWriter);
			} // end lock
			#endregion //end thread synchronized section
			oWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the sub node to the given xml writer
		/// </summary>
		/// <param name="oWriter">The write to write to</param>
		private void GetSubXml(XmlWriter oWriter)
		{
			oWriter.WriteAttributeString(m_sTagID, XmlConvert.ToString(m_nID));
			oWriter.WriteElementString(m_sTagSequence, XmlConvert.ToString(m_nSequenceNumber));
			// Stored as UTC. ParseXml reads it back as Local, so a round trip gives the same
			// instant in local time.
			oWriter.WriteElementString(m_sTagTimeStamp, XmlConvert.ToString(m_oTimeStamp, XmlDateTimeSerializationMode.Utc));
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			object o;
			string s;
			int n;
			DateTime t;
			TimeSpan f;
			foreach (string k in keys)
			{
				o = null;
				if (m_oActivityDictionary.TryGetValue(k, out o))
				{
					// Null values are left out entirely, so after parsing their keys no longer
					// exist.
					if (o != null)
					{
						oWriter.WriteStartElement(m_sTagEntry);
						oWriter.WriteAttributeString(m_sTagKey, k);
						// The CLR type name ("String", "Int32", "DateTime", "TimeSpan") is
						// written. ParseXml matches these exact names.
						oWriter.WriteAttributeString(m_sTagType, o.GetType().Name);
						// Only these four types get a Val element. Any other type writes a Dict
						// element with Key and Type only.
						switch (o.GetType().Name)
						{
							case "String":
								s = o as string;
								oWriter.WriteElementString(m_sTagValue, s);
								break;

							case "Int32":
								n = (Int32)o;
								oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(n));
								break;

							case "DateTime":
								t = (DateTime)o;
								// Non-UTC values are converted to UTC on output, and ParseXml
								// reads them back as UTC.
								oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(t, XmlDateTimeSerializationMode.Utc));
								break;

							case "TimeSpan":
								f = (TimeSpan)o;
								oWriter.WriteElementString(m_sTagValue, XmlConvert.ToString(f));
								break;
						}
						oWriter.WriteEndElement();
					}
				} // end if
			} // end foreach
		}
		#endregion

        #region - static methods -
		/// <summary>
		/// This method returns a new instance of the ActivityNotification class created by parsing an xml string 
		/// create by getXml.
		/// </summary>
		/// <param name="sXml">A string create by getXml</param>
		/// <returns>A new ActivityNotification instance</returns>
		public static ActivityNotification ParseXml(string sXml)
		{
			ActivityNotification result = new ActivityNotification();
			result.Init();
			// Null or empty input gives an empty notification with Guid.Empty, ID 0, sequence 0
			// and a default time stamp.
			if (string.IsNullOrEmpty(sXml))
				return result;

			XmlTextReader reader = new XmlTextReader(sXml, XmlNodeType.Element, null);
			// No resolver, so external entities in the input are never loaded.
			reader.XmlResolver = null;
			// Key and type carry over between Dict elements. A Dict without a Key or Type
			// attribute reuses the previous one.
			string key = "";
			string valueType = "";
			// Set by a Dict element and cleared after its first Val, so each Dict gives at most
			// one entry.
			bool readValue = false;
			while (reader.Read())
			{
				if (reader.Name == m_sTagActivityNotification && reader.HasAttributes)
				{
					while (reader.MoveToNextAttribute())
					{
						if (reader.Name == m_sTagGuid)
						{
							result.Guid = System.Xml.XmlConvert.ToGuid(reader.Value);
						}
						if (reader.Name == m_sTagID)
						{
							result.ID = System.Xml.XmlConvert.ToInt32(reader.Value);
						}
					}
				}

				if (reader.Name == m_sTagTimeStamp)
				{
					// Reads the UTC text written by GetSubXml and converts it to local time.
					result.TimeStamp = System.Xml.XmlConvert.ToDateTime(reader.ReadString(), XmlDateTimeSerializationMode.Local);
				}
				if (reader.Name == m_sTagSequence)
				{
					result.SequenceNumber = System.Xml.XmlConvert.ToUInt64(reader.ReadString());
				}

				if (reader.Name == m_sTagEntry && reader.HasAttributes)
				{
					while (reader.MoveToNextAttribute())
					{
						if (reader.Name == m_sTagKey)
						{
							key = reader.Value;
						}
						if (reader.Name == m_sTagType)
						{
							valueType = reader.Value;
						}

					}
					// The Dict element's attribute values are now held in key and valueType, to be
					// used by the Val that follows.
					readValue = true;
				} // End if

				if (reader.Name == m_sTagValue)
				{
					if (readValue)
					{
						// An unknown type name stores nothing for that entry, but readValue is
						// still cleared below.
						switch (valueType)
						{
							case "String":
								// Dictionary.Add throws ArgumentException if the same key appears
								// twice in the input.
								result.ActivityDictionary.Add(key, reader.ReadString());
								break;

							case "Int32":
								result.ActivityDictionary.Add(key, System.Xml.XmlConvert.ToInt32(reader.ReadString()));
								break;

							case "DateTime":
								result.ActivityDictionary.Add(key, System.Xml.XmlConvert.ToDateTime(reader.ReadString(), XmlDateTimeSerializationMode.Utc));
								break;

							case "TimeSpan":
								result.ActivityDictionary.Add(key, System.Xml.XmlConvert.ToTimeSpan(reader.ReadString()));
								break;
						}
						readValue = false;
					}
				} // End if
			} // End while

            // Entry finished
			return result;
		}
        #endregion

		#region - helper functions -
		/// <summary>
		/// Returns the first key in m_oActivityDictionary
		/// </summary>
		public string GetFirstKey()
		{
			// Returns an empty string when the dictionary has no entries.
			string key = "";
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			// Dictionary enumeration order is not specified, so "first" is whichever key the
			// enumerator yields first.
			foreach (string k in keys)
			{
				key = k; break;
			}
			return key;
		}

        /// <summary>
        /// Snapshot of the keys, in dictionary enumeration order. An empty dictionary gives an
        /// empty array.
        /// </summary>
        public string[] GetKeys()
        {
            Dictionary<string, object>.KeyCollection oKeys = m_oActivityDictionary.Keys;
            string[] keyArray = new string[oKeys.Count];
            int i = 0;
            foreach (string sKey in oKeys)
            {
                keyArray[i++] = sKey;
            }
            return keyArray;
        }
       

		/// <summary>
		/// Returns the zero based number of the label measured in the current event. 
		/// </summary>
		public int GetLabelNumber()
		{
			// Search for Label tag
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			// Walking the keys finds the same entry a direct TryGetValue would.
			foreach (string k in keys)
			{
				if (k == ActivityNotification.ActionTag.LABEL_START)
				{
					object t;
					t = null;
					if (m_oActivityDictionary.TryGetValue(k, out t))
					{
						// The value must be a boxed Int32, or the cast throws
						// InvalidCastException.
						int i = (int)t;
						// For example, a stored 1 gives label 0.
						i--;	// The stored label number is one based.
						return i;
					}
					break;
				}
			}
			// -1 means no Label_Start entry. It cannot be told apart from a stored 0, which also
			// yields -1.
			return -1;
		}

		/// <summary>
		/// Returns the number of the current cycle. 
		/// </summary>
		public int GetCycleNumber()
		{
			// Search for Cycle tag
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			foreach (string k in keys)
			{
				if (k == ActivityNotification.ActionTag.CYCLE_START)
				{
					object t;
					t = null;
					if (m_oActivityDictionary.TryGetValue(k, out t))
					{
						return (int)t;
					}
					break;
				}
			}
			// -1 means no Cycle_Start entry.
			return -1;
		}

		/// <summary>
		/// Returns the current temperature. 
		/// </summary>
		public int GetTemperature()
		{
			// Search for Temperature tag
			Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			foreach (string k in keys)
			{
				if (k == ActivityNotification.ActionTag.TEMPERATURE)
				{
					object t;
					t = null;
					if (m_oActivityDictionary.TryGetValue(k, out t))
					{
						return (int)t;
					}
					break;
				}
			}
			// -1 means no Temperature entry, so a real reading of -1 cannot be told apart from a
			// missing one.
			return -1;
		}

		/// <summary>
		/// Returns the wait or shaking time inside an activity tag.
		/// </summary>
		/// <returns>TimeSpan for the property (if found)</returns>
		public TimeSpan GetWaitTime()
		{
            TimeSpan result = new TimeSpan(0);

            Dictionary<string, object>.KeyCollection keys = m_oActivityDictionary.Keys;
			foreach (string k in keys)
			{
				// If both Wait and Shaking are present, whichever the enumerator yields first
				// wins.
				if (k == ActivityNotification.ActionTag.WAIT || k == ActivityNotification.ActionTag.SHAKING)
				{
				    object t = null;
					if (m_oActivityDictionary.TryGetValue(k, out t))
					{
						// The value must be a boxed TimeSpan, or the cast throws
						// InvalidCastException.
						result = (TimeSpan)t;
					}
					break;
				}
			}
			// Zero when neither key is present.
			return result;
		}
		#endregion //helper functions
	}


	#endregion //ActivityNotification

	#region - ProgressArguments -

	/// <summary>
	/// This class stores a data and/or error from a measurement including its
	/// position (plate,row,column in the activity tree) and executing activity
	/// identified by its guid.
	/// </summary>
	public class ProgressArguments
	{
		#region - Private Variables -

		private Int32 m_nRow;
		private Int32 m_nColumn;
		private Double m_fValue;
		private Int32 m_nCurrentCycle;
		private Int32 m_nNrOfCycles;
		private GarlarioPlateDefinition m_oPlate;
		private String m_sRange;
		private String m_sActionTag;
		private ChangeType m_eChangeType;
		private TimeSpan m_oTimeSpan;
		private bool m_bIsScan = false;
		private int m_nTime;
		private int m_nCycleTime;
		private int m_nQueueSize;
		private string m_sLabel;
		private WellDataPresentationBase m_oWellDataPresentation;
		/// <summary>
		/// Defaults to 0 in every constructor because of this initializer.
		/// </summary>
		private int m_iInjChannel = 0;
		#endregion // End of Private Variables


		#region - Constructors -

		/// <summary>
		/// Default constructor. 
		/// </summary>
		public ProgressArguments()
		{
			m_nRow = 0;
			m_nColumn = 0;
			m_fValue = 0;
			m_nCurrentCycle = 0;
			m_nNrOfCycles = 0;
			m_oPlate = null;
			m_sRange = null;
			m_sActionTag = null;
			// Marks a default instance as carrying no change.
			m_eChangeType = ChangeType.None;
			m_nTime = 0;
			m_nCycleTime = 0;
		}
		/// <summary>
		/// Constructor for a measured value at the given position. 
		/// </summary>
		public ProgressArguments(Int32 nRow, Int32 nColumn, double fValue)
		{
			m_nRow = nRow;
			m_nColumn = nColumn;
			m_fValue = fValue;
			m_nCurrentCycle = 0;
			m_nNrOfCycles = 0;
			m_oPlate = null;
			m_sRange = null;
			m_sActionTag = null;
			// A measured value is reported as a data change.
			m_eChangeType = ChangeType.Data;
			m_nTime = 0;
			m_nCycleTime = 0;
		}
        public ProgressArguments(Int32 nRow, Int32 nColumn)
        {
            // Only position is set. ChangeReason stays at its default of None (the first enum
            // member), and all other fields keep their defaults.
            m_nRow = nRow;
            m_nColumn = nColumn;
        }
        public ProgressArguments(Int32 nRow, Int32 nColumn, Int32 nCycle, double fValue)
        {
            m_nRow = nRow;
            m_nColumn = nColumn;
            // Cycle is taken as given. NrOfCycles stays 0.
            m_nCurrentCycle = nCycle;
            m_fValue = fValue;
            m_nNrOfCycles = 0;
            m_oPlate = null;
            m_sRange = null;
            m_sActionTag = null;
            m_eChangeType = ChangeType.Data;
            m_nTime = 0;
            m_nCycleTime = 0;
        }
		#endregion

		#region - Public properties -
		
		/// <summary>
		/// Get or sets the row of the measured data (0 based).
		/// </summary>
        public Int32 Row
		{
			get
			{
				return m_nRow;
			}
			set
			{
				m_nRow = value;
			}
		}

        /// <summary>
        /// Get or sets the column of the measured data (0 based).
        /// </summary>
        public Int32 Column
        {
            get
            {
                return m_nColumn;
            }
            set
            {
                m_nColumn = value;
            }
        }

        /// <summary>
        /// Get or sets the current cycle (0 based).
        /// </summary>
        public Int32 CurrentCycle
        {
            get
            {
                return m_nCurrentCycle;
            }
            set
            {
                m_nCurrentCycle = value;
            }
        }

        /// <summary>
        /// Get or sets the total number of cycles.
        /// </summary>
        public Int32 NrOfCycles
        {
            get
            {
                return m_nNrOfCycles;
            }
            set
            {
                m_nNrOfCycles = value;
            }
        }

		/// <summary>
		/// Get or sets the measurement value.
		/// </summary>
		public Double Value
		{
			get
			{
				return m_fValue;
			}
			set
			{
				m_fValue = value;
			}
		}

        /// <summary>
        /// Get or sets the measurement range as string.
        /// </summary>
        public string Range
        {
            get
            {
                return m_sRange;
            }
            set
            {
                m_sRange = value;
            }
        }

        /// <summary>
        /// Get or sets the plate definition.
        /// </summary>
        public GarlarioPlateDefinition Plate
        {
            get
            {
                return m_oPlate;
            }
            set
            {
                m_oPlate = value;
            }
        }

        /// <summary>
        /// Action Tag like "Start Cycle"
        /// </summary>
        public string ActionTag
        {
            get
            {
                return m_sActionTag;
            }
            set
            {
                m_sActionTag = value;
            }
        }

        /// <summary>
        /// Indicates the reason why the progress argument is send.
        /// </summary>
        public ChangeType ChangeReason
        {
            get
            {
                return m_eChangeType;
            }
            set
            {
                m_eChangeType = value;
            }
        }

        /// <summary>
        /// Get or sets the time.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get
            {
                return m_oTimeSpan;
            }
            set
            {
                m_oTimeSpan = value;
            }
        }
		
        /// <summary>
        /// Get or sets the delta time in miliseconds from the beginning of measurement.
        /// </summary>
        public int Time
        {
            // Milliseconds from the start of the measurement. For example, 1500 means 1.5 s.
            get
            {
                return m_nTime;
            }
            set
            {
                m_nTime = value;
            }
        }

        /// <summary>
        /// Get or sets the delta time in miliseconds from the beginning of the cycle.
        /// </summary>
        public int CycleTime
        {
            get
            {
                return m_nCycleTime;
            }
            set
            {
                m_nCycleTime = value;
            }
        }

        /// <summary>
        /// Get or sets the current size of the data queue.
        /// </summary>
        public int QueueSize
        {
            get
            {
                return m_nQueueSize;
            }
            set
            {
                m_nQueueSize = value;
            }
        }

        /// <summary>
        /// Get or sets the current label.
        /// </summary>
        public string Label
        {
            get
            {
                return m_sLabel;
            }
            set
            {
                m_sLabel = value;
            }
        }

        /// <summary>
        /// Get or sets the WellDataPresentation.
        /// </summary>
        public WellDataPresentationBase WellDataPresentation
        {
            get
            {
                return m_oWellDataPresentation;
            }
            set
            {
                m_oWellDataPresentation = value;
            }
        }

        /// <summary>
        /// True if the measurement is a scan, false if not.
        /// </summary>
        public bool IsScan
        {
            get
            {
                return m_bIsScan;
            }
            set
            {
                m_bIsScan = value;
            }
        }

		/// <summary>
		/// Get or sets the injector channel
		/// </summary>
		public int InjChannel
		{
			get
			{
				return m_iInjChannel;
			}
			set
			{
				m_iInjChannel = value;
			}
		}
		#endregion // End of Public properties

		#region - Public types -

		/// <summary>
		/// Cause why the progress argument is send.
		/// </summary>
		public enum ChangeType
		{
			/// <summary>
			/// Sent when no new progress arguments have been sent since the last time parameters were requested.
			/// </summary>
			None,
			/// <summary>
			/// Sent when the measurement data has changed.
			/// </summary>
			Data,
			/// <summary>
			/// Sent when the selected plate has changed.
			/// </summary>
			Plate,
			/// <summary>
			/// Sent when a new action has started.
			/// </summary>
			Action,
			/// <summary>
			/// Sent when the external injector has written data
			/// </summary>
			Inject,
			/// <summary>
			/// Sent when cuvette measurement data is available
			/// </summary>
			Cuvette,
			// Spellings the result output uses.
			SectionStart = Action,
			MeasurementActivity = Action,
			MeasurementAction = Action,
			InitialSample = Data,
			NewValue = Data
		}

		#endregion // End of Public types
	}
	#endregion //ProgressArguments
}
