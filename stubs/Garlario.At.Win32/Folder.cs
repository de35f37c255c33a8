// Stand-in for Garlario.At.Win32.Folder (Windows shell folders and file ACLs): folders are the real ones of this
// machine; Windows ACLs do not exist here, so "everyone full control" clears the read-only attribute.
using System;
using System.IO;

namespace Garlario.At.Win32
{
    public static class Folder
    {
        /// <summary>
        /// The user's documents folder, with the non-empty sub-folders appended; the folder is created.
        /// </summary>
        public static string GetMyDocumentsFolder(string sSubFolder1, string sSubFolder2)
        {
            string sFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!String.IsNullOrEmpty(sSubFolder1))
                sFolder = Path.Combine(sFolder, sSubFolder1);
            if (!String.IsNullOrEmpty(sSubFolder2))
                sFolder = Path.Combine(sFolder, sSubFolder2);
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        public static void GiveEveryoneFullControl(string sPath, bool bFullControl)
        {
            if (bFullControl && File.Exists(sPath))
                File.SetAttributes(sPath, File.GetAttributes(sPath) & ~FileAttributes.ReadOnly);
        }
    }
}
