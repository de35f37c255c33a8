using System;
using System.Text;

namespace Garlario.At.Common.Xml
{
	public class Encoding
	{
		/// <summary>
		/// Encode a text for use in Xml doc.
		/// </summary>
		/// <param name="text">The text to be encoded for use in Xml</param>
		/// <returns>The Xml-encoded text</returns>
		/// <remarks>Documented by Dev08, 2007-07-24</remarks>
		public static string Encode(string text)
		{
			StringBuilder strbuilder = new StringBuilder();

			for(int i = 0; i < text.Length; i++)
			{
				switch(text[i])
				{
					// Only '<', '>' and '%' are escaped, as percent codes and not as XML entities.
					// '%' must be escaped so that Decode can reverse the result.
					case '<':
						strbuilder.Append("%3C");
						break;
					case '>':
						strbuilder.Append("%3E");
						break;
					case '%':
						strbuilder.Append("%25");
						break;
					default:
						strbuilder.Append(text[i]);
						break;
				}
			}

			return strbuilder.ToString();
		}

		/// <summary>
		/// Decodes a text that was encoded for use in Xml.
		/// </summary>
		/// <param name="text">The Xml-encoded text</param>
		/// <returns>The decoded text</returns>
		/// <remarks>Documented by Dev08, 2007-07-24</remarks>
		public static string Decode(string text)
		{
			StringBuilder strbuilder = new StringBuilder();

			for(int i = 0; i < text.Length; i++)
			{
				if(text[i] == '%')
				{
					try
					{
						// Reads two hex digits in either case. A '%' too close to the end throws;
						// that exception is swallowed and the '%' is dropped.
						int c0 = (char.IsDigit(text[i+1]) ? text[i+1]-'0' : (text[i+1]|('a'-'A'))-'a'+10);
						int c1 = (char.IsDigit(text[i+2]) ? text[i+2]-'0' : (text[i+2]|('a'-'A'))-'a'+10);
						// Only values up to 0xFF can be produced. For example, "%3C" gives 3*16+12
						// = 60, which is '<'.
						strbuilder.Append(System.Convert.ToChar(c0 << 4 | c1));
						i += 2;
					}
					catch(Exception)
					{
					}
				}
				else
				{
					strbuilder.Append(text[i]);
				}
			}

			return strbuilder.ToString();
		}

	}
}
