using System;
using System.Collections.Generic;
using System.Resources;

namespace Garlario.At.Common
{
	/// <summary>
	/// Error text of a <see cref="GarlarioException"/>. The message is a resource key, a key with
	/// arguments separated by '|' ("ERR_READ_FROM_QUEUE|COM1") or plain text. The key is looked up
	/// in the resource manager and formatted with the '|' arguments followed by the given ones;
	/// where no resource text is found the message itself is formatted with the given arguments
	/// (or, without placeholders, shown with them behind it). It never throws, as it is
	/// built inside exception constructors.
	/// </summary>
	public class ErrorMessage
	{
		public ErrorMessage(string message)
			: this(null, message, null)
		{
		}

		public ErrorMessage(string message, params object[] args)
			: this(null, message, args)
		{
		}

		public ErrorMessage(ResourceManager rm, string message)
			: this(rm, message, null)
		{
		}

		public ErrorMessage(ResourceManager rm, string message, params object[] args)
		{
			m_sErrorMessageText = Build(rm, message ?? "", args ?? new object[0]);
		}

		public string ErrorMessageText
		{
			get { return m_sErrorMessageText; }
		}

		private static string Build(ResourceManager rm, string message, object[] args)
		{
			string[] arrParts = message.Split('|');
			List<object> lstArgs = new List<object>();
			for (int i = 1; i < arrParts.Length; i++) {
				lstArgs.Add(arrParts[i]);
			}
			lstArgs.AddRange(args);

			string sText = null;
			if (rm != null) {
				try {
					sText = rm.GetString(arrParts[0]);
				} catch (Exception) {
					sText = null;
				}
			}
			if (sText == null) {
				// No resource text: the message itself, formatted with the arguments where it has
				// placeholders (an already looked-up text), else with the arguments behind it.
				sText = message;
				if (message.IndexOf('{') >= 0) {
					try {
						return string.Format(message, args);
					} catch (FormatException) {
						return message;
					}
				}
				if (args.Length > 0) {
					sText += " (" + string.Join(", ", args) + ")";
				}
				return sText;
			}
			try {
				return string.Format(sText, lstArgs.ToArray());
			} catch (FormatException) {
				return sText;
			}
		}

		private string m_sErrorMessageText;
	}
}
