    using System;
    using System.Collections.Generic;

    using Garlario.At.Measurement.Server.Actions;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Common;
    using Garlario.At.Common.Results;

namespace Garlario.At.Measurement.Server.Actions.Data
{
	/// <summary>
	/// A base measurement contains all the information of measurement.
	/// </summary>
	public class MeasurementWellData : WellData
    {
        private IRunState m_oState;
        private IRatioReadingAction m_readingAction;
        private readonly Dictionary<string, object> m_addInfoDictionary = new Dictionary<string, object>();

		/// <summary>
		/// Dictionary object for Nessesery data which will be returned when 
		/// you would like to remove it.
		/// </summary>
        public static readonly Dictionary<string, object> NoAddInfo = null;

		/// <summary>
		/// Dictionary object for Nessesery data which will be update after reading.
		/// </summary>
        public static readonly Dictionary<string, object> NoAddDictionary = null;

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public MeasurementWellData(Guid guid)
			: base(guid)
        {
        }

		/// <summary>
		/// Initialize a new instance.
		/// </summary>
		/// <param name="other">
		/// Measurement well data.
		/// </param>
        public MeasurementWellData(MeasurementWellData other)
			: base(other)
        {
            m_oState = other.m_oState;
            m_readingAction = other.m_readingAction;

            // The dictionary is shared, not copied, so changes through either instance show in
            // both.
            m_addInfoDictionary = other.m_addInfoDictionary;
        }

		/// <summary />
        public IRunState RunState
        {
            get
            {
                return m_oState;
            }
            set
            {
                m_oState = value;
            }
        }

		/// <summary />
        public IRatioReadingAction ReadingAction
        {
            get
            {
                return m_readingAction;
            }
            set
            {
                m_readingAction = value;
            }
        }

		/// <summary />
        public Dictionary<string,object> AddInfoDictionary 
        {
            get
            {
                return m_addInfoDictionary;
            }
        }

		/// <summary />
		protected object GetDictionaryObject(Dictionary<string, object> dict, string key) 
        {
			object value;
			if (!dict.TryGetValue(key, out value)) 
			{
				// A missing key is reported as a missing measurement result instead of
				// KeyNotFoundException.
				throw MeasurementException.MissingMeasurementResult(key);
			}
			return value;
		}

        /// <summary />
        protected object SetDictionaryObject(Dictionary<string, object> dict, string key, Object value) 
        {
            object oldObject;

            if (dict.TryGetValue(key, out oldObject))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }

            // Returns the previous value, or null when the key was new.
            return oldObject;
        }

		/// <summary />
		protected string GetStringValue(Dictionary<string, object> dict, string key) 
        {
			// These direct casts throw InvalidCastException when the stored type differs; a boxed
			// int is not read as double.
			return (string)GetDictionaryObject(dict, key);
		}

		/// <summary />
		protected int GetInt32Value(Dictionary<string, object> dict, string key) 
        {
			return (int)GetDictionaryObject(dict, key);
		}

		/// <summary />
		protected double GetDoubleValue(Dictionary<string, object> dict, string key) 
        {
			return (double)GetDictionaryObject(dict, key);
		}

		/// <summary />
		protected int[] GetInt32Array(Dictionary<string, object> dict, string key) 
        {
			return (int[])GetDictionaryObject(dict, key);
		}
	}
}
