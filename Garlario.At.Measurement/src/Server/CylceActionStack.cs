using System.Collections.Generic;
using Garlario.At.Measurement.Server.Actions;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// CycleActionStack extends the (C#) Stack class for ICycle objects with a cycle
    /// set and ToString method to visualize the cycle hierarchy
    /// </summary>
    public class CylceActionStack : Stack<ICycleAction>    
    {
        /// <summary>
        /// This hides rather than overrides object.ToString, so a call through an object reference
        /// does not reach it.
        /// </summary>
        public string ToString()
        {            
            string tString = "";
            string subString = "";
            
            // Stack enumeration runs from the top, the innermost cycle, down to the bottom, so
            // prepending each entry puts the outermost cycle first.
            foreach (ICycleAction oAction in this)
            {
                // CurrentLoop is zero-based and is shown one-based, e.g. the first pass of a cycle
                // with 3 loops reads "ID=1:3".
                subString = string.Format("{0}={1}:{2}", oAction.ID, (oAction.CurrentLoop + 1), oAction.MaxLoops);

                if (tString.Length > 0)
                    tString = subString + "|" + tString;
                else
                    tString = subString;
            }

            return tString;
        }
    }
}
