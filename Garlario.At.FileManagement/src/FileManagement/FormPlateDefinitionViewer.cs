/*
 * A read-only dialog that lists one plate definition's name, grid, dimensions and well data as
 * Property/Value rows. Callers pass the plate with SetReadOnly and set Testmode and
 * MinWellDiameter before showing the form. OnLoad reads these values once and fills the list, so
 * later changes appear only when the form loads again. The single Close button ends the dialog
 * with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Garlario.At.FileManagement
{
	/// <summary>
	/// How the plate definition viewer is used.
	/// </summary>
	public enum ControlViewMode
	{
		NotInSimulationMode
	}

	/// <summary>
	/// Shows the dimensions of one plate definition, read only.
	/// </summary>
	public class FormPlateDefinitionViewer : Form
	{
		private ListView m_oListView;
		private Button m_oButtonClose;
		private PlateListItem m_oPlate;
		private ControlViewMode m_eViewMode;
		private bool m_bTestmode;
		/// <summary>
		/// Stays 0 until set, so a well of positive size is never marked unless a minimum is given.
		/// </summary>
		private int m_iMinWellDiameter;

		public FormPlateDefinitionViewer()
		{
			m_oListView = new ListView();
			m_oListView.View = View.Details;
			m_oListView.FullRowSelect = true;
			m_oListView.Location = new Point(8, 8);
			m_oListView.Size = new Size(384, 300);
			m_oListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_oListView.Columns.Add("Property", 200);
			m_oListView.Columns.Add("Value", 170);

			m_oButtonClose = new Button();
			m_oButtonClose.Text = "Close";
			m_oButtonClose.DialogResult = DialogResult.OK;
			m_oButtonClose.Location = new Point(312, 316);
			m_oButtonClose.Size = new Size(80, 24);
			m_oButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Text = "Plate definition";
			ClientSize = new Size(400, 348);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			// The same button is both accept and cancel button, so Enter and Esc both close the
			// dialog with the OK result the button carries.
			AcceptButton = m_oButtonClose;
			CancelButton = m_oButtonClose;
			Controls.Add(m_oListView);
			Controls.Add(m_oButtonClose);
		}

		/// <summary>
		/// The plate to show; it cannot be changed here.
		/// </summary>
		public void SetReadOnly(PlateListItem plate)
		{
			m_oPlate = plate;
		}

		public ControlViewMode ViewMode
		{
			set { m_eViewMode = value; }
		}

		/// <summary>
		/// In test mode the file of the plate definition is shown as well.
		/// </summary>
		public bool Testmode
		{
			set { m_bTestmode = value; }
		}

		/// <summary>
		/// Smallest well the reader measures (µm); a smaller well is marked.
		/// </summary>
		public int MinWellDiameter
		{
			set { m_iMinWellDiameter = value; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The list is cleared first so that loading the form again does not add every row a
			// second time; with no plate the list stays empty.
			m_oListView.Items.Clear();
			if (m_oPlate == null)
			{
				return;
			}

			PlateListItem.PlateItemValue oValue = m_oPlate.PlateListItemValue;
			// ToString gives the plate's name, or the file name without extension when the
			// definition has no name.
			AddRow("Name", m_oPlate.ToString());
			if (m_bTestmode)
			{
				AddRow("File", m_oPlate.FullPath);
			}
			AddRow("Rows x columns", m_oPlate.PlateSizeRows + " x " + m_oPlate.PlateSizeCols);
			AddRow("Width X [µm]", oValue.PlateWidthX);
			AddRow("Width Y [µm]", oValue.PlateWidthY);
			AddRow("Height [µm]", oValue.PlateHeight);
			AddRow("Height with cover [µm]", oValue.PlateHeightWithCover);
			AddRow("Height tolerance [µm]", oValue.HeightTolerance);
			AddRow("Skirt height [µm]", oValue.SkirtHeight);
			AddRow("Well shape", oValue.Topshape);
			AddRow("Well size X [µm]", oValue.RectWell.Width);
			AddRow("Well size Y [µm]", oValue.RectWell.Height);
			AddRow("Working volume [µl]", oValue.WorkingVolume);
			// The smaller of the two well sizes is checked. With a minimum of 5000 µm, a well of
			// 6000 x 4500 µm is marked because 4500 < 5000, while one of 6000 x 5500 µm is not.
			if (Math.Min(oValue.RectWell.Width, oValue.RectWell.Height) < m_iMinWellDiameter)
			{
				ListViewItem oItem = AddRow("Wells smaller than the reader's minimum [µm]", m_iMinWellDiameter);
				oItem.ForeColor = Color.Red;
			}
		}

		private ListViewItem AddRow(string sName, object oValue)
		{
			// Numbers and the shape enum go through Convert.ToString with the user's culture. The
			// item is returned so that a caller can style the row, as the well warning does.
			ListViewItem oItem = new ListViewItem(new string[] { sName, Convert.ToString(oValue, CultureInfo.CurrentCulture) });
			m_oListView.Items.Add(oItem);
			return oItem;
		}
	}
}
