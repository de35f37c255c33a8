using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.FileManagement;
using Garlario.At.Settings;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// The start of the program: logging, settings, customization, then the main window, which
	/// connects the reader, loads the device and offers the editor.
	/// </summary>
	public static class Program
	{
		/// <summary>file name of the two settings files (application / user)</summary>
		public const string SettingsFileName = "XFluor.ini";

		[STAThread]
		public static void Main()
		{
			// logging: the log file goes to the log folder of FileHandling
			FileHandling objFolders = new FileHandling(Application.ProductName, Application.ProductVersion);
			log4net.GlobalContext.Properties["LogFolder"] = objFolders.LogFileFolder;
			log4net.Config.XmlConfigurator.Configure();
			LogManager.GetLogger().Info("start " + Application.ProductName + " " + Application.ProductVersion);

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// settings: application settings beside the program, user settings in the user's profile
			string strApplFile = Path.Combine(objFolders.ConfigFileFolderCommon, SettingsFileName);
			string strUserFile = Path.Combine(objFolders.ConfigFileFolderUser, SettingsFileName);
			AppSettings objAppl = new AppSettings();
			objAppl.Load(strApplFile);
			AppSettings objUser = new AppSettings();
			objUser.Load(strUserFile);
			XFluorSettings.LoadSettings(objAppl, objUser);

			if (!string.IsNullOrEmpty(XFluorSettings.Language))
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(XFluorSettings.Language);
			}

			// customization (errors are swallowed by Load)
			CoreHelperClass.Customization.Load(Path.Combine(Application.StartupPath, "customization.ini"), XFluorSettings.Language);

			using (MainForm objForm = new MainForm(objAppl, objUser))
			{
				Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
				{
					LogManager.GetLogger().Info("unhandled exception", e.Exception);
					Utils.ShowExceptionInfoBox(e.Exception, objForm);
				};
				Application.Run(objForm);
			}

			// the connect dialog keeps its "connect automatically" choice in the user store
			XFluorSettings.AutoReconnect = (bool)objUser.GetVal("General", "AutoReconnect", false);
			XFluorSettings.SaveSettings(objAppl, objUser);
			objAppl.Save(strApplFile);
			objUser.Save(strUserFile);
			LogManager.GetLogger().Info("end");
		}
	}
}
