namespace Garlario.At.Measurement
{
	// Strings needed for localization
    using Garlario.At.Common;
    using Garlario.At.Measurement.Common;
	
	/// <summary />
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal class MeasurementLocalization
    {
		private static System.Resources.ResourceManager resourceMan;
		
		private static System.Globalization.CultureInfo resourceCulture;
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal MeasurementLocalization()
        {
		}

		/// <summary />
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
        {
			get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Garlario.At.Measurement.MeasurementLocalization", typeof(MeasurementLocalization).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary />
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
        {
			get
            {
				return resourceCulture;
			}
			set
            {
				resourceCulture = value;
			}
		}

        /// <summary/>
        internal static string ERR_CANNOT_CALCULATE_GAIN
        {
            get
            {
                return ResourceManager.GetString("ERR_CANNOT_CALCULATE_GAIN", resourceCulture);
            }
        }

        /// <summary />
        internal static string ERR_CANNOT_CALCULATE_GFACTOR
        {
            get
            {
                return ResourceManager.GetString("ERR_CANNOT_CALCULATE_GFACTOR", resourceCulture);
            }
        }

        /// <summary />
        internal static string ERR_CANNOT_CALCULATE_ZPOSITION
        {
            get
            {
                return ResourceManager.GetString("ERR_CANNOT_CALCULATE_ZPOSITION", resourceCulture);
            }
        }

        /// <summary />
		internal static string ERR_COLUMN_OPTIMIZATION
        {
			get
            {
				return ResourceManager.GetString("ERR_COLUMN_OPTIMIZATION", resourceCulture);
			}
		}

        /// <summary/>
        internal static string ERR_EXTERNALACTION_ABORT
        {
            get
            {
                return ResourceManager.GetString("ERR_EXTERNALACTION_ABORT", resourceCulture);
            }
        }

        /// <summary />
        internal static string ERR_ILLEGAL_MEASUREMENT_PARAMETER
        {
			get
            {
				return ResourceManager.GetString("ERR_ILLEGAL_MEASUREMENT_PARAMETER", resourceCulture);
			}
		}

        /// <summary/>
        internal static string ERR_INNEREXCEPTIONWRAPPER
        {
            get
            {
                return ResourceManager.GetString("ERR_INNEREXCEPTIONWRAPPER", resourceCulture);
            }
        }

        /// <summary />
        internal static string ERR_INTERNAL_RUNTIME_ERROR
        {
			get
            {
				return ResourceManager.GetString("ERR_INTERNAL_RUNTIME_ERROR", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_INVALID_GFACTOR_SCAN_DATA
        {
			get
            {
				return ResourceManager.GetString("ERR_INVALID_GFACTOR_SCAN_DATA", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_INVALID_SCAN_DATA
        {
			get
            {
				return ResourceManager.GetString("ERR_INVALID_SCAN_DATA", resourceCulture);
			}
		}

        /// <summary/>
        internal static string ERR_ITERATION_STEPPING
        {
            get
            {
                return ResourceManager.GetString("ERR_ITERATION_STEPPING", resourceCulture);
            }
        }

        /// <summary />
		internal static string ERR_KINETICTIMEOUT
        {
			get
            {
				return ResourceManager.GetString("ERR_KINETICTIMEOUT", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_MEASUREMENT_PARAM_UNKNOWN
        {
			get
            {
				return ResourceManager.GetString("ERR_MEASUREMENT_PARAM_UNKNOWN", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_MEASUREMENTABORT_ERROR
        {
			get
            {
				return ResourceManager.GetString("ERR_MEASUREMENTABORT_ERROR", resourceCulture);
			}
		}

        /// <summary/>
        internal static string ERR_MISSING_MEASUREMENT_PARAMETER
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_MEASUREMENT_PARAMETER", resourceCulture);
            }
        }

        /// <summary/>
        internal static string ERR_MISSING_MEASUREMENT_RESULT
        {
            get
            {
                return ResourceManager.GetString("ERR_MISSING_MEASUREMENT_RESULT", resourceCulture);
            }
        }

        /// <summary />
        internal static string ERR_MODULE_NOT_AVAILABLE
        {
			get
            {
				return ResourceManager.GetString("ERR_MODULE_NOT_AVAILABLE", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_PREPARE_DATA
        {
			get
            {
				return ResourceManager.GetString("ERR_PREPARE_DATA", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_RECTANGULAR_ITERATION_END
        {
			get
            {
				return ResourceManager.GetString("ERR_RECTANGULAR_ITERATION_END", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_RECTANGULAR_ITERATION_START
        {
			get
            {
				return ResourceManager.GetString("ERR_RECTANGULAR_ITERATION_START", resourceCulture);
			}
		}

        /// <summary />
		internal static string ERR_ROW_OPTIMIZATION
        {
			get
            {
				return ResourceManager.GetString("ERR_ROW_OPTIMIZATION", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_SCAN_DATA
        {
			get
            {
				return ResourceManager.GetString("ERR_SCAN_DATA", resourceCulture);
			}
		}

        /// <summary />
		internal static string ERR_TEMPERATURETIMEOUT
        {
			get
            {
				return ResourceManager.GetString("ERR_TEMPERATURETIMEOUT", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_UNKNOWN_ACTION_ITEM
        {
			get
            {
				return ResourceManager.GetString("ERR_UNKNOWN_ACTION_ITEM", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_UNKNOWN_VARIABLE
        {
			get
            {
				return ResourceManager.GetString("ERR_UNKNOWN_VARIABLE", resourceCulture);
			}
		}
		
		/// <summary />
        internal static string ERR_VALUE_OUT_RANGE
        {
			get
            {
				return ResourceManager.GetString("ERR_VALUE_OUT_RANGE", resourceCulture);
			}
		}
    }
}
