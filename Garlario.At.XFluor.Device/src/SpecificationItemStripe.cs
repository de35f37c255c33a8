/*
 * Edits a SpecificationItemData: its description, its Excel sheet name and an ordered list of
 * control-function entries, each stored in data.Items as a KeyValue whose value is a parameter
 * string such as "type:DateAndTime; value:Time; cell:A1". InitializeData parses each string, finds
 * the control function with that type name and lists it in listBoxVariables; selecting an entry
 * shows its control in panelControls. Insert, delete and move change listBoxVariables and
 * data.Items together so that listed entries keep the same relative order in both. Renaming uses a
 * text box laid over the selected row, and most actions first commit a pending rename through
 * textBoxRename_Leave. Inserts, deletes and renames are broadcast to every listed control through
 * ItemNotification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device.ControlFunctions;
using ControlFunctionItem = Garlario.At.XFluor.Device.ControlFunctions.Tools.ControlFunctionItem;
using NotificationMode = Garlario.At.XFluor.Device.ControlFunctions.Tools.NotificationMode;

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// StripesBar to assemble a specification item.
  /// </summary>
  /// <seealso cref="SpecificationItemData" />
  public class SpecificationItemStripe : StripesBar
  {
    private ToolStripLabel toolStripLabel1;
    private ToolStripButton toolStripButtonDelete;
    private ToolStripButton toolStripButtonDown;
    private ToolStripButton toolStripButtonUp;
    private ToolStripButton toolStripButtonInsert;
    private System.ComponentModel.IContainer components;
    private GroupBox groupBox1;
    /// <summary>
    /// Hosts the controls of the listed entries; each one is added on its first selection and stays
    /// here afterwards, shown or hidden.
    /// </summary>
    private Panel panelControls;
    /// <summary>
    /// Each entry is a ControlFunctionItem whose Item is the KeyValue it edits in data.Items.
    /// </summary>
    private ListBox listBoxVariables;
    private ToolStrip toolStrip1;
    private Label label1;
    private TextBox textBoxExcelSheet;
    private TextBox textBoxDescription;
    private Label label2;
    private ContextMenuStrip contextMenuStripVariables;
    private ToolStripMenuItem renameToolStripMenuItem;
    /// <summary>
    /// Rename editor laid over a list row; its Tag holds the ControlFunctionItem being renamed.
    /// </summary>
    private TextBox textBoxRename;
    private Label labelRename;

    /// <summary>
    /// Initializes a new instance of the <see cref="SpecificationItemStripe" /> class.
    /// </summary>
    public SpecificationItemStripe()
    {
      this.InitializeComponent();
      this.textBoxDescription.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);
      this.textBoxExcelSheet.KeyPress += new KeyPressEventHandler(Tools.Default_KeyPressed);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Private Methods

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecificationItemStripe));
      this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonDown = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonUp = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonInsert = new System.Windows.Forms.ToolStripButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.panelControls = new System.Windows.Forms.Panel();
      this.listBoxVariables = new System.Windows.Forms.ListBox();
      this.contextMenuStripVariables = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.renameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.label1 = new System.Windows.Forms.Label();
      this.textBoxExcelSheet = new System.Windows.Forms.TextBox();
      this.textBoxDescription = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.textBoxRename = new System.Windows.Forms.TextBox();
      this.labelRename = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.contextMenuStripVariables.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStripLabel1
      // 
      resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
      this.toolStripLabel1.Name = "toolStripLabel1";
      // 
      // toolStripButtonDelete
      // 
      this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonDelete.Image = global::Garlario.At.XFluor.Device.Properties.Resources.DeleteItem;
      resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
      this.toolStripButtonDelete.Name = "toolStripButtonDelete";
      this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
      // 
      // toolStripButtonDown
      // 
      this.toolStripButtonDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonDown.Image = global::Garlario.At.XFluor.Device.Properties.Resources.ArrowDown;
      resources.ApplyResources(this.toolStripButtonDown, "toolStripButtonDown");
      this.toolStripButtonDown.Name = "toolStripButtonDown";
      this.toolStripButtonDown.Click += new System.EventHandler(this.toolStripButtonDown_Click);
      // 
      // toolStripButtonUp
      // 
      this.toolStripButtonUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonUp.Image = global::Garlario.At.XFluor.Device.Properties.Resources.ArrowUp;
      resources.ApplyResources(this.toolStripButtonUp, "toolStripButtonUp");
      this.toolStripButtonUp.Name = "toolStripButtonUp";
      this.toolStripButtonUp.Click += new System.EventHandler(this.toolStripButtonUp_Click);
      // 
      // toolStripButtonInsert
      // 
      this.toolStripButtonInsert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonInsert.Image = global::Garlario.At.XFluor.Device.Properties.Resources.InsertItem;
      resources.ApplyResources(this.toolStripButtonInsert, "toolStripButtonInsert");
      this.toolStripButtonInsert.Name = "toolStripButtonInsert";
      this.toolStripButtonInsert.Click += new System.EventHandler(this.toolStripButtonInsert_Click);
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.panelControls);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // panelControls
      // 
      resources.ApplyResources(this.panelControls, "panelControls");
      this.panelControls.Name = "panelControls";
      // 
       // listBoxVariables
       // 
      resources.ApplyResources(this.listBoxVariables, "listBoxVariables");
      this.listBoxVariables.ContextMenuStrip = this.contextMenuStripVariables;
      this.listBoxVariables.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.listBoxVariables.FormattingEnabled = true;
      this.listBoxVariables.Name = "listBoxVariables";
      this.listBoxVariables.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxVariables_DrawItem);
      this.listBoxVariables.DoubleClick += new System.EventHandler(this.renameToolStripMenuItem_Click);
      this.listBoxVariables.SelectedIndexChanged += new System.EventHandler(this.listBoxVariables_SelectedIndexChanged);
      // 
      // contextMenuStripVariables
      // 
      this.contextMenuStripVariables.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.renameToolStripMenuItem});
      this.contextMenuStripVariables.Name = "contextMenuStripVariables";
      resources.ApplyResources(this.contextMenuStripVariables, "contextMenuStripVariables");
      this.contextMenuStripVariables.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripVariables_Opening);
      // 
      // renameToolStripMenuItem
      // 
      this.renameToolStripMenuItem.Name = "renameToolStripMenuItem";
      resources.ApplyResources(this.renameToolStripMenuItem, "renameToolStripMenuItem");
      this.renameToolStripMenuItem.Click += new System.EventHandler(this.renameToolStripMenuItem_Click);
      // 
      // toolStrip1
      // 
      resources.ApplyResources(this.toolStrip1, "toolStrip1");
      this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonInsert,
            this.toolStripButtonDelete,
            this.toolStripLabel1,
            this.toolStripButtonUp,
            this.toolStripButtonDown});
      this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
      this.toolStrip1.Name = "toolStrip1";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // textBoxExcelSheet
      // 
      resources.ApplyResources(this.textBoxExcelSheet, "textBoxExcelSheet");
      this.textBoxExcelSheet.Name = "textBoxExcelSheet";
      this.textBoxExcelSheet.TextChanged += new System.EventHandler(this.textBoxExcelSheet_TextChanged);
      // 
      // textBoxDescription
      // 
      resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
      this.textBoxDescription.Name = "textBoxDescription";
      this.textBoxDescription.TextChanged += new System.EventHandler(this.textBoxDescription_TextChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // textBoxRename
      // 
      this.textBoxRename.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.textBoxRename, "textBoxRename");
      this.textBoxRename.Name = "textBoxRename";
      this.textBoxRename.Leave += new System.EventHandler(this.textBoxRename_Leave);
      this.textBoxRename.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRename_KeyPress);
      // 
      // labelRename
      // 
      resources.ApplyResources(this.labelRename, "labelRename");
      this.labelRename.Name = "labelRename";
      // 
      // SpecificationItemStripe
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxRename);
      this.Controls.Add(this.textBoxDescription);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.textBoxExcelSheet);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.toolStrip1);
      this.Controls.Add(this.labelRename);
      this.Controls.Add(this.listBoxVariables);
      this.Name = "SpecificationItemStripe";
      this.Controls.SetChildIndex(this.listBoxVariables, 0);
      this.Controls.SetChildIndex(this.labelRename, 0);
      this.Controls.SetChildIndex(this.toolStrip1, 0);
      this.Controls.SetChildIndex(this.groupBox1, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.textBoxExcelSheet, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.textBoxDescription, 0);
      this.Controls.SetChildIndex(this.textBoxRename, 0);
      this.groupBox1.ResumeLayout(false);
      this.contextMenuStripVariables.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Splits a parameter string on ';' and each part at its first ':', trimming both sides. For
    /// example "type:DateAndTime; value:Time; cell:A1" gives type=DateAndTime, value=Time, cell=A1.
    /// A part with no colon, or one that starts with a colon, becomes a name with an empty value.
    /// Dictionary.Add throws when two parts trim to the same name, such as two empty parts.
    /// </summary>
    private Dictionary<string, string> GetParameter(string param)
    {
      Dictionary<string, string> parameters = new Dictionary<string, string>();

      string[] split = param.Split(';');
      for (int i = 0; i < split.Length; i++)
      {
        string name;
        string value;
        int pos = split[i].IndexOf(':');
        if (pos > 0)
        {
          name = split[i].Substring(0, pos);
          value = split[i].Substring(pos + 1);
        }
        else
        {
          name = split[i];
          value = "";
        }

        parameters.Add(name.Trim(), value.Trim());
      }

      return parameters;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Initializes the values of the Control. 
    /// During the events DragEnter and DragOver the management (StripeManager) must know, if the value of the 
    /// control has been changed, to show the hint of changed entity.
    /// </summary>
    protected override void InitializeValues()
    {
    }

    /// <summary>
    /// Initializes the data presented by this control.
    /// </summary>
    public override void InitializeData()
    {
      // Expects Data to be a set SpecificationItemData; the text assignments below also write back
      // through the TextChanged handlers.
      SpecificationItemData data = (SpecificationItemData)this.Data;

      this.textBoxDescription.Text = data.Description;
      this.textBoxExcelSheet.Text = data.ExcelSheet;
      // When data.Items is empty the list box is left as it is.
      if (data.Items.Count > 0)
      {
        listBoxVariables.Items.Clear();
        ItemNotification(NotificationMode.DeleteAll, null);

        // Entries are added in data.Items order. An entry of unknown type is not listed, so the
        // list box and data.Items are matched by the KeyValue each list box item holds.
        foreach (KeyValue item in data.Items)
        {
          // The type match is case-insensitive, and a parameter string without a "type" part
          // throws KeyNotFoundException here.
          ControlFunctionAttribute[] controlFunctions = Tools.GetControlFunctions();
          ControlFunctionItem controlItem = new ControlFunctionItem();
          Dictionary<string, string> values = GetParameter(item.Value);
          for (int i = 0; i < controlFunctions.Length; i++)
          {
            if (string.Compare(controlFunctions[i].Name, values["type"], true) == 0)
            {
              controlItem.Function = controlFunctions[i];
              break;
            }
          }

          // An entry of unknown type stays in data.Items but gets no list entry, so later moves
          // must skip over it.
          if (controlItem.Function == null)
          {
            string mes = string.Format(Properties.Resources.ERR_UnknownItemIsIgnored, values["type"]);
            MessageBox.Show(this, mes, Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            continue;
          }

          controlItem.Function.Control.Data = data;
          controlItem.Function.Control.Name = item.Name;

          controlItem.Item = item;
          controlItem.Name = item.Name;
          listBoxVariables.Items.Add(controlItem);
          // The entry is already in the list box, so its own control receives this Insert as well;
          // the stored parameter string is handed to the control only after that.
          ItemNotification(NotificationMode.Insert, controlItem);
          controlItem.Function.Control.Parameter = item.Value;
        }

        if (listBoxVariables.Items.Count > 0)
        {
          // Selecting the first entry runs listBoxVariables_SelectedIndexChanged, which shows its
          // control.
          listBoxVariables.SelectedIndex = 0;
        }
      }

      this.CheckButtons();
      // Any rename overlay from earlier data is hidden.
      EnableRenameControls(-1);
    }

    #endregion

    #region ToolStrip

    private void toolStripButtonInsert_Click(object sender, EventArgs e)
    {
      // Commits a pending rename before the dialog opens.
      textBoxRename_Leave(sender, new EventArgs());

      // A null result means the dialog gave no entry, and nothing changes.
      ControlFunctionItem functionItem = FormInsertFunction.Execute(null);
      if (functionItem != null)
      {
        // The new entry goes below the selection; with no selection, SelectedIndex -1 gives index
        // 0, the top.
        int index = listBoxVariables.SelectedIndex + 1;
        foreach (ControlFunctionItem item in listBoxVariables.Items)
        {
          // Names must be unique, compared case-insensitively.
          if (string.Compare(item.Name, functionItem.Name, true) == 0)
          { 
            string mes = string.Format(Properties.Resources.ERR_ItemAlreadyInList, functionItem.Name);
            MessageBox.Show(this, mes, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
          }
        }

        SpecificationItemData data = (SpecificationItemData)this.Data;

        functionItem.Function.Control.Data = data;
        functionItem.Function.Control.Name = functionItem.Name;

        // The KeyValue starts with the parameter string the control holds at this point.
        functionItem.Item = new KeyValue(functionItem.Name, functionItem.Function.Control.Parameter);
        // In data.Items the new item goes before the item it precedes in the list box.
        data.Items.Insert(index < listBoxVariables.Items.Count
          ? data.Items.IndexOf(((ControlFunctionItem)listBoxVariables.Items[index]).Item) : data.Items.Count, functionItem.Item);

        // The new control writes its values into the data before others are notified.
        functionItem.Function.Control.UpdateData();

        // Sent before the entry joins the list box, so only the other controls receive it.
        ItemNotification(NotificationMode.Insert, functionItem);

        listBoxVariables.Items.Insert(index, functionItem);
        // Selecting it shows the new control.
        listBoxVariables.SelectedIndex = index;

        CheckButtons();
      }
    }

    /// <summary>
    /// Asks for confirmation, then removes the selected entry from data.Items and from the list.
    /// </summary>
    private void toolStripButtonDelete_Click(object sender, EventArgs e)
    {
      textBoxRename_Leave(sender, new EventArgs());

      int index = listBoxVariables.SelectedIndex;
      // Nothing to delete without a selection.
      if (index == -1)
      {
        return;
      }

      ControlFunctionItem functionItem = listBoxVariables.Items[index] as ControlFunctionItem;
      string mes = string.Format(Properties.Resources.ERR_ReallyDeleteItem, functionItem.Name);
      if (MessageBox.Show(this, mes, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
      {
        return;
      }

      SpecificationItemData data = (SpecificationItemData)this.Data;
      // Removed from data and list, keeping them aligned.
      data.Items.Remove(functionItem.Item);
      listBoxVariables.Items.RemoveAt(index);
      // Keeps a selection where possible: deleting the last of three entries (index 2) selects the
      // new last, index 1; deleting the only entry gives -1, which clears the selection.
      if (index > listBoxVariables.Items.Count - 1)
      {
        index = listBoxVariables.Items.Count - 1;
      }
      else if (listBoxVariables.Items.Count == 0)
      {
        index = -1;
      }

      listBoxVariables.SelectedIndex = index;

      // Sent after removal, so the deleted entry's control does not receive it.
      ItemNotification(NotificationMode.Delete, functionItem);

      CheckButtons();
    }

    private void toolStripButtonUp_Click(object sender, EventArgs e)
    {
      int index = listBoxVariables.SelectedIndex;
      // Also covers no selection (-1).
      if (index <= 0)
      {
        return;
      }

      this.MoveListBoxItem(index, index - 1);
    }

    private void toolStripButtonDown_Click(object sender, EventArgs e)
    {
      int index = listBoxVariables.SelectedIndex;
      // Does nothing without a selection or at the last row.
      if (index == -1 || index == listBoxVariables.Items.Count - 1)
      {
        return;
      }

      this.MoveListBoxItem(index, index + 1);
    }

    /// <summary>
    /// Moves the entry one place in the list box and swaps it with the same neighbour in data.Items,
    /// where entries of unknown type may lie between them.
    /// </summary>
    private void MoveListBoxItem(int fromIndex, int toIndex)
    {
      // Example with list [A,B,C] and data.Items [A,X,B,C], X being an unknown type: moving B up
      // gives list [B,A,C], the neighbour at fromIndex is A, and swapping A and B in data.Items
      // gives [B,X,A,C].
      ControlFunctionItem item = listBoxVariables.Items[fromIndex] as ControlFunctionItem;

      listBoxVariables.Items.RemoveAt(fromIndex);
      listBoxVariables.Items.Insert(toIndex, item);
      // Changing the selection also commits any pending rename through the selection handler.
      listBoxVariables.SelectedIndex = toIndex;

      SpecificationItemData data = (SpecificationItemData)this.Data;

      // The moved item and its neighbour, now at fromIndex, swap places in data.Items.
      KeyValue kv = ((ControlFunctionItem)listBoxVariables.Items[fromIndex]).Item;
      int nIndex = data.Items.IndexOf(item.Item);
      data.Items[data.Items.IndexOf(kv)] = item.Item;
      data.Items[nIndex] = kv;
    }

    /// <summary>
    /// Up and Down are enabled whenever there are at least two entries, whatever the selection;
    /// their click handlers check the bounds.
    /// </summary>
    private void CheckButtons()
    {
      this.toolStripButtonDelete.Enabled = listBoxVariables.Items.Count > 0;
      this.toolStripButtonUp.Enabled = listBoxVariables.Items.Count > 1;
      this.toolStripButtonDown.Enabled = this.toolStripButtonUp.Enabled;
    }

    /// <summary>
    /// Shows the selected control.
    /// </summary>
    private void listBoxVariables_SelectedIndexChanged(object sender, EventArgs e)
    {
      ControlFunctionItem selectedItem = null;
      ListBox listBox = (ListBox)sender;

      // A pending rename is committed before the selection moves on.
      this.textBoxRename_Leave(sender, new EventArgs());

      if (listBox.SelectedIndex != -1)
      {
        selectedItem = listBox.Items[listBox.SelectedIndex] as ControlFunctionItem;

        // The control is added to the panel only once, on its first selection.
        if (panelControls.Controls.IndexOf(selectedItem.Function.Control) == -1)
        {
          this.panelControls.Controls.Add(selectedItem.Function.Control);
          selectedItem.Function.Control.Dock = DockStyle.Fill;
        }

        selectedItem.Function.Control.Visible = true;
      }

      // Hides every other control; with no selection all are hidden.
      foreach (Control ctrl in panelControls.Controls)
      {
        if (selectedItem == null)
        {
          ctrl.Visible = false;
          continue;
        }

        ctrl.Visible = (selectedItem.Function.Control == ctrl);
      }
    }

    /// <summary>
    /// Draws an item
    /// </summary>
    private void listBoxVariables_DrawItem(object sender, DrawItemEventArgs e)
    {
      // The list box is OwnerDrawFixed, so each row's background and text are drawn here; the
      // background is filled even when e.Index is -1.
      ListBox listBox = (ListBox)sender;
      SolidBrush brush = new SolidBrush(Color.Empty);

      if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
      {
        brush.Color = SystemColors.Highlight;
      }
      else
      {
        brush.Color = listBox.BackColor;
      }
      e.Graphics.FillRectangle(brush, e.Bounds);

      if (e.Index >= 0)
      {
        ControlFunctionItem item = listBox.Items[e.Index] as ControlFunctionItem;

        if ((e.State & DrawItemState.Focus) == DrawItemState.Focus ||
            (e.State & DrawItemState.Selected) == DrawItemState.Selected)
        {
          brush.Color = SystemColors.HighlightText;
        }
        else
        {
          brush.Color = listBox.ForeColor;
        }
        e.Graphics.DrawString(item.Name, listBox.Font, brush, e.Bounds);

        // While the rename overlay is shown, drawing the edited row moves the overlay to that
        // row's current position, for example after scrolling. If the selected row has left the
        // visible area the rename is committed: with a client height of 130 and ItemHeight 13, 10
        // rows fit, so with TopIndex 5 a selection of 15 closes it.
        if (this.textBoxRename.Visible)
        {
          Size size = listBoxVariables.ClientSize;
          int visibleItemsCount = size.Height / listBoxVariables.ItemHeight;
          if (this.textBoxRename.Tag == item)
          {
            this.EnableRenameControls(e.Index);
          }
          else if (listBoxVariables.TopIndex > listBoxVariables.SelectedIndex)
          {
            this.textBoxRename_Leave(sender, new EventArgs());
          }
          else if (listBoxVariables.TopIndex + visibleItemsCount <= listBoxVariables.SelectedIndex)
          {
            this.textBoxRename_Leave(sender, new EventArgs());
          }
        }
      }

      // The brush is created per call and released here.
      brush.Dispose();
    }

    /// <summary>
    /// Cancels the menu without a selection; otherwise selects the row under the mouse so Rename
    /// acts on that row.
    /// </summary>
    private void contextMenuStripVariables_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (listBoxVariables.SelectedIndex == -1)
      {
        e.Cancel = true;
        return;
      }

      Point clientMouseLocation;
      Point controlLocation = MousePosition;
      Point menuLocation = new Point(controlLocation.X, controlLocation.Y);

      clientMouseLocation = listBoxVariables.PointToClient(new Point(MousePosition.X, MousePosition.Y));
      // Example: client Y 40, ItemHeight 13 and TopIndex 3 give 40 / 13 + 3 = 6; the result is
      // then clamped to 0 through Count - 1.
      int index = (int)(clientMouseLocation.Y / listBoxVariables.ItemHeight + listBoxVariables.TopIndex); // Calculate the row you clicked

      if (index < 0)
      {
        index = 0;
      }

      if (index >= listBoxVariables.Items.Count)
      {
        index = listBoxVariables.Items.Count - 1;
      }

      listBoxVariables.SelectedIndex = index;

      this.textBoxRename_Leave(sender, new EventArgs());
    }

    /// <summary>
    /// Also bound to a double-click on the list; it fills the overlay with the selected entry's
    /// name, shows it over that row and selects all its text.
    /// </summary>
    private void renameToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (listBoxVariables.SelectedIndex == -1)
      {
        return;
      }

      int index = listBoxVariables.SelectedIndex;
      if (index < 0)
      {
        index = 0;
      }

      if (index >= listBoxVariables.Items.Count)
      {
        index = listBoxVariables.Items.Count - 1;
      }

      ControlFunctionItem item = listBoxVariables.Items[index] as ControlFunctionItem;

      textBoxRename.Tag = item;
      textBoxRename.Text = item.Name;

      this.EnableRenameControls(index);
      this.textBoxRename.Focus();
      this.textBoxRename.SelectAll();
    }

    private void textBoxRename_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Enter commits the new name; setting Handled keeps the text box from processing the key.
      if (e.KeyChar == '\r')
      {
        this.textBoxRename_Leave(sender, new EventArgs());
        e.Handled = true;
        return;
      }

      // Escape puts the old name back first, so closing the editor leaves the name unchanged.
      if (e.KeyChar == (char)27)
      {
        ControlFunctionItem item = textBoxRename.Tag as ControlFunctionItem;
        textBoxRename.Text = item.Name;
        this.textBoxRename_Leave(sender, new EventArgs());
        e.Handled = true;
      }
    }

    /// <summary>
    /// Commits the overlay's text as the new name only if the overlay is shown and the text
    /// differs, case-sensitively, then always hides the overlay. Many handlers call it to commit a
    /// pending rename.
    /// </summary>
    private void textBoxRename_Leave(object sender, EventArgs e)
    {
      if (textBoxRename.Visible)
      {
        ControlFunctionItem item = textBoxRename.Tag as ControlFunctionItem;
        if (item != null)
        {
          if (item.Name != textBoxRename.Text)
          {
            item.Name = textBoxRename.Text;
            ItemNotification(NotificationMode.Rename, item);
          }
        }
      }

      EnableRenameControls(-1);
    }

    private void EnableRenameControls(int index)
    {
      // A row index shows the overlay; -1 hides it.
      if (index >= 0)
      {
        Rectangle rect = listBoxVariables.GetItemRectangle(index);
        // Converts the list index to a visible row: index 7 with TopIndex 3, ItemHeight 13 and a
        // list top of 20 places the text box at y = 20 + 2 + 4 * 13 = 74.
        index -= listBoxVariables.TopIndex;

        // The label covers the row from 1 pixel in, and the text box starts 3 pixels further in.
        this.labelRename.SetBounds(
          listBoxVariables.Left + 1,
          listBoxVariables.Top + index * listBoxVariables.ItemHeight + 2,
          rect.Width - 2,
          listBoxVariables.ItemHeight);

        this.textBoxRename.SetBounds(
          listBoxVariables.Left + 4,
          listBoxVariables.Top + 2 + index * listBoxVariables.ItemHeight,
          rect.Width - 2,
          listBoxVariables.ItemHeight);

        this.labelRename.Visible = true;
        this.textBoxRename.Visible = true;

        this.labelRename.Enabled = true;
        this.textBoxRename.Enabled = true;
      }
      else
      {
        this.labelRename.Visible = false;
        this.textBoxRename.Visible = false;

        this.labelRename.Enabled = false;
        this.textBoxRename.Enabled = false;

        // Hidden controls are also moved out of view and shrunk to 1x1.
        this.labelRename.SetBounds(-200, -200, 1, 1);
        this.textBoxRename.SetBounds(-200, -200, 1, 1);
      }
    }

    /// <summary>
    /// Passes the change to every listed entry's control; nothing is sent while Data is null.
    /// </summary>
    private void ItemNotification(NotificationMode mode, ControlFunctionItem item)
    {
      SpecificationItemData data = (SpecificationItemData)this.Data;

      if (data != null)
      {
        foreach (ControlFunctionItem controlItem in listBoxVariables.Items)
        {
          controlItem.Function.Control.ItemNotification(mode, item);
        }
      }
    }

    #endregion

    #region Save Data

    /// <summary>
    /// Updates the data.
    /// </summary>
    public override void UpdateData()
    {
      // Each listed control writes its own values into the data; unknown-type entries not in the
      // list are left as they are.
      SpecificationItemData data = (SpecificationItemData)this.Data;

      if (data != null)
      {
        foreach (ControlFunctionItem controlItem in listBoxVariables.Items)
        {
          controlItem.Function.Control.UpdateData();
        }
      }
    }

    /// <summary>
    /// Updates the parameter string so that actual data are reflected.
    /// </summary>
    public override void UpdateParameterString()
    {
      SpecificationItemData data = (SpecificationItemData)this.Data;
      // An empty description or sheet name shows as the ThreeDots resource.
      string desc = string.IsNullOrEmpty(data.Description) ? Properties.Resources.ThreeDots : data.Description;
      string xls = string.IsNullOrEmpty(data.ExcelSheet) ? Properties.Resources.ThreeDots : data.ExcelSheet;

      // The count is of listed entries, so unknown-type entries in data.Items are not counted.
      this.Parameter = string.Format(Properties.Resources.SpecItemInfo, desc, xls, listBoxVariables.Items.Count);
    }

    #endregion

    #region Settings Data

    /// <summary>
    /// Gets the plate data.
    /// </summary>
    /// <value>The plate data.</value>
    public PlateData PlateData
    {
      get
      {
        // Null while no data is set.
        SpecificationItemData data = (SpecificationItemData)this.Data;
        return data == null ? null : data.PlateData;
      }
    }

    /// <summary>
    /// Gets the range data.
    /// </summary>
    /// <value>The range data.</value>
    public RangeData RangeData
    {
      get
      {
        // Null while no data is set.
        SpecificationItemData data = (SpecificationItemData)this.Data;
        return data == null ? null : data.RangeData;
      }
    }

    #endregion

    /// <summary>
    /// Writes the description into the data on every text change, which needs Data to be set.
    /// </summary>
    private void textBoxDescription_TextChanged(object sender, EventArgs e)
    {
      SpecificationItemData data = (SpecificationItemData)this.Data;
      data.Description = textBoxDescription.Text;
    }

    /// <summary>
    /// Writes the sheet name into the data on every text change, which needs Data to be set.
    /// </summary>
    private void textBoxExcelSheet_TextChanged(object sender, EventArgs e)
    {
      SpecificationItemData data = (SpecificationItemData)this.Data;
      data.ExcelSheet = textBoxExcelSheet.Text;
    }
  }
}
