using System;
using System.Drawing;
using Garlario.At.XFluor.Core;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// Stripe that hosts the incubation parameter control and builds the incubation time summary.
  /// </summary>
  public class IncubationStripe : StripesBar
  {
    /// <summary>
    /// The control object
    /// </summary>
    private CtrlIncubationParameters oCtrlIncubationParameters;

    /// <summary>
    /// Creates a new instance of the CtrlIncubationParameters.
    /// </summary>
    public IncubationStripe()
    {
      this.InitializeComponent();
    }
  
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The components
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Initialize the User Interface
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncubationStripe));
      this.oCtrlIncubationParameters = new Garlario.At.XFluor.Device.CtrlIncubationParameters();
      this.SuspendLayout();
      // 
      // oCtrlIncubationParameters
      // 
      this.oCtrlIncubationParameters.Data = null;
      resources.ApplyResources(this.oCtrlIncubationParameters, "oCtrlIncubationParameters");
      this.oCtrlIncubationParameters.Name = "oCtrlIncubationParameters";
      this.oCtrlIncubationParameters.ParentStripe = null;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.oCtrlIncubationParameters);
      this.Name = "IncubationStripe";
      this.Controls.SetChildIndex(this.oCtrlIncubationParameters, 0);
      this.ResumeLayout(false);

    }


    /// <summary>
    /// Initializes the common parameter and exposures.
    /// </summary>
    protected override void InitializeValues()
    {
    }

    /// <summary>
    /// Initializes the data specific parameters with data from datamanager.
    /// </summary>
    public override void InitializeData()
    {
      // Data of any other type leaves the child control unwired.
      IncubationData oData = Data as IncubationData;

      if (oData != null)
      {
        // Parent and data are assigned before the child's InitializeData call so that call sees
        // this stripe's data.
        this.oCtrlIncubationParameters.ParentStripe = this;
        this.oCtrlIncubationParameters.Data = oData;
        this.oCtrlIncubationParameters.InitializeData();
      }
    }

    /// <summary>
    /// Updates the Parameter String
    /// </summary>
    public override void UpdateParameterString()
    {
      IncubationData oData = Data as IncubationData;
      if (oData != null)
      {
        // Without IncubationData, Parameter keeps its previous value.
        Parameter = string.Format(ResourceStrParameters.ParameterIncubation, oData.IncubationTime.ToString());
      }
    }

    /// <summary>
    /// Updates the state of the control.
    /// </summary>
    public override void UpdateControlState()
    {
      IncubationData oData = Data as IncubationData;
    }

    /// <summary>
    /// Updates the data.
    /// </summary>
    public override void UpdateData()
    {
      IncubationData oData = Data as IncubationData;
      // Forwards the update only when IncubationData is present.
      if (oData != null)
      {
        this.oCtrlIncubationParameters.UpdateData();
      }
    }

  }

}
