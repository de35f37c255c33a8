#region Usings

using System;
#endregion


namespace Garlario.At.Measurement.Server
{
	/// <summary>
    ///  structure for a validation value
	/// </summary>
	public class ValidationValue
	{

		#region Constants
		public const String S_TEXT = "Text";					//!< key for readin text from resources
		public const String S_ID = "ID";						//!< key for reading id from resources
		#endregion Constants


		#region Members

		/// <summary>
		/// These fields are kept per instance, so every ValidationValue holds its own text, name,
		/// set of levels and message type.
		/// </summary>
		private string m_sValidationText;				//!< the validation text from resources
		private string m_sName;							//!< the name of the validation object

		/// <summary>
		/// The error code and the ID are kept per instance, like the fields around them.
		/// </summary>
		private Int32 m_iErrorCode;								//!< errorcode of the validation element (from resources)



		private ValidationLevel m_eInfoLevel;			//!< info lelel of the current validation element
		private ValidationLevel m_eWarningLevel;			//!< warning level of the current validation element
		private ValidationLevel m_eErrorLevel;			//!< error level of the current validation element

		private ValidationLevel m_eCurrentLevel;			//!< the current validation level of the validation element

		private ValidationMessageType m_eMessageType;	//!< the type of the validation element (msg, warning or error)

		private Int32 m_iID;									//!< The id of the object
		#endregion



        /// <summary>
        /// read-only property for the validation text
        /// </summary>
        public string ValidationText
        {
            get {return m_sValidationText;}
                                                
            }
            

        /// <summary>
        /// write-only property for the validation message current level
        /// </summary>
        public ValidationLevel CurrentLevel
        {
            // Setting the level re-reads the resource text and the message type, so the name and
            // the Info, Warning and Error levels must be set before this.
            set { m_eCurrentLevel = value; updateTypeAndCorrespondingString(); }
        }
        /// <summary>
        /// write-only property for the validation message info level
        /// </summary>
        public ValidationLevel InfoLevel
        {
            set { m_eInfoLevel =  value;}
        }	    

	    /// <summary>
        /// read- and write-only property for the validation message warning level
	    /// </summary>
        public ValidationLevel WarningLevel
        {
            get { return m_eWarningLevel; }
            set { m_eWarningLevel = value; } 
	    }
	    /// <summary>
        /// read- and write-only property for the validation message error level
	    /// </summary>
        public ValidationLevel ErrorLevel
        {
            get { return m_eErrorLevel; }
            set { m_eErrorLevel = value; }
        }

        /// <summary>
        /// The read-only property for the validation name
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }
        /// <summary>
        /// The eror code  get or set the actual
        /// </summary>
        public Int32 ErrorCode
        {
            get { return m_iErrorCode; }
            set { m_iErrorCode = value;}
        }

        /// <summary>
        /// get or set the id of the corresponding action value
        /// </summary>
        public Int32 ID
        {
            get { return m_iID; }
            set { m_iID = value;    }
        }
	    
	    
	    
        /// <summary>
        /// the read only  property of the current validation message type
        /// </summary>
        public ValidationMessageType ValidationMessageType
        {
            get {return m_eMessageType;}
        }

		/// <summary>
		/// The private constructor makes every instance carry a name, which is used to build the
		/// resource keys.
		/// </summary>
		private ValidationValue(){}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="sName">validation name</param>
		public ValidationValue (String sName)
		{
			m_sName = sName;

		}



