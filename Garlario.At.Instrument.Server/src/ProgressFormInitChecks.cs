/*
 * Shows a dialog that lists the steps of an instrument's startup checks as rows of a Checks
 * control and updates each row as the steps run. The constructor loads one localized key per step,
 * points the exposed exception listener at this form's own handler, and builds every row in the
 * stopped state. Each SetStatus call sets the named row and marks the previously named row as
 * succeeded, so callers must report steps in the order they run. m_sLastKey carries the current
 * step between calls, and ExceptionHandler uses it to mark that step failed before it shows the
 * error and closes the form.
 */
using Garlario.At.Common.Controls;
using Garlario.At.Instrument.Server;

namespace Garlario.At.Instrument
{
  // Class description: Made for Progress Control
  //                    Init Checks
  // Begin Class: ProgressFormInitChecks
  //-------------------------
  public partial class ProgressFormInitChecks : System.Windows.Forms.Form
  {
    #region -----Fields-----

    private readonly string m_sKeyInitLum;
    /// <summary>
    /// Holds the row last passed to SetStatus; it stays empty until the first accepted call, and
    /// while it is empty no row is marked succeeded or failed.
    /// </summary>
    private string m_sLastKey = "";

    /// <summary>
    /// Each key is both a row's dictionary key and its visible label, so the resource texts must
    /// all differ for the rows in InitCheckControl to be added separately.
    /// </summary>
    private readonly string m_sKeySteplossEx;
    private readonly string m_sKeySteplossEm;
    private readonly string m_sKeyGridTestEx;
    private readonly string m_sKeyGridTestEm;
    private readonly string m_sKeySteplossFP;
    private readonly string m_sKeyInitX;
    private readonly string m_sKeyInitY;
    private readonly string m_sKeyInitZ;
    private readonly string m_sKeyInitTCAN;

    private Communication.Port.ExceptionListener m_oExceptionListener = null;
    #endregion

    #region -----Properties-----
    /// <summary>
    /// Starts out as this form's ExceptionHandler; setting another listener means errors no longer
    /// mark the current row failed or close this form.
    /// </summary>
    public Garlario.At.Communication.Port.ExceptionListener ExceptionListener
    {
      get { return m_oExceptionListener; }
      set { m_oExceptionListener = value; }
    }
    #endregion

    #region -----Constructors-----
    //Start Constructor Function: ProgressFormInitChecks()
    public ProgressFormInitChecks()
    {
      InitializeComponent();
      
      // Progress
      m_sKeyInitLum = ResourceInstrumentServer.MSG003;

      //Init Reader
      m_sKeySteplossEx = ResourceInstrumentServer.MSG004;
      m_sKeySteplossEm = ResourceInstrumentServer.MSG005;
      m_sKeyGridTestEx = ResourceInstrumentServer.MSG006;
      m_sKeyGridTestEm = ResourceInstrumentServer.MSG007;
      m_sKeySteplossFP = ResourceInstrumentServer.MSG008;
      m_sKeyInitX = ResourceInstrumentServer.MSG011;
      m_sKeyInitY = ResourceInstrumentServer.MSG010;
      m_sKeyInitZ = ResourceInstrumentServer.MSG009;
      m_sKeyInitTCAN = ResourceInstrumentServer.MSG012;


      // Wired before the rows are built, so the listener is set even though no step has run yet.
      m_oExceptionListener = ExceptionHandler;
      InitCheckControl();
    } //End Constructor Function: ProgressFormInitChecks()
    #endregion


    #region -----Methods-----

    // Start Function: InitCheckControl()
    private void InitCheckControl()
    {

      checks_Init.SummaryHeaderText = ResourceInstrumentServer.SummaryHeaderText;

      // First clear Dictionary
      checks_Init.Item.Clear();

      // Progress
      checks_Init.Item.Add(m_sKeyInitLum, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyInitLum, "", ""));

