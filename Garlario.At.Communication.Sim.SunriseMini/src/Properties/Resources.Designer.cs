namespace Garlario.At.Communication.Port.SIM.SunriseMini.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the simulator's texts and its master simulator definition (Resources.resx).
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
                    s_oResourceManager = new ResourceManager("Garlario.At.Communication.Port.SIM.SunriseMini.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_oResourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>Title of the tray icon's balloon tip.</summary>
        internal static string NotifyIcon_BalloonTipText
        {
            get { return ResourceManager.GetString("NotifyIcon_BalloonTipText", Culture); }
        }

        /// <summary>Caption of the simulator (tray icon, about menu item).</summary>
        internal static string NotifyIcon_Captiontext
        {
            get { return ResourceManager.GetString("NotifyIcon_Captiontext", Culture); }
        }

        /// <summary>The master simulator definition (a GarlarioFile as XML text,
        /// Garlario.At.Communication.Port.SunriseMiniSim.xml).</summary>
        internal static string Garlario_At_Communication_Port_SunriseMiniSim
        {
            get { return ResourceManager.GetString("Garlario_At_Communication_Port_SunriseMiniSim", Culture); }
        }
    }
}
