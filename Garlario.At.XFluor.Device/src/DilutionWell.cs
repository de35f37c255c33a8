/*
 * Holds a well name with a per-channel integer map and a total, and makes equality and hashing
 * both follow the name, so any object whose ToString gives that name compares equal.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.XFluor.Device
{
    public class DilutionWell
    {        
        private string m_sWell;
        /// <summary>
        /// The initializer keeps Channels non-null for the name-only constructor; the full
        /// constructor swaps in the caller's dictionary, so later changes to it show here.
        /// </summary>
        private Dictionary<string, int> m_oChannels = new Dictionary<string, int>();
        private int m_iSum;
        /// <summary>
        /// Sum is stored as given and not checked against the channel values.
        /// </summary>
        public DilutionWell(string Well, Dictionary<string, int> Channels, int Sum)
        {
            #region Check Contract
            if (String.IsNullOrEmpty(Well)) 
            {
		        throw new NullReferenceException("Well must not be null or empty!");
	        }
	        if (Channels == null) 
            {
		        throw new NullReferenceException("Channels must not be null or empty!");
	        }
            #endregion // Check Contract
            m_sWell = Well;
            m_oChannels = Channels;
            m_iSum = Sum;
        }
        /// <summary>
        /// Only the name is set here: Channels stays empty and Sum stays 0.
        /// </summary>
        public DilutionWell(string Well)
        {
            m_sWell = Well;
        }
        public string Well
        {
            get { return m_sWell; }
            set { m_sWell = value; }
        }
        public Dictionary<string, int> Channels
        {
            get 
            {                
                return m_oChannels;
            }
        }        
        public int Sum
        {
            get { return m_iSum; }
            set { m_iSum = value; }
        }
        #region Object members
        public override int GetHashCode()
        {
	        return m_sWell.GetHashCode();
        }
        /// <summary>
        /// A well "A1" equals another well named "A1" and the string "A1".
        /// </summary>
        public override bool Equals(object obj)
        {
	        if (obj == null) 
            {
		        return false;
	        }
	        string oThat = obj.ToString ();
	        bool bRv = m_sWell == oThat;
	        return bRv;
        }
        public override string ToString()
        {
	        return m_sWell;
        }
        #endregion // Object members
    }
}
