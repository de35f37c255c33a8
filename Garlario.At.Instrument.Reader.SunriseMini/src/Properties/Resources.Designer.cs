namespace Garlario.At.Instrument.Reader.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlario.At.Instrument.Reader.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERR031: Reference reading failed. Remove the plate and repeat the measurement..
        /// </summary>
        internal static string ERR_PREPARE_REF {
            get {
                return ResourceManager.GetString("ERR_PREPARE_REF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The filter wavelengths have been changed. Save them in the instrument?.
        /// </summary>
        internal static string FILTER_DIALOG_SAVE {
            get {
                return ResourceManager.GetString("FILTER_DIALOG_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Filterwheel {
            get {
                object obj = ResourceManager.GetObject("Filterwheel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Definition.
        /// </summary>
        internal static string TITLE_FILTER_DEFINITION {
            get {
                return ResourceManager.GetString("TITLE_FILTER_DEFINITION", resourceCulture);
            }
        }
    }
}
