/*
 * A modal dialog that edits a condition string of up to three groups, written as "(L op R) or (L
 * op R) or (L)". In each group op and R are optional. Execute shows the dialog and returns the
 * rebuilt string on OK, or the string it was given otherwise. When the form is shown, SetParameter
 * parses the string into three rows of combo boxes. The OK handler checks the rows and writes the
 * string back into m_sParameter. Add and Delete show or hide rows 2 and 3 and change the form's
 * height to fit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.XFluor.Device.Properties;
using System.Text;

namespace Garlario.At.XFluor.Device
{
    public partial class FormMeasureMode : Form
    {
        /// <summary>
        /// The modes offered in every left and right list.
        /// </summary>
        private List<PossibleModuleItem> m_sModes;
        /// <summary>
        /// Holds the incoming string until the form is shown, and the rebuilt string after OK.
        /// </summary>
        private string m_sParameter;

        /// <summary>
        /// On Cancel, or on OK rejected by validation, the caller's parameter is returned
        /// unchanged.
        /// </summary>
        public static String Execute(Control oParent, List<PossibleModuleItem> listOfMeasureModes, String parameter)
        {
            FormMeasureMode dialog = new FormMeasureMode(listOfMeasureModes, parameter);
            if (dialog.ShowDialog(oParent) == DialogResult.OK)
            {
                parameter = dialog.GetParameter();
            }
            return parameter;
        }

        public FormMeasureMode(List<PossibleModuleItem> listOfMeasureModes, String parameter)
        {
            m_sModes = listOfMeasureModes;
            m_sParameter = parameter;

            InitializeComponent();

            // Each mode object is added to all six left and right lists, so every row offers the
            // same choices.
            foreach (PossibleModuleItem mm in listOfMeasureModes)
            {
                comboBoxLeft1.Items.Add(mm);
                comboBoxLeft2.Items.Add(mm);
                comboBoxLeft3.Items.Add(mm);
                comboBoxRight1.Items.Add(mm);
                comboBoxRight2.Items.Add(mm);
                comboBoxRight3.Items.Add(mm);
            }
            
            // With no modes given, one shared "All" item goes into all six lists so the lists are
            // never empty.
            if (comboBoxLeft1.Items.Count == 0)
            {
                PossibleModuleItem possibleModuleItem = new PossibleModuleItem("All", "All");
                comboBoxLeft1.Items.Add(possibleModuleItem);
                comboBoxLeft2.Items.Add(possibleModuleItem);
                comboBoxLeft3.Items.Add(possibleModuleItem);
                comboBoxRight1.Items.Add(possibleModuleItem);
                comboBoxRight2.Items.Add(possibleModuleItem);
                comboBoxRight3.Items.Add(possibleModuleItem);
            }

            // Only row 1 starts visible, and the form height is cut to end just below it.
            groupBoxCondition2.Visible = false;
            groupBoxCondition3.Visible = false;
            ResizeForm(groupBoxCondition1);
        }

        private void FormMeasureMode_Shown(object sender, EventArgs e)
        {
            // The parameter is parsed only once the form is displayed, and then focus goes to the
            // first left list.
            SetParameter(m_sParameter);
            ActiveControl = comboBoxLeft1;
        }

        /// <summary>
        /// Returns shortName for a mode item or the text itself for an operator string. Returns an
        /// empty string when nothing is selected.
        /// </summary>
        private String GetIndex(ComboBox cb)
        {
            if (cb == null || cb.SelectedIndex < 0) return "";
            object oItem = cb.Items[cb.SelectedIndex];
            if (oItem is PossibleModuleItem) return ((PossibleModuleItem)oItem).shortName;
            if (oItem is String) return (String)oItem;
            return "";
        }

        /// <summary>
        /// Case-insensitive match on shortName or on the string item. When nothing matches, the
        /// current selection is left unchanged.
        /// </summary>
        private void SetIndex(ComboBox cb, String indexText)
        {
            for (int i = 0; i < cb.Items.Count; ++i)
            {
                object oItem = cb.Items[i];
                if (oItem is PossibleModuleItem && String.Compare(((PossibleModuleItem)oItem).shortName, indexText, true) == 0)
                {
                    cb.SelectedIndex = i;
                    return;
                }
                if (oItem is String && String.Compare((String)oItem, indexText, true) == 0)
                {
                    cb.SelectedIndex = i;
                    return;
                }
            }
        }

        internal string GetParameter()
        {
            return m_sParameter;
        }

        private void SetParameter(String parameter)
        {
            int idx = 1;

            // Splitting on both brackets and dropping empty pieces turns "(A op B) or (C)" into "A
            // op B", " or ", "C".
            String[] conds = parameter.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

            // hide optional cond2 and cond3 boxes
            // valid parameters must not begin with group2 or group3
            groupBoxCondition2.Visible = false;
            groupBoxCondition3.Visible = false;

            foreach (String cond in conds)
            {
                if (String.Compare(cond.Trim(), "or", true) == 0)
                {
                    // Each "or" piece moves the following pieces to the next row, so in that
                    // example "C" fills row 2.
                    idx++;
                    continue;
                }
                String[] parts = cond.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                String sLeft  = (parts.Length >= 1 ? parts[0] : "");
                String sAndOr = (parts.Length >= 2 ? parts[1] : "");
                // The right operand is always the last word, so an operator can be two words. For
                // "A x y B", parts 1 and 2 are joined into the operator "x y" and B is the right
                // operand.
                String sRight = (parts.Length >= 3 ? parts[parts.Length-1] : "");

                if (parts.Length == 4)
                    sAndOr = sAndOr + " " + parts[2];

                // Pieces that land past row 3 are ignored.
                switch (idx)
                {
                    case 1:
                        SetIndex(comboBoxLeft1, sLeft);
                        SetIndex(comboBoxAndOr1, sAndOr);
                        SetIndex(comboBoxRight1, sRight);
                        ResizeForm(groupBoxCondition1);
                        groupBoxCondition1.Visible = true;
                        break;
                    case 2:
                        SetIndex(comboBoxLeft2, sLeft);
                        SetIndex(comboBoxAndOr2, sAndOr);
                        SetIndex(comboBoxRight2, sRight);
                        ResizeForm(groupBoxCondition2);
                        groupBoxCondition2.Visible = true;
                        break;
                    case 3:
                        SetIndex(comboBoxLeft3, sLeft);
                        SetIndex(comboBoxAndOr3, sAndOr);
                        SetIndex(comboBoxRight3, sRight);
                        ResizeForm(groupBoxCondition3);
                        // Row 3 also shows row 2, so row 3 is never visible on its own.
                        groupBoxCondition2.Visible = true;
                        groupBoxCondition3.Visible = true;
                        break;
                     default:
                        break;
                }
            }
            Application.DoEvents();
        }

        private void ResizeForm(GroupBox groupBox)
        {
            // Keeps the width and sets the client height to the bottom of the given row plus the
            // button panel. For example, a row at Top 10 with Height 60 and a 40-pixel panel gives
            // a height of 110.
            ClientSize = new Size(ClientSize.Width, groupBox.Top + groupBox.Height + panelBottom.Height);
        }

        private void comboBoxAndOr1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The first operator entry (index 0), or no selection (-1), means no right operand.
            // The right list is cleared and disabled so OK writes only the left mode for this row.
            if (comboBoxAndOr1.SelectedIndex <= 0)
            {
                comboBoxRight1.SelectedIndex = -1;
                comboBoxRight1.Enabled = false;
            }
            else
            {
                comboBoxRight1.Enabled = true;
            }
        }

        private void comboBoxAndOr2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxAndOr2.SelectedIndex <= 0)
            {
                comboBoxRight2.SelectedIndex = -1;
                comboBoxRight2.Enabled = false;
            }
            else
            {
                comboBoxRight2.Enabled = true;
            }
        }

        private void comboBoxAndOr3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxAndOr3.SelectedIndex <= 0)
            {
                comboBoxRight3.SelectedIndex = -1;
                comboBoxRight3.Enabled = false;
            }
            else
            {
                comboBoxRight3.Enabled = true;
            }
        }

        /// <summary>
        /// Shared owner-draw handler for all six mode lists. It paints the background in highlight
        /// or back color, then draws the item's longName while the stored value stays shortName.
        /// The background is also painted for index -1, the closed box with nothing selected.
        /// </summary>
        private void comboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            SolidBrush sb = new SolidBrush(Color.Empty);
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                sb.Color = SystemColors.Highlight;
            else
                sb.Color = cb.BackColor;


            e.Graphics.FillRectangle(sb, e.Bounds);
            if (e.Index >= 0)
            {
                PossibleModuleItem pmi = cb.Items[e.Index] as PossibleModuleItem;
                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus
                    || (e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    sb.Color = SystemColors.HighlightText;
                else
                    sb.Color = cb.ForeColor;

                // Every item these lists receive in the constructor is a PossibleModuleItem, so
                // the cast finds one.
                e.Graphics.DrawString(pmi.longName, cb.Font, sb, e.Bounds);
            }
            // The brush is created for each draw call and released here.
            sb.Dispose();
        }
    
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Rows are revealed in order, 2 and then 3. Disabling Add after row 3 limits the
            // dialog to three rows.
            if (!groupBoxCondition2.Visible )
            {
                ResizeForm(groupBoxCondition2);
                groupBoxCondition2.Visible = true;
            }
            else if (!groupBoxCondition3.Visible )
            {
                ResizeForm(groupBoxCondition3);
                groupBoxCondition3.Visible = true;
                buttonAdd.Enabled = false;
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // Hides the last visible row and clears its three selections, so a hidden row adds
            // nothing to the string. With only row 1 left, that row is cleared but stays visible.
            if (groupBoxCondition3.Visible )
            {
                ResizeForm(groupBoxCondition2);
                groupBoxCondition3.Visible = false;
                comboBoxLeft3.SelectedIndex = -1;
                comboBoxAndOr3.SelectedIndex = -1;
                comboBoxRight3.SelectedIndex = -1;
                // Re-enabled because a row slot is free again.
                buttonAdd.Enabled = true;
            }
            else if (groupBoxCondition2.Visible)
            {
                ResizeForm(groupBoxCondition1);
                groupBoxCondition2.Visible = false;
                comboBoxLeft2.SelectedIndex = -1;
                comboBoxAndOr2.SelectedIndex = -1;
                comboBoxRight2.SelectedIndex = -1;
            }
            else
            {
                comboBoxLeft1.SelectedIndex = -1;
                comboBoxAndOr1.SelectedIndex = -1;
                comboBoxRight1.SelectedIndex = -1;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // transfer cond1:
           if (comboBoxLeft1.SelectedIndex == -1)
            {
                MessageBox.Show(this, Resources.ERR_SelectCondition, Text, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                comboBoxLeft1.Focus();
                return;
            }
            if(groupBoxCondition2.Visible && comboBoxLeft2.SelectedIndex == -1)
            {
                MessageBox.Show(this, Resources.ERR_SelectCondition, Text, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                comboBoxLeft2.Focus();
                return;
            }
            if (groupBoxCondition3.Visible && comboBoxLeft3.SelectedIndex == -1)
            {
                MessageBox.Show(this, Resources.ERR_SelectCondition, Text, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                comboBoxLeft3.Focus();
                return;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("(");
            sb.Append(GetIndex(comboBoxLeft1));
            // An operator and right operand are written only when both are selected. A row with an
            // operator but no right operand is written as "(A)".
            if (comboBoxAndOr1.SelectedIndex >= 0 && comboBoxRight1.SelectedIndex >= 0)
            {
                sb.Append(" ");
                sb.Append(GetIndex(comboBoxAndOr1));
                sb.Append(" ");
                sb.Append(GetIndex(comboBoxRight1));
            }
            sb.Append(")");

            // Visibility, not content, decides whether a row is written. The check above has
            // already made sure each visible row has a left mode.
            if (groupBoxCondition2.Visible)
            {
                sb.Append(" or (");
                sb.Append(GetIndex(comboBoxLeft2));
                if (comboBoxAndOr2.SelectedIndex >= 0 && comboBoxRight2.SelectedIndex >= 0)
                {
                    sb.Append(" ");
                    sb.Append(GetIndex(comboBoxAndOr2));
                    sb.Append(" ");
                    sb.Append(GetIndex(comboBoxRight2));
                }
                sb.Append(")");
            }

            if (groupBoxCondition3.Visible)
            {
                sb.Append(" or (");
                sb.Append(GetIndex(comboBoxLeft3));
                if (comboBoxAndOr3.SelectedIndex >= 0 && comboBoxRight3.SelectedIndex >= 0)
                {
                    sb.Append(" ");
                    sb.Append(GetIndex(comboBoxAndOr3));
                    sb.Append(" ");
                    sb.Append(GetIndex(comboBoxRight3));
                }
                sb.Append(")");
            }

            m_sParameter = sb.ToString();

            // Setting DialogResult closes the modal dialog, and ShowDialog in Execute returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
