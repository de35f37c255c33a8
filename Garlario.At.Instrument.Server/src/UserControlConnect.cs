/*
 * Shows the instruments an instrument server has found, so the user can pick one to connect to,
 * together with an optional dependent stacker and a simulator sub-model. The host calls
 * initUserControlConnect with the found list and a filter string. The filter sets the checkboxes,
 * whose handlers and a final fillInstrumentList build the main list in one of two modes: all
 * instruments, or only reader, washer, scanner and checktool types, with real and simulated
 * devices kept apart. Selecting a row stores the instrument, fills the dependent list and the
 * sub-model combo, and lets a FrmConnect parent enable its OK button. Choosing a sub-model
 * rewrites that instrument's port parameters in the shared list, and the host reads the results
 * back through the public properties.
 */
#region USING_DIRECTIVES

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Garlario.At.Communication.Port;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Server;
#endregion

namespace Garlario.At.Instrument
{
    /// <summary>
    /// User control to connect on the instrument server.
    /// </summary>
    public class UserControlConnect : UserControl
    {

        /// <summary>
        /// Combo-box entry for one simulator sub-model that keeps the model name the server knows
        /// apart from the text shown to the user. Equality and the hash code use only the original
        /// name, so a new instance with the same original name matches an entry already in the
        /// combo.
        /// </summary>
        public class ProductNameTranslationClass
        {
            /// <summary>
            /// Name used when writing the sub-model into port parameters; compared in Equals and
            /// hashed in GetHashCode.
            /// </summary>
            private string m_sOriginalName="";
            /// <summary>
            /// May be null, because GetProductNameTranslationString passes the result of a failed
            /// dictionary lookup.
            /// </summary>
            private string m_sTranslationName="";

            /// <summary>
            /// Either argument may be null or empty. ToString then falls back to the original name.
            /// </summary>
            public ProductNameTranslationClass(string original, string translation)
            {
                m_sOriginalName = original;
                m_sTranslationName = translation;
            }

            /// <summary>
            /// Gives the text the combo box displays. For example, original "A" with translation
            /// "Alpha" shows "Alpha", while translation null or "" shows "A".
            /// </summary>
            public override string ToString()
            {
                if (String.IsNullOrEmpty(m_sTranslationName))
                {
                    return m_sOriginalName;
                }
                else 
                {
                    return m_sTranslationName;
                }
            }

            /// <summary>
            /// Two entries are equal when their original names match. Any other non-null object is
            /// compared through its ToString against the original name, so the plain string "A"
            /// equals an entry whose original name is "A". Null gives false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is ProductNameTranslationClass)
                {
                    return ((ProductNameTranslationClass)obj).OriginalName == OriginalName;
                }
                else
                {
                    if (obj == null)
                    {
                        return false;
                    }
                    // Compares against the original name, not the displayed translation.
                    return (obj.ToString () == OriginalName);
                }
            }

            /// <summary>
            /// Hashes only the original name, which keeps it consistent with Equals for two entries
            /// of this class.
            /// </summary>
            public override int GetHashCode()
            {
                return m_sOriginalName.GetHashCode();
            }

            public string OriginalName 
            {
                get { return m_sOriginalName; }
            }

            public string TranslationName
            {
                get { return m_sTranslationName; }
            }
        }

        #region CONSTANTS
        /// <summary>
        /// Simulation indicator marker string start
        /// </summary>
        private const string SIM_INDICATOR = "SIM:";

        /// <summary>
        /// Keys of the dictionary produced by InstrumentServer.ParseConnectionFilterString. Lookups
        /// match these exact upper-case strings.
        /// </summary>
        private const string FILTER_OPTION                  = "OPTION";
        private const string FILTER_SHOWSIMULATOR           = "SHOWSIMULATOR";
        private const string FILTER_SHOWRECONNECT           = "SHOWRECONNECT";
        private const string FILTER_SHOWTECANINSTRUMENTS    = "SHOWTECANINSTRUMENTS";

        /// <summary>
        /// Separator placed between instrument type names in the type column; for example, types
        /// "Reader" and "Washer" give "Reader | Washer".
        /// </summary>
        private const string SDELIMINATOR = " | ";
        
        #endregion // CONSTANTS

        #region MEMBERS
        #region private members
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Lists the sub-models of the selected instrument. It is visible only while the selected
        /// instrument has sub-types.
        /// </summary>
        private Garlario.At.Common.Controls.GarlarioComboBox garlarioComboBoxSimModel;

        /// <summary>
        /// Its CheckedChanged handler copies the state into m_bShowAllGarlarioInstruments, queries
        /// the server again and refills the list.
        /// </summary>
        private CheckBox checkBoxShowAllGarlarioInstruments;
        /// <summary>
        /// Its CheckedChanged handler copies the state into m_bShowSimulatedInstruments and refills
        /// the list.
        /// </summary>
        private CheckBox checkBoxShowSimulatedInstruments;

        /// <summary>
        /// Main list. Each row's Tag holds the instrument object, which getSelectedInstrument
        /// matches back against m_allInstruments.
        /// </summary>
        private ListView listViewInstruments;

        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
    
        private Label labelDependenceInstruments;
        /// <summary>
        /// Checkbox list of dependent instruments. Only its first checked row is returned by
        /// AdditionalInstrument.
        /// </summary>
        private ListView listviewDependenceInstruments;
        private ColumnHeader InstrumentName;
        private ColumnHeader Port;
        
        private Label label1;
        private ColumnHeader columnHeader4;
        private CheckBox checkBoxReconnect;
        private CheckBox checkBoxConnectOnly;

        /// <summary>
        /// Refers to the same list object the host passed in, so rows written back by the sub-model
        /// handler are visible to the host as well.
        /// </summary>
        private List<InstrumentOnPort> m_allInstruments;
        /// <summary>
        /// Starts as a copy of the host's list and is replaced by the server's answer in
        /// getGarlarioInstruments. It is read only to find the type names for the all-instruments
        /// view.
        /// </summary>
        private List<InstrumentOnPort> m_allKnownInstruments;
        /// <summary>
        /// Holds at most the one instrument from the latest successful selection. It stays
        /// unchanged when the selection is cleared.
        /// </summary>
        private List<InstrumentOnPort> m_instrument;

