/*
 * Lets the user enter, per plate well, a volume for each channel in a grid with one row per well
 * and one column per channel plus a read-only sum column. initDialogElements builds the grid from
 * the channel list and plate size; the DilutionSettings getter reads it back into DilutionWell
 * objects, and its setter rebuilds the grid and fills it from a list. Cell edits are checked
 * against the value captured when the cell was entered, and the row sum is recomputed. Load
 * snapshots the current settings so Cancel can write them back, and the radio buttons reorder rows
 * by well letter or by well number.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device {
    public partial class FormDilutionSeries : Form {
        private int m_iWorkingVolume;
        private int m_iPreFilledVolume;
        private string[] m_sArAvailableChannels;
        /// <summary>
        /// Value of the cell last entered, used to restore that cell when an edit is not a
        /// non-negative integer.
        /// </summary>
        private int m_iOldValue;

        /// <summary>
        /// With the defaults, 8 rows by 12 columns gives 96 grid rows labelled A1 to H12; changing
        /// these takes effect only when initDialogElements runs again, for example through the
        /// DilutionSettings setter.
        /// </summary>
        private int m_iNrPlateRows = 8;
        private int m_iNrPlateColumns = 12;
        /// <summary>
        /// Snapshot taken in Load and written back on Cancel.
        /// </summary>
        private List<DilutionWell> m_oOldValues = new List<DilutionWell>();

        private FormDilutionSeries() {
            InitializeComponent();
            initDialogElements();
        }

        /// <summary>
        /// Both arguments are checked before the grid is built, because initDialogElements reads
        /// the channel array to create the columns.
        /// </summary>
        public FormDilutionSeries(int iWorkingVolume, string[] availableChannels) {
            InitializeComponent();
            if (iWorkingVolume > 0) {
                m_iWorkingVolume = iWorkingVolume;
            } else {
                throw new ArgumentOutOfRangeException("Working volume out of range: " + iWorkingVolume);
            }
            if (availableChannels.Length > 0) {
                m_sArAvailableChannels = availableChannels;
            } else {
                throw new ArgumentOutOfRangeException("Set at least one Injectors.");
            }
            initDialogElements();
        }

        public int WorkingVolume {
            get { return m_iWorkingVolume; }
            set { m_iWorkingVolume = value; }
        }

        public int PrefilledVolume {
            get { return m_iPreFilledVolume; }
            set { m_iPreFilledVolume = value; }
        }

        public string[] AvailableChannels {
            get { return m_sArAvailableChannels; }
            set {
                if (m_sArAvailableChannels.Length > 0) {
                    m_sArAvailableChannels = value;
                } else {
                    throw new ArgumentOutOfRangeException("No channel set");
                }
            }
        }

        public int NrPlateRows {
            get { return m_iNrPlateRows; }
            set { m_iNrPlateRows = value; }
        }

        public int NrPlateColumns {
            get { return m_iNrPlateColumns; }
            set { m_iNrPlateColumns = value; }
        }

        /// <summary>
        /// The last cell of each row is the sum column. Rows whose sum is 0 are skipped, so only
        /// wells with some volume are returned, each with its row label as name, a
        /// channel-name-to-volume map and the sum.
        /// </summary>
        public List<DilutionWell> DilutionSettings {
            get {
                List<DilutionWell> settings = new List<DilutionWell>();
                foreach (DataGridViewRow rows in dataGridViewChannels.Rows) {

                    int iSum = int.Parse(rows.Cells[rows.Cells.Count - 1].Value.ToString());
                    if (iSum != 0) {
                        string name = rows.HeaderCell.Value.ToString();
                        Dictionary<string, int> channelVols = new Dictionary<string, int>();
                        for (int i = 0; i < rows.Cells.Count - 1; i++) {
                            string channelName = dataGridViewChannels.Columns[i].Name;
                            int vol = int.Parse(rows.Cells[i].Value.ToString());
                            channelVols.Add(channelName, vol);
                        }
                        settings.Add(new DilutionWell(name, channelVols, iSum));
                    }
                }
                return settings;
            }
            set {
                // Rebuilding first resets every cell to "0", so wells missing from the given list
                // end up empty.
                initDialogElements();
                foreach (DataGridViewRow row in dataGridViewChannels.Rows) {
                    // List.IndexOf uses Equals, so a match depends on how DilutionWell compares an
                    // instance built from the row label alone.
                    int index = value.IndexOf(new DilutionWell(row.HeaderCell.Value.ToString()));
                    if (index >= 0) {
                        for (int i = 0; i < dataGridViewChannels.Columns.Count - 1; i++) {
                            string channelName = dataGridViewChannels.Columns[i].Name;
                            // Setting a cell value raises CellValueChanged, which recomputes the
                            // sum column of this row.
                            row.Cells[channelName].Value = value[index].Channels[channelName].ToString();
                        }
                    }


                }

            }
        }



        /// <summary>
        /// Channel columns come first, in array order and named by channel so cells can be
        /// addressed by name; the sum column is always last, and every other method tells it apart
        /// by that position.
        /// </summary>
        private void initDialogElements() {
            dataGridViewChannels.Columns.Clear();
            dataGridViewChannels.ColumnCount = m_sArAvailableChannels.Length + 1;
            int i = 0;
            foreach (string sChannel in m_sArAvailableChannels) {
                dataGridViewChannels.Columns[i].Name = sChannel;
                dataGridViewChannels.Columns[i].HeaderText = sChannel + " " + Resources.DilutionInMicroLiter;
                dataGridViewChannels.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                i++;
            }
            dataGridViewChannels.Columns[i].HeaderText = Resources.DilutionSumInMicroLiter;
            dataGridViewChannels.Columns[i].Name = Resources.DilutionSumInMicroLiter;
            dataGridViewChannels.Columns[i].ReadOnly = true;
            dataGridViewChannels.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;

            char c = 'A';

            for (i = 0; i < m_iNrPlateRows; i++) {
                for (int j = 1; j <= m_iNrPlateColumns; j++) {
                    DataGridViewRow row = new DataGridViewRow();
                    DataGridViewTextBoxCell[] cells = new DataGridViewTextBoxCell[dataGridViewChannels.Columns.Count];
                    row.HeaderCell = new DataGridViewRowHeaderCell();
                    // The label is the row letter plus the 1-based column number, e.g. i = 2 and j
                    // = 5 gives "C5"; rows are added A1 to A12, then B1, and so on.
                    row.HeaderCell.Value = "" + (char)(c + i) + j;
                    for (int k = 0; k < cells.Length; k++) {
                        cells[k] = new DataGridViewTextBoxCell();
                        cells[k].Value = "0";
                    }
                    row.Cells.AddRange(cells);
                    dataGridViewChannels.Rows.Add(row);
                }
            }
            dataGridViewChannels.Rows[0].Height--;
            dataGridViewChannels.Rows[0].Height++;
        }

        private void footerPanelGarlario_CancelButton(object sender, EventArgs e) {
            // The setter rebuilds the grid from the snapshot, discarding edits made since Load.
            DilutionSettings = m_oOldValues;
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void footerPanelGarlario_OKButton(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void dataGridViewChannels_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            // Only channel cells of real rows are handled, so writing the sum column does not
            // re-enter this logic.
            if (e.ColumnIndex < dataGridViewChannels.Columns.Count - 1 && e.RowIndex >= 0) {
                int iDummy = 0;
                // A failed parse leaves iDummy at 0, so only the restore here applies; restoring
                // the cell raises this event again with the old, valid value.
                if (!int.TryParse(dataGridViewChannels[e.ColumnIndex, e.RowIndex].Value.ToString(), out iDummy)) {
                    dataGridViewChannels[e.ColumnIndex, e.RowIndex].Value = m_iOldValue.ToString();
                }
                if (iDummy < 0) {
                    dataGridViewChannels[e.ColumnIndex, e.RowIndex].Value = m_iOldValue.ToString();
                }
                // The sum covers all channel cells of the row, e.g. 10, 25 and 0 give "35".
                int iSum = 0;
                for (int i = 0; i < dataGridViewChannels.Columns.Count - 1; i++) {
                    iSum += int.Parse(dataGridViewChannels[i, e.RowIndex].Value.ToString());
                }
                dataGridViewChannels[dataGridViewChannels.Columns.Count - 1, e.RowIndex].Value = "" + iSum;
            }
        }

        private void dataGridViewChannels_CellEnter(object sender, DataGridViewCellEventArgs e) {
            // Runs for the sum column too; its value is also integer text.
            m_iOldValue = int.Parse(dataGridViewChannels[e.ColumnIndex, e.RowIndex].Value.ToString());
        }


        /// <summary>
        /// Checking either radio button unchecks the other, so this handler runs for both choices.
        /// Ascending orders A1, A2 … A12, B1; descending orders A1, B1 … H1, A2, i.e. column-wise.
        /// </summary>
        private void radioButtonRowwise_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonRowwise.Checked) {
                dataGridViewChannels.Sort(new RowComparer(SortOrder.Ascending));
            } else {
                dataGridViewChannels.Sort(new RowComparer(SortOrder.Descending));
            }
        }

        private void FormDilutionSeries_Load(object sender, EventArgs e) {
            m_oOldValues = DilutionSettings;
        }

        /// <summary>
        /// Orders rows by their header label, split into the first character and the numeric rest.
        /// </summary>
        private class RowComparer : System.Collections.IComparer {

            private static SortOrder m_oSortorder;

            public RowComparer(SortOrder sortOrder) {
                m_oSortorder = sortOrder;
            }


            public int Compare(object x, object y) {

                DataGridViewRow DataGridViewRow1 = (DataGridViewRow)x;


                DataGridViewRow DataGridViewRow2 = (DataGridViewRow)y;

                string sRow1 = DataGridViewRow1.HeaderCell.Value.ToString();
                string sRow2 = DataGridViewRow2.HeaderCell.Value.ToString();

                string sLetter1 = sRow1.Substring(0, 1);
                // Parsing the number makes "A10" follow "A9", where a plain string comparison
                // would put it after "A1".
                int iNumber1 = int.Parse(sRow1.Substring(1));
                string sLetter2 = sRow2.Substring(0, 1);
                int iNumber2 = int.Parse(sRow2.Substring(1));

                int iReturnValue = 0;

                // Ascending compares letter first and number second; descending compares number
                // first and letter second, so both orders stay ascending within their keys.
                if (m_oSortorder == SortOrder.Ascending) {
                    iReturnValue = sLetter1.CompareTo(sLetter2);
                    if (iReturnValue == 0) {
                        iReturnValue = iNumber1 - iNumber2;
                    }
                } else if (m_oSortorder == SortOrder.Descending) {
                    iReturnValue = iNumber1 - iNumber2;
                    if (iReturnValue == 0) {
                        iReturnValue = sLetter1.CompareTo(sLetter2);
                    }
                }
                return iReturnValue;
            }
        }
    }

}
