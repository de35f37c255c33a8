/*
 * A Windows Forms dialog that shows NQ configurations in an Infragistics grid and lets the user
 * edit, add and delete them. Each sequence entry has a two-part string spec, one part for
 * wavelength and one for extinction. An empty part hides the value, a part starting with '=' fixes
 * the value and filters the configs, and any other part becomes a grid column, optionally tied to
 * a drop-down list named between '|' delimiters. constructTable builds the columns and
 * m_oTypeList, InitializeValueLists loads the drop-down contents, and fillTable loads the matching
 * configs. Table events check each edit, and a shared name list keeps names unique. OK rebuilds
 * configs from the rows, updates the passed-in list and raises OnConcentrationParameterEditOk with
 * the new or changed configs.
 */
#region Using directives
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.XFluor.Core;
using System.Globalization;
#endregion

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// This form lets you define NQ configurations
  /// </summary>
  public class NqConcentrationParamEdit : Form
  {
    #region Fields

    /// <summary>
    /// The caller's list, changed in place by OK: new configs are appended, matching configs are
    /// updated, and configs whose rows were deleted are removed.
    /// </summary>
    private List<NqConfig> m_oConfigList;
    /// <summary>
    /// Parallel to the rows of m_oConfig, so sequence index i pairs with m_oConfig[i, 0] and
    /// m_oConfig[i, 1].
    /// </summary>
    private NqValue[] m_eSequence;
    private NqConfigType m_eType;
    /// <summary>
    /// Wavelength from the ReferenceBlank '=' spec; stays 0 when the sequence has no
    /// ReferenceBlank. It decides which hidden or deleted configs belong to this view.
    /// </summary>
    private int m_iRefWavelength;
    /// <summary>
    /// Column 0 holds the wavelength spec and column 1 the extinction spec of each sequence entry:
    /// empty means not shown, '=' plus a number means fixed, and anything else is a column header
    /// with an optional '|list|' prefix.
    /// </summary>
    private string[,] m_oConfig;

    #region DataTable Members

    private DataTable m_oTable = null;
    private ConcentrationParamEditOk m_dEditOk;

    /// <summary>
    /// The kind of each grid column; it selects which check ValidateDataRowCell applies.
    /// </summary>
    private enum ColType : int { wav, abs, name };

    #endregion

    #region Strings

    private readonly string colName = Properties.Resources.NqConfEditName;
    /// <summary>
    /// Names claimed by rows, added by the name check whenever it tests uniqueness, and cleared
    /// before each full table check so it can be rebuilt.
    /// </summary>
    private List<string> m_sRowNames = new List<string>();
    /// <summary>
    /// Names of the configs fillTable put into the grid, compared after deletions to find rows that
    /// are gone.
    /// </summary>
    private List<string> m_sFirstRowNames = new List<string>();
    /// <summary>
    /// Loaded names that no remaining row carries after a deletion; OK removes the matching configs
    /// from m_oConfigList.
    /// </summary>
    private List<string> m_sBadRowNames = new List<string>();
    /// <summary>
    /// Configs filtered out by fillTable that share the reference wavelength; their names stay
    /// reserved, so new rows cannot reuse them.
    /// </summary>
    private List<string> m_sInvisibleNames = new List<string>();

    #endregion
    /// <summary>
    /// The type of each grid column, indexed by column ordinal; its Count is the number of columns.
    /// </summary>
    private List<ColType> m_oTypeList = new List<ColType>();
    private bool m_bInitiating;
    /// <summary>
    /// Maps a grid column ordinal to the name of its drop-down list, which is also an
    /// XFluorSettings property name.
    /// </summary>
    private Dictionary<int, string> m_oDropDownLists = new Dictionary<int, string>();
    private Dictionary<string, string[]> m_oDropDownContents = new Dictionary<string, string[]>();
    /// <summary>
    /// When true, the name check skips the uniqueness test, because the column-change handler has
    /// already registered that name.
    /// </summary>
    private bool m_bValidatingRow = false;
    private bool m_bValidatingTable = false;
    private System.ComponentModel.IContainer components;
    private UltraGrid ultraGridComcParams;
    private Button buttonOk;
    private Button buttonCancel;

    #endregion

    #region Constructor
    public NqConcentrationParamEdit(List<NqConfig> theList,
          NqValue[] mySequence, string[,] myConfig)
    {
      InitializeComponent();
      // Each sequence entry needs exactly one wavelength spec and one extinction spec, because
      // fillTable and buttonOk_Click pair them by index.
      if (myConfig.GetLength(0) != mySequence.Length || myConfig.GetLength(1) != 2)
      {
        //constructor was passed invalid arguments
        throw new ApplicationException("Dimension-mismatch of configuration");
      }
      m_oConfigList = theList;
      m_oConfig = myConfig;
      m_eSequence = mySequence;
      // If the sequence contains Intensity, every config built on OK is an intensity config;
      // otherwise each one is a concentration config.
      if (Array.IndexOf(mySequence, NqValue.Intensity)
            != -1)
      {
        m_eType = NqConfigType.FluorescenceIntensity;
      }
      else
      {
        m_eType = NqConfigType.FluorescenceConcentration;
      }
      m_oTable = new DataTable("ConcParams");
      m_oTable.BeginLoadData();

      // While this flag is set, IsRowValid leaves m_bValidatingRow false, so any validation during
      // loading still registers names in m_sRowNames.
      m_bInitiating = true;
      constructTable();

      // This must follow constructTable, which fills m_oDropDownLists, and precede SetDataBinding,
      // so the grid layout handler can find the value lists by name.
      InitializeValueLists();

      m_oTable.ColumnChanging +=
                  new DataColumnChangeEventHandler(table_ColumnChanging);
      m_oTable.RowChanged +=
            new DataRowChangeEventHandler(table_RowChanging);
      fillTable();
      m_bInitiating = false;

      m_oTable.EndLoadData();
      ultraGridComcParams.SetDataBinding(m_oTable, "");
      // For example, a name column plus three value columns gives a width of 480.
      Width = m_oTypeList.Count * 120;
    }
    #endregion

    #region member functions

    #region public

    public event ConcentrationParamEditOk
      OnConcentrationParameterEditOk
    {
      add { this.m_dEditOk += value; }
      remove { this.m_dEditOk -= value; }
    }


    #endregion

    #region private

    /// <summary>
    /// Adds one row per config in m_oConfigList whose values match every fixed '=' spec, writing
    /// only the shown values in column order. Each config it skips but that shares the reference
    /// wavelength is recorded in m_sInvisibleNames.
    /// </summary>
    private void fillTable()
    {
        int iRefPosition = Array.IndexOf(this.m_eSequence,
                                         NqValue.ReferenceBlank);

        if (iRefPosition != -1)
        {
            string s = this.m_oConfig[iRefPosition, 0];
            // The ReferenceBlank wavelength spec is read as a constant: the text after '=' is
            // parsed as an integer.
            this.m_iRefWavelength = int.Parse(s.Substring("=".Length));
        }

        foreach (NqConfig config in this.m_oConfigList)
        {
            int colCounter = 0;
            Object[] oTableRow = new Object[m_oTypeList.Count];

            //the name
            oTableRow[colCounter++] = config.Name;

            for (int i = 0; i < this.m_eSequence.Length; i++)
            {
                string s = this.m_oConfig[i, 0];
                // A fixed wavelength works as a filter; a config with a different value gets a
                // null row, which is skipped.
                if (s.StartsWith("="))
                {
                    if (int.Parse(s.Substring("=".Length)) !=
                        config[this.m_eSequence[i]].Wavelength)
                    {
                        oTableRow = null;
                        break;
                    }
                }
                else
                {
                    if (s != string.Empty)
                    {
                        NqExtinctionCoefficient value =
                          config[this.m_eSequence[i]];

                        // Stored wavelengths are ten times the shown value: 4850 is shown as
                        // "485", and buttonOk_Click multiplies by 10 again.
                        float f = value.Wavelength / 10f;
                        oTableRow[colCounter++] =
                              f.ToString("F0", NumberFormatInfo.CurrentInfo);
                    }
                }
                s = this.m_oConfig[i, 1];
                if (s.StartsWith("="))
                {
                    // The fixed extinction is compared with exact float equality.
                    if (float.Parse(s.Substring("=".Length)) !=
                        config[this.m_eSequence[i]].Absorbtion)
                    {
                        oTableRow = null;
                        break;
                    }
                }
                else
                {
                    if (s != string.Empty)
                    {
                        oTableRow[colCounter++] =
                              config[this.m_eSequence[i]].Absorbtion.ToString(NumberFormatInfo.CurrentInfo);
                    }
                }
            }
            if (oTableRow != null)
            {
                m_oTable.Rows.Add(oTableRow);
                m_sFirstRowNames.Add(config.Name);
            }
            else
            {
                // Filtered configs with the same reference wavelength keep their names reserved,
                // so a new row cannot take one of them.
                NqExtinctionCoefficient value2 = config[NqValue.ReferenceBlank];
                if (value2.Wavelength == m_iRefWavelength)
                {
                    m_sInvisibleNames.Add(config.Name);
                }
            }
        }

    }


    /// <summary>
    /// adds all the neccessary columns to the grid-table
    /// </summary>
    private void constructTable()
    {
      // Column 0 is always the name column. m_oTypeList grows in step with the table's columns, so
      // a list index equals a column ordinal.
      m_oTable.Columns.Add(colName, typeof(string));
      m_oTypeList.Add(ColType.name);
      for (int i = 0; i < m_oConfig.GetLength(0); i++)
      {
        string wave = m_oConfig[i, 0];
        string abs = m_oConfig[i, 1];
        // For each entry the wavelength column comes before the extinction column; fillTable and
        // buttonOk_Click walk the columns in this same order.
        if (wave != "" && !wave.StartsWith("="))
        {
          //its not an empty col definition nor a constant
          m_oTable.Columns.Add(extractDropList(wave));
          m_oTypeList.Add(ColType.wav);
        }
        if (abs != "" && !abs.StartsWith("="))
        {
          //its not an empty col definition nor a constant
          m_oTable.Columns.Add(extractDropList(abs));
          m_oTypeList.Add(ColType.abs);
        }
      }
    }

    /// <summary>
    /// gets contents for valuelists from XFluorSettings
    /// </summary>
    private void InitializeValueLists()
    {
      Type pSource = typeof(XFluorSettings);
      foreach (String sName in m_oDropDownLists.Values)
      {
        // The Type object is passed as the target, which reflection ignores only for a static
        // property; the value is cast to a string array.
        PropertyInfo pPropertyInfo = pSource.GetProperty(sName);
        m_oDropDownContents.Add(sName, (String[])pPropertyInfo.GetValue(pSource, null));
      }
      ValueListsCollection list = ultraGridComcParams.DisplayLayout.ValueLists;
      foreach (String name in m_oDropDownContents.Keys)
      {
        // One grid value list is created per list name, and ultraGridComcParams_InitializeLayout
        // later looks it up by that name.
        ValueList cVList = list.Add(name);
        foreach (String value in m_oDropDownContents[name])
        {
          cVList.ValueListItems.Add(value);
        }
      }
    }

    /// <summary>
    /// checks if a col contains a dropdown spec
    /// </summary>
    private string extractDropList(string col)
    {
      if (col.StartsWith("|"))
      {
        //its a spec - extract it
        //has start and end-delimiter - its always closed inside head
        int iEnd = col.LastIndexOf('|');
        // The key is m_oTypeList.Count, which equals the ordinal of the column about to be added,
        // because the caller adds its type after this call. For example, "|Waves|Ex" registers the
        // list "Waves" and returns the header "Ex".
        m_oDropDownLists.Add(m_oTypeList.Count, col.Substring(1, iEnd - 1));
        col = col.Substring(iEnd + 1);
      }
      return col;
    }

    #endregion

    #endregion

    #region Event handling

    private void table_RowChanging(object sender, DataRowChangeEventArgs e)
    {
      // The result is ignored; the call only sets the row's column errors and the OK button state.
      IsRowValid(e.Row);
    }

    #region Validation

    /// <summary>
    ///  checks if given row is valid in its whole
    /// </summary>
    private bool IsRowValid(DataRow row)
    {
      bool validRow = true;
      // Set only for single-row checks after user edits, so name uniqueness is not tested again
      // for a name that is already registered.
      if (!m_bValidatingTable && !m_bInitiating)
        m_bValidatingRow = true;
      for(int i=0; i<m_oTypeList.Count; i++)
            {
                // &= does not short-circuit, so every cell is checked and gets its error text even
                // after one has failed.
                validRow &= ValidateDataRowCell(row, row.Table.Columns[i],
                                                row[i]);
            }
            m_bValidatingRow = false;
      return validRow;
    }

    /// <summary>
    /// checks if given table is valid in its whole
    /// </summary>
    private bool IsTableValid()
    {
      bool validTable = true;
      // While set, IsRowValid keeps the uniqueness test on, so each row's name is added to
      // m_sRowNames or flagged as a duplicate.
      m_bValidatingTable = true;
      foreach (DataRow scanRow in m_oTable.Rows)
      {
        validTable &= IsRowValid(scanRow);
      }
      m_bValidatingTable = false;
      return validTable;
    }

    #endregion

    private void table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
    {
      // The check only sets the error text on the column; it does not cancel the change.
      ValidateDataRowCell(e.Row, e.Column, e.ProposedValue);
      // On a rename, validation has already added the proposed name, so the old one is released.
      // For example, renaming "A" to "B" leaves "B" in m_sRowNames and removes "A".
      if (e.Column.ColumnName == this.colName
          && e.Row[this.colName] != DBNull.Value && e.ProposedValue != DBNull.Value
          &&
          this.m_sRowNames.Contains((string)(e.Row[this.colName])) &&
          this.m_sRowNames.Contains((string)(e.ProposedValue))
          )
      {
        this.m_sRowNames.Remove((string)(e.Row[this.colName]));
      }
    }

    #region Buttons

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      // Nothing is written to m_oConfigList and no event is raised.
      if (m_oTable != null) m_oTable.Clear();
      Close();
    }

    private void buttonOk_Click(object sender, EventArgs e)
    {
      List<NqConfig> addlist = new List<NqConfig>();
      // Cleared so that IsTableValid rebuilds the name list from the current rows and catches
      // duplicates.
      m_sRowNames.Clear();
      if (!IsTableValid())
      {
        return;
      }

      foreach (DataRow row in m_oTable.Rows)
      {
        string name = (string)row[colName];
        List<NqExtinctionCoefficient> extList =
                        new List<NqExtinctionCoefficient>();
        // j indexes the visible grid columns, starting at 1 to skip the name column.
        int j = 1;
        for (int i = 0; i < m_oConfig.GetLength(0); i++)
        {
          int wave = 0;
          // Defaults for a hidden value: wavelength 0 and extinction 1.
          float abs = 1f;
          string con_wave = m_oConfig[i, 0];
          string con_abs = m_oConfig[i, 1];
          if (con_wave.StartsWith("="))
          {
            // A fixed wavelength is taken as it stands, with no scaling.
            wave = int.Parse(con_wave.Substring("=".Length));
          }
          else if (con_wave != "")
          {
            int value = int.Parse(
                 row[j++].ToString(), NumberStyles.Integer,
                          CultureInfo.CurrentCulture.NumberFormat);
            // This reverses the division by 10 in fillTable: 485 in the grid becomes 4850.
            wave = value * 10;
          }

          if (con_abs.StartsWith("="))
          {
            abs = float.Parse(con_abs.Substring("=".Length));
          }
          else if (con_abs != "")
          {
            abs = float.Parse(
                 row[j++].ToString(), NumberStyles.Float,
                          CultureInfo.CurrentCulture.NumberFormat);
          }
          NqExtinctionCoefficient ext =
                             new NqExtinctionCoefficient(wave, abs);
          extList.Add(ext);
        }
        NqConfig value2 = new NqConfig(name, m_eType, extList.ToArray());
        // A config that the list already reports as contained is handled as an edit of an existing
        // config with the same name.
        if (!m_oConfigList.Contains(value2))
        {
          m_oConfigList.Add(value2);
          addlist.Add(value2);
        }
        else
        {
          //its an attempt to change the absorbtion at blank
          foreach (NqConfig check in m_oConfigList)
          {
            if (check.Name.Equals(name))
            {
              NqExtinctionCoefficient blank = check[NqValue.ReferenceBlank];
              int refWL = blank.Wavelength;
              // extList has one entry per sequence element in sequence order, so the index in
              // m_eSequence selects the matching coefficient.
              int extWL = extList[Array.IndexOf(
                this.m_eSequence, NqValue.ReferenceBlank)].Wavelength;
              // The existing config is updated only when its reference-blank wavelength equals the
              // one just built.
              if (refWL.Equals(extWL))
              {
                foreach (NqValue setting in check.Keys)
                {
                  NqExtinctionCoefficient old = check[setting];
                  int extindex = Array.IndexOf(this.m_eSequence, setting);
                  if (old.Absorbtion != extList[extindex].Absorbtion
                      || check[setting].Wavelength
                      != extList[extindex].Wavelength)
                  {
                    check[setting] = extList[extindex];
                    // Each changed config is reported once, however many of its values changed.
                    if (!addlist.Contains(check)) addlist.Add(check);
                  }
                }
              }
            }
          }
        }
      }
      //drop list entries are not longer necessary as they were directly
      //transported to config list - admittedly a bit ugly
      List<NqConfig> removelist = new List<NqConfig>();
      // Matches are collected first and removed afterwards, because m_oConfigList cannot be
      // changed while it is being enumerated.
      foreach (NqConfig value in m_oConfigList)
      {
        if (m_sBadRowNames.Contains(value.Name))
        {
          if (value[NqValue.ReferenceBlank].Wavelength.Equals
            (m_iRefWavelength))
            removelist.Add(value);
        }
      }
      foreach (NqConfig value in removelist)
      {
        m_oConfigList.Remove(value);
      }
      //pass data to catcher and close
      if (m_dEditOk != null) m_dEditOk(addlist.ToArray());

      Close();
    }

    #endregion

    #region Grid

    private void ultraGridSamples_AfterRowsDeleted(object sender,
                                                   EventArgs e)
    {
      // After rows are deleted, both name lists are rebuilt and the table is checked again.
      m_sRowNames.Clear();
      m_sBadRowNames.Clear();
      buttonOk.Enabled = IsTableValid();
      // Any loaded name that no remaining row carries is marked for removal on OK; a renamed
      // original row counts as gone too.
      foreach (string orgName in m_sFirstRowNames)
      {
            if (!m_sRowNames.Contains(orgName))
            {
                m_sBadRowNames.Add(orgName);
            }
      }
    }

    private bool ValidateDataRowCell(DataRow row, DataColumn column,
                                     object value)
    {

            // The column ordinal selects the type that constructTable recorded for that column.
            switch (m_oTypeList[column.Ordinal])
            {
                case ColType.wav:
                    // The error is cleared first, so the cell keeps only the result of this check.
                    row.SetColumnError(column, "");
                    int i;
                    if (value == DBNull.Value)
                    {
                        row.SetColumnError(
                          column, "Wavelength cannot be empty");
                    }
                    else if (!int.TryParse(value.ToString(),
                                               NumberStyles.Integer,
                                        CultureInfo.CurrentCulture.NumberFormat,
                                               out i))
                    {
                        row.SetColumnError(column, "Can't parse wavelengt to integer");
                    }
                    else if (i < 0)
                    {
                        row.SetColumnError(column,
                                            "Wavelength cannot be less than 0");
                    }
                    else if (!OkInDropDownLists(column.Ordinal, value))
                    {
                        //number must be from a defined dropdownList
                        row.SetColumnError(column, "Not in drop down list");
                    }
                    break;
                case ColType.abs:
                    row.SetColumnError(column, "");
                    float f;
                    if (value == DBNull.Value)
                    {
                        row.SetColumnError(column, "Extinction cannot be empty");
                    }
                    else if (!float.TryParse(value.ToString(),
                                               NumberStyles.Float,
                                      CultureInfo.CurrentCulture.NumberFormat, out f))
                    {
                        row.SetColumnError(
                          column, "Can't parse extinction to floating point number");
                    }
                    else if (f < 0)
                    {
                        row.SetColumnError(
                          column, "Extinction cannot be less than 0");
                    }
                    else if (!OkInDropDownLists(column.Ordinal, value))
                    {
                        //number must be from a defined dropdownList
                        row.SetColumnError(column, "Not in drop down list");
                    }
                    break;
                case ColType.name:
                    {
                        row.SetColumnError(column, "");
                        // DBNull gives an empty string, so an empty cell reports "Name cannot be
                        // empty".
                        string name = value.ToString();
                        if (name.Length == 0)
                            row.SetColumnError(column, "Name cannot be empty");
                        else
                        {
                            for (int j = 0; j < name.Length; j++)
                            {
                                if (!Char.IsLetterOrDigit(name, j)
                                    && name[j] != ' ' && name[j] != '_')
                                {
                                    row.SetColumnError(column,
                                      "Name must contain letters, " +
                                      "digits and separators only");
                                    break;
                                }
                                if (j == 0 && name[j] == ' ')
                                {
                                    row.SetColumnError(column,
                                      "Name must not start with a blank");
                                    break;
                                }
                            }
                            // Whenever the uniqueness test runs and the name is new, the name is
                            // claimed in m_sRowNames.
                            if (!m_bValidatingRow)
                            {
                                if (m_sRowNames.Contains(name) ||
                                    m_sInvisibleNames.Contains(name))
                                {
                                    row.SetColumnError(column,
                                      "Name must be unique - "
                                      + name + " already exists");
                                }
                                else
                                {
                                    m_sRowNames.Add(name);
                                }
                            }
                        }
                        break;
                    }
            }
      // HasErrors covers the whole row, not just this cell. The OK button follows the row just
      // checked, so the last call sets its state.
      if (row.HasErrors)
      {
        buttonOk.Enabled = false;
        return false;
      }
      buttonOk.Enabled = true;
      return true;
    }

    private bool OkInDropDownLists(int ordinal, object value)
    {
      // A column without a list accepts any value. Array.IndexOf compares with Equals, and the
      // cells hold strings because the columns were added without a type.
      if (m_oDropDownLists.ContainsKey(ordinal) &&
        Array.IndexOf(m_oDropDownContents[m_oDropDownLists[ordinal]], value) == -1)
      {
        return false;
      }
      return true;
    }

    private void ultraGridComcParams_InitializeLayout(Object sender,
                                                      InitializeLayoutEventArgs e)
    {
      for (int i = 0; i < m_oTypeList.Count; i++)
      {
        if (m_oDropDownLists.ContainsKey(i))
        {
          // The value list was created in InitializeValueLists under the same name.
          e.Layout.Bands[0].Columns[i].Style = ColumnStyle.DropDownList;
          e.Layout.Bands[0].Columns[i].ValueList = e.Layout.ValueLists[m_oDropDownLists[i]];
        }
      }
    }

    #endregion

    #endregion

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The components container is disposed only on an explicit dispose, not during finalization.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// This method is required for Windows Forms designer support
    /// Do not change the method contents inside the source code editor
    /// The Forms designer might not be able to load this method if it was changed
    /// manually
    /// </summary>
    private void InitializeComponent()
    {
    Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NqConcentrationParamEdit));
    Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
    Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
    this.ultraGridComcParams = new Infragistics.Win.UltraWinGrid.UltraGrid();
    this.buttonOk = new System.Windows.Forms.Button();
    this.buttonCancel = new System.Windows.Forms.Button();
    ((System.ComponentModel.ISupportInitialize)(this.ultraGridComcParams)).BeginInit();
    this.SuspendLayout();
    // 
    // ultraGridComcParams
    // 
    this.ultraGridComcParams.DataMember = "Band 0";
    appearance1.BackColor = System.Drawing.SystemColors.Window;
    appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
    this.ultraGridComcParams.DisplayLayout.Appearance = appearance1;
    this.ultraGridComcParams.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
    this.ultraGridComcParams.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
    this.ultraGridComcParams.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
    appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
    appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
    appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
    appearance2.BorderColor = System.Drawing.SystemColors.Window;
    this.ultraGridComcParams.DisplayLayout.GroupByBox.Appearance = appearance2;
    appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
    this.ultraGridComcParams.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
    this.ultraGridComcParams.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
    appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
    appearance4.BackColor2 = System.Drawing.SystemColors.Control;
    appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
    appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
    this.ultraGridComcParams.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
    this.ultraGridComcParams.DisplayLayout.MaxColScrollRegions = 1;
    this.ultraGridComcParams.DisplayLayout.MaxRowScrollRegions = 1;
    appearance5.BackColor = System.Drawing.SystemColors.Window;
    appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
    this.ultraGridComcParams.DisplayLayout.Override.ActiveCellAppearance = appearance5;
    appearance6.BackColor = System.Drawing.SystemColors.Highlight;
    appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
    this.ultraGridComcParams.DisplayLayout.Override.ActiveRowAppearance = appearance6;
    this.ultraGridComcParams.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.TemplateOnBottom;
    this.ultraGridComcParams.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
    this.ultraGridComcParams.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
    this.ultraGridComcParams.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
    appearance7.BackColor = System.Drawing.SystemColors.Window;
    this.ultraGridComcParams.DisplayLayout.Override.CardAreaAppearance = appearance7;
    appearance8.BorderColor = System.Drawing.Color.Silver;
    appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
    this.ultraGridComcParams.DisplayLayout.Override.CellAppearance = appearance8;
    this.ultraGridComcParams.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
    this.ultraGridComcParams.DisplayLayout.Override.CellPadding = 0;
    appearance10.BackColor = System.Drawing.SystemColors.Control;
    appearance10.BackColor2 = System.Drawing.SystemColors.ControlDark;
    appearance10.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
    appearance10.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
    appearance10.BorderColor = System.Drawing.SystemColors.Window;
    this.ultraGridComcParams.DisplayLayout.Override.GroupByRowAppearance = appearance10;
    resources.ApplyResources(appearance9, "appearance10");
    this.ultraGridComcParams.DisplayLayout.Override.HeaderAppearance = appearance9;
    this.ultraGridComcParams.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
    this.ultraGridComcParams.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
    appearance11.BackColor = System.Drawing.SystemColors.Window;
    appearance11.BorderColor = System.Drawing.Color.Silver;
    this.ultraGridComcParams.DisplayLayout.Override.RowAppearance = appearance11;
    this.ultraGridComcParams.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
    this.ultraGridComcParams.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
    this.ultraGridComcParams.DisplayLayout.Override.SupportDataErrorInfo = Infragistics.Win.UltraWinGrid.SupportDataErrorInfo.RowsAndCells;
    appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
    this.ultraGridComcParams.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
    this.ultraGridComcParams.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
    this.ultraGridComcParams.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
    this.ultraGridComcParams.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
    resources.ApplyResources(this.ultraGridComcParams, "ultraGridComcParams");
    this.ultraGridComcParams.Name = "ultraGridComcParams";
    this.ultraGridComcParams.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridComcParams_InitializeLayout);
    this.ultraGridComcParams.AfterRowsDeleted += new System.EventHandler(this.ultraGridSamples_AfterRowsDeleted);
    // 
    // buttonOk
    // 
    resources.ApplyResources(this.buttonOk, "buttonOk");
    this.buttonOk.Name = "buttonOk";
    this.buttonOk.UseVisualStyleBackColor = true;
    this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
    // 
    // buttonCancel
    // 
    resources.ApplyResources(this.buttonCancel, "buttonCancel");
    this.buttonCancel.Name = "buttonCancel";
    this.buttonCancel.UseVisualStyleBackColor = true;
    this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
    // 
    // NqConcentrationParamEdit
    // 
    resources.ApplyResources(this, "$this");
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.Controls.Add(this.buttonCancel);
    this.Controls.Add(this.buttonOk);
    this.Controls.Add(this.ultraGridComcParams);
    this.Name = "ConcentrationParamEdit";
    ((System.ComponentModel.ISupportInitialize)(this.ultraGridComcParams)).EndInit();
    this.ResumeLayout(false);

    }
    #endregion

    #region NqConfigEditOk

    /// <summary>
    /// Receives the configs that OK added to the list or changed in it.
    /// </summary>
    public delegate void ConcentrationParamEditOk(NqConfig[] changeList);
    #endregion
  }
}
