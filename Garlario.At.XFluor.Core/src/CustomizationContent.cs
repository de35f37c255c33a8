/*
 * Reads branding settings from the "Customization" section of a settings file through AppSettings
 * and exposes them as properties for the UI. Load fills everything in one pass: first the product
 * name table, then plain strings, then images and a welcome text read from files whose names the
 * settings give relative to the settings file's folder. The language argument picks which
 * disclaimer keys are read. Until Load runs, only ApplicationName, AboutDisclaimer and
 * EresDatabaseFilename hold a value, an empty string; everything else is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using Garlario.At.Settings;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// Provides Customization 
    /// </summary>
    public class CustomizationContent
    {
        /// <summary>
        /// Holds the parsed settings file. Load replaces it with a new instance on each call, and
        /// only Load uses it.
        /// </summary>
        private AppSettings m_oCustomizationSettings;

        /// <summary>
        /// Stays null when the AboutLogo key is empty or absent; exposed read-only through
        /// AboutLogo.
        /// </summary>
        private System.Drawing.Bitmap m_oAboutLogo;
        private System.Drawing.Bitmap m_oLoginCompanyLogo;
        private System.Drawing.Bitmap m_oLoginProductLogo;
        private string m_sApplicationName="";
        private string m_sLoginDisclaimer;
        private string m_sAboutDisclaimer="";
        private string m_sEditorWelcomeText;
        private string m_sEresDatabaseFilename = "";
        /// <summary>
        /// Maps a name to its translation, built from the ProductName_n entries; null until Load
        /// runs.
        /// </summary>
        private Dictionary<string,string>m_oProductNameTranslation;
        private Image m_oAppLogo;
        private Icon m_oAppIcon;
        private string m_sInfoPaneText;
        private Image m_oSplashBkgd;
        private string m_sAppVersion;

        public string ApplicationName { get => m_sApplicationName; set => m_sApplicationName = value; }
        public string AboutDisclaimer { get => m_sAboutDisclaimer; set => m_sAboutDisclaimer = value; }
        public Image AboutLogo { get => m_oAboutLogo; }
        public Bitmap LoginCompanyLogo { get => m_oLoginCompanyLogo; set => m_oLoginCompanyLogo = value; }
        public Bitmap LoginProductLogo { get => m_oLoginProductLogo; set => m_oLoginProductLogo = value; }
        public string LoginDisclaimer { get => m_sLoginDisclaimer; set => m_sLoginDisclaimer = value; }
        public string EditorWelcomeText { get => m_sEditorWelcomeText; set => m_sEditorWelcomeText = value; }
        public string EresDatabaseFilename { get => m_sEresDatabaseFilename; set => m_sEresDatabaseFilename = value; }
        public Dictionary<string,string> ProductNameTranslation { get => m_oProductNameTranslation; set => m_oProductNameTranslation = value; }
        public Image AppLogo { get => m_oAppLogo; set => m_oAppLogo = value; }
        public Icon AppIcon { get => m_oAppIcon; set => m_oAppIcon = value; }
        public string InfoPaneText { get => m_sInfoPaneText; set => m_sInfoPaneText = value; }
        public Image SplashBkgd { get => m_oSplashBkgd; set => m_oSplashBkgd = value; }
        public string AppVersion { get => m_sAppVersion; set => m_sAppVersion = value; }

        /// <summary>
        /// Load Customization resources from file
        /// </summary>
        /// <param name="filename">filename of customization ini</param>
        /// <param name="language">language to use</param>
        public void Load(string filename, string language)
        {
            try
            {
                // Each call reads the file afresh. The image fields, the icon and the welcome text
                // are assigned only when their key has a value, so a second Load with such a key
                // removed keeps the value from the earlier call.
                m_oCustomizationSettings = new AppSettings();
                m_oCustomizationSettings.Load(filename);

                // Load Product Name Translation table
                int i = 1;
                m_oProductNameTranslation = new Dictionary<string,string>();
                while (true)
                {
                    // Post-increment makes the first key ProductName_1, then ProductName_2, and so
                    // on.
                    var key = string.Format("ProductName_{0}", (i++));
                    var val = (string)m_oCustomizationSettings.GetVal("Customization", key, "");
                    // The table ends at the first missing or empty entry: with ProductName_1 and
                    // ProductName_3 set but not ProductName_2, only ProductName_1 is read.
                    if (string.IsNullOrEmpty(val)) break; 
                    var values = val.Split(':');
                    if (values != null)
                    {
                        // Only values with exactly one colon are kept: "Alpha:Beta" adds key Alpha
                        // with value Beta, while "Alpha" or "Alpha:Beta:Gamma" are skipped without
                        // ending the loop. Add throws if two entries share the same part before
                        // the colon.
                        if (values.Length == 2)
                            m_oProductNameTranslation.Add(values[0], values[1]);
                    }
                }

                // General Data
                m_sApplicationName = (string)m_oCustomizationSettings.GetVal("Customization", "ApplicationName", "");
                // A null or empty language falls back to en-US, so the keys read become
                // AboutDisclaimer_en-US and LoginDisclaimer_en-US.
                if (string.IsNullOrEmpty(language)) language = "en-US";
                // No second lookup with en-US is made when a language other than en-US was passed.
                m_sAboutDisclaimer = (string)m_oCustomizationSettings.GetVal("Customization", string.Format("AboutDisclaimer_{0}", language), "");
                m_sLoginDisclaimer = (string)m_oCustomizationSettings.GetVal("Customization", string.Format("LoginDisclaimer_{0}", language), "");
                m_sEresDatabaseFilename = (string)m_oCustomizationSettings.GetVal("Customization", "EresDatabaseFilename", "");
                // About Logo
                var file = (string)m_oCustomizationSettings.GetVal("Customization", "AboutLogo", "");
                if (!string.IsNullOrEmpty(file))
                {
                    // Image and text file names are resolved against the settings file's folder:
                    // settings at cfg\custom.ini with AboutLogo=about.png loads cfg\about.png.
                    // Path.Combine keeps a rooted file name as it is. A bare settings file name
                    // gives an empty folder, which leaves the path relative to the current
                    // directory.
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    m_oAboutLogo = new Bitmap(file);
                }
                // Login Company Logo
                file = (string)m_oCustomizationSettings.GetVal("Customization", "LoginCompanyLogo", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    m_oLoginCompanyLogo = new Bitmap(file);
                }
                // Login Product Logo
                file = (string)m_oCustomizationSettings.GetVal("Customization", "LoginProductLogo", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    m_oLoginProductLogo = new Bitmap(file);
                }
                // Open First Text
                file = (string)m_oCustomizationSettings.GetVal("Customization", "EditorWelcomeFile", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    // The whole file becomes the welcome text; ReadAllText detects the encoding
                    // from a byte order mark and otherwise reads UTF-8.
                    m_sEditorWelcomeText = System.IO.File.ReadAllText(file);
                }

                // XFluor Main Window Application Logo
                file = (string)m_oCustomizationSettings.GetVal("Customization", "ApplicationLogo", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    m_oAppLogo = new Bitmap(file);
                }

                // XFluor Main Window Application Icon
                file = (string)m_oCustomizationSettings.GetVal("Customization", "ApplicationIcon", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    Bitmap oBitmap = new Bitmap(file);
                    if (oBitmap != null)
                    {
                        // GetHicon makes a Windows icon handle from the bitmap, and
                        // Icon.FromHandle wraps that handle as the application icon.
                        IntPtr ptr = oBitmap.GetHicon();
                        m_oAppIcon = Icon.FromHandle(ptr);
                    }
                }
                // XFluor Main Window Application Info Pane Text 
                  m_sInfoPaneText = (string)m_oCustomizationSettings.GetVal("Customization", "InfoPaneText", "");

                // XFluor Splash Background
                file = (string)m_oCustomizationSettings.GetVal("Customization", "SplashBackground", "");
                if (!string.IsNullOrEmpty(file))
                {
                    string dir = Path.GetDirectoryName(filename);
                    file = Path.Combine(dir, file);
                    m_oSplashBkgd = new Bitmap(file);
                }

                m_sAppVersion = (string)m_oCustomizationSettings.GetVal("Customization", "AppVersion", "");

            }
            catch (Exception)
            {
            }


        }
    }


}
