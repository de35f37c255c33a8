/*
 * Shows an editable grid of plate wells and their sample IDs, and keeps those IDs in an XML file
 * in the user's config folder. The constructor stores the plate size, and the Load handler builds
 * one row per well from it. Load starts from an embedded template table and fills each row from
 * the saved file where the well is found there. Save writes the bound DataSet back to the same
 * file. GetSampleID reads that file into a dictionary without opening the dialog, so both readers
 * rely on the same layout: the well name in the first column and the sample ID in the second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Garlario.At.FileManagement;
using Garlario.At.Settings;

namespace Garlario.At.XFluor.Core
{
    #region class DialogSampleID
    /// <summary>
    /// public class DialogSampleID
    /// </summary>
    public partial class DialogSampleID : Form
    {
        #region Data Members
        /// <summary>
        /// File name shared by GetSampleID, Load and Save; each joins it to
        /// FileHandling.ConfigFileFolderUser, so all three touch the same file.
        /// </summary>
        private const string m_sSampleIdFile = "SampleID_NQP.xml";
        /// <summary>
        /// Count of row letters counted up from 'A', and below it the count of column numbers; for
        /// example, 8 and 12 give wells A1 through H12, which is 96 rows.
        /// </summary>
        private int m_iRows;
        private int m_iColumns;

        /// <summary>
        /// AppSettings m_objUserSettings
        /// </summary>
        private AppSettings m_objUserSettings = new AppSettings();

        #endregion

        #region public static methods

        /// <summary>
        /// Gets the Sample ID readed from file
        /// </summary>
        /// <returns>Static SampleID loaded from XML file</returns>
        public static Dictionary<string, string> GetSampleID()
        {
            // Returns an empty dictionary when the file does not exist; otherwise it reads only
            // the first table of the file.
            FileHandling appFileHandling = new FileHandling();
            string sConfigFileFolderUser = appFileHandling.ConfigFileFolderUser;
            string sSampleIdDocumentPath = Path.Combine(sConfigFileFolderUser, m_sSampleIdFile);
            
            Dictionary<string, string> objSampleIdDictionary = new Dictionary<string, string>();

            // Read the SampleID from file
            if (File.Exists(sSampleIdDocumentPath))
            {
                XmlDataDocument objNewSampleIdDocument = new XmlDataDocument();
                objNewSampleIdDocument.DataSet.ReadXml(sSampleIdDocumentPath);

                DataSet dsReadSampleIdFile = new DataSet("SampleID");
                dsReadSampleIdFile = objNewSampleIdDocument.DataSet;
                DataTable dataTabReadSampleIdFile = dsReadSampleIdFile.Tables[0];
                object[] itemsRowOfSampleIdFile = null;

                string sWell = "";
                string sValue = "";

                foreach (DataRow objDataRow in dataTabReadSampleIdFile.Rows)
                {
                    itemsRowOfSampleIdFile = objDataRow.ItemArray;
                    // A null second column becomes an empty string, so callers always get a
                    // non-null value for each well listed in the file.
                    if (objDataRow.IsNull(1))
                    {
                        sWell = (string)itemsRowOfSampleIdFile[0];
                        sValue = "";
                    }
                    else
                    {
                        sWell = (string)itemsRowOfSampleIdFile[0];
                        sValue = (string)itemsRowOfSampleIdFile[1];
                    }

                    // If a well appears more than once, the first occurrence wins and later ones
                    // are ignored.
                    if (!objSampleIdDictionary.ContainsKey(sWell))
                    {
                        objSampleIdDictionary.Add(sWell, sValue);
                    }
                }
            }

            return objSampleIdDictionary;
        }
         
        #endregion  //public static methods

        #region constructor
        /// <summary>
        /// Constructor DialogSampleID
        /// </summary>
        /// <param name="rows">Number of new DialogSampleID row's</param>
        /// <param name="cols">Number of new DialogSampleID columns</param>
        public DialogSampleID(int rows, int cols)
        {
            // The plate size is stored after the designer setup, but it is still in place before
            // Load runs, because Load fires only when the form is shown.
            InitializeComponent();

            m_iRows = rows;
            m_iColumns = cols;
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// Event: buttonSave_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            try
            {
                FileHandling appFileHandling = new FileHandling();
                string sConfigFileFolderUser = appFileHandling.ConfigFileFolderUser;
                string sSampleIdDocumentPath = Path.Combine(sConfigFileFolderUser, m_sSampleIdFile);

                // The cast depends on Load having bound a DataViewManager. The whole DataSet is
                // written, including the template's table, so the file keeps the shape that Load
                // and GetSampleID read back.
                object tmp = this.dataGridViewSampleID.DataSource;
                DataSet ds = ((DataViewManager)tmp).DataSet;
                ds.WriteXml(sSampleIdDocumentPath);
            }
            catch (Exception objEx)
            {
                // Failures are reported in a message box instead of thrown, and the dialog stays
                // open.
                MessageBox.Show(objEx.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Event: buttonClose_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // The button also has DialogResult Cancel and is the form's CancelButton, so pressing
            // Esc closes the dialog too.
            Close();
        }

        /// <summary>
        /// Event: DialogSampleID_Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DialogSampleID_Load(object sender, EventArgs e)
        {
            try
            {
                FileHandling appFileHandling = new FileHandling();
                string sConfigFileFolderUser = appFileHandling.ConfigFileFolderUser;
                string sSampleIdDocumentPath = Path.Combine(sConfigFileFolderUser, m_sSampleIdFile);

                // Read template from resource file
                Stream objSampleIdStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Garlario.At.XFluor.Core.Resources.TemplateSampleID.xml");
                // The template supplies the table structure, including the "Well" table bound
                // below; its data is replaced by the generated wells.
                XmlDataDocument objSampleIdSampleDocument = new XmlDataDocument();
                objSampleIdSampleDocument.DataSet.ReadXml(objSampleIdStream);

                // Read file with old SampleID
                DataSet dsSampleId = new DataSet("SampleID");
                dsSampleId = objSampleIdSampleDocument.DataSet;
                DataTable dataTabSampleId = dsSampleId.Tables[0];
                // One buffer is reused for every row; Rows.Add copies its values into a new
                // DataRow, so overwriting it on the next pass does not change rows already added.
                object[] newRowOfSample = new object[2];
                // Drops the template's first row before the generated wells are appended.
                dataTabSampleId.Rows.RemoveAt(0);

                Dictionary<string, string> objSampleIdDictionary = new Dictionary<string, string>();

                // Read the SampleID from file
                if (File.Exists(sSampleIdDocumentPath))
                {
                    XmlDataDocument objNewSampleIdDocument = new XmlDataDocument();
                    objNewSampleIdDocument.DataSet.ReadXml(sSampleIdDocumentPath);

                    DataSet dsReadSampleIdFile = new DataSet("SampleID");
                    dsReadSampleIdFile = objNewSampleIdDocument.DataSet;
                    DataTable dataTabReadSampleIdFile = dsReadSampleIdFile.Tables[0];
                    object[] itemsRowOfSampleIdFile = null;

                    string sWell = "";
                    string sValue = "";

                    foreach (DataRow objDataRow in dataTabReadSampleIdFile.Rows)
                    {
                        itemsRowOfSampleIdFile = objDataRow.ItemArray;
                        if (objDataRow.IsNull(1))
                        {
                            sWell = (string)itemsRowOfSampleIdFile[0];
                            sValue = "";
                        }
                        else
                        {
                            sWell = (string)itemsRowOfSampleIdFile[0];
                            sValue = (string)itemsRowOfSampleIdFile[1];
                        }

                        // Same merge rule as GetSampleID: a null ID becomes "" and the first entry
                        // for a duplicate well is kept.
                        if (!objSampleIdDictionary.ContainsKey(sWell))
                        {
                            objSampleIdDictionary.Add(sWell, sValue);
                        }
                    }
                }

                // Set new SampleID file 
                for (char c = 'A'; c < (m_iRows + 'A'); ++c)
                {
                    // Letters run from 'A' while c is less than 'A' plus m_iRows, and numbers run
                    // from 1 to m_iColumns; with 3 rows and 2 columns the order is A1, A2, B1, B2,
                    // C1, C2.
                    for (int i = 1; i <= m_iColumns; ++i)
                    {
                        // Names are not zero-padded, for example "B10", and must match the well
                        // names in the saved file exactly to pick up their IDs.
                        string sWell = string.Format("{0}{1}", c, i);
                        newRowOfSample[0] = sWell;
                        // Wells missing from the saved file, or all wells when no file exists, get
                        // an empty ID.
                        if (objSampleIdDictionary.ContainsKey(sWell))
                        {
                            newRowOfSample[1] = objSampleIdDictionary[sWell];
                        }
                        else
                        {
                            newRowOfSample[1] = "";
                        }
                        dataTabSampleId.Rows.Add(newRowOfSample);
                    }
                }

                // Binding through DefaultViewManager with DataMember "Well" is what lets Save
                // recover the DataSet from DataSource.
                this.dataGridViewSampleID.DataSource = dsSampleId.DefaultViewManager;
                this.dataGridViewSampleID.DataMember = "Well";
                // Locking the well column and blocking new rows keeps the grid to exactly the
                // generated wells, so a save never adds or renames wells.
                this.dataGridViewSampleID.Columns[0].ReadOnly = true;
                this.dataGridViewSampleID.AllowUserToAddRows = false;

            }
            catch (Exception objEx)
            {
                // When loading fails, the grid is left unbound after the message.
                MessageBox.Show(objEx.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Event: buttonClear_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Each ID is set to a single space, not an empty string, and nothing is written to
            // disk until Save is clicked; a saved space is not null, so GetSampleID later returns
            // " " for that well.
            for (int i = 0; i < this.dataGridViewSampleID.RowCount; ++i)
            {
                this.dataGridViewSampleID.Rows[i].Cells[1].Value = " ";
            }
        }
        #endregion //Eventhandler
    }
    #endregion //class DialogSampleID
}
