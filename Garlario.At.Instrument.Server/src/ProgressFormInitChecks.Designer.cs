namespace Garlario.At.Instrument
{
  partial class ProgressFormInitChecks
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressFormInitChecks));
      this.checks_Init = new Garlario.At.Common.Controls.Checks();
      this.SuspendLayout();
      // 
      // checks_Init
      // 
      this.checks_Init.ActionHeaderWidth = 41.56816F;
      this.checks_Init.AllowUserToResizeColumns = false;
      this.checks_Init.EnableMessage = false;
      resources.ApplyResources(this.checks_Init, "checks_Init");
      this.checks_Init.MessageHeaderWidth = 25F;
      this.checks_Init.Name = "checks_Init";
      this.checks_Init.StatusHeaderWidth = 15.53559F;
      this.checks_Init.SummaryHeaderText = "Success";
      // 
      // ProgressFormInitChecks
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ControlBox = false;
      this.Controls.Add(this.checks_Init);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "ProgressFormInitChecks";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.ProgressFormInitChecks_Load);
      this.ResumeLayout(false);

    }

    #endregion

    private Garlario.At.Common.Controls.Checks checks_Init;

  }

} // namespace Garlario.At.Instrument
