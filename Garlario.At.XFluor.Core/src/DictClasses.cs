/*
 * Holds a file-type enum and GroupData, a mutable record of key, title and image. Instances made
 * with the parameterless constructor start from resource defaults.
 */
using System;
using System.Drawing;
using System.IO;

using Garlario;



namespace Garlario.At.XFluor.Core {
	/// <summary>
	/// XFluor Measurement/Calibration File Type
	/// </summary>
	public enum XFluorFileType : int {
		/// <summary>
		/// As the zero value, this is what an unassigned XFluorFileType field holds.
		/// </summary>
		Unknown = 0,
		Measurement,
		Calibration
	}


	/// <summary>
	/// Group Class stored in Dictionary
	/// </summary>
	public class GroupData {
        #region private members

        /// <summary>
        /// These defaults survive only the parameterless constructor, because the three-argument
        /// one overwrites all of them.
        /// </summary>
        private string m_strGroupKey = Properties.Resources.GroupKeyNotSet;
	    private string m_strGroupTitle = Properties.Resources.GroupNameNotSet;
	    /// <summary>
	    /// Icon.ToBitmap creates a new Bitmap, so each instance gets its own image.
	    /// </summary>
	    private System.Drawing.Image m_imgGroupImage = Properties.Resources.iconDefaultStripe.ToBitmap();
        
        #endregion


		
		#region constructor
		public GroupData(){
		}
		
		/// <summary>
		/// Arguments are stored as given, with no null checks.
		/// </summary>
		public GroupData(string strKey, string strTitle, System.Drawing.Image imgImage){
			m_strGroupKey   = strKey;
			m_strGroupTitle = strTitle;
			m_imgGroupImage = imgImage;
		}
		#endregion


		
		#region public methods
		/// <summary>
		/// GroupTitle
		/// </summary>
		public string GroupTitle{
			get{return m_strGroupTitle;} 
			set{m_strGroupTitle  = value;} 
		}
		
		
		/// <summary>
		/// GroupKey
		/// </summary>
		public string GroupKey{
			get{return m_strGroupKey;} 
			set{m_strGroupKey    = value;} 
		}
		
		
		/// <summary>
		/// GroupImage
		/// </summary>
		public System.Drawing.Image GroupImage{
			get{return m_imgGroupImage;} 
			set{m_imgGroupImage     = value;} 
		}
		#endregion
    }
}
