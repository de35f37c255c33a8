/*
 * Builds a fixed-size modal dialog for an exception each time ShowDialog is called, from settings
 * stored by the constructor and the write-only properties, so those must be set before that call.
 * The exception's Message fills the label. Its ToString() text is computed once and shared by the
 * optional details box and the Copy and Save handlers. The form is disposed when ShowDialog
 * returns, so only the DialogResult outlives the call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace Garlario.At.Common
{
	public enum ExceptionMessageBoxButtons { OK, Custom }

	public enum ExceptionMessageBoxSymbol { Error }

	public enum ExceptionMessageBoxDefaultButton { Button1 }

	/// <summary>
	/// Shows an exception to the user: its message, and on request its details with buttons to copy
	/// or save them. The window is created only in ShowDialog.
	/// </summary>
	public class ExceptionMessageBox
	{
		public ExceptionMessageBox(Exception ex, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol,
			ExceptionMessageBoxDefaultButton defaultButton, string caption)
		{
			m_oException = ex;
			m_eButtons = buttons;
			m_sCaption = caption;
		}

		/// <summary>
		/// Text of the button that closes the box.
		/// </summary>
		public void SetButtonText(string sText)
		{
			m_sButtonText = sText;
		}

		public bool ShowMoreInformation { set { m_bShowMoreInformation = value; } }
		public bool Beep { set { m_bBeep = value; } }
		public bool ShowHelpButton { set { m_bShowHelpButton = value; } }
		public bool ShowSaveButton { set { m_bShowSaveButton = value; } }
		public bool ShowCopyClipboard { set { m_bShowCopyClipboard = value; } }
		public string Caption { set { m_sCaption = value; } }

		public DialogResult ShowDialog(IWin32Window owner)
		{
			string sDetails = m_oException.ToString();
			using (Form oForm = new Form()) {
				oForm.Text = m_sCaption;
				oForm.FormBorderStyle = FormBorderStyle.FixedDialog;
				oForm.MinimizeBox = false;
				oForm.MaximizeBox = false;
				oForm.HelpButton = m_bShowHelpButton;
				oForm.StartPosition = FormStartPosition.CenterParent;
				// Height 300 leaves room for the 170-pixel details box at y 80; 120 holds only the
				// icon, the message and the buttons.
				oForm.ClientSize = new Size(480, m_bShowMoreInformation ? 300 : 120);

				PictureBox oIcon = new PictureBox();
				oIcon.Image = SystemIcons.Error.ToBitmap();
				oIcon.SetBounds(12, 12, 32, 32);
				Label oMessage = new Label();
				oMessage.Text = m_oException.Message;
				oMessage.SetBounds(56, 12, 412, 60);
				oForm.Controls.Add(oIcon);
				oForm.Controls.Add(oMessage);

				if (m_bShowMoreInformation) {
					TextBox oDetails = new TextBox();
					oDetails.Multiline = true;
					oDetails.ReadOnly = true;
					oDetails.ScrollBars = ScrollBars.Both;
					oDetails.Text = sDetails;
					oDetails.SetBounds(12, 80, 456, 170);
					oForm.Controls.Add(oDetails);
				}

				// Buttons sit 12 pixels above the bottom edge: 300 - 36 = 264 with details, 120 -
				// 36 = 84 without.
				int iTop = oForm.ClientSize.Height - 36;
				Button oClose = new Button();
				// The custom text applies only with Custom buttons and a non-null text; otherwise
				// the button reads "OK".
				oClose.Text = (m_eButtons == ExceptionMessageBoxButtons.Custom && m_sButtonText != null) ? m_sButtonText : "OK";
				oClose.DialogResult = DialogResult.OK;
				oClose.SetBounds(388, iTop, 80, 24);
				oForm.Controls.Add(oClose);
				// As both accept and cancel button, it also makes Enter and Esc close the box with
				// OK.
				oForm.AcceptButton = oClose;
				oForm.CancelButton = oClose;

				if (m_bShowCopyClipboard) {
					Button oCopy = new Button();
					oCopy.Text = "Copy";
					oCopy.SetBounds(12, iTop, 80, 24);
					oCopy.Click += delegate { Clipboard.SetText(sDetails); };
					oForm.Controls.Add(oCopy);
				}
				if (m_bShowSaveButton) {
					Button oSave = new Button();
					oSave.Text = "Save...";
					// Copy and Save keep fixed places at x 12 and x 100, so Save does not move
					// left when Copy is hidden.
					oSave.SetBounds(100, iTop, 80, 24);
					oSave.Click += delegate {
						using (SaveFileDialog oDialog = new SaveFileDialog()) {
							oDialog.Filter = "Text files (*.txt)|*.txt";
							// Passing oForm as owner keeps the save dialog in front of the error
							// form.
							if (oDialog.ShowDialog(oForm) == DialogResult.OK) {
								File.WriteAllText(oDialog.FileName, sDetails);
							}
						}
					};
					oForm.Controls.Add(oSave);
				}

				if (m_bBeep) {
					// Played before the blocking ShowDialog, so the sound comes as the window
					// opens.
					SystemSounds.Hand.Play();
				}
				return oForm.ShowDialog(owner);
			}
		}

		private Exception m_oException;
		private ExceptionMessageBoxButtons m_eButtons;
		private string m_sCaption;
		private string m_sButtonText;
		private bool m_bShowMoreInformation;
		private bool m_bBeep;
		private bool m_bShowHelpButton;
		private bool m_bShowSaveButton;
		private bool m_bShowCopyClipboard;
	}
}