        private void updateTypeAndCorrespondingString()
        {
   
            // Looks up the resource key name + "Text"; a missing key switches to the unknown
            // action text and makes the message an error.
            if (ResourceValidationStrings.ResourceManager.GetObject(m_sName + S_TEXT) == null)
            {
                m_sValidationText = ResourceValidationStrings.ResourceManager.GetObject("ValidationMessageUnknownActionText").ToString();
				m_eMessageType = ValidationMessageType.ERR;
                // This overwrites any ErrorCode set before CurrentLevel with the unknown action ID
                // from the resources.
                m_iErrorCode = Convert.ToInt32(ResourceValidationStrings.ResourceManager.GetObject("ValidationMessageUnknownActionID").ToString());
            }
            else
            {
                m_sValidationText = ResourceValidationStrings.ResourceManager.GetObject(m_sName + S_TEXT).ToString();

				// When the current level matches none of the three levels, the message type keeps
				// its previous value.
				if (m_eCurrentLevel.Equals(m_eInfoLevel))
				{
					m_eMessageType = ValidationMessageType.MSG;
				}
				else if( m_eCurrentLevel.Equals(m_eWarningLevel))
				{
					m_eMessageType = ValidationMessageType.WRN;
				}
				else if (m_eCurrentLevel.Equals(m_eErrorLevel))
				{
					m_eMessageType = ValidationMessageType.ERR;
				}
            }

        }
    }   
    /// <summary>
    /// static container class for all validation values
    /// </summary>
     public class ValidationValues
    {
    	#region Constants

 		public const Int32 I_NO_ACTIONSFOUND = 0;					//!< no actions found to execute

 		public const Int32 I_NOREADERDEFINITIONFOUND = -1;			//!< no reader definition foundrun time
        #endregion

        #region Members
        /// <summary>
        /// Static, so concurrent callers share this field and one call can return another caller's
        /// object.
        /// </summary>
        private static ValidationValue m_oValidationValue;
        #endregion

         /// <summary>
		 /// This method starts as factory  a new validationValue with its severity level
        /// and returns it to the caller.
        ///        
         /// the overall methodology is: an object has e.g. the levels ok, warning and error.
        /// now it gets checked if it is ok and if not then versus the warning level
        /// to evaluate if the severity level is a warning or an error or the
        /// corresponding object is ok
        /// </summary>
        
        public static ValidationValue GetValidationValue(String sName, Int32 iID, ValidationLevel validationLevel)
            {

                 m_oValidationValue = new ValidationValue(sName);
                
                // Reads the code from the resource key name + "ID"; a value that is not an integer
                // throws FormatException.
                if (ResourceValidationStrings.ResourceManager.GetObject(sName + ValidationValue.S_ID) != null)
                {
                    String sErrorcode = ResourceValidationStrings.ResourceManager.GetObject(sName + ValidationValue.S_ID).ToString();
                    Int32 iErrorcode = Convert.ToInt32(sErrorcode);
                    
                    // For a code of zero or less no branch runs, so the object is returned with
                    // none of its levels, code or ID set.
                    if (iErrorcode > 0)
                    {
                        switch (iErrorcode)
                        {
                            // Only these listed codes keep the requested name; any other positive
                            // code is replaced by the unknown action entry.
                            case 10: case 20: case 30:
                            case 100: case 101:
                            case 110: case 111: case 112:
                            case 120: case 121: case 122:
                            case 130: case 131: case 132:
                            case 201: case 210: case 211:
                            case 301: case 310: case 311: case 312:
                            case 401: case 410: case 411: case 412:
                            case 501: case 510: case 511: case 512:
                            case 601: case 610: case 611: case 620:
                            {

							    m_oValidationValue.InfoLevel    = ValidationLevel.Info;
							    m_oValidationValue.WarningLevel = ValidationLevel.Warning;
							    m_oValidationValue.ErrorLevel   = ValidationLevel.Error;
							    // CurrentLevel is set after the three levels because its setter
							    // compares against them to pick the message type.
							    m_oValidationValue.CurrentLevel = validationLevel;
							    // ErrorCode comes after CurrentLevel, so this code wins even if
							    // the setter had loaded the unknown action code.
							    m_oValidationValue.ErrorCode = iErrorcode;
                                m_oValidationValue.ID = iID;

                                break; 
                            }
                            default:
                            {
                                // The resource value is used as a validation name, so its own
                                // "Text" key decides the text that is shown.
                                m_oValidationValue = new ValidationValue(ResourceValidationStrings.ValidationMessageUnknownActionID);
                                // Code 10 is set after CurrentLevel, so it replaces whatever code
                                // the setter loaded.
                                m_oValidationValue.ErrorCode = 10;
                                m_oValidationValue.CurrentLevel = validationLevel;
                                // ID 0 marks a message that is tied to no particular action.
                                m_oValidationValue.ID = 0;

                                break;
                            }
                        
                        }
                    }

                }
                else
                {
                    m_oValidationValue = new ValidationValue(ResourceValidationStrings.ValidationMessageUnknownActionID);
                    m_oValidationValue.ErrorCode = 10;
                    m_oValidationValue.CurrentLevel = validationLevel;
                    m_oValidationValue.ID = 0;
                }

                return m_oValidationValue;
            }
    }

}
