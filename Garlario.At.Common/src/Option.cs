namespace Garlario.At.Common
{
	/// <summary>
	/// One entry of an <see cref="Garlario.At.Common.OptionList">OptionList</see>.
	/// </summary>
	public class Option
	{
		public Option(string sOptionStr)
		{
			m_sOptionStr = sOptionStr;
		}

		/// <summary>
		/// The option text as it was added.
		/// </summary>
		public string OptionStr
		{
			get { return m_sOptionStr; }
		}

		private string m_sOptionStr;
	}
}
