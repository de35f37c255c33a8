using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device
{
    /// <summary>
    /// At.XFluor.Device.BaseCtrlParameters defines a class that serves as the 
    /// base class for all usercontrols that are used in for the MeasurementProtocole-
    /// Wizard.
    /// This class must be implemented in descending classes.
    /// The class contains
    /// Virtual-Methods
    /// - InitializeData() (initialize the control after new data has been assigned)
    /// - UpdateData() data is updated when form is closed
    /// - UpdateControlState() (update the state that indicate wheter a control is enabled etc
    /// - UpdateParameterString() (indicates updating of the stripe parameter string)
    /// - DisableDialogElements()(disable form elements)
    /// </summary>
    public class BaseCtrlParameters : UserControl
    {
        /// <summary>
        /// Erstellt die Instanz der Klasse BaseCtrlParameters.
        /// </summary>
        public BaseCtrlParameters()
        {

            // Dieser Aufruf ist für den Komponenten-Designer erforderlich.
            InitializeComponent();
        }


        #region members
        /// <summary>
        /// Null until Data is assigned; derived controls that cast it must cope with that.
        /// </summary>
        protected StripeData m_objStripeData = null;
        #endregion

        #region protected members
        protected StripesBar m_oParentStripe;

        #endregion

        #region properties
        /// <summary>
        /// The corresponding StripeData object that contains the measurement parameters
        /// of the selected stripe.
        /// </summary>
        public StripeData Data
        {
            get
            {
                return m_objStripeData;
            }
            // A non-null assignment runs InitializeData before UpdateData, so the UI is filled
            // from the new data first. UpdateData therefore also runs right after each assignment,
            // not only when the dialog closes. Assigning null only stores it and leaves the UI
            // untouched.
            set
            {
                m_objStripeData = value;
                if (m_objStripeData != null)
                {
                    this.InitializeData();
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public Garlario.At.XFluor.Core.StripesBar ParentStripe
        {
            get
            {
                return m_oParentStripe;
            }
            set
            {
                m_oParentStripe = value;
            }
        }



        /// <summary>
        /// A provider assigned here is not added to components, so this control does not dispose
        /// it. The one created in InitializeComponent stays in components and is disposed with it.
        /// </summary>
        public ErrorProvider ErrorProviderCtrl
        {
            get
            {
                return this.errorProviderCtrl;
            }
            set
            {
                this.errorProviderCtrl = value;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Used to initialize the UI elements values. This method is 
        /// called when the user opens the dialog.
        /// Must be overridden in descending classes.
        /// </summary>
        public virtual void InitializeData()
        {

        }

        /// <summary>
        /// Update the underlying StripeData Object. This method is called when 
        /// the user closes the dialog.
        /// Must be overridden in descending classes.
        /// </summary>
        public virtual void UpdateData()
        {

        }

        /// <summary>
        /// Used to set the state (enabled) of UI elements.
        /// Must be overridden in descending classes.
        /// </summary>
        public virtual void UpdateControlState()
        {


        }

        /// <summary>
        /// Update StripeData parameter string in order to display at the right position
        /// of the stripe
        /// Must be overridden in descending classes.
        /// </summary>
        public virtual void UpdateParameterString()
        {

        }

        /// <summary>
        /// Disables specific elements in the dialog (i.e. discard changes)
        /// in order to not allow changes for specific elements when the 
        /// dialog is closed - for example when changes should not be 
        /// accepted.
        /// </summary>
        /// <param name="sDisableElements"></param>
        /// <remarks>The sDisableElements is à semicolon separated list of
        /// elements that must be disabled.</remarks>
        public virtual void DisableDialogElements(string sDisableElements)
        {

        }
        #endregion



        #region Component Designer generated code

        #region methods
        /// <summary>
        /// Clean up all used resources. 
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the errorProviderCtrl created in InitializeComponent, so
            // disposing it releases that provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProviderCtrl = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProviderCtrl
            // 
            this.errorProviderCtrl.ContainerControl = this;
            // 
            // BaseCtrlParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BaseCtrlParameters";
            this.Size = new System.Drawing.Size(572, 89);
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCtrl)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Component Designer generated variables
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Protected so that designer code in derived controls can wrap its layout in
        /// BeginInit/EndInit on this provider.
        /// </summary>
        protected System.Windows.Forms.ErrorProvider errorProviderCtrl;
        #endregion
    }
}
