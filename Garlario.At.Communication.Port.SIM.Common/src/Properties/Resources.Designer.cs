namespace Garlario.At.Communication.Port.SIM.Common.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the simulator's texts (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager s_oResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_oResourceManager == null)
                {
                    s_oResourceManager = new ResourceManager("Garlario.At.Communication.Port.SIM.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_oResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>Title of the dialog that saves the excitation filter slide.</summary>
        internal static string CaptionExFilterSaveDialog
        {
            get { return ResourceManager.GetString("CaptionExFilterSaveDialog", Culture); }
        }

        /// <summary>Title of the dialog that saves the emission filter slide.</summary>
        internal static string CaptionEmFilterSaveDialog
        {
            get { return ResourceManager.GetString("CaptionEmFilterSaveDialog", Culture); }
        }
    }
}
