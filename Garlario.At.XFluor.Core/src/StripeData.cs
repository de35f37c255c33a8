using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Base class for the stripe data objects. A stripe data object is used in the way that 
	/// it represent all information for a user defined parameter set. Each stripe data object
	/// has the following data associated:
	///     - Stripe Name		The unique name of the stripe 
	///     - Stripe Group		The name of the group i which the stripe belongs
	///     - Stripe Image		The image displayed for the stripe
	///     - Stripe Info		Further info for the stripe. Can be viewed with right mouse click / info
	/// </summary>
	[Serializable]
    public class StripeData
    {
        // members
        private XFluorDeviceBase m_objDevice = null;			// the corresponding device

		// stripe data
        private StripesBar				m_objStripe = null;		// the corresponding stripe
        private StripeList				m_objStripeList = null;	// stripe list of this stripe

		private int						m_nStripeIndex = 0;		// index of the stripe, only needed for graphic
		private bool					m_bSelected = false;	// flag showing if the stripe is selected
		// stripe member
		private int						m_nIndent = 0;			// indent level of the stripe
		private int						m_nMinIndent = 0;		// minimum indent of a child is always its own indent
		private int						m_nMaxIndent = 5;		// maximum indent corresponds to the number of supported indents
		private bool					m_bChildStripes = false;// indicators if this stripe can have childs
        private bool                    m_bHasParameter = true; // indicators if this stripe has parameters 
        private bool                    m_bIsActionStripe = true;   // indicators if this stripe is an action stripe
        private bool                    m_bIsRatioStripe = false;   // indicators if this stripe is an ratio stripe
		private string					m_strClass = "";		// file class to which this stripe belongs
		private int						m_nNodeID = -1;			// id of the associated node
		private int						m_nLabelID = -1;		// id of additional label node, -1 no label is set
		private string					m_strStripeKey = XFluor.Core.Properties.Resources.StripeKeyNotSet;	// unique name of the stripe, is used for search
		private string					m_strStripeTitle = XFluor.Core.Properties.Resources.StripeNameNotSet;	// name of the stripe, is displayed in the toolbox
		private string					m_strStripeGroup = XFluor.Core.Properties.Resources.StripeGroupNotSet;	// group name of the stripe
		private Image					m_imgStripeImage = XFluor.Core.Properties.Resources.iconDefaultStripe.ToBitmap();	// image displayed in the toolbox
		private string					m_strStripeInfo = XFluor.Core.Properties.Resources.StripeInfoNotSet;	// further information about the use of the stripe
		protected bool					m_bDataObjectChanged = false; // indicator that the parameter has been changed
		private List<StripeError>		m_objErrorList = null;	// list of all errors detected by the validate function
		
		private StripeChangedType		m_fctnStripeChangedHandler = null;	// stripe changed handler
        private UndoHandlerType     	m_fctnUndoHandler = null;			// indent changed / Undo storage setting
        protected StripeData			m_oParentData = null;
		protected Boolean				m_bHasDefaultData = true;	// indicates if the data contains default or user values
		protected int					m_iCopyCounter = 0;

        #region constructor
        /// <summary>
        /// overloaded constructor which doesn't need any parameters
        /// </summary>
        public StripeData()
        {
			// create a new empty error list
			m_objErrorList = new List<StripeError>();
        }
        #endregion

        #region GetObjectData
		/// <summary>
		/// virtual method to serialize class data (used in custom serialization)
		/// </summary>
		/// <param name="objInfo">All serialization data</param>
		/// <param name="objContext">Serialization context</param>
		/// <returns></returns>
		protected virtual void GarlarioGetObjectData(System.Runtime.Serialization.SerializationInfo objInfo,
					System.Runtime.Serialization.StreamingContext objContext)
		{
			// add data to info
			objInfo.AddValue("StripeGroup", m_strStripeGroup);
			// Only the group and key are written here; a derived class that adds its own fields
			// must write them in an override and call this base method as well.
			objInfo.AddValue("StripeKey", m_strStripeKey);
		}

		/// <summary>
		/// virtual method to deserialize class data (used in custom serialization)
		/// </summary>
		/// <param name="objInfo">All serialization data</param>
		/// <param name="objContext">Serialization context</param>
		/// <returns></returns>
		protected virtual void GarlarioSetObjectData (System.Runtime.Serialization.SerializationInfo objInfo,
			System.Runtime.Serialization.StreamingContext objContext)
		{
			// get data from info
			m_strStripeGroup = objInfo.GetString("StripeGroup");
			// The keys read here must match the names written in GarlarioGetObjectData, otherwise
			// GetString throws for a missing entry.
			m_strStripeKey = objInfo.GetString("StripeKey");
		}
		#endregion

		#region properties
		/// <summary>
		/// Attach the corresponding device object to this stripe data. This device
		/// object is created and handled by the XFluorFileX.
		/// </summary>
		public XFluorDeviceBase Device
		{
			get { return m_objDevice; }
			set 
			{ 
				m_objDevice = value;
				// Every assignment of the device, including the same one again, re-runs
				// InitStripeDefs, so derived definitions are rebuilt from the new device each
				// time.
				InitStripeDefs();
			}
		}

		/// <summary>
		/// get and set the stripe name. The stripe name is used as the title for every stripe
		/// and is shown in the edit box as header.
		/// </summary>
		public string StripeTitle
		{
			get { return m_strStripeTitle; }
			set { m_strStripeTitle = value; }
		}

		/// <summary>
		/// get and set the stripe key. The stripe key is a unique key. No duplicated keys
		/// can be used within assembly.
		/// </summary>
		public string StripeKey
		{
			get { return m_strStripeKey; }
			set { m_strStripeKey = value; }
		}

		/// <summary>
		/// get and set the stripe group to which that object belongs, each stripe data object 
		/// belongs to one group.
		/// </summary>
		public string StripeGroup
		{
			get { return m_strStripeGroup; }
			set { m_strStripeGroup = value; }
		}

		/// <summary>
		/// get and set the stripe image. This image is used for the display in the large viewer.
		/// </summary>
		public Image StripeImage
		{
			get { return m_imgStripeImage; }
			set { m_imgStripeImage = value; }
		}

		/// <summary>
		/// get and set the stripe info string. Each string is used as a tool tip to give additional
		/// information about the stripe data.
		/// </summary>
		public string StripeInfo
		{
			get { return m_strStripeInfo; }
			set { m_strStripeInfo = value; }
		}
		
		/// <summary>
		/// Get the node associated with that stripe. If that stripe contains more than one
		/// node the very first node of all nodes is returned. 
		/// </summary>
		public int NodeID
		{
			get { return m_nNodeID; }
		}

		// get the node with the label
		public int LabelID
		{
			get { return m_nLabelID; }
		}

		// get and set the attached class
		public string StripeClass
		{
			get { return m_strClass; }
			set { m_strClass = value; }
		}

		/// <summary>
		/// virtual function which can be overloaded by the derived classes. Should return the total
		/// number of labels associated with that node.  
		/// </summary>
		public virtual int NumberOfLabels
		{
			get { return 0; }
		}

		/// <summary>
		/// virtual function which can be overloaded by the derived classes. Each label is returned
		/// as a string, the label along with the paramters give as condition are returned.
		/// </summary>
		public virtual List<string> Labels
		{
			get{ return null; }
		}

        /// <summary>
        /// get and set the stripe which corresponds to that data object. The stripe corresponds to that 
        /// data object.
        /// </summary>
        public StripesBar Stripe
        {
            get	{ return m_objStripe; }
            set	{ m_objStripe = value; }
        }

		/// <summary>
		/// get and set the index of the current stripe
		/// </summary>
		public int StripeIndex
		{
			get { return m_nStripeIndex; }
			set
			{
				m_nStripeIndex = value;
				if (m_objStripe != null)
				{
					// The index is pushed to the stripe only if one exists; CreateStripe copies
					// m_nStripeIndex later, so a value set before the stripe is created is not
					// lost.
					m_objStripe.StripeIndex = value;
				}
			}
		}

		/// <summary>
		/// get and set the selected flag. True means the current stripe is selected, false 
		/// if not.
		/// </summary>
		public bool Selected
		{
			get { return m_bSelected; }
			set { m_bSelected = value; }
		}

		/// <summary>
		/// get the indent of the base stripe
		/// </summary>
		public int Indent
		{
			get	{ return m_nIndent; }
			set 
			{ 
				// The undo handler runs before the field changes so the stored undo state still
				// holds the old indent.
				UndoHandler();
				m_nIndent = value; 
				// StripeChanged marks the data changed, calls the changed handler and tells the
				// stripe list, so every indent change reaches the list.
				StripeChanged(); // this change is the only one that must not be replicated to the child stripes
			}
		}

        /// <summary>
        /// get and set minimum indent level for this stripe. The minimum indent is the minimum indent
        /// of the first child data connected to this stripe. It is used to ensure that parent 
        /// threads like if are displayed with the same minimum indent like the associated childs, i.e. 
        /// while the child indent is reduced the parent indent cannot be smaller than the child indent.
        /// </summary>
        public int MinIndent
        {
            get { return m_nMinIndent; }
            set 
            {
				// As with Indent, the undo state is captured before the new minimum is stored.
				UndoHandler();
                m_nMinIndent = value;
                StripeChanged();
            }      
        }

        /// <summary>
        /// get and set maximum indent level for this stripe. Max indent gives the value of the highest 
        /// possible indent.
        /// </summary>
        public int MaxIndent
        {
			get	{ return m_nMaxIndent; }
            // Unlike Indent and MinIndent, this setter neither records undo nor raises
            // StripeChanged.
            set	{ m_nMaxIndent = value; }
        }

        /// <summary>
        /// get and set the child flag for that stripe if the current stripe allows childs or not  
        /// </summary>
        public bool ChildStripes
        {
            get { return m_bChildStripes; }
            set { m_bChildStripes = value; }
        }

        /// <summary>
        /// get and set the parameter flag for that stripe. If a stripe doesn't have any 
        /// parameters the flag is set to false. In general all attached stripes have.  
        /// </summary>
        public bool HasParameter
        {
			get { return m_bHasParameter; }
            set { m_bHasParameter = value; }
        }

        /// <summary>
        /// get and  set the stripe to be an action stripe. If the action flag is set only in action 
        /// stripes error and warnings are reported.
        /// </summary>
        public bool IsActionStripe
        {
			get { return m_bIsActionStripe; }
			set { m_bIsActionStripe = value; }
        }

        /// <summary>
        /// get and  set the stripe to be an ratio stripe. If the ratio flag is set
        /// </summary>
        public bool IsRatioStripe
        {
            get { return m_bIsRatioStripe; }
            set { m_bIsRatioStripe = value; }
        }

		/// <summary>
		/// get and set the stripe list of that stripe 
		/// </summary>
		public StripeList List
		{
			get { return m_objStripeList; }
			set 
			{
				m_objStripeList = value;
				// InitStripeData runs on every assignment, so derived code may read the list
				// there; assigning null also triggers it and must be tolerated by overrides.
				InitStripeData();
			}
		}

        /// <summary>
        /// number of actions for a given stripe
        /// </summary>
        public int NumActions
        {
            get
            {
                int nNumActions = 0;
                foreach (StripeError error in m_objErrorList)
                {
                    // Counts only entries whose state is Action; with an empty error list all
                    // three counters return 0.
                    if (error.State == StripesState.Action)
                    {
                        nNumActions++;
                    }
                }
                return nNumActions;
            }
        }

        /// <summary>
        /// number of errors for a given stripe
        /// </summary>
        public int NumErrors
        {
            get
            {
                int nNumErrors = 0;
                foreach (StripeError error in m_objErrorList)
                {
                    if (error.State == StripesState.Error)
                    {
                        nNumErrors++; 
                    }                    
                }
                return nNumErrors;
            }
        }

        /// <summary>
        /// number of warnings for a given stripe
        /// </summary>
        public int NumWarnings
        {
            get
            {
                int nNumWarnings = 0;
                foreach (StripeError error in m_objErrorList)
                {
                    if (error.State == StripesState.Warning)
                    {
                        nNumWarnings++;
                    }
                }
                return nNumWarnings;
            }
        }

		/// <summary>
		/// get and set the flag that the data object has been changed
		/// </summary>
		public bool DataObjectChanged
		{
			get { return m_bDataObjectChanged; }
			set { m_bDataObjectChanged = value; }
		}

		/// <summary>
		/// get and set the parent data of this stripe data
		/// </summary>
		public StripeData ParentData
		{
			get { return m_oParentData; }
			set { m_oParentData = value; }
		}

		/// <summary>
		/// get the flag if the data contains default values
		/// </summary>
		public bool HasDefaultData
		{
			get { return m_bHasDefaultData; }
		}

		/// <summary>
		/// get and set the copy counter
		/// </summary>
		public int CopyCounter
		{
			get { return m_iCopyCounter; }
			set { m_iCopyCounter = value; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// initialize the current data. This method should be overloaded by all stripe data
		/// objects that have to initialize members when they have their stripe list associated.
		/// This function is called as soon as the list is assigned to the current stripe. Typical
		/// examples are defaults or references to other stripes.
		/// </summary>
		protected virtual void InitStripeData()
		{
		}

		/// <summary>
		/// Virtual function which generates the default node(s) from the attached device definition.
		/// All parameters are initialized with the default parameters as available in the node specification.
		/// </summary>
		public virtual void InitDefaultData()
		{
		}

		/// <summary>
		/// virtual function which has to be overloaded by the derived classes to give back all associated
		/// stripe infos for a given data.
		/// </summary>
		/// <returns></returns>
		public virtual List<StripeInfo> GetStripeInfo()
		{
			return null;
		}

		/// <summary>
		/// Reload stripe data
		/// </summary>
		protected virtual void InitStripeDefs()
		{
		}

		/// <summary>
		/// This method is called if the stripe definitions have been loaded
		/// and the whole script is already initialized!
		/// </summary>
		public void ReloadDefinitions()
		{
			InitStripeDefs();

			// The changed flag is set directly here, without the undo or changed handlers that
			// StripeChanged would call.
			DataObjectChanged = true;

			// update stripe graph: complete deactivation and INIT
			if (Stripe != null)
			{
				// InitData stays true while the stripe re-initialises and updates, and is reset
				// only after UpdateControlState; if one of these calls throws, the flag stays
				// true.
				Stripe.InitData = true;
				Stripe.InitializeData();
				Stripe.UpdateData();    
				Stripe.UpdateControlState();
				Stripe.InitData = false;
			}
		}

		/// <summary>
		/// This function is used when a new data object is created by a copy and paste
		/// operation. The referenced data object must be passed as reference and must
		/// be of same stripe type. Each base data must be cloned by the derived classes.
		/// </summary>
		/// <param name="objRefData">Referenced stripe</param>
		public virtual void CloneData(StripeData objRefData)
		{
		}

		/// <summary>
		/// Update the current stripe with the most current data. Is overloaded by the derived 
		/// classes in order to do the data specific updates.
		/// </summary>
		public virtual void UpdateData()
		{
			UpdateStripe();
		}

        /// <summary>
        /// set a user defined undo handler, it is used to indicate changes 
        /// of the data object and to store the state into the undo buffer
        /// </summary>
        /// <param name="fctnHandler">handler for undo/changed</param>
        public void SetUndoHandler(UndoHandlerType fctnHandler)
        {
            m_fctnUndoHandler = fctnHandler;
        }

		/// <summary>
		/// set a user defined handler that is used for update code generation
		/// </summary>
		/// <param name="fctnHandler">user handler</param>
		public void SetStripeChangedHandler(StripeChangedType fctnHandler)
		{
			m_fctnStripeChangedHandler = fctnHandler;
		}

        /// <summary>
        /// factory method to create a new stripe object which is specific to that parameter data.
        /// </summary>
        /// <returns></returns>
        protected virtual StripesBar MakeNewStripe()
        {
            return null;
        }

        /// <summary>
        /// method which creates a new stripe base on an existing stripe data
        /// </summary>
        public StripesBar CreateStripe()
        {
            // default object
            m_objStripe = MakeNewStripe();

            // MakeNewStripe returns null in this base class, so CreateStripe returns null unless a
            // derived class supplies a stripe.
            if (m_objStripe != null)
            {
                // referenced stripe
                m_objStripe.Data = this;    
                m_objStripe.StripeTitle = m_strStripeTitle;
                m_objStripe.StripeImage = m_imgStripeImage;
                m_objStripe.StripeIndex = m_nStripeIndex;
            }

            // reference stripe
            return m_objStripe;
        }

		/// <summary>
		/// virtual method that can be overloaded by the derived classes
		/// </summary>
		public virtual void CleanStripeData()
		{
		}

		/// <summary>
		/// set the flag if the data has been created by default
		/// </summary>
		/// <param name="bDefault">flag</param>
		public void InitDone(bool bDefault)
		{
			// The flag is stored before InitFinished is called, so an override already sees the
			// new HasDefaultData value.
			m_bHasDefaultData = bDefault;
			InitFinished(bDefault);
		}

		/// <summary>
		/// virtual function, called after the init of the current node is finished with the
		/// flag of initial node data
		/// </summary>
		/// <param name="bDefault"></param>
		protected virtual void InitFinished(bool bDefault)
		{
		}

		/// <summary>
		/// update the associated stripe
		/// </summary>
		protected void UpdateStripe()
		{
			if (m_objStripe != null)
			{
				m_objStripe.UpdateData();
			}
		}

		/// <summary>
		/// function used to track changes on file object
		/// </summary>
		protected void UndoHandler()
		{
			if (m_fctnUndoHandler != null)
			{
				m_fctnUndoHandler(this);
			}
		}

        /// <summary>
        /// Virtual function to call stripe specific handling
        /// </summary>
		public virtual void StripeChanged()
        {
			// set changed flag
			m_bDataObjectChanged = true;

			// call handler but only reflect the change to the script
			if (m_fctnStripeChangedHandler != null)
			{
				// call handler for this duplicate
				m_fctnStripeChangedHandler(this);
			}
            
            // call the stripe list to react on changes of this data
            if (m_objStripeList != null)
            {
                // The script handler is called before the stripe list, so script-level change
                // tracking is updated first.
                m_objStripeList.ObjectChanged(this);
            }
        }

		/// <summary>
		/// Notification of all stripes
		/// </summary>
		/// <param name="eAction"></param>
		/// <param name="objData"></param>
		public void StripeHandleNotification(StripeAction eAction, StripeData objData)
		{
			StripeNotification(eAction, objData);
		}

        /// <summary>
        /// Virtual function to handle notifications which come from stripe list processing
        /// </summary>
        protected virtual void StripeNotification(StripeAction eAction, StripeData objData)
        {
        }

		/// <summary>
		/// function is called after the script has be completely ended. This means that all
		/// data are up to date. After this point no more data changes are reflected on the 
		/// script.
		/// </summary>
		public virtual void ScriptDone()
		{
		}

		/// <summary>
		/// function is called to get the current file node to save
		/// </summary>
		public ObjectDescriptor GetFileNode()
		{
			return GetFileData();
		}

		/// <summary>
		/// function is called after saving the XFluor file to finish internal updates
		/// </summary>
		public void FinishFileNode(ObjectDescriptor objFileData)
		{
			FinishFileData(objFileData);
		}
		
		/// <summary>
		/// function is called to update the node to user input. The xml node is directly 
		/// updated in the script tree.
		/// </summary>
		public void SetFileNode(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			SetFileData(objNode, objStatus);
		}

		/// <summary>
		/// virtual function 
		/// </summary>
		protected virtual void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
		}

		/// <summary>
		/// virtual function 
		/// </summary>
		protected virtual ObjectDescriptor GetFileData()
		{
			return null;
		}

		/// <summary>
		/// virtual function 
		/// </summary>
		protected virtual void FinishFileData(ObjectDescriptor objFileData)
		{
		}

        /// <summary>
        /// virtual function that validates the current min/max indent. Is only called
        /// by the external class StripeChart in order to give a consistent handling
        /// at the end.
        /// </summary>
        protected virtual void ValidateMinMaxIndent()
        {
        }

        /// <summary>
        /// handler to support external calls to min max validation
        /// </summary>
        public void ValidateMinMaxHandler()
        {
            ValidateMinMaxIndent();
        }
		/// <summary>
		/// Function that has to be overloaded by derived classes in order to validate
		/// the data object. A list of errors/warnings has to be created 
		/// </summary>
		protected virtual void ValidateStripe()
		{
		}

        /// <summary>
        /// get the next unique node index 
        /// </summary>
        /// <param name="bRemember">Store the node id inside the object</param>
        protected int GetNextNodeID(bool bRemember)
        {
			// Without a stripe list every id is 0, so ids handed out before List is set are not
			// unique.
			int nNodeID = 0;
			if (m_objStripeList != null)
			{
				nNodeID = m_objStripeList.GetNextNodeID();
			}

            // remember the last index
			if (bRemember == true)
			{
				m_nNodeID = nNodeID;
			}

			// return last index
			return nNodeID;
        }

        /// <summary>
        /// get the next unique node index and remember it as the node of this stripe
        /// </summary>
        protected int GetNextNodeID()
        {
            return GetNextNodeID(true);
        }

		/// <summary>
		/// get a new label id, and let is remember if needed
		/// </summary>
		/// <param name="bStore"></param>
		/// <returns></returns>
		protected int GetNextLabelID(bool bStore)
		{
			// get the id 
			int nLabelID = GetNextNodeID(false);
			if (bStore == true)
			{
				m_nLabelID = nLabelID;
			}
			return nLabelID;
		}

		/// <summary>
		/// Validate the current data set and return true if no errors or warnings occur.
		/// When an error occurs the stripe is flag with an error state. The error
		/// list is completed and can be used to generate the error report.
		/// </summary>
		/// <returns>true/false valid or not</returns>
		public bool ValidateHandler()
		{
			// clear last errors
			m_objErrorList.Clear();

			// validate the stripe
			ValidateStripe();

			// evaluate the highest error
			StripesState iState = StripesState.Valid;
			// The loop keeps the state of the last entry until an Error is seen, after which it
			// stops changing. So Error wins, but with warnings and actions and no error, the last
			// entry decides. Example: [Warning, Action] gives Action, and [Warning, Error, Action]
			// gives Error.
			foreach (StripeError error in m_objErrorList)
			{
				if (iState != StripesState.Error)
				{
					iState = error.State;
				}
			}

			/// set state in stripe
			if (m_objStripe != null)
			{
				m_objStripe.State = iState;
			}

			// return true only if the state is valid
			return (iState == StripesState.Valid ? true : false);
		}

		/// <summary>
		/// get the error string of all detected errors and warnings. The errors are separated by
		/// a new line character.
		/// </summary>
		/// <returns>One string, errors are separated by a new line</returns>
		public string GetErrorString()
		{
			// build a string
			string strErrors = "";

			// format all detected errors 
			foreach (StripeError error in m_objErrorList)
			{
				// The separator is added only between entries, so there is no leading or trailing
				// newline, and an empty list gives "".
				if (strErrors.Length > 0)
				{
                    strErrors += "\n";
				}

				strErrors += error.ToString();
			}

			// return all errors as one string
			return strErrors;
		}

        /// <summary>
        /// get the error style depending on the error status, so that it is displayed
        /// differently due to the class style
        /// </summary>
        /// <returns>style string, must be name of style</returns>
        public string GetErrorStyle()
        {
            // default title
            string strStyle = "title";
            // The order decides priority: one error beats any number of warnings, and warnings
            // beat actions.
            if (NumErrors > 0)
            {
                strStyle = "error";
            }
            // just errors
            else if (NumWarnings > 0)
            {
                strStyle = "warning";
            }
            else if (NumActions > 0)
            {
                strStyle = "action";
            }
            
            return strStyle;
        }

		/// <summary>
		/// get the error string of all detected errors and warnings Each error is again
		/// formatted in a HTML list.
		/// </summary>
		/// <returns>One HTML list, errors are displayed as HTML items</returns>
		public string GetErrorStringHTML()
		{
			// build a string
			string strErrors = "";

			// format all detected errors 
			if (m_objErrorList != null)
			{
				// The list is created in the constructor, so this branch always runs, and an empty
				// list still gives "<ul></ul>".
				strErrors = "<ul>";
				foreach (StripeError error in m_objErrorList)
				{
					// Error text is inserted without HTML encoding.
					strErrors += "<li>" + error.ToString() + "</li>";
				}
				strErrors += "</ul>";
			}

			// return all errors as one string
			return strErrors;
		}

		/// <summary>
		/// add one stripe error to the list of errors, this is used for the 
		/// tool tip and the report generations
		/// </summary>
		/// <param name="objError">error to be added</param>
        protected Boolean SetStripeError(StripeError objError)
		{
            bool bSuccessfulValidate = true;
            // Entries with null or empty text are dropped and count as success, so they never
            // affect the state or the counters.
            if (objError.Text != null && objError.Text.Length > 0)
            {
                m_objErrorList.Add(objError);
                if (objError.State == StripesState.Error)
                {
                    bSuccessfulValidate = false;
                }
            }
            return bSuccessfulValidate;
		}

		/// <summary>
		/// check weather there is an error string associated with this stripe
		/// </summary>
		/// <returns>true when a error or warning is detected, false if not</returns>
		public bool HasErrorString()
		{
			return ((m_objErrorList != null) && (m_objErrorList.Count > 0));
		}

		/// <summary>
		/// get the info string of for the stripe. This string may contain additional 
		/// information for the current stripe. It is formatted in a HTML list.
		/// </summary>
		/// <returns>HTML list string with stripe info</returns>
		public string GetInfoStringHTML()
		{
			// build a string
			string strInfo = "";

			strInfo = "<ul>";
			// An unset or null info is still wrapped as a list item; call HasInfoString first to
			// skip it.
			strInfo += "<li>" + m_strStripeInfo + "</li>";
			strInfo += "</ul>";

			// return HTML list string
			return strInfo;	
		}

		/// <summary>
		/// check weather there is an info string associated with this stripe
		/// </summary>
		/// <returns>true when an info is detected, false if not</returns>
		public bool HasInfoString()
		{
			// The placeholder resource text counts as no info, the same as null or empty.
			return ((m_strStripeInfo != null) && (m_strStripeInfo.Length > 0) && (m_strStripeInfo != XFluor.Core.Properties.Resources.StripeInfoNotSet));
		}

		/// <summary>
		/// Function to update the associated stripe. 
		/// Called from stripe bar update.
		/// </summary>
		public void UpdateStrip()
		{
			if (m_objStripe != null)
			{
				m_objStripe.UpdateData();
			}
		}

		/// <summary>
		/// virtual function called before the stacker start is executed. It surrounds
		/// available stripe to ensure that some modules are active after this stacer start.
		/// </summary>
		public virtual void InitFinalChecksBeforeStackerStart()
		{
		}
		#endregion
    }
}