        /// <summary>
        /// Used only when it is a FrmConnect, to enable OK and to connect on double-click.
        /// </summary>
        private System.Windows.Forms.Form m_oParentForm = null;
        
        /// <summary>
        /// Mirror of the simulation checkbox. Every list filter in this control reads this field
        /// rather than the checkbox.
        /// </summary>
        private bool m_bShowSimulatedInstruments = false;
        /// <summary>
        /// Mirror of the all-instruments checkbox. The MINIMAL option can also set it to true
        /// without checking the box.
        /// </summary>
        private bool m_bShowAllGarlarioInstruments = false;

        /// <summary>
        /// Parsed filter settings from the host. getGarlarioInstruments copies them when it builds
        /// its server query.
        /// </summary>
        Dictionary<string, string> m_oDictFilters = new Dictionary<string, string>();
        #endregion
        #endregion MEMBERS 

        /// <summary>
        /// Maps a sub-model name, taken from the instrument's built-in stacker configuration, to
        /// whether that sub-model has a stacker. It is filled in updateAvailableAdditionalDevices
        /// and read when the sub-model changes.
        /// </summary>
        Dictionary<string, bool>  m_oDictSimulatedBuiltInStackers = new Dictionary<string, bool>();
        public UserControlConnect()
        {
            // Both lists stay null until initUserControlConnect runs, and fillInstrumentList does
            // nothing until then.
            m_allInstruments = null;
            m_allKnownInstruments = null;
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only when called from Dispose(), not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer-built layout. Texts and positions come from the resource file. The main list's
        /// columns are in the order name, type, alias, port, which matches the sub-items added in
        /// fillInstrumentList. Both lists sort ascending by their item text.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlConnect));
            this.checkBoxShowAllGarlarioInstruments = new System.Windows.Forms.CheckBox();
            this.checkBoxShowSimulatedInstruments = new System.Windows.Forms.CheckBox();
            this.listViewInstruments = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.labelDependenceInstruments = new System.Windows.Forms.Label();
            this.listviewDependenceInstruments = new System.Windows.Forms.ListView();
            this.InstrumentName = new System.Windows.Forms.ColumnHeader();
            this.Port = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxReconnect = new System.Windows.Forms.CheckBox();
            this.garlarioComboBoxSimModel = new Garlario.At.Common.Controls.GarlarioComboBox();
            this.checkBoxConnectOnly = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxShowAllGarlarioInstruments
            // 
            resources.ApplyResources(this.checkBoxShowAllGarlarioInstruments, "checkBoxShowAllGarlarioInstruments");
            this.checkBoxShowAllGarlarioInstruments.Name = "checkBoxShowAllGarlarioInstruments";
            this.checkBoxShowAllGarlarioInstruments.CheckedChanged += new System.EventHandler(this.checkBoxShowAllGarlarioInstruments_CheckedChanged);
            // 
            // checkBoxShowSimulatedInstruments
            // 
            resources.ApplyResources(this.checkBoxShowSimulatedInstruments, "checkBoxShowSimulatedInstruments");
            this.checkBoxShowSimulatedInstruments.Name = "checkBoxShowSimulatedInstruments";
            this.checkBoxShowSimulatedInstruments.CheckedChanged += new System.EventHandler(this.checkBoxShowSimulatedInstruments_CheckedChanged);
            // 
            // listViewInstruments
            // 
            resources.ApplyResources(this.listViewInstruments, "listViewInstruments");
            this.listViewInstruments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader4,
            this.columnHeader3});
            this.listViewInstruments.FullRowSelect = true;
            this.listViewInstruments.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewInstruments.HideSelection = false;
            this.listViewInstruments.MultiSelect = false;
            this.listViewInstruments.Name = "listViewInstruments";
            this.listViewInstruments.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewInstruments.UseCompatibleStateImageBehavior = false;
            this.listViewInstruments.View = System.Windows.Forms.View.Details;
            this.listViewInstruments.SelectedIndexChanged += new System.EventHandler(this.listViewInstruments_SelectedIndexChanged);
            this.listViewInstruments.DoubleClick += new System.EventHandler(this.listViewInstruments_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // labelDependenceInstruments
            // 
            resources.ApplyResources(this.labelDependenceInstruments, "labelDependenceInstruments");
            this.labelDependenceInstruments.Name = "labelDependenceInstruments";
            // 
            // listviewDependenceInstruments
            // 
            this.listviewDependenceInstruments.CheckBoxes = true;
            this.listviewDependenceInstruments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.InstrumentName,
            this.Port});
            resources.ApplyResources(this.listviewDependenceInstruments, "listviewDependenceInstruments");
            this.listviewDependenceInstruments.FullRowSelect = true;
            this.listviewDependenceInstruments.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listviewDependenceInstruments.HideSelection = false;
            this.listviewDependenceInstruments.MultiSelect = false;
            this.listviewDependenceInstruments.Name = "listviewDependenceInstruments";
            this.listviewDependenceInstruments.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listviewDependenceInstruments.UseCompatibleStateImageBehavior = false;
            this.listviewDependenceInstruments.View = System.Windows.Forms.View.Details;
            // 
            // InstrumentName
            // 
            resources.ApplyResources(this.InstrumentName, "InstrumentName");
            // 
            // Port
            // 
            resources.ApplyResources(this.Port, "Port");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxReconnect
            // 
            resources.ApplyResources(this.checkBoxReconnect, "checkBoxReconnect");
            this.checkBoxReconnect.Name = "checkBoxReconnect";
            this.checkBoxReconnect.UseVisualStyleBackColor = true;
            // 
            // garlarioComboBoxSimModel
            // 
            this.garlarioComboBoxSimModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.garlarioComboBoxSimModel.FormattingEnabled = true;
            resources.ApplyResources(this.garlarioComboBoxSimModel, "garlarioComboBoxSimModel");
            this.garlarioComboBoxSimModel.Name = "garlarioComboBoxSimModel";
            this.garlarioComboBoxSimModel.SelectedIndexChanged += new System.EventHandler(this.garlarioComboBoxSimModel_SelectedIndexChanged);
            // 
            // checkBoxConnectOnly
            // 
            resources.ApplyResources(this.checkBoxConnectOnly, "checkBoxConnectOnly");
            this.checkBoxConnectOnly.Name = "checkBoxConnectOnly";
            // 
            // UserControlConnect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxConnectOnly);
            this.Controls.Add(this.checkBoxReconnect);
            this.Controls.Add(this.garlarioComboBoxSimModel);
            this.Controls.Add(this.checkBoxShowAllGarlarioInstruments);
            this.Controls.Add(this.checkBoxShowSimulatedInstruments);
            this.Controls.Add(this.listViewInstruments);
            this.Controls.Add(this.labelDependenceInstruments);
            this.Controls.Add(this.listviewDependenceInstruments);
            this.Controls.Add(this.label1);
            this.Name = "UserControlConnect";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Initialize all elements of the Connect-dialog and fill the instruments' list
        /// </summary>
        /// <param name="allInstruments">all found device instruments</param>
        /// <param name="sFilter"></param>
        /// <param name="parentForm"></param>
        public void initUserControlConnect(ref List<InstrumentOnPort> allInstruments, string sFilter, Form parentForm)
        {
            // Clears connect-only first, so only an OPTION value containing MINIMAL can turn it
            // back on.
            checkBoxConnectOnly.Checked = false;

            // A null form keeps any parent that was stored earlier.
            if (parentForm != null)
            {
                m_oParentForm = parentForm; // save calling dialog object reference
            }

            // set list of instruments first
            m_allInstruments = allInstruments;

            // With a null list the method returns before the filters are applied, so the
            // checkboxes and the list stay as they were.
            if (allInstruments == null)
            {
                return;
            }

            // Takes a separate copy, so that replacing the known list later leaves the host's list
            // untouched.
            m_allKnownInstruments = new List<InstrumentOnPort>(m_allInstruments);

            m_oDictFilters = InstrumentServer.ParseConnectionFilterString(sFilter);

            string sValue;
            // A missing SHOWRECONNECT key leaves the checkbox visibility as the designer set it.
            // Any value other than "true" in any letter case hides it.
            if (m_oDictFilters.TryGetValue(FILTER_SHOWRECONNECT, out sValue))
            {
                checkBoxReconnect.Visible = sValue.ToUpper() == "TRUE";
            }

            // The server hands in the user's last choice of both views.
            if (m_oDictFilters.TryGetValue(FILTER_SHOWSIMULATOR, out sValue))
            {
                // Assigning Checked raises CheckedChanged only when the value actually changes.
                // The handler then updates the flag and refills the list, which works because
                // m_allInstruments is already set.
                checkBoxShowSimulatedInstruments.Checked = sValue.ToUpper() == "TRUE";
            }
            if (m_oDictFilters.TryGetValue(FILTER_SHOWTECANINSTRUMENTS, out sValue))
            {
                // When this turns the box on, its handler queries the server synchronously before
                // refilling the list.
                checkBoxShowAllGarlarioInstruments.Checked = sValue.ToUpper() == "TRUE";
            }

            // The OPTION value is matched by substring, so a value containing both MINIMAL and
            // SHOWCONNECTONLY applies both branches.
            if (m_oDictFilters.TryGetValue(FILTER_OPTION, out sValue))
            {
                if (sValue.Contains("MINIMAL"))
                {
                    checkBoxConnectOnly.Checked = true;
                    // Sets the all-instruments mode directly, without checking the box or querying
                    // the server. The final fill below therefore already uses the all-instruments
                    // view.
                    m_bShowAllGarlarioInstruments = true;
                }
                if (sValue.Contains("SHOWCONNECTONLY"))
                {
                    checkBoxConnectOnly.Visible = true;
                }
            }

            // Fixed widths by column index: 0 name, 1 type, 2 alias, 3 port.
            listViewInstruments.Columns[0].Width = 185;
            listViewInstruments.Columns[1].Width = 80;
            listViewInstruments.Columns[2].Width = 80;
            listViewInstruments.Columns[3].Width = 70;

            // Runs in every case, even when a checkbox handler has already filled the list, so the
            // final state reflects every filter.
            fillInstrumentList();
        }

        /// <summary>
        /// Maps a product or sub-model name to a display name. It must be set before
        /// initUserControlConnect for the first fill to use it.
        /// </summary>
        private Dictionary<string, string> m_oDictProductNameTranslation;
        public Dictionary<string, string> ProductNameTranslation
        {
            get { return m_oDictProductNameTranslation; }
            set { m_oDictProductNameTranslation = value; }
        }
        // property to get minimal connect mode
        public bool MinimalConnect
        {
            // When checked, the all-instruments view shows "Unknown" in the type column of every
            // row.
            get { return checkBoxConnectOnly.Checked; }
            set { checkBoxConnectOnly.Checked = value; }
        }

        // property to get simulator mode requested
        public bool ShowSimulators
        {
            get { return checkBoxShowSimulatedInstruments.Checked; }
        }

        // property to get garlario instruments, not only reader
        public bool ShowGarlarioInstruments
        {
            get { return checkBoxShowAllGarlarioInstruments.Checked; }
        }

        /// <summary>
        /// Returns a ProductNameTranslationClass when a sub-model is chosen, otherwise null. Its
        /// OriginalName holds the model name.
        /// </summary>
        public object SelectedSimulationModel
        {
            get { return garlarioComboBoxSimModel.SelectedItem; }
        }

        // property to get selected instrument
        public List<InstrumentOnPort> Instrument
        {
            // Null until a row has been selected at least once.
            get { return m_instrument; }
        }
      
        public bool Reconnect
        {
            get { return checkBoxReconnect.Checked; }
            set { checkBoxReconnect.Checked = value; }
        }
        
        public bool ReconnectVisible
        {
            get { return checkBoxReconnect.Visible; }
            set { checkBoxReconnect.Visible = value; }
        }

        /// <summary>
        /// Returns a one-element list with the first checked dependent instrument, or null when
        /// nothing is checked or the checked row has no match in m_allInstruments.
        /// </summary>
        public List<InstrumentOnPort> AdditionalInstrument
        {
            get
            {
                InstrumentOnPort oInstrument = new InstrumentOnPort();
                List<InstrumentOnPort> instrumentList = null;

                if (getDependendInstrument(ref oInstrument))
                {
                    instrumentList = new List<InstrumentOnPort>();
                    instrumentList.Add(oInstrument);
                }

                return instrumentList;
            }
        }

        /// <summary>
        /// Set all established simulation mode member variables and all related
        /// dialog elements in the state of forcing simulation mode only.
        /// </summary>
        private void setMembersAndDlgElementsForSimulationOnly()
        {
            // Simulation mode
            m_bShowSimulatedInstruments = true;
            // Clears the all-instruments flag without unchecking its box.
            m_bShowAllGarlarioInstruments = false;
            checkBoxShowSimulatedInstruments.Enabled = false;
            // Sets the flag first, so the CheckedChanged raised here refills the list in
            // simulation mode.
            checkBoxShowSimulatedInstruments.Checked = true;
            checkBoxShowAllGarlarioInstruments.Enabled = false;
       }

        /// <summary>
        /// Throws if the entry has no instrument object, because IsSimulated is called on it
        /// directly.
        /// </summary>
        public bool isSimulatedDevices(InstrumentOnPort oInstrument)
        {
            bool bSimulated= oInstrument.Instrument.IsSimulated ();

            return bSimulated;
        }

        /// <summary>
        /// The dependent list is cleared only when disabling. Enabling keeps whatever
        /// updateAvailableAdditionalDevices has just put in it.
        /// </summary>
        private void handleDependenceInstrumentsDialogElements(bool bEnable)
        {
            // reset 'dependence instrument'-dialog elements
            if (!bEnable)
            {
                listviewDependenceInstruments.Items.Clear();
            }

            labelDependenceInstruments.Enabled = bEnable;
            listviewDependenceInstruments.Enabled = bEnable;
       }

        /// <summary>
        /// Rebuild list of found Device instruments with new filter criteria
        /// </summary>
        private void fillInstrumentList()
        {
            // Nothing to show before the host has supplied a list.
            if (this.m_allInstruments == null)
            {
                return;
            }

            // Clearing the rows also drops the selection, which is why the dependent controls are
            // reset at the end.
            this.listViewInstruments.Items.Clear();

            foreach (InstrumentOnPort oInstrument in this.m_allInstruments)
            {
                // All-instruments view: a row is added only when the instrument's simulated state
                // matches the simulation checkbox. Simulated devices appear only with the box
                // checked, and real devices only with it unchecked.
                if (m_bShowAllGarlarioInstruments)
                {
                    if ((isSimulatedDevices(oInstrument) && m_bShowSimulatedInstruments) 
                        || (!isSimulatedDevices(oInstrument) && !m_bShowSimulatedInstruments) )
                    {
                        // Instruments that do not implement IInformation get no row in this view.
                        IInformation oInfo = oInstrument.Instrument as IInformation;
                        if (oInfo != null)
                        {
                            string sProductName = oInfo.GetProductName();
                            // Applies a display name when the product name is a key in the
                            // translation dictionary.
                            if (m_oDictProductNameTranslation!=null)
                            {
                                string newName;
                                if (m_oDictProductNameTranslation.TryGetValue(sProductName, out newName))
                                {
                                     sProductName = newName;
                                }
                            }
                            ListViewItem nli = new ListViewItem(sProductName);

                            nli.Name = "DeviceName"; // instrument Name
                            // The type column is found by matching serial numbers in
                            // m_allKnownInstruments. The loop visits every known instrument, so
                            // the last matching entry decides the result, and connect-only mode or
                            // a null serial number yields "Unknown".
                            string sTypeString = "Unknown";
                            string sInstSN = oInstrument.Instrument.InstrumentSerialNumber;
                            foreach (InstrumentOnPort oKnownInstrument in m_allKnownInstruments)
                            {
                                if (!MinimalConnect)
                                {
                                    if (sInstSN != null)
                                    {
                                        string sValue = oKnownInstrument.Instrument.InstrumentSerialNumber;
                                        if (sValue != null && sValue.Equals(sInstSN))
                                        {
                                            if (oKnownInstrument.Instrument.InstrumentTypes != null &&
                                                oKnownInstrument.Instrument.InstrumentTypes.Length > 0)
                                            {
                                                // Joins all types of the matching known instrument,
                                                // for example ["Reader", "Washer"] becomes "Reader |
                                                // Washer".
                                                sTypeString = "";
                                                foreach (string sType in oKnownInstrument.Instrument.InstrumentTypes)
                                                {
                                                    if (sTypeString.Length > 0)
                                                    {
                                                        sTypeString += SDELIMINATOR;
                                                    }
                                                    sTypeString += sType;
                                                }
                                            }
                                            else
                                            {
                                                // A match that has no types leaves the column as
                                                // "Unknown".
                                                if (sTypeString.Length > 0)
                                                {
                                                    sTypeString += SDELIMINATOR;
                                                }
                                                sTypeString = "Unknown";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sTypeString = "Unknown";
                                    }

                                }
                                else
                                {
                                    sTypeString = "Unknown";
                                }

                            }
                            // Sub-items are added in column order (type, alias, port) after the
                            // name in the item text.
                            ListViewItem.ListViewSubItem lsi2 = new ListViewItem.ListViewSubItem(nli, sTypeString);
                            lsi2.Name = "DeviceType";
                            nli.SubItems.Add(lsi2);
                            ListViewItem.ListViewSubItem lsi3 = new ListViewItem.ListViewSubItem(nli, oInstrument.Device.m_sInstrumentAlias);
                            lsi3.Name = "Alias";
                            nli.SubItems.Add(lsi3);
                            // other values, port
                            ListViewItem.ListViewSubItem lsi4 = new ListViewItem.ListViewSubItem(nli, oInstrument.Device.m_sPort);
                            lsi4.Name = "DevicePort";
                            nli.SubItems.Add(lsi4);
                            // The Tag lets selection find this instrument again by Equals.
                            nli.Tag = oInstrument.Instrument;

                            this.listViewInstruments.Items.Add(nli);
                        }
                    }
                }
                else
                {
                    // Filtered view: only instruments that have types can get a row.
                    if (oInstrument.Instrument.InstrumentTypes != null)
                    {
                        foreach (string instrumentType in oInstrument.Instrument.InstrumentTypes)
                        {
                            // Types are upper-cased before comparing, so "Reader" and "READER"
                            // both qualify.
                            if (instrumentType.ToUpper().CompareTo("READER") == 0 || instrumentType.ToUpper().CompareTo("WASHER") == 0 || instrumentType.ToUpper().CompareTo("SCANNER") == 0 || instrumentType.ToUpper().CompareTo("CHECKTOOL") == 0)
                            {
                                // Because the all-instruments flag is false here, this reduces to
                                // skipping instruments whose simulated state does not match the
                                // simulation checkbox. The break leaves the type loop without
                                // adding a row.
                                if ((!(isSimulatedDevices(oInstrument) && m_bShowSimulatedInstruments)) && (!(!isSimulatedDevices(oInstrument) && !m_bShowSimulatedInstruments)) && !m_bShowAllGarlarioInstruments)
                                {
                                    break;
                                }

                                // Uses the product name when available, otherwise the instrument's
                                // own name.
                                IInformation oInfo = oInstrument.Instrument as IInformation;
                                ListViewItem nli = null;
                                string sProductName=null;
                                if (oInfo != null)
                                {
                                    sProductName = oInfo.GetProductName();
                                }
                                else
                                {
                                    sProductName = oInstrument.Instrument.InstrumentName;
                                }
                                if (m_oDictProductNameTranslation != null)
                                {
                                    string newName;
                                    if (m_oDictProductNameTranslation.TryGetValue(sProductName, out newName))
                                    {
                                        sProductName = newName;
                                    }
                                }

                                string itemText = sProductName;

                                nli = new ListViewItem(itemText);
                                nli.Name = "DeviceName"; // instrument Name
                                // Lists all of the instrument's types, not only the one that
                                // qualified it.
                                string typestring = "";
                                if (oInstrument.Instrument.InstrumentTypes != null)
                                {
                                    foreach (string type in oInstrument.Instrument.InstrumentTypes)
                                    {
                                        if (typestring.Length > 0)
                                        {
                                            typestring += SDELIMINATOR;
                                        }
                                        typestring += type;
                                    }
                                }
                                else
                                {
                                    typestring = "Unknown";
                                }
                                ListViewItem.ListViewSubItem lsi2 = new ListViewItem.ListViewSubItem(nli, typestring);
                                lsi2.Name = "DeviceType";
                                nli.SubItems.Add(lsi2);
                                 ListViewItem.ListViewSubItem lsi3 = new ListViewItem.ListViewSubItem(nli, oInstrument.Device.m_sInstrumentAlias);
                                lsi3.Name = "Alias";
                                nli.SubItems.Add(lsi3);
                                // other values, port
                                ListViewItem.ListViewSubItem lsi4 = new ListViewItem.ListViewSubItem(nli, oInstrument.Device.m_sPort);
                                lsi4.Name = "DevicePort";
                                nli.SubItems.Add(lsi4);

                                nli.Tag = oInstrument.Instrument;

                                this.listViewInstruments.Items.Add(nli);
                                // Ends the type loop so an instrument with several qualifying
                                // types, such as Reader and Washer, gets exactly one row.
                                break;
                            }
                        }
                    }
                }
            }
            // The rebuilt list has no selection, so the dependent list is emptied and disabled.
            handleDependenceInstrumentsDialogElements(false);
        }

        /// <summary>
        /// Event handler for changes of selections on the list of found device instruments
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewInstruments_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Placeholder that getSelectedInstrument overwrites when it finds a match.
            InstrumentOnPort oInstrument = new InstrumentOnPort();
            // The lookup uses the focused row, resolved back to its entry in m_allInstruments.
            bool bInstSelected = getSelectedInstrument(ref oInstrument);
            if (bInstSelected)
            {
                m_instrument = new List<InstrumentOnPort>();
                m_instrument.Add(oInstrument);
                // Must run before updateSimulatorModelList. Filling the combo raises its
                // SelectedIndexChanged, whose handler reads the stacker dictionary that this call
                // fills.
                updateAvailableAdditionalDevices(oInstrument);
                updateSimulatorModelList(oInstrument);
            }
            else
            {
                // With no instrument selected the sub-model combo is hidden, but its items stay.
                garlarioComboBoxSimModel.Visible = false;
            }

            bool bEnableShowingDependences = false;
            // Dependent instruments can be chosen only in the filtered view, and only with a row
            // selected.
            bEnableShowingDependences = bInstSelected && !m_bShowAllGarlarioInstruments;
            handleDependenceInstrumentsDialogElements(bEnableShowingDependences);

            if (m_oParentForm != null)
            {
                FrmConnect oCallingDlg = m_oParentForm as FrmConnect;
                if (oCallingDlg != null)
                {
                    // Enables or disables the parent's OK button to match the selection.
                    oCallingDlg.handleOKButton(bInstSelected);
                }
            }
        }

        /// <summary>
        /// Event handler for all Instrument control checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxShowAllGarlarioInstruments_CheckedChanged(object sender, EventArgs e)
        {
            // get and remember current checkbox status
            m_bShowAllGarlarioInstruments = this.checkBoxShowAllGarlarioInstruments.Checked;

            // Holds the cursor that is restored after the refill.
            Cursor oCurr = Cursor.Current;
            // getGarlarioInstruments queries the server synchronously, hence the wait cursor. It
            // must run before fillInstrumentList, which reads m_allKnownInstruments.
            Cursor = Cursors.WaitCursor;
            // Must finish before fillInstrumentList, because it can replace the known-instrument
            // list used for the type column.
            getGarlarioInstruments();
            // update available instruments (filtered) list
            fillInstrumentList();

            // Puts the earlier cursor back.
            Cursor = oCurr;
        }

        /// <summary>
        /// Event handler for simulation checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxShowSimulatedInstruments_CheckedChanged(object sender, EventArgs e)
        {
            // get and remember current checkbox status
            m_bShowSimulatedInstruments = this.checkBoxShowSimulatedInstruments.Checked;

            // update available instruments (filtered) list
            fillInstrumentList();
        }

        /// <summary>
        /// Handle double click event on the instruments list elements
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewInstruments_DoubleClick(object sender, EventArgs e)
        {
            // Resolved only to check that a row maps to an instrument; the parent reads the
            // selection itself.
            InstrumentOnPort oInstrument = new InstrumentOnPort();
            bool bSuccess = getSelectedInstrument(ref oInstrument);

            if (bSuccess && m_oParentForm != null)
            {
                FrmConnect oCallingDlg = m_oParentForm as FrmConnect;
                if (oCallingDlg != null)
                {
                    // Asks the parent dialog to connect. Nothing happens when the parent is not a
                    // FrmConnect.
                    oCallingDlg.connectToSelectedInstrument();
                }
            }
        }

        /// <summary>
        /// Update selectable additional device instruments list
        /// </summary>
        private void updateAvailableAdditionalDevices(InstrumentOnPort oInstrument)
        {
            // Becomes true when a built-in stacker or a stacker device is added; decides whether
            // the general stacker scan runs.
            bool bAdditionalItemFound = false;
            // Default label text, replaced only when a built-in stacker is linked.
            string sLabelText = ResourceInstrumentServer.StringLabelAdditionalDevice;

            // Clears the list first, so the early return below leaves it empty.
            listviewDependenceInstruments.Items.Clear();

            // In the all-instruments view this returns before the label is set, so the label keeps
            // its previous text.
            if (m_bShowAllGarlarioInstruments)
            {
                return;
            }

            // filter simulator behavior to enhance as more devices are implemented in simulation mode
            if (m_bShowSimulatedInstruments || isSimulatedDevices(oInstrument) == false)
            {
                // updates for description or license plate detection only
                if (oInstrument.Instrument is IInstrumentWithBuiltInStacker)
                {
                    // Each configuration entry has the form "NAME=VALUE|NAME2=VALUE2". The first
                    // pair sets the flag when it reads STACKER=YES in any letter case, and the
                    // second value becomes the key in m_oDictSimulatedBuiltInStackers. For
                    // example, "stacker=yes|x=ModelA" stores ModelA as true. The entry processed
                    // last decides hasStacker.
                    bool hasStacker = false;
                    foreach (string sBuiltInStacker in oInstrument.Device.m_sBuiltInStacker)
                    {
                        string[] sStackerConf = sBuiltInStacker.Split('|');
                        if (sStackerConf.Length > 0)
                        {
                            string[] sNameValue = sStackerConf[0].Split('=');
                            if (sNameValue.Length > 1)
                            {
                                hasStacker = (sNameValue[0].Equals("STACKER", StringComparison.OrdinalIgnoreCase) && sNameValue[1].Equals("YES", StringComparison.OrdinalIgnoreCase));
                                if (sStackerConf.Length > 1)
                                {
                                    string[] sNameValue2 = sStackerConf[1].Split('=');
                                    if (sNameValue2.Length > 1)
                                    {
                                        if (m_oDictSimulatedBuiltInStackers.ContainsKey(sNameValue2[1]))
                                        {
                                            // Overwrites an existing key, so repeated selections
                                            // keep one entry per sub-model.
                                            m_oDictSimulatedBuiltInStackers[sNameValue2[1]] = hasStacker;
                                        }
                                        else
                                        {
                                            m_oDictSimulatedBuiltInStackers.Add(sNameValue2[1], hasStacker);
                                        }
                                    }
                                }

                            }
                        }
                    }

                    // just register / connect when the switch for the builtin stacker is set
                    if (hasStacker)
                    {
                        // add builtin stacker for selected instrument
                        foreach (InstrumentOnPort oStackerSelectionInstrument in m_allInstruments)
                        {
                            // Links a built-in stacker whose corresponding serial number equals
                            // the selected instrument's serial number. Only the first match is
                            // added.
                            if (oStackerSelectionInstrument.Instrument is IBuiltInStacker
                                && oInstrument.Instrument.InstrumentSerialNumber == ((IBuiltInStacker)oStackerSelectionInstrument.Instrument).GetCorrespondingInstrumentSerialNumber())
                            {
                                bAdditionalItemFound = true;
                                AddBuiltInStackerToDependentInstruments(oStackerSelectionInstrument);
                                sLabelText = ResourceInstrumentServer.StingLabelAdditionalBuiltInDevice;
                                break;
                            }
                        }
                    }
                }

                // if no builtin stacker is available as linked device, add other instruments
                if (!bAdditionalItemFound)
                {
                    // Runs when no built-in stacker was linked. It offers standalone stacker
                    // devices, skipping built-in stackers, instruments with a built-in stacker,
                    // and instruments without types.
                    foreach (InstrumentOnPort oAdditionalInstrumentDevice in m_allInstruments)
                    {
                        // skip builtin stackers, do only NOT show as available additional device.
                        if (oAdditionalInstrumentDevice.Instrument is IBuiltInStacker ||
                            oAdditionalInstrumentDevice.Instrument is IInstrumentWithBuiltInStacker ||
                            oAdditionalInstrumentDevice.Instrument.InstrumentTypes == null)
                        {
                            continue;
                        }

                        // build item description
                        string itemText = oAdditionalInstrumentDevice.Device.m_sInstrumentName;
                        if (oAdditionalInstrumentDevice.Device.m_sInstrumentAlias != "")
                            itemText += " (" + oAdditionalInstrumentDevice.Device.m_sInstrumentAlias + ")";

                        bool bFound = false;

                        // Types are scanned in order. Each leading entry exactly equal to
                        // "Stacker" (case-sensitive) adds a row, and the first other type ends the
                        // scan, so types ["Stacker", "Reader"] still add one row.
                        foreach (string instrumentType in oAdditionalInstrumentDevice.Instrument.InstrumentTypes)
                        {
                            if (instrumentType == "Stacker")
                            {
                                bAdditionalItemFound = true;
                                bFound = true;
                            }
                            else
                            {
                                bFound = false;
                                break;
                            }

                            if (bFound)
                            {
                                // Chooses devices by port type: SimulatorDevice ports only in
                                // simulation mode, all others only outside it. The check compares
                                // exact types, so a type derived from SimulatorDevice counts as a
                                // real device.
                                bool bDontShowInstrNotFound = !m_bShowSimulatedInstruments;
                                bool bShowThisInstrFound = m_bShowSimulatedInstruments;

                                // show only instr devices when dlg mode is not set to simulation
                                if (bDontShowInstrNotFound && oAdditionalInstrumentDevice.Port.GetType() != typeof(SimulatorDevice))
                                {
                                    AddItemToListviewDependenceInstruments(oAdditionalInstrumentDevice);
                                }

                                // show only sim devices when dlg mode is set to simulation
                                if (bShowThisInstrFound && oAdditionalInstrumentDevice.Port.GetType() == typeof(SimulatorDevice))
                                {
                                    AddItemToListviewDependenceInstruments(oAdditionalInstrumentDevice);
                                }
                            }
                        }
                    }
                }
            }

            // Also runs when the simulation filter above skipped the search, leaving the default
            // text.
            labelDependenceInstruments.Text = sLabelText;
        }

        /// <summary>
        /// Adds one dependent row for a built-in stacker, showing its display name and port. The
        /// Tag holds the instrument so getDependendInstrument and
        /// RemoveBuiltInStackerFromDependentInstruments can match it.
        /// </summary>
        private void AddBuiltInStackerToDependentInstruments(InstrumentOnPort instrument)
        {

            string itemText = instrument.Device.m_sInstrumentName;
            if (instrument.Device.m_sInstrumentAlias != "")
                itemText += " (" + instrument.Device.m_sInstrumentAlias + ")";

            // A device named "S3" is shown as "M1000", then the resource suffix for built-in
            // stackers is appended.
            string stackername = instrument.Device.m_sInstrumentName;
            if (stackername == "S3")
                stackername = "M1000";
            stackername += ResourceInstrumentServer.StringBuiltInStacker;
            ListViewItem nliBuiltInStacker = new ListViewItem( stackername);
            nliBuiltInStacker.Name = "DeviceName"; // instrument Name
            ListViewItem.ListViewSubItem lsi4BuiltInStacker = new ListViewItem.ListViewSubItem(nliBuiltInStacker, instrument.Device.m_sPort);
            lsi4BuiltInStacker.Name = "DevicePort";
            nliBuiltInStacker.SubItems.Add(lsi4BuiltInStacker);
            nliBuiltInStacker.Tag = instrument.Instrument;
            listviewDependenceInstruments.Items.Add(nliBuiltInStacker);

        }
        /// <summary>
        /// Removes the first dependent row whose built-in stacker belongs to the given instrument's
        /// serial number. It returns right after removing, so removal never shifts the indexes
        /// still to be visited.
        /// </summary>
        private void RemoveBuiltInStackerFromDependentInstruments(InstrumentOnPort instrument)
        {
            for (int i = 0; i < listviewDependenceInstruments.Items.Count; i++)
            {
                IInstrumentCom oInstrument = listviewDependenceInstruments.Items[i].Tag as IInstrumentCom;
                if (oInstrument != null
                    && oInstrument is IBuiltInStacker
                    && ((IBuiltInStacker)oInstrument).GetCorrespondingInstrumentSerialNumber() == instrument.Instrument.InstrumentSerialNumber)
                {
                    listviewDependenceInstruments.Items[i].Remove();
                    return;
                }
 
            }
        }

        /// <summary>
        /// Adds one dependent row with the device name and port. The Tag holds the instrument for
        /// getDependendInstrument.
        /// </summary>
        private void AddItemToListviewDependenceInstruments(InstrumentOnPort oInstrument)
        {
            string itemText = oInstrument.Device.m_sInstrumentName;

            ListViewItem nli = new ListViewItem(itemText);
            nli.Name = "DeviceName"; // instrument Name
            ListViewItem.ListViewSubItem lsi4 = new ListViewItem.ListViewSubItem(nli, oInstrument.Device.m_sPort);
            lsi4.Name = "DevicePort";
            nli.SubItems.Add(lsi4);
            nli.Tag = oInstrument.Instrument;

            listviewDependenceInstruments.Items.Add(nli);
        }

        /// <summary>
        /// Wraps each sub-type with its translation. For example, ["A", "B"] with dictionary {"A":
        /// "Alpha"} gives entries shown as "Alpha" and "B".
        /// </summary>
        private ProductNameTranslationClass[] GetProductNameTranslationString(string[] subTypes)
        {
            ProductNameTranslationClass[] ret= new ProductNameTranslationClass[subTypes.Length];
            string translatedName=null;
            int i=0;
            foreach (string item in subTypes)
            {
                if (m_oDictProductNameTranslation != null)
                {
                    // A failed lookup sets translatedName to null, so one item's translation
                    // cannot carry over to the next.
                    m_oDictProductNameTranslation.TryGetValue(item, out translatedName);
                }
                ret[i++] = new ProductNameTranslationClass(item, translatedName);
            }
            return ret;
        }

        private void updateSimulatorModelList(InstrumentOnPort oInstrument)
        {
              // Instruments without sub-types hide the combo, and the else branch clears it.
              if (oInstrument.Device.m_sSubTypes != null)
              {
                  garlarioComboBoxSimModel.Items.Clear();

                  garlarioComboBoxSimModel.Items.AddRange(GetProductNameTranslationString(oInstrument.Device.m_sSubTypes));

                  // An empty sub-type array leaves the combo empty with its visibility unchanged.
                  if (garlarioComboBoxSimModel.Items.Count > 0)
                  {
                      // Reads the sub-model already stored in the device's port parameters.
                      string simMode = InstrumentServer.GetSubmodel(oInstrument.Device.m_sPortParams);
                      if (simMode != null)
                      {
                          string translatedName=null;
                          if (m_oDictProductNameTranslation != null)
                          {
                              m_oDictProductNameTranslation.TryGetValue(simMode, out translatedName);
                          }
                          // Selects by Equals on the original name, so this new instance selects
                          // the matching entry already in the combo. That selection raises
                          // SelectedIndexChanged.
                          garlarioComboBoxSimModel.SelectedItem = new ProductNameTranslationClass(simMode, translatedName);

                      }
                      else
                      {
                          // With no stored sub-model, the first entry is chosen.
                          garlarioComboBoxSimModel.SelectedIndex = 0;
                      }
                      garlarioComboBoxSimModel.Visible = true;
                  }
              }
              else
              {
                  garlarioComboBoxSimModel.Items.Clear();
                  garlarioComboBoxSimModel.Visible = false;
              }
        }

        /// <summary>
        /// Return currently selected Servers's instrument
        /// </summary>
        /// <param name="oInstrument">The selected instrument</param>
        /// <returns>True in case an instrument is selected, False if no instrument is selected</returns>
        private bool getSelectedInstrument(ref InstrumentOnPort oInstrument)
        {
            // Needs a selected row, but identifies it through FocusedItem. Tag equality maps the
            // row back to its entry.
            if (this.listViewInstruments.SelectedItems.Count > 0)
            {
                foreach (InstrumentOnPort oAvailableInstrument in m_allInstruments)
                {
                    // In the filtered view, instruments without types are skipped because they
                    // never get a row.
                    if (m_bShowAllGarlarioInstruments || oAvailableInstrument.Instrument.InstrumentTypes != null)
                    {
                        if (this.listViewInstruments.FocusedItem != null)
                        {
                            if (this.listViewInstruments.FocusedItem.Tag.Equals(oAvailableInstrument.Instrument))
                            {
                                oInstrument = oAvailableInstrument;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Return currently selected Servers's additional instrument
        /// </summary>
        /// <param name="oInstrument">The selected instrument</param>
        /// <returns>True in case an instrument is selected, False if no instrument is selected</returns>
        private bool getDependendInstrument(ref InstrumentOnPort oInstrument)
        {
            // Only the first checked row is used, even when several rows are checked.
            if (this.listviewDependenceInstruments.CheckedItems.Count > 0)
            {
                foreach (InstrumentOnPort oAvailableInstrument in m_allInstruments)
                {
                    if (this.listviewDependenceInstruments.CheckedItems[0].Tag.Equals(oAvailableInstrument.Instrument))
                    {
                        oInstrument = oAvailableInstrument;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// get all instruments
        /// </summary>
        private void getGarlarioInstruments()
        {
            // Works on a copy, so the MINIMAL override below never changes m_oDictFilters.
            Dictionary<string, string> oDictFilters = new Dictionary<string, string>(this.m_oDictFilters);

            string sValue;
            // In the all-instruments view, an OPTION value without MINIMAL is replaced by exactly
            // "MINIMAL". When there is no OPTION key, none is added.
            if (m_bShowAllGarlarioInstruments && oDictFilters.TryGetValue(FILTER_OPTION, out sValue) && !sValue.Contains("MINIMAL"))
            {
                oDictFilters[FILTER_OPTION]="MINIMAL";
            }
            // Rebuilds a filter string such as "OPTION=MINIMAL, SHOWSIMULATOR=TRUE", with pairs in
            // dictionary enumeration order.
            string sFilter = "";
            foreach (KeyValuePair<string, string> kvp in oDictFilters)
            {
                if (sFilter != "")
                {
                    sFilter += ", ";
                }
                sFilter += (kvp.Key + "=" + kvp.Value);
            }
                
            InstrumentServer instrumentServer = new InstrumentServer();
            // Synchronous query through a new server instance each time.
            List<InstrumentOnPort> instrumentList = instrumentServer.GetInstruments(sFilter);
            // A null or empty answer keeps the previous known list.
            if (instrumentList != null && instrumentList.Count > 0)
            {
                m_allKnownInstruments = instrumentList;
            }
        }

        /// <summary>
        /// Also raised when updateSimulatorModelList selects an entry, not only by the user.
        /// </summary>
        private void garlarioComboBoxSimModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            InstrumentOnPort oInstrument = new InstrumentOnPort();
            bool bInstSelected = getSelectedInstrument(ref oInstrument);
            if (bInstSelected)
            {
                // Returns when there is no selection or the selected item is not a sub-model
                // entry.
                ProductNameTranslationClass m = garlarioComboBoxSimModel.SelectedItem as ProductNameTranslationClass;
                if (m == null)
                {
                    return;
                }

                Garlario.At.Communication.Port.DeviceOnPort device = oInstrument.Device;

                // Stores the chosen sub-model's original name, never its translation, in the port
                // parameters.
                device.m_sPortParams = InstrumentServer.SetSubmodel(device.m_sPortParams, m.OriginalName);

                // Writes the updated device into each matching entry of the host's list, so the
                // host sees the new sub-model.
                for (int i = 0; i < m_allInstruments.Count; i++)
                {
                    InstrumentOnPort allItem=m_allInstruments[i];
                    if (allItem.Equals(oInstrument))
                    {
                         InstrumentOnPort temp=oInstrument;
                         temp.Device = device;
                         m_allInstruments[i] = temp;
                    }
                }

                // Does the same for the stored selection, so the Instrument property returns the
                // updated device.
                if (m_instrument != null)
                {
                    for (int i = 0; i < m_instrument.Count; i++)
                    {
                        if (m_instrument[i].Equals(oInstrument))
                        {
                            InstrumentOnPort temp = oInstrument;
                            temp.Device = device;
                            m_instrument[i] = temp;
                        }
                    }
                }
                // internal switch for builtin stacker usage depends on sub mode
                bool hasStacker = false;
                // A sub-model missing from the dictionary leaves hasStacker false, so its built-in
                // stacker row is removed.
                m_oDictSimulatedBuiltInStackers.TryGetValue(m.OriginalName, out hasStacker);
                if (hasStacker == false)
                {
                    RemoveBuiltInStackerFromDependentInstruments(oInstrument);
                }
                else
                {
                    // check if stacker is already required
                    bool bStackerAlreadyKnown = false;
                    // Checks the dependent list for a built-in stacker already linked to this
                    // instrument, so it is not added twice.
                    foreach (ListViewItem lvSub in listviewDependenceInstruments.Items)
                    {
                        IInstrumentCom oInstrumentDependence = lvSub.Tag as IInstrumentCom;
                        if (oInstrumentDependence != null
                            && oInstrumentDependence is IBuiltInStacker
                            && ((IBuiltInStacker)oInstrumentDependence).GetCorrespondingInstrumentSerialNumber() == oInstrument.Instrument.InstrumentSerialNumber)
                        {
                            bStackerAlreadyKnown = true;
                        }
                    }

                    // when not already known, add the stacker
                    if (bStackerAlreadyKnown == false)
                    {
                        // add builtin stacker for selected instrument
                        foreach (InstrumentOnPort oStackerSelectionInstrument in m_allInstruments)
                        {
                            // Adds every matching built-in stacker, unlike
                            // updateAvailableAdditionalDevices, which stops at the first.
                            if (oStackerSelectionInstrument.Instrument is Garlario.At.Instrument.Common.IBuiltInStacker
                                && oInstrument.Instrument.InstrumentSerialNumber == ((IBuiltInStacker)oStackerSelectionInstrument.Instrument).GetCorrespondingInstrumentSerialNumber())
                            {
                                AddBuiltInStackerToDependentInstruments(oStackerSelectionInstrument);
                            }
                        }
                    }
                }

            }

        }

    }
}
