/*
 * Builds a Range of strings from bounds or an array through the base class, or by splitting a text
 * into tokens and adding each one.
 */
using System;
using System.Text.RegularExpressions;

using log4net;

namespace Garlario.At.Common
{
	public class StringRange: Range<string>
    {

        public StringRange()
        {
        }
        public StringRange( string[] arrInit, RangeSortMode sortMode ) 
            : base ( arrInit, sortMode )
        {
        }

        public StringRange(string sMin, string sMax) 
            : base( sMin, sMax )
        {
        }
        public StringRange(string range)
        {
            this.Parse(range);
        }
        public bool Parse(string sRange)
        {

            // The pattern also matches empty text between tokens, hence the length check; "a1,
            // b.*;c-d" yields a1, b.* and c-d, any other character separates tokens, and Parse
            // always returns true.
            Regex matchExpression = new Regex(@"(?<value>([\w\.\*\-_]+))*", RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

            for(Match m = matchExpression.Match(sRange); m.Success; m = m.NextMatch())
            {
                if(m.Groups["value"].Length > 0)
                {
                    string val = m.Groups["value"].ToString();
                    this.Add(val);
                }
            }
            return true;
        }
    }
}
