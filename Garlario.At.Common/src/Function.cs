/*
 * Parses text such as Read(a|b) into a function name and an OptionList, passing any parenthesised
 * option text to OptionList.AppendOptions.
 */
using System.Text.RegularExpressions;

namespace Garlario.At.Common
{
	public class Function
	{
		private string m_sFunctionName;
		private readonly OptionList m_lstOptions = new OptionList();

		public Function(string sFunctionStr)
		{
      Regex r = new Regex("((?<function>\\w+)\\|?)*(\\(((?<options>[\\w\\|]+)?)+\\))?",
                  RegexOptions.CultureInvariant 
                  | RegexOptions.ExplicitCapture);
			Match m = r.Match(sFunctionStr);
			// A group's text is its last capture, so in "a|b(x)" the name is b. With no leading
			// word, the name stays null and the options are ignored.
			if (m.Success && m.Groups["function"].Length > 0) {
				m_sFunctionName = m.Groups["function"].ToString();
				string options = m.Groups["options"].ToString();
				if (options.Length > 0) {
					m_lstOptions.AppendOptions(options);
				}
			}
		}

		public string FunctionName
		{
			get { return m_sFunctionName; }
			set { m_sFunctionName = value; }
		}

		public OptionList Options
		{
			get { return m_lstOptions; }
		}

		public void AppendOptions(string sOptionsStr)
		{
			m_lstOptions.AppendOptions(sOptionsStr);
		}
	}
}
