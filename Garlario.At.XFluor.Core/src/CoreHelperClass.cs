using System.Drawing;
namespace Garlario.At.XFluor.Core
{
   /// <summary>
   /// Static holder for branding values shared across the application; the values are only assigned
   /// through the setters.
   /// </summary>
   public class CoreHelperClass
    {
        /// <summary>
        /// Starts as an empty customization object, so it is never null unless a caller sets it to
        /// null.
        /// </summary>
        static private CustomizationContent m_Customization = new CustomizationContent();
        static private string m_sApplicationName;
        static private string m_sDisclaimerText;
        static private Image m_oAboutLogo;
        static private Image m_oAppLogo;

        /// <summary>
        /// Contains the the customization data (single instance in the project)
        /// </summary>
        static public CustomizationContent Customization
        {
            get => m_Customization;
            set => m_Customization = value;
        }
        /// <summary>
        /// Contains the Product Name get from customization.ini
        /// </summary>
       static public string ApplicationName
        {
            get => m_sApplicationName;
            set => m_sApplicationName = value;
        }
        /// <summary>
        /// Contains the DisclaimerText get from customization.ini
        /// </summary>
        static public string DisclaimerText
        {
            get => m_sDisclaimerText;
            set => m_sDisclaimerText = value;
        }
        /// <summary>
        /// Contains the AbutLogo Image get from customization.ini
        /// </summary>
        static public Image AboutLogo
        {
            get => m_oAboutLogo;
            set => m_oAboutLogo = value;
        }
        /// <summary>
        /// Contains the App Logo Image get from customization.ini
        /// </summary>
        static public Image AppLogo
        {
            get => m_oAppLogo;
            set => m_oAppLogo = value;
        }

    }
}
