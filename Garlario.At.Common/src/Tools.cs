/*
 * Collects static helpers. Two check whether a type, or an object's runtime type, equals or
 * derives from another by walking base classes. ClipText shortens a control's text with a trailing
 * ellipsis until it fits the visible area and can show the full text in a tooltip.
 */
using System.Windows.Forms;
using System;


namespace Garlario.At.Common
{
	public class Tools
	{
		/// <summary>
		/// A type counts as inherited from itself. Only the base-class chain is followed, so
		/// implemented interfaces never match.
		/// </summary>
		public static bool IsInheritedFrom(Type t, Type inherited) {
			while (t != null) {
				if (t == inherited) return true;
				t = t.BaseType;
			}
			return false;
		}
		/// <summary>
		/// Compares the runtime types of both objects, so the second argument is used only for its
		/// type.
		/// </summary>
		public static bool IsInheritedFrom(object o, object inherited) {
			Type t1 = o.GetType();
			Type t2 = inherited.GetType();
			while (t1 != null) {
				if (t1 == t2) return true;
				t1 = t1.BaseType;
			}
			return false;
		}



		/// <summary>
		/// Uses the control's current text, which after an earlier clip is already the shortened
		/// one.
		/// </summary>
		public static void ClipText(Control ctrl)
		{
			ClipText(ctrl, ctrl.Text);
		}

		public static void ClipText(Control ctrl, string text)
		{
			ClipText(ctrl, text, null);
		}

		public static void ClipText(Control ctrl, string text, ToolTip toolTip)
		{
			using (System.Drawing.Graphics p_cGraphics = ctrl.CreateGraphics()) {
				string strOldText = text;
				System.Drawing.SizeF objStringSize = p_cGraphics.MeasureString(text, ctrl.Font);
				System.Drawing.RectangleF rect = p_cGraphics.VisibleClipBounds;
				// The first pass keeps Length - 3 characters plus "...", so "abcdefgh" becomes
				// "abcde...", then "abcd...". Text under 3 characters is never clipped.
				int intIndex = text.Length - 3;
				// Clipping stops once no characters are left to drop.
				while (objStringSize.Width > rect.Width && intIndex >= 0) {
					text = text.Substring(0, intIndex--) + "...";
					objStringSize = p_cGraphics.MeasureString(text, ctrl.Font);
				}
				if (toolTip != null) {
					// Compares against the original text, so the tooltip is cleared when
					// nothing was clipped.
					if (strOldText == text) {
						toolTip.SetToolTip(ctrl, "");
					} else {
						toolTip.SetToolTip(ctrl, strOldText);
					}
				}
				ctrl.Text = text;
			}
		}
	}
}
