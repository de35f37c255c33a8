using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Garlario.At.Common;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Base class representing a XFluor device. This class is needed in order to support
	/// different devices within one framework
	/// </summary>
	public class XFluorDeviceBase
    {
        // members
		// indicator if the script has changed
		protected bool                  m_bScriptChanged = false;

        /// <summary>
        /// Each device starts with a plain EditModeBase in which all default stripes are enabled,
        /// until EditMode is assigned.
        /// </summary>
        private EditModeBase			m_objEditMode = new EditModeBase();
        private DeviceCapabilities		m_objCapabilities = new DeviceCapabilities();
        private bool m_bUseSpecification = false;

        // definitions
        private Object                m_objDefinitions = null;
        private DeviceDefinitionDelegate m_oDeviceDefinitionDelegate = null;

        #region Delegates
        public delegate Object DeviceDefinitionDelegate();
        #endregion

        #region XFluor delegate handling for devices
        public delegate void DeviceEventHandler(XFluorDeviceEvent type, object sender, object param);
        public event DeviceEventHandler OnDeviceEvent;
        #endregion

        #region Device Constructor handling
        // constructor
        public XFluorDeviceBase()
        {
        }
        #endregion

        #region public properties
		/// <summary>
		/// get the user name of the instrument, i.e. Spectrafluor, Ultra, Safire ...
		/// </summary>
		public virtual String InstrumentName
		{
			get { return ""; }
		}

        // indicator if the script has changed
		public bool ScriptChanged
		{
			get { return m_bScriptChanged; }
			set { m_bScriptChanged = value; }
		}

		// get the product name of the instrument, i.e. XFLUOR4, FLUOROSTAR ...
		public virtual String InstrumentProductName
		{
			get { return ""; }
		}

		/// <summary>
		/// true when the device selects wavelengths by a monochromator instead of filters
		/// </summary>
		public virtual bool IsMonochromator
		{
			get { return false; }
		}

        /// <summary>
        /// device definitions e.g. actions and microtiter plates.
        /// These definitions come from the actual sepc file.
        /// </summary>
        public virtual Object Definitions
        {
            get
            {
                if (m_oDeviceDefinitionDelegate != null)
                {
                    // The delegate runs on every read and overwrites the cached value; the stored
                    // object is returned only while no delegate is set.
                    m_objDefinitions = m_oDeviceDefinitionDelegate();
                }

                return m_objDefinitions;
            }
        }

        /// <summary>
        /// Shared delegate to offer device definitions used by
        /// all devices within one application session
        /// </summary>
        public virtual DeviceDefinitionDelegate DeviceDefinition
        {
            get
            {
                return m_oDeviceDefinitionDelegate;
            }

            set
            {
                m_oDeviceDefinitionDelegate = value;
            }
        }

        /// <summary>
        /// XFluor device capabilities as offered by the actual specification.
        /// </summary>
		public DeviceCapabilities Capabilities
        {
            get
            {
                return m_objCapabilities;
            }

            set
            {
                m_objCapabilities = value;
            }
        }

        /// <summary>
        /// XFluor edit mode for which the current device was created.
        /// </summary>
		public EditModeBase EditMode
        {
            get
            {
                return m_objEditMode;
            }

            set 
            { 
                m_objEditMode = value; 
            }
        }

        /// <summary>
        /// Check if specification should be used to build the tree view of the stripes
        /// </summary>
        public bool UseSpecification
        {
            get
            {
                return m_bUseSpecification;
            }

            set 
            {
                m_bUseSpecification = value;
            }
        }

        #endregion public properties

        #region public methods
        /// <summary>
        /// Virtual function to get the list of possible modules to be displayed by 
        /// the application. 
        /// </summary>
        public virtual List<PossibleModuleItem> GetPossibleModuleList()
        {
            return new List<PossibleModuleItem>();
        }

        /// <summary>
        /// method that creates the group names of the toolbox. It is used 
        /// by the stripe list object.
        /// </summary> 
		public virtual List<GroupData> GetGroups(EditModeBase objMode)
		{
			// The base class has no groups and returns null, so callers must handle null.
			return null;
		}

        /// <summary>
        /// Handler method for undo/changed script. This method is called whenever
        /// a user changes the value or opens up a property sheet.
        /// </summary>
		public void UndoHandler(StripeData objData)
		{
		}

		/// <summary>
		/// Make a full XML copy from a node and create a specific data object. The 
        /// passed XML data must be in form of a node.
		/// </summary>
		/// <param name="objNode">XML node for the parameters</param>
		/// <param name="objStatus">status indicator</param>
        /// <param name="nLevel">data level</param>
		public StripeData CreateStripeFromXML(Object objNode, XFluorStatus objStatus, int nLevel)
		{
			/// create the object
			StripeData objData = MakeStripeFromXML(objNode, objStatus, nLevel);
			// The device is set first so InitDefaultData can use it, then SetFileNode overwrites
			// the defaults with the node values. The handlers are attached last, so changes made
			// while loading do not mark the script as changed.
			if (objData != null)
			{
				// set device
				objData.Device = this;
					
				// init data
				objData.InitDefaultData();

				// set node
				objData.SetFileNode(new ObjectDescriptor(objNode), objStatus);

				// set undo handler
				objData.SetUndoHandler(new UndoHandlerType(this.UndoHandler));

				// set stripe changed handler
				objData.SetStripeChangedHandler(new StripeChangedType(this.StripeChanged));
			}
			return objData;
		}

        /// <summary>
        /// This methods returns a list of strips to be connected as child of the stripe barify.
        /// This list is used in validate method of StripBarify.
        /// </summary>
		public virtual List<StripeData> GetStrips(EditModeBase objMode)
		{
			return null;
		}

        /// <summary>
        /// get a real copy of a stripe data object given by name. The different
        /// modes can create different copies of stripe data.
        /// </summary>
        public StripeData CreateStripeData(string strKey)
        {
			return CreateStripeData(strKey, null);
        }

        /// <summary>
        /// get a real copy of a stripe data object given by a reference.
        /// The different modes can create different copies of stripe data.
        /// </summary>
        public StripeData CreateStripeData(StripeData objRefData)
        {
			// objRefData must not be null here because its key is read directly.
			return CreateStripeData(objRefData.StripeKey, objRefData);
        }

        /// <summary>
        /// method which makes a deep clone copy of the given reference data. That 
		/// the XFluor framework will be connected automatically.
        /// </summary>
        /// <param name="objRefData">reference data</param>
        /// <returns>copy of reference data</returns>
        public StripeData CreateDataObject(StripeData objRefData)
        {
			// default
            StripeData objCopy = null;

			// create new data
			if (objRefData != null)
			{
				// create data object
				objCopy = MakeNewStripeData(objRefData.StripeKey);
				// A key that no derived factory knows gives null, and then nothing is cloned.
				if (objCopy != null)
				{
					// clone data	
					objCopy.CloneData(objRefData);
				}
			}

            // return copy
            return objCopy;
        }

		/// <summary>
		/// get a real copy of a stripe data object given by name. The different
		/// modes can create different copies of stripe data. As a reference data object
		/// (stripe) can be passed. The data of this object is used to create the new 
		/// stripe data.
		/// </summary>
		/// <param name="strKey">valid stripe name</param>
		/// <param name="objRefData">referenced stripe data</param>
		public StripeData CreateStripeData(string strKey, StripeData objRefData)
		{
            StripeData objData = MakeNewStripeData(strKey);
			if (objData != null)
			{
				// set device for data
				objData.Device = this;
					
				// set undo handler as well as changed handler
				objData.SetUndoHandler(new UndoHandlerType(this.UndoHandler));
				// Unlike the XML path, the handlers are attached before the data is initialised or
				// cloned, so changes made during setup can already set m_bScriptChanged, and it is
				// set below in any case.
				objData.SetStripeChangedHandler(new StripeChangedType(this.StripeChanged));

				// init data or just clone
				if (objRefData == null)
				{
					objData.InitDefaultData();
				}
				else
				{
					objData.CloneData(objRefData);
				}

				/// script is changed
				m_bScriptChanged = true;
			}

			// return data
			return objData;
		}

		/// <summary>
		/// Handler function which is passed to all stripe created by factory.
		/// </summary>
		public void StripeChanged(StripeData objData)
		{
			// script has changed
			m_bScriptChanged = true;
		}

		/// <summary>
		/// Virtual factory method to create a real instrument dependent stripe data
		/// object. From the given node and the id of the underlying data. The node must 
        /// be independent of XML or Xerces and always valid to be used by the underlying
        /// specific device class.
		/// </summary>
		protected virtual StripeData MakeStripeFromXML(Object objNode, XFluorStatus objStatus, int nLevel)
		{
			return null;
		}

		// creation of specific data objects
		protected virtual StripeData MakeNewStripeData(string strStripeID)
		{
			return null;
		}

		/// <summary>
		/// Event routing for events indicated by device and routed through the plugins.
		/// </summary>
		/// <param name="type">Event type</param>
		/// <param name="sender">Instrument object</param>
		/// <param name="param">Parameter which should be passed</param>
		public virtual void TriggerEvent(XFluorDeviceEvent type, object sender, object param)
		{
			// The event is copied to no local variable, so a handler removed on another thread
			// between the check and the call can cause a null call.
			if (OnDeviceEvent != null)
			{
				OnDeviceEvent(type, sender, param);
			}
		}
		#endregion
    }
}
