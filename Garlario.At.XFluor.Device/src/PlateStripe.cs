/*
 * Lets the user choose a plate definition for a measurement from an owner-drawn combo box, and
 * writes the chosen plate's geometry plus cover and barcode flags into the stripe's PlateData.
 * InitializeData lists the available plates that pass checkPlateDimensions, then puts the valid
 * favorites from XFluorSettings above them through the Favorites setter. When the combo box loses
 * focus, the selected plate moves to the front of the favorites, and the trimmed list is written
 * back to the settings and redrawn. A FileSystemWatcher on the plate definition folder rebuilds
 * the whole list when a file is created there, keeping the current selection.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Resources;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.Common.Results;
using Garlario.At.XFluor.Core;
using Garlario.At.FileManagement;
using Garlario.At.XFluor.Device.Properties;

namespace Garlario.At.XFluor.Device
{
	public class PlateStripe : StripesBar
	{
        private Garlario.At.Common.Controls.GarlarioComboBox comboBoxPlates;
        private Garlario.At.Common.Controls.GarlarioLabel label1;
        private Garlario.At.Common.Controls.GarlarioCheckBox checkBoxWithCover;
        private Garlario.At.Common.Controls.GarlarioLinkLabel linkLabelPartOfPlate;
        private Garlario.At.Common.Controls.GarlarioButton buttonDetails;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Number of favorite rows now at the top of comboBoxPlates. The Favorites setter removes
        /// exactly this many rows from index 0, so it must always match the rows actually inserted.
        /// </summary>
        private int m_inrFavorites = 0;
        /// <summary>
        /// Name of the last created file the watcher handled; a further Created event with the same
        /// name is ignored.
        /// </summary>
        private string m_sNewFile = "";

        /// <summary>
        /// SynchronizingObject is this control, so Created events run on the UI thread and may
        /// touch the combo box directly.
        /// </summary>
        private FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Array behind Favorites; it stays null until the setter is first called.
        /// </summary>
        private PlateListItem[] m_oFavorites = null;
        private System.Windows.Forms.CheckBox checkBoxBarcode;

        public PlateStripe()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlateStripe));
            this.comboBoxPlates = new Garlario.At.Common.Controls.GarlarioComboBox();
            this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
            this.checkBoxWithCover = new Garlario.At.Common.Controls.GarlarioCheckBox();
            this.linkLabelPartOfPlate = new Garlario.At.Common.Controls.GarlarioLinkLabel();
            this.buttonDetails = new Garlario.At.Common.Controls.GarlarioButton();
            this.fileSystemWatcher = new System.IO.FileSystemWatcher();
            this.checkBoxBarcode = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxPlates
            // 
            resources.ApplyResources(this.comboBoxPlates, "comboBoxPlates");
            this.comboBoxPlates.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxPlates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPlates.FormattingEnabled = true;
            this.comboBoxPlates.Name = "comboBoxPlates";
            this.comboBoxPlates.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxPlates_DrawItem);
            this.comboBoxPlates.SelectedIndexChanged += new System.EventHandler(this.comboBoxPlates_SelectedIndexChanged);
            this.comboBoxPlates.Leave += new System.EventHandler(this.comboBoxPlates_Leave);
            this.comboBoxPlates.DropDown += new System.EventHandler(this.comboBoxPlates_DropDown);
            this.comboBoxPlates.Click += new System.EventHandler(this.comboBoxPlates_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxWithCover
            // 
            resources.ApplyResources(this.checkBoxWithCover, "checkBoxWithCover");
            this.checkBoxWithCover.Name = "checkBoxWithCover";
            this.checkBoxWithCover.CheckedChanged += new System.EventHandler(this.checkBoxWithCover_CheckedChanged);
            // 
            // linkLabelPartOfPlate
            // 
            resources.ApplyResources(this.linkLabelPartOfPlate, "linkLabelPartOfPlate");
            this.linkLabelPartOfPlate.Name = "linkLabelPartOfPlate";
            this.linkLabelPartOfPlate.TabStop = true;
            this.linkLabelPartOfPlate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelPartOfPlate_LinkClicked);
            // 
            // buttonDetails
            // 
            resources.ApplyResources(this.buttonDetails, "buttonDetails");
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
            // 
            // fileSystemWatcher
            // 
            this.fileSystemWatcher.EnableRaisingEvents = true;
            this.fileSystemWatcher.SynchronizingObject = this;
            this.fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(this.fileSystemWatcher_Created);
            // 
            // checkBoxBarcode
            // 
            resources.ApplyResources(this.checkBoxBarcode, "checkBoxBarcode");
            this.checkBoxBarcode.Name = "checkBoxBarcode";
            this.checkBoxBarcode.UseVisualStyleBackColor = true;
            this.checkBoxBarcode.CheckedChanged += new System.EventHandler(this.checkBoxBarcode_CheckedChanged);
            // 
            // PlateStripe
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.checkBoxBarcode);
            this.Controls.Add(this.comboBoxPlates);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.linkLabelPartOfPlate);
            this.Controls.Add(this.checkBoxWithCover);
            this.Controls.Add(this.buttonDetails);
            this.Name = "PlateStripe";
            this.Parameter = "";
            this.Click += new System.EventHandler(this.PlateStripe_Click);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlateStripe_MouseDown);
            this.Controls.SetChildIndex(this.buttonDetails, 0);
            this.Controls.SetChildIndex(this.checkBoxWithCover, 0);
            this.Controls.SetChildIndex(this.linkLabelPartOfPlate, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.comboBoxPlates, 0);
            this.Controls.SetChildIndex(this.checkBoxBarcode, 0);
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Clears only the bookkeeping, not the rows; callers clear comboBoxPlates.Items first so
        /// the setter's RemoveAt loop does not remove ordinary plate rows.
        /// </summary>
        private void resetFavorites()
        {
            m_oFavorites = null;
            m_inrFavorites = 0;
        }

        public override void InitializeData()
        {
            PlateData objPlateData = (PlateData)Data;
            if (objPlateData != null)
            {
                fileSystemWatcher.Path = new FileHandling().PlateDefinitionFolder;

                // The list is cleared and the favorite count reset before refilling, so the
                // Favorites assignment below removes nothing.
                comboBoxPlates.Items.Clear();
                resetFavorites();
                PlateListItem[] plateListItems = objPlateData.AvailableFiles;
                foreach (PlateListItem p in plateListItems)
                {
                    if (checkPlateDimensions(p, objPlateData))
                    {
                        comboBoxPlates.Items.Add(p);
                    }
                }

                // Favorites are filtered with the same rule as the plate list. A plate that is
                // both a favorite and available is listed twice: once in the top block and once
                // below it.
                List<PlateListItem> validFavorites = new List<PlateListItem>();
                for (int i = 0; i < XFluorSettings.FavoritePlates.Count; ++i)
                {
                    if (checkPlateDimensions(XFluorSettings.FavoritePlates[i], objPlateData))
                    {
                        validFavorites.Add(XFluorSettings.FavoritePlates[i]);
                    }
                }
                Favorites = validFavorites.ToArray();

                // The count includes the favorites, so this returns only when no plate at all fits
                // the device; the cover box and the selection are then left as they were.
                if (comboBoxPlates.Items.Count == 0)
                {
                    buttonDetails.Enabled = false;
                    return;
                }

                // Setting Checked raises checkBoxWithCover_CheckedChanged, which writes the same
                // value back into PlateData.
                checkBoxWithCover.Checked = objPlateData.WithCover;
                if (objPlateData.PlateName != null)
                {
                    // FindStringExact is a case-insensitive whole-name match that returns the first hit.
                    // Favorites sit at the top, so a favorite row can be selected. No match gives
                    // -1, which clears the selection.
                    comboBoxPlates.SelectedIndex = comboBoxPlates.FindStringExact(objPlateData.PlateName.ToString());
                }
                else
                {
                    comboBoxPlates.SelectedIndex = -1;
                }
            }
        }

		/// <summary>
		/// Syncs the barcode box with PlateData and keeps the select-a-plate error next to the
		/// combo box while PlateFileName is null or empty; an empty message clears it.
		/// </summary>
		public override void UpdateControlState()
		{
			PlateData objPlateData = (PlateData)Data;
			if (objPlateData != null)
			{
			    checkBoxBarcode.Visible = objPlateData.HasBarcode;
			    // Setting Checked raises checkBoxBarcode_CheckedChanged, which writes the same
			    // value back.
			    checkBoxBarcode.Checked = objPlateData.ReadBarcode;
				if(string.IsNullOrEmpty(objPlateData.PlateFileName))
				{
					ErrorProviderStripe.SetError(comboBoxPlates, Resources.ERR_SelectPlate);
				}
				else
				{
					ErrorProviderStripe.SetError(comboBoxPlates, string.Empty);
				}
			}
        }

        /// <summary>
        /// Builds the stripe's summary text from the plate name and adds the cover marker after a
        /// space when WithCover is set. If PlateName is null, Parameter keeps its previous value.
        /// </summary>
        public override void UpdateParameterString()
        {
            PlateData objPlateData = Data as PlateData;
            if (objPlateData != null && objPlateData.PlateName != null)
            {
                string sParameter = objPlateData.PlateName.ToString();

                if (objPlateData.WithCover)
                    sParameter += " " + Resources.MarkerWithCover;

                Parameter = sParameter;
            }
        }

		#region Properties
        /// <summary>
        /// Lets derived stripes hide or drive the cover check box without reaching the private
        /// control.
        /// </summary>
        protected bool checkBoxWithCoverVisibility
        {
            get { return checkBoxWithCover.Visible; }
            set { checkBoxWithCover.Visible = value; }
        }
        protected bool checkBoxWithCoverChecked
        {
            get { return checkBoxWithCover.Checked; }
            set { checkBoxWithCover.Checked = value; }
        }
        /// <summary>
        /// The getter returns null until the first assignment. The setter removes the old favorite
        /// rows from the top, then inserts the new array in order at indexes 0 to n-1. For example,
        /// with 2 old and 3 new favorites, rows 0 and 1 are removed and rows 0 to 2 become the new
        /// ones. A null value throws at Length.
        /// </summary>
        public PlateListItem[] Favorites
        {
            get
            {
                return m_oFavorites;
            }
            set
            {
                for (int i = 0; i < m_inrFavorites; ++i)
                {
                    comboBoxPlates.Items.RemoveAt(0);
                }
                m_oFavorites = value;

                m_inrFavorites = m_oFavorites.Length;
                for (int i = 0; i < m_inrFavorites; ++i)
                {
                    comboBoxPlates.Items.Insert(i, m_oFavorites[i]);
                }
            }
        }
		#endregion

        /// <summary>
        /// Assumes Data holds a PlateData.
        /// </summary>
        private void checkBoxWithCover_CheckedChanged(object sender, System.EventArgs e)
        {
            PlateData objPlateData = Data as PlateData;
            objPlateData.WithCover = this.checkBoxWithCover.Checked;
        }

        private void linkLabelPartOfPlate_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            CreateStripeFromKey("idPlateRange", this);
        }

        private void buttonDetails_Click(object sender, System.EventArgs e)
        {
            PlateData objPlateData = (PlateData)Data;
            if (objPlateData != null)
            {
                FormPlateDefinitionViewer planeDefViewer = new FormPlateDefinitionViewer();
                planeDefViewer.SetReadOnly(objPlateData.PlateName);
                planeDefViewer.ViewMode = ControlViewMode.NotInSimulationMode;
                planeDefViewer.Testmode = XFluorSettings.TestMode;
                // The viewer gets the smaller of the device's minimum well sizes; for X 3 and Y 5
                // it gets 3. Device must be an XFluorDeviceReaderBase.
                planeDefViewer.MinWellDiameter = Math.Min(((XFluorDeviceReaderBase)objPlateData.Device).MinWellSizeX, ((XFluorDeviceReaderBase)objPlateData.Device).MinWellSizeY);
                planeDefViewer.ShowDialog(this);
            }
        }

        public void PlateRangeChanged(Object objSender, EventArgs evt)
        {

        }

        /// <summary>
        /// Runs because DrawMode is OwnerDrawFixed. An index of -1, for example an empty edit area,
        /// draws nothing.
        /// </summary>
        private void comboBoxPlates_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                e.DrawBackground();

                // The last favorite row gets two gray lines along its bottom edge, marking where
                // the favorites end. With Bounds.Y 30 and Height 15, separatorY is 45 and the
                // lines fall at 44 and 42.
                if(m_inrFavorites > 0 && e.Index == (m_inrFavorites - 1) )
                {
                    Int32 separatorY = e.Bounds.Y + e.Bounds.Height;
                    // No separator is drawn in the closed combo's edit area, where the selected
                    // item is shown.
                    if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.ComboBoxEdit)
                    {
                        e.Graphics.DrawLine(new Pen(Color.Gray, 1),
                                            e.Bounds.X,
                                            separatorY-1,
                                            e.Bounds.X + e.Bounds.Width,
                                            separatorY-1);
                        e.Graphics.DrawLine(new Pen(Color.Gray, 1),
                                            e.Bounds.X,
                                            separatorY-3,
                                            e.Bounds.X + e.Bounds.Width,
                                            separatorY-3);
                    }
                }

                // Draws the item's ToString text, the same text FindStringExact matches in
                // InitializeData.
                e.Graphics.DrawString(comboBoxPlates.Items[e.Index].ToString(),
                                        e.Font,
                                        new SolidBrush(e.ForeColor),
                                        e.Bounds,
                                        StringFormat.GenericDefault);

                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// Copies the selected plate's geometry into PlateData; a negative index, meaning no
        /// selection, changes nothing. Assumes Data holds a PlateData.
        /// </summary>
        private void comboBoxPlates_SelectedIndexChanged(object sender,
                                                         System.EventArgs e)
        {
            PlateData objPlateData = Data as PlateData;
            Int32 selectedPlateIndex = comboBoxPlates.SelectedIndex;
            if (selectedPlateIndex < 0)
                return;
            PlateListItem plateListItem = comboBoxPlates.Items[selectedPlateIndex] as PlateListItem;
            if (plateListItem != null)
            {
                objPlateData.WorkingVolume = plateListItem.PlateListItemValue.WorkingVolume;
                objPlateData.WellSize = plateListItem.PlateListItemValue.RectWell;
                objPlateData.WellShape = plateListItem.PlateListItemValue.Topshape;

                objPlateData.PlateHeight = plateListItem.PlateHeight;
                objPlateData.PlateHeightWithCover = plateListItem.PlateListItemValue.PlateHeightWithCover;
                objPlateData.HeightTolerance = plateListItem.PlateListItemValue.HeightTolerance;
                objPlateData.PlateWidthX = plateListItem.PlateWidthX;
                objPlateData.PlateWidthY = plateListItem.PlateWidthY;
                objPlateData.PlateSizeCols = plateListItem.PlateSizeCols;
                objPlateData.PlateSizeRows = plateListItem.PlateSizeRows;
                // PlateName is set last, then UpdateControlState refreshes the error marker and
                // the barcode box from the updated data.
                objPlateData.PlateName = plateListItem;
                UpdateControlState();
            }
        }

        private void comboBoxPlates_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Before the list opens, trims the favorites to XFluorSettings.NrOfFavoritePlates. For
        /// example, 5 favorites with a limit of 3 lose the last two. Rebuilding the rows shifts
        /// indexes, so the previous item is selected again afterwards.
        /// </summary>
        private void comboBoxPlates_DropDown(object sender, System.EventArgs e)
        {
            PlateListItem selectedItem = comboBoxPlates.SelectedItem as PlateListItem;
            List<PlateListItem> currentFavorites = new List<PlateListItem>();
            currentFavorites.AddRange(Favorites);
            while (XFluorSettings.NrOfFavoritePlates < currentFavorites.Count)
            {
                currentFavorites.RemoveAt(currentFavorites.Count - 1);
            }
            Favorites = currentFavorites.ToArray();
            m_inrFavorites = Math.Min(m_inrFavorites, XFluorSettings.NrOfFavoritePlates);
            comboBoxPlates.SelectedItem = selectedItem;
        }

        /// <summary>
        /// Index 0 is already the first favorite and -1 is no selection; in both cases the
        /// favorites stay as they are.
        /// </summary>
        private void comboBoxPlates_Leave(object sender, System.EventArgs e)
        {
            Int32 selectios = comboBoxPlates.SelectedIndex;

            
            PlateData objPlateData = Data as PlateData;
            if(selectios > 0)
            {
                List<PlateListItem> currentFavorites = new List<PlateListItem>();
                currentFavorites.AddRange(Favorites);
                
                // Remove and then Insert at 0 moves the plate to the front without duplicating it.
                // Favorites [A,B,C] with C selected become [C,A,B]; picking D from the full list
                // with a limit of 3 gives [D,A,B].
                currentFavorites.Remove(objPlateData.PlateName);
                currentFavorites.Insert(0, objPlateData.PlateName);
                while (XFluorSettings.NrOfFavoritePlates < currentFavorites.Count)
                {
                    currentFavorites.RemoveAt(currentFavorites.Count - 1);
                }
                // The settings list is replaced as a whole, so the next InitializeData starts from
                // this order.
                XFluorSettings.FavoritePlates.Clear();
                XFluorSettings.FavoritePlates.AddRange(currentFavorites.ToArray());
                
                Favorites = currentFavorites.ToArray();
                m_inrFavorites = Math.Min(m_inrFavorites, XFluorSettings.NrOfFavoritePlates);
            }
            // Rows have shifted, so the plate stored in PlateData is selected again by item rather
            // than by index.
            comboBoxPlates.SelectedItem = objPlateData.PlateName;
        }

        private void PlateStripe_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// A click on the stripe's background moves focus off the combo box, so its Leave handler
        /// runs and the favorites are updated.
        /// </summary>
        private void PlateStripe_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if(comboBoxPlates.Focused)
            {
                buttonDetails.Focus();
            }
        }

        private void fileSystemWatcher_Created(object sender, System.IO.FileSystemEventArgs e)
        {
            // Skips a repeated Created event for the same file name so the list is not rebuilt
            // twice.
            if (e.Name != m_sNewFile)
            {
                PlateListItem selectedPlateListItem = comboBoxPlates.SelectedItem as PlateListItem;

                comboBoxPlates.Items.Clear();
                resetFavorites();

                // InitializeData clears and refills the list and selects by PlateData.PlateName;
                // the previous combo item is then reselected, which raises SelectedIndexChanged if
                // the index changes.
                InitializeData();

                if (selectedPlateListItem != null)
                {
                    comboBoxPlates.SelectedItem = selectedPlateListItem;
                }
                m_sNewFile = e.Name;
            }
        }

        /// <summary>
        /// Checks whether the plate's well size, height and width fit the device.
        /// </summary>
        protected virtual bool checkPlateDimensions(PlateListItem plate, PlateData objData)
        {
            // The highest plate height, with or without cover, plus the height tolerance gives the
            // height limit. For example, 14, 16 and tolerance 1 give 17.
            Boolean blnResult = true;
            Int32 maximalHeight = Math.Max(plate.PlateListItemValue.PlateHeight, plate.PlateListItemValue.PlateHeightWithCover);
            maximalHeight = maximalHeight + plate.PlateListItemValue.HeightTolerance;

            // A plate passes only if well width and height reach the device minimums, this.Height
            // does not exceed the height limit, and both plate widths stay within the device
            // maximums. DeviceXFluor must be an XFluorDeviceReaderBase.
            blnResult = (plate.PlateListItemValue.RectWell.Width >= ((XFluorDeviceReaderBase)objData.DeviceXFluor).MinWellSizeX);
            blnResult = blnResult && !(plate.PlateListItemValue.RectWell.Height < ((XFluorDeviceReaderBase)objData.DeviceXFluor).MinWellSizeY);
            blnResult = blnResult && !(this.Height > maximalHeight);
            blnResult = blnResult && !(plate.PlateListItemValue.PlateWidthX > ((XFluorDeviceReaderBase)objData.DeviceXFluor).MaximalPlateWithX);
            blnResult = blnResult && !(plate.PlateListItemValue.PlateWidthY > ((XFluorDeviceReaderBase)objData.DeviceXFluor).MaximalPlateWithY);


            return blnResult;
        }

        /// <summary>
        /// Assumes Data holds a PlateData; this also runs when UpdateControlState sets Checked.
        /// </summary>
        private void checkBoxBarcode_CheckedChanged(object sender, EventArgs e)
        {
            PlateData objPlateData = Data as PlateData;
            objPlateData.ReadBarcode = checkBoxBarcode.Checked;
        }

    }
}
