namespace Garlario.At.Common {
    /// <summary>
    ///   Strongly typed resource class for looking up localized strings, etc.
    /// </summary>
    internal class CommonLocalization {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CommonLocalization() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garlario.At.Common.CommonLocalization", typeof(CommonLocalization).Assembly);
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
        ///   Looks up a localized string similar to A Garlario exception occurred..
        /// </summary>
        internal static string Arg_GarlarioException {
            get {
                return ResourceManager.GetString("Arg_GarlarioException", resourceCulture);
            }
        }
    }
}