      //Init Reader
      checks_Init.Item.Add(m_sKeySteplossEx, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeySteplossEx, "", ""));
      checks_Init.Item.Add(m_sKeySteplossEm, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeySteplossEm, "", ""));
      checks_Init.Item.Add(m_sKeyGridTestEx, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyGridTestEx, "", ""));
      checks_Init.Item.Add(m_sKeyGridTestEm, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyGridTestEm, "", ""));
      checks_Init.Item.Add(m_sKeySteplossFP, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeySteplossFP, "", ""));
      checks_Init.Item.Add(m_sKeyInitX, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyInitX, "", ""));
      checks_Init.Item.Add(m_sKeyInitY, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyInitY, "", ""));
      checks_Init.Item.Add(m_sKeyInitZ, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyInitZ, "", ""));
      checks_Init.Item.Add(m_sKeyInitTCAN, new Checks.ChecksItem(Checks.ActionStatus.ActionStop, m_sKeyInitTCAN, "", ""));

    } // End Function: InitCheckControl()


    // Start Function: SetStatus()
    //-------------------------
    public void SetStatus(string key, string statusText, Garlario.At.Common.Controls.Checks.ActionStatus actionStatus)
    {
      // An unknown key is ignored, and m_sLastKey keeps its old value.
      if (!checks_Init.Item.ContainsKey(key))
      {
        return;
      }

      checks_Init.Item[key].Status = statusText;
      checks_Init.Item[key].ActionSymbol = actionStatus;

      // Example: SetStatus(A, ...) then SetStatus(B, ...) gives B the caller's text and symbol and
      // sets A to Success. Calling twice with the same key overwrites that key's new status with
      // Success straight away.
      if (string.IsNullOrEmpty(m_sLastKey) == false)
      {
        checks_Init.Item[m_sLastKey].Status = ResourceInstrumentServer.Success;
        checks_Init.Item[m_sLastKey].ActionSymbol = Garlario.At.Common.Controls.Checks.ActionStatus.ActionSuccess;
      }

      // A single refresh after both rows change shows them updated together.
      checks_Init.RefreshAll();

      // Stored only after the update, so the next call treats this step as finished.
      m_sLastKey = key;
    } // End Function: SetStatus()


    // Start Function: ExceptionHandler()
    //-------------------------
    private void ExceptionHandler(object sender, System.Exception exc)
    {
      // If an error comes before any SetStatus call, no row is marked and only the error box is
      // shown.
      if (string.IsNullOrEmpty(m_sLastKey) == false)
      {
        checks_Init.Item[m_sLastKey].Status = ResourceInstrumentServer.Failed;
        checks_Init.Item[m_sLastKey].ActionSymbol = Garlario.At.Common.Controls.Checks.ActionStatus.ActionFail;
        checks_Init.RefreshAll();
      }

      // When ParentForm is null, ShowExceptionInfoBox uses the first open application form as the
      // owner instead.
      this.ShowExceptionInfoBox(exc, this.ParentForm);

      // Reached only after the modal box is closed, so the user sees the failed row and the error
      // before this form goes away.
      this.Close();
    } // End Function: ExceptionHandler()


    // Start Function: ShowExceptionInfoBox()
    //-------------------------
    /// <summary>
    /// This function shows the exception message box. The
    /// exception contains all information to show in the
    /// message box.
    /// </summary>
    /// <param name="ex">An instance of the System.Exception class.</param>
    /// <param name="form">A valid windows form.</param>
    /// <returns>The result of the message box.</returns>
    private System.Windows.Forms.DialogResult ShowExceptionInfoBox(System.Exception ex, System.Windows.Forms.Form form)
    {
      Garlario.At.Common.ExceptionMessageBox ybox = new Garlario.At.Common.ExceptionMessageBox(ex,
        Garlario.At.Common.ExceptionMessageBoxButtons.OK,
        Garlario.At.Common.ExceptionMessageBoxSymbol.Error,
        Garlario.At.Common.ExceptionMessageBoxDefaultButton.Button1,
        System.Windows.Forms.Application.ProductName);
      ybox.SetButtonText(ResourceInstrumentServer.Close);
      ybox.ShowMoreInformation = true;
      ybox.Caption = ResourceInstrumentServer.InitChecks;
      ybox.Beep = true;
      ybox.ShowHelpButton = true;
      ybox.ShowSaveButton = true;
      ybox.ShowCopyClipboard = true;

      // Returned unchanged if showing the box throws.
      System.Windows.Forms.DialogResult dialog = System.Windows.Forms.DialogResult.OK;
      try
      {
        if (form != null)
        {
          dialog = ybox.ShowDialog(form);
        }
        else
        {
          dialog = ybox.ShowDialog(System.Windows.Forms.Application.OpenForms[0]);
        }
      }
      catch (System.Exception e1)
      {
        // If the detailed box cannot be shown, the display error and then the original error
        // message appear in plain message boxes.
        System.Windows.Forms.MessageBox.Show(e1.Message);
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
      return dialog;
    } // End Function: ShowExceptionInfoBox()


    // Start Function: ProgressFormInitChecks_Load()
    //-------------------------
    private void ProgressFormInitChecks_Load(object sender, System.EventArgs e)
    {
      // Centring runs on Load, once the form has an owner to centre on.
      this.CenterToParent();
    } // End Function: ProgressFormInitChecks_Load()
    #endregion
  } // End Class: ProgressFormInitChecks
  //-------------------------
} // End Namespace Garlario.At.Instrument
