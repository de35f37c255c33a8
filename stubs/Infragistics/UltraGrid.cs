// Stand-in for the outside grid library (Infragistics.Win.UltraWinGrid): an UltraGrid that is a
// DataGridView. Only the members the NanoQuant parameter editor (NqConcentrationParamEdit of Garlario.At.XFluor.Device) uses:
// data binding, the InitializeLayout / AfterRowsDeleted events and drop-down columns fed by value lists.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinGrid
{
    public enum AutoFitStyle { None, ResizeAllColumns }
    public enum AllowAddNew { Default, No, TemplateOnBottom }
    public enum AllowColMoving { Default, NotAllowed }
    public enum CellClickAction { Default, EditAndSelectText }
    public enum HeaderClickAction { Default, SortMulti }
    public enum SelectType { Default, None }
    public enum SupportDataErrorInfo { None, RowsAndCells }
    public enum ScrollBounds { Default, ScrollToFill }
    public enum ScrollStyle { Default, Immediate }
    public enum ViewStyle { Default, SingleBand }
    public enum ColumnStyle { Default, Edit, DropDownList }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; private set; }
    }

    /// <summary>Settings that apply to every row, cell and header.</summary>
    public class UltraGridOverride
    {
        public Appearance ActiveCellAppearance { get; set; }
        public Appearance ActiveRowAppearance { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public Appearance CardAreaAppearance { get; set; }
        public Appearance CellAppearance { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public Appearance GroupByRowAppearance { get; set; }
        public Appearance HeaderAppearance { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public Appearance RowAppearance { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SupportDataErrorInfo SupportDataErrorInfo { get; set; }
        public Appearance TemplateAddRowAppearance { get; set; }
    }

    public class GroupByBox
    {
        public Appearance Appearance { get; set; }
        public Appearance BandLabelAppearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public Appearance PromptAppearance { get; set; }
    }

    /// <summary>A column of the grid; a drop-down style with a value list turns it into a combo-box column.</summary>
    public class UltraGridColumn
    {
        public ColumnStyle Style { get; set; }
        public ValueList ValueList { get; set; }
    }

    public class ColumnsCollection
    {
        private readonly List<UltraGridColumn> m_oColumns = new List<UltraGridColumn>();

        public UltraGridColumn this[int index]
        {
            get
            {
                while (m_oColumns.Count <= index) { m_oColumns.Add(new UltraGridColumn()); }
                return m_oColumns[index];
            }
        }

        internal int Count { get { return m_oColumns.Count; } }
    }

    public class UltraGridBand
    {
        private readonly ColumnsCollection m_oColumns = new ColumnsCollection();
        public ColumnsCollection Columns { get { return m_oColumns; } }
    }

    public class BandsCollection
    {
        private readonly UltraGridBand m_oBand = new UltraGridBand();
        /// <summary>Only one band exists (single band view).</summary>
        public UltraGridBand this[int index] { get { return m_oBand; } }
    }

    public class UltraGridLayout
    {
        private readonly UltraGridOverride m_oOverride = new UltraGridOverride();
        private readonly GroupByBox m_oGroupByBox = new GroupByBox();
        private readonly ValueListsCollection m_oValueLists = new ValueListsCollection();
        private readonly BandsCollection m_oBands = new BandsCollection();

        public Appearance Appearance { get; set; }
        public AutoFitStyle AutoFitStyle { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public GroupByBox GroupByBox { get { return m_oGroupByBox; } }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public UltraGridOverride Override { get { return m_oOverride; } }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ValueListsCollection ValueLists { get { return m_oValueLists; } }
        public BandsCollection Bands { get { return m_oBands; } }
    }

    /// <summary>Grid bound to a data table; raises InitializeLayout once the columns exist.</summary>
    public class UltraGrid : DataGridView
    {
        private readonly UltraGridLayout m_oLayout = new UltraGridLayout();

        public event InitializeLayoutEventHandler InitializeLayout;
        public event EventHandler AfterRowsDeleted;

        public UltraGrid()
        {
            UserDeletedRow += delegate { if (AfterRowsDeleted != null) { AfterRowsDeleted(this, EventArgs.Empty); } };
            DataBindingComplete += delegate { ApplyColumnStyles(); };
        }

        public UltraGridLayout DisplayLayout { get { return m_oLayout; } }

        public void SetDataBinding(object dataSource, string dataMember)
        {
            AutoGenerateColumns = true;
            DataMember = dataMember;
            DataSource = dataSource;
            if (InitializeLayout != null)
            {
                InitializeLayout(this, new InitializeLayoutEventArgs(m_oLayout));
            }
            ApplyColumnStyles();
        }

        /// <summary>Replaces each column with a drop-down style and a value list by a combo-box column.</summary>
        private void ApplyColumnStyles()
        {
            ColumnsCollection columns = m_oLayout.Bands[0].Columns;
            for (int i = 0; i < columns.Count && i < Columns.Count; i++)
            {
                UltraGridColumn col = columns[i];
                if (col.Style != ColumnStyle.DropDownList || col.ValueList == null || Columns[i] is DataGridViewComboBoxColumn)
                {
                    continue;
                }
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
                combo.DataPropertyName = Columns[i].DataPropertyName;
                combo.HeaderText = Columns[i].HeaderText;
                combo.Name = Columns[i].Name;
                foreach (object item in col.ValueList.ValueListItems) { combo.Items.Add(item); }
                Columns.RemoveAt(i);
                Columns.Insert(i, combo);
            }
        }
    }
}
