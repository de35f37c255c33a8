/*
 * Keeps a configuration name, a file name derived from it and a directory; the constructor is the
 * only place that assigns these three fields.
 */
using System.IO;
using System.Windows.Forms;

namespace Garlario.At.Common
{
    public class Config
    {  
        public Config(string sName, string sConfigDir)
        {
            m_sName = sName;
            // The file name is the name plus a fixed suffix, so "Reader" gives "Reader.config";
            // the directory is kept separately and not joined here.
            m_sConfigFile = sName + ".config";
            m_sConfigDir = sConfigDir;
        }

    #region Internal Functions
        string ReadItem(string sKeyname)
        {
            return "";
        }
      
        void WriteItem(string sKeyname, string sItemStr)
        {
        }

        string[] ReadAllItems(string sKeyname)
        {
            return null;
        }

        void DeleteItem(string sKeyname)
        {
        }

        void DeleteAllSubitems(string sKeyname)
        {
        }
    #endregion

    #region Internal Fields
        string m_sName;

        // Initialization File:
        string m_sConfigFile;

        string m_sConfigDir;
    #endregion
    }
}
