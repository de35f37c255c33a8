/*
 * A list of name pairs; the item constructor takes the long name first, the opposite of the order
 * in which the fields are declared.
 */
using System.Collections.Generic;

namespace Garlario.At.Common
{
	public class PossibleModuleItems : List<PossibleModuleItem>
	{
		public PossibleModuleItems()
		{
		}
	}

	public class PossibleModuleItem
	{
        public string shortName;
        public string longName;

		public PossibleModuleItem(string longName, string shortName)
		{
			this.shortName = shortName;
            this.longName = longName;
		}	
	}
}
