/*
 * Runs the script editor and measurement front end for a connected reader. Connect opens the
 * reader through the ConnectReader, asks DeviceLoader for the matching device plug-in, and hands
 * it to SetDevice, which wires it to the connection and refills the toolbox from the device's
 * groups and step templates. The StripePane holds the script: steps are added from the toolbox,
 * edited through the Edit menu, and loaded or saved through ScriptFile and FileHandling.
 * StartMeasurement runs ValidateScript first and then starts the built script on the reader. The
 * reader's started, data and stopped handlers come back through BeginInvoke, and the stopped
 * handler ends in FinishRun, which raises RunFinished. Three fields act as shared state:
 * m_bConnected, m_objDevice, and m_objRun, which is non-null exactly while a run is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;
using Garlario.At.Measurement.Server;
using Garlario.At.Settings;
using Garlario.At.XFluor.Connect.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// The main window: toolbox of the steps the device offers, the script pane, the commands
	/// (connect, open / save, validate, start / stop, instrument dialogs, output) and the messages
	/// (validation, where results went).
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// the one reader connection for the window's lifetime; Connect reconnects this same object
		/// instead of replacing it
		/// </summary>
		private ConnectReader m_objReader = new ConnectReader();
		/// <summary>
		/// true only after m_objReader.Connect reported success; it gates the Start command, the
		/// instrument dialogs, the final checks and the server validation
		/// </summary>
		private bool m_bConnected = false;
		/// <summary>
		/// null until the first Connect finds a plug-in; afterwards it is only replaced by a
		/// plug-in of another type
		/// </summary>
		private XFluorDeviceBase m_objDevice = null;
		/// <summary>
		/// null while the script has no file, which the title shows as "Untitled"
		/// </summary>
		private string m_strScriptFile = null;
		/// <summary>
		/// non-null from StartMeasurement until FinishRun; every editing path checks it so the
		/// script cannot change during a run
		/// </summary>
		private RunOutput m_objRun = null;

		private SplitContainer m_objSplit = new SplitContainer();
		private TreeView m_objToolbox = new TreeView();
		private StripePane m_objPane = new StripePane();
		private TextBox m_objMessages = new TextBox();
		private ToolStripStatusLabel m_objStatusReader = new ToolStripStatusLabel();
		private ToolStripStatusLabel m_objStatusScript = new ToolStripStatusLabel();
		private ToolStripStatusLabel m_objStatusRun = new ToolStripStatusLabel();
		private ToolStripMenuItem m_objMenuInstrument;
		private ToolStripMenuItem m_objMenuHeating;
		private ToolStripMenuItem m_objMenuInjectors;
		private ToolStripMenuItem m_objMenuStart;
		private ToolStripMenuItem m_objMenuStop;

		/// <summary>raised on the window's thread when a run has ended and its results are saved</summary>
		public event EventHandler RunFinished;

		public MainForm()
		{
			// set before any connection so the product names the reader reports are translated for
			// this customization
			m_objReader.ProductNameTranslation = CoreHelperClass.Customization.ProductNameTranslation;
			// BeginInvoke queues the work on the window's thread and returns at once, so the
			// reader's callback does not wait for the UI
			m_objReader.SetScriptStartedHandler(delegate(string strName) { BeginInvoke(new MethodInvoker(delegate { ShowRunState(true, "Running " + strName); })); });
			// the stop only queues FinishRun; the results are saved there, on the window's thread
			m_objReader.SetScriptStoppedHandler(delegate(string strName) { BeginInvoke(new MethodInvoker(FinishRun)); });
			m_objReader.SetScriptDataHandler(delegate(ProgressArguments objArgs)
			{
				// only measured data updates the status text; other progress reasons are ignored
				if (objArgs.ChangeReason == ProgressArguments.ChangeType.Data)
				{
					BeginInvoke(new MethodInvoker(delegate { m_objStatusRun.Text = "Measured: row " + objArgs.Row + ", column " + objArgs.Column; }));
				}
			});
			// output failures during a run are only reported in the message box; the run itself is
			// not stopped here
			m_objReader.SetOutputExceptionListener(delegate(object sender, Exception e) { BeginInvoke(new MethodInvoker(delegate { AddMessage("Output error: " + e.Message); })); });

			Text = Application.ProductName;
			Size = new Size(1100, 800);
			if (CoreHelperClass.Customization.AppIcon != null)
			{
				Icon = CoreHelperClass.Customization.AppIcon;
			}
			// the layout and the menu must exist before UpdateState, which writes to the status
			// labels and the Start/Stop items
			BuildLayout();
			BuildMenu();
			// whenever the pane reports validation, the step, error and warning counts and the
			// title are refreshed
			m_objPane.Validated += delegate { UpdateState(); };
			UpdateState();
		}

		/// <summary>the window whose connection keeps its settings (the last connection, the choices of the connect dialog) in the start's stores</summary>
		public MainForm(AppSettings objAppl, AppSettings objUser) : this()
		{
			// this() has already built the reader's handlers and the window, so only the settings
			// stores are added here
			m_objReader.Server.AppSettings = objAppl;
			m_objReader.Server.UserSettings = objUser;
		}

		#region layout and menu
		private void BuildLayout()
		{
			m_objSplit.Dock = DockStyle.Fill;
			// with Panel1 fixed, resizing the window resizes only the script pane and leaves the
			// toolbox width as it is
			m_objSplit.FixedPanel = FixedPanel.Panel1;
			m_objToolbox.Dock = DockStyle.Fill;
			m_objToolbox.ImageList = new ImageList();
			m_objToolbox.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { AddFromToolbox(e.Node); };
			m_objSplit.Panel1.Controls.Add(m_objToolbox);
			m_objPane.Dock = DockStyle.Fill;
			m_objSplit.Panel2.Controls.Add(m_objPane);

			m_objMessages.Multiline = true;
			m_objMessages.ReadOnly = true;
			m_objMessages.ScrollBars = ScrollBars.Vertical;
			m_objMessages.Dock = DockStyle.Bottom;
			m_objMessages.Height = 100;

			StatusStrip objStatus = new StatusStrip();
			m_objStatusScript.Spring = true;
			m_objStatusScript.TextAlign = ContentAlignment.MiddleLeft;
			objStatus.Items.AddRange(new ToolStripItem[] { m_objStatusReader, m_objStatusScript, m_objStatusRun });

			// the split is added before the bottom box and the status strip, so the docked
			// controls keep the fill area for the split
			Controls.Add(m_objSplit);
			Controls.Add(m_objMessages);
			Controls.Add(objStatus);
		}

		private void BuildMenu()
		{
			MenuStrip objMenu = new MenuStrip();
			ToolStripMenuItem objFile = new ToolStripMenuItem("&File");
			objFile.DropDownItems.Add(Item("&New", Keys.Control | Keys.N, delegate { if (ConfirmDiscard()) NewScript(); }));
			objFile.DropDownItems.Add(Item("&Open...", Keys.Control | Keys.O, delegate { OpenScriptDialog(); }));
			objFile.DropDownItems.Add(Item("&Save", Keys.Control | Keys.S, delegate { SaveScriptDialog(false); }));
			objFile.DropDownItems.Add(Item("Save &as...", Keys.None, delegate { SaveScriptDialog(true); }));
			objFile.DropDownItems.Add(new ToolStripSeparator());
			objFile.DropDownItems.Add(Item("E&xit", Keys.Alt | Keys.F4, delegate { Close(); }));

			ToolStripMenuItem objEdit = new ToolStripMenuItem("&Edit");
			objEdit.DropDownItems.Add(Item("&Delete step", Keys.Control | Keys.Delete, delegate { WithSelection(d => m_objPane.DeleteStripe(d)); }));
			objEdit.DropDownItems.Add(Item("Move &up", Keys.Control | Keys.Up, delegate { WithSelection(d => m_objPane.MoveStripe(d, d.StripeIndex - 1)); }));
			// the target index passed on is StripeIndex + 2, against StripeIndex - 1 for moving up
			objEdit.DropDownItems.Add(Item("Move d&own", Keys.Control | Keys.Down, delegate { WithSelection(d => m_objPane.MoveStripe(d, d.StripeIndex + 2)); }));
			objEdit.DropDownItems.Add(Item("&Indent (nest)", Keys.Control | Keys.Right, delegate { WithSelection(d => m_objPane.ChangeIndent(d, 1)); }));
			objEdit.DropDownItems.Add(Item("&Outdent", Keys.Control | Keys.Left, delegate { WithSelection(d => m_objPane.ChangeIndent(d, -1)); }));

			m_objMenuInstrument = new ToolStripMenuItem("&Instrument");
			ToolStripMenuItem objConnect = Item("&Connect...", Keys.None, delegate { Connect(ConnectFilter, InstrumentConnectionMethod.UserDialog); });
			ToolStripMenuItem objMovements = Item("&Movements...", Keys.None, delegate { ((XFluorDeviceReaderBase)m_objDevice).ShowMovementDialog(this); });
			ToolStripMenuItem objFilters = Item("&Filter definitions...", Keys.None, delegate { ((XFluorDeviceReaderBase)m_objDevice).ShowFilterDefinitionDialog(this); });
			ToolStripMenuItem objUser = Item("&User settings...", Keys.None, delegate { ((XFluorDeviceReaderBase)m_objDevice).ShowPropertiesDialog(this); });
			m_objMenuHeating = Item("&Heating...", Keys.None, delegate { ((XFluorDeviceReaderBase)m_objDevice).ShowHeatingDialog(this); });
			m_objMenuInjectors = Item("In&jectors...", Keys.None, delegate { ((XFluorDeviceReaderBase)m_objDevice).ShowInjectorDialog(this); });
			m_objMenuInstrument.DropDownItems.AddRange(new ToolStripItem[] { objConnect, new ToolStripSeparator(), objMovements, objFilters, objUser, m_objMenuHeating, m_objMenuInjectors });
			// the Instrument menu computes its enabled and visible items each time it opens
			// instead of tracking every state change
			m_objMenuInstrument.DropDownOpening += delegate
			{
				XFluorDeviceReaderBase objReaderDevice = m_objDevice as XFluorDeviceReaderBase;
				// the dialogs need a connected reader-type device and no open run
				bool bDialogs = m_bConnected && objReaderDevice != null && m_objRun == null;
				objMovements.Enabled = objFilters.Enabled = objUser.Enabled = bDialogs;
				// the && stops before HasHeating is read when the device is not a reader device,
				// so a null objReaderDevice is never dereferenced
				m_objMenuHeating.Visible = bDialogs && objReaderDevice.HasHeating;
				m_objMenuInjectors.Visible = bDialogs && objReaderDevice.HasInjection;
				objConnect.Enabled = m_objRun == null;
			};

			ToolStripMenuItem objMeasurement = new ToolStripMenuItem("&Measurement");
			objMeasurement.DropDownItems.Add(Item("&Validate", Keys.F7, delegate { ValidateScript(); }));
			m_objMenuStart = Item("&Start", Keys.F5, delegate { StartMeasurement(); });
			m_objMenuStop = Item("S&top", Keys.Shift | Keys.F5, delegate { m_objReader.StopScript(); });
			objMeasurement.DropDownItems.Add(m_objMenuStart);
			objMeasurement.DropDownItems.Add(m_objMenuStop);
			objMeasurement.DropDownItems.Add(new ToolStripSeparator());
			ToolStripMenuItem objOutput = new ToolStripMenuItem("&Output");
			objOutput.DropDownItems.Add(OutputItem("&Excel workbook", XFluorSettings.OutputDestination.Excel));
			objOutput.DropDownItems.Add(OutputItem("&XML file", XFluorSettings.OutputDestination.Xml));
			objOutput.DropDownItems.Add(OutputItem("&Text file", XFluorSettings.OutputDestination.TextFile));
			objOutput.DropDownItems.Add(OutputItem("&Compare workbook with XML", XFluorSettings.OutputDestination.Compare));
			objMeasurement.DropDownItems.Add(objOutput);

			objMenu.Items.AddRange(new ToolStripItem[] { objFile, objEdit, m_objMenuInstrument, objMeasurement });
			MainMenuStrip = objMenu;
			Controls.Add(objMenu);
		}

		private static ToolStripMenuItem Item(string strText, Keys eKeys, EventHandler fctnClick)
		{
			ToolStripMenuItem objItem = new ToolStripMenuItem(strText, null, fctnClick);
			objItem.ShortcutKeys = eKeys;
			return objItem;
		}

		private ToolStripMenuItem OutputItem(string strText, XFluorSettings.OutputDestination eFlag)
		{
			ToolStripMenuItem objItem = new ToolStripMenuItem(strText);
			// the item is checked when its flag is set in the stored destinations
			objItem.Checked = (XFluorSettings.OutputDest & eFlag) != 0;
			objItem.Click += delegate
			{
				// XOR toggles only this flag; with Excel and Xml set, clicking the XML item leaves
				// only Excel
				XFluorSettings.OutputDest ^= eFlag;
				objItem.Checked = (XFluorSettings.OutputDest & eFlag) != 0;
			};
			return objItem;
		}

		private void WithSelection(Action<StripeData> fctnAction)
		{
			StripeData objData = m_objPane.SelectedData;
			// does nothing without a selected step or while a run is open
			if (objData != null && m_objRun == null)
			{
				fctnAction(objData);
			}
		}

		/// <summary>the script pane</summary>
		public StripePane Pane
		{
			get { return m_objPane; }
		}

		/// <summary>the text of the message box below the pane</summary>
		public string Messages
		{
			get { return m_objMessages.Text; }
		}

		private void AddMessage(string strText)
		{
			// each line starts with the time of day and ends with a line break; the same text also
			// goes to the log without the time
			m_objMessages.AppendText(DateTime.Now.ToString("HH:mm:ss") + "  " + strText + Environment.NewLine);
			LogManager.GetLogger().Info(strText);
		}

		private void UpdateState()
		{
			string strName = m_strScriptFile == null ? "Untitled" : Path.GetFileName(m_strScriptFile);
			// the " *" mark shows only when a device exists and reports unsaved changes
			bool bChanged = m_objDevice != null && m_objDevice.ScriptChanged;
			Text = Application.ProductName + " - " + strName + (bChanged ? " *" : "");
			m_objStatusReader.Text = m_bConnected ? m_objReader.InstrumentProductName + " " + m_objReader.SerialNumber : "Not connected";
			m_objStatusScript.Text = m_objPane.List.Count + " steps, " + m_objPane.Errors + " errors, " + m_objPane.Warnings + " warnings";
			// Start needs a connection and no open run, while Stop is enabled only during a run
			m_objMenuStart.Enabled = m_bConnected && m_objRun == null;
			m_objMenuStop.Enabled = m_objRun != null;
		}

		private void ShowRunState(bool bRunning, string strText)
		{
			m_objStatusRun.Text = strText;
			// the toolbox and the pane are locked while a run is going on, and unlocked again
			// through FinishRun or a failed start
			m_objToolbox.Enabled = !bRunning;
			m_objPane.Enabled = !bRunning;
			UpdateState();
		}
		#endregion

		#region connection and device
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// set once the window is shown; because Panel1 is fixed, later resizing keeps the
			// toolbox at this width
			m_objSplit.SplitterDistance = 230;
			// "connect automatically at start": the last connection; the instrument server falls back to the dialog
			Connect(ConnectFilter, XFluorSettings.AutoReconnect ? InstrumentConnectionMethod.LastConnection : InstrumentConnectionMethod.UserDialog);
		}

		/// <summary>the connect dialog offers the choice to connect automatically at start</summary>
		private const string ConnectFilter = "SHOWRECONNECT=TRUE";

		/// <summary>
		/// connects the reader (the connect dialog for UserDialog), then loads the device plug-in of
		/// the connected instrument; without an instrument the first device plug-in, whose steps
		/// that need the instrument stay hidden
		/// </summary>
		public bool Connect(string strInstrument, InstrumentConnectionMethod eMethod)
		{
			// an existing connection is dropped first, so a failed reconnect leaves the window
			// disconnected rather than on the old instrument
			if (m_bConnected)
			{
				m_objReader.Disconnect();
				m_bConnected = false;
			}
			try
			{
				// an exception is reported as a message and leaves m_bConnected false; the device
				// is still loaded below
				m_bConnected = m_objReader.Connect(strInstrument, eMethod, this);
			}
			catch (Exception ex)
			{
				AddMessage("Connection failed: " + ex.Message);
			}
			if (m_bConnected)
			{
				AddMessage("Connected: " + m_objReader.InstrumentProductName + " " + m_objReader.SerialNumber + (m_objReader.Simulation ? " (simulation)" : ""));
			}
			// without a connection the name is null, so DeviceLoader returns the first plug-in in
			// ordinal file order and the toolbox is still filled
			XFluorDeviceBase objDevice = DeviceLoader.CreateDevice(m_bConnected ? m_objReader.InstrumentName : null);
			if (objDevice == null)
			{
				AddMessage("No device plug-in found for the instrument " + m_objReader.InstrumentName + ".");
			}
			else
			{
				// a plug-in of the same type as the current one is discarded, so the open script
				// and its device survive a reconnect
				SetDevice(m_objDevice != null && m_objDevice.GetType() == objDevice.GetType() ? m_objDevice : objDevice);
			}
			return m_bConnected;
		}

		/// <summary>
		/// wires the device to the connection and rebuilds the toolbox; the open script stays when
		/// the device stays (connected, its steps reload the reader's definitions), else a new script begins
		/// </summary>
		private void SetDevice(XFluorDeviceBase objDevice)
		{
			if (objDevice != m_objDevice)
			{
				// the definitions are read lazily on each call, so the same device follows later
				// connects and disconnects and gets null while disconnected
				objDevice.DeviceDefinition = delegate { return m_bConnected ? m_objReader.GetInstrumentDefinitions() : null; };
				objDevice.Capabilities = new DeviceCapabilitiesXSoftware();
				objDevice.EditMode = new EditModeMeasurement();
				objDevice.UseSpecification = false;
			}
			XFluorDeviceReaderBase objReaderDevice = objDevice as XFluorDeviceReaderBase;
			if (objReaderDevice != null)
			{
				// the server is cleared while disconnected so the device does not keep using a
				// server from an earlier connection
				objReaderDevice.Server = m_bConnected ? m_objReader.Server : null;
			}
			XFluorDeviceReader objReader = objDevice as XFluorDeviceReader;
			if (objReader != null && m_bConnected)
			{
				// removing before adding keeps the error handler from being registered twice when
				// the same device is set again after a reconnect
				objReader.RemoveExceptionListener(OnMeasurementError);
				objReader.AddExceptionListener(OnMeasurementError);
				objReader.AddExternalActionListener(AskUser);
			}
			// same device: the script stays. The stripe definitions are reloaded from the reader
			// only when connected, and every step is validated again
			if (objDevice == m_objDevice)
			{
				bool bChanged = m_objDevice.ScriptChanged;
				if (m_bConnected)
				{
					m_objPane.List.RefreshStripeDefs();
				}
				m_objPane.ValidateAll();
				// restores the changed flag read before the refresh, so refreshing and
				// revalidating do not by themselves mark the script as changed
				m_objDevice.ScriptChanged = bChanged;
			}
			else
			{
				m_objDevice = objDevice;
				m_objPane.Device = objDevice;
				// a new device empties the script without asking, because the steps of the old
				// device do not belong to it
				NewScript();
			}

			m_objToolbox.BeginUpdate();
			m_objToolbox.Nodes.Clear();
			// the image list is cleared with the nodes so ToolboxNode's indices start again at 0
			m_objToolbox.ImageList.Images.Clear();
			// a device that returns null lists gets an empty toolbox instead of an exception
			List<GroupData> lstGroups = objDevice.GetGroups(objDevice.EditMode) ?? new List<GroupData>();
			List<StripeData> lstStrips = objDevice.GetStrips(objDevice.EditMode) ?? new List<StripeData>();
			foreach (GroupData objGroup in lstGroups)
			{
				TreeNode objGroupNode = ToolboxNode(objGroup.GroupTitle, objGroup.GroupImage, null);
				foreach (StripeData objTemplate in lstStrips)
				{
					// templates are placed by group key; a template whose key matches no group
					// appears nowhere
					if (objTemplate.StripeGroup == objGroup.GroupKey)
					{
						objGroupNode.Nodes.Add(ToolboxNode(objTemplate.StripeTitle, objTemplate.StripeImage, objTemplate));
					}
				}
				// groups without any template for this edit mode are left out
				if (objGroupNode.Nodes.Count > 0)
				{
					m_objToolbox.Nodes.Add(objGroupNode);
				}
			}
			m_objToolbox.ExpandAll();
			m_objToolbox.EndUpdate();
			UpdateState();
		}

		private void OnMeasurementError(object sender, Exception e)
		{
			BeginInvoke(new MethodInvoker(delegate { AddMessage("Measurement error: " + e.Message); }));
		}

		private TreeNode ToolboxNode(string strText, Image objImage, StripeData objTemplate)
		{
			// -1 means no image for nodes without one
			int nImage = -1;
			if (objImage != null)
			{
				m_objToolbox.ImageList.Images.Add(objImage);
				// the image just added is the last one, so its index is Count - 1; with two images
				// already added this node gets 2
				nImage = m_objToolbox.ImageList.Images.Count - 1;
			}
			TreeNode objNode = new TreeNode(strText, nImage, nImage);
			// group nodes carry a null Tag and step nodes their template, which is how
			// AddFromToolbox and ToolboxEntries tell them apart
			objNode.Tag = objTemplate;
			if (objTemplate != null)
			{
				objNode.ToolTipText = objTemplate.StripeInfo;
			}
			return objNode;
		}

		/// <summary>the toolbox entries (step templates) the device offers</summary>
		public List<StripeData> ToolboxEntries
		{
			get
			{
				List<StripeData> lstEntries = new List<StripeData>();
				foreach (TreeNode objGroup in m_objToolbox.Nodes)
				{
					// only second-level nodes are read, and SetDevice gives each of them a
					// template as Tag, so the cast holds
					foreach (TreeNode objNode in objGroup.Nodes)
					{
						lstEntries.Add((StripeData)objNode.Tag);
					}
				}
				return lstEntries;
			}
		}

		private void AddFromToolbox(TreeNode objNode)
		{
			// a double-clicked group node has no StripeData tag and is ignored, as is any
			// double-click during a run
			if (objNode != null && objNode.Tag is StripeData && m_objRun == null)
			{
				m_objPane.AddStripe((StripeData)objNode.Tag);
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// closing is refused during a run, then when the user keeps unsaved changes; only then
			// is the reader disconnected
			if (m_objRun != null)
			{
				AddMessage("A measurement is running: stop it first.");
				e.Cancel = true;
				return;
			}
			if (!ConfirmDiscard())
			{
				e.Cancel = true;
				return;
			}
			if (m_bConnected)
			{
				m_objReader.Disconnect();
				m_bConnected = false;
			}
		}
		#endregion

		#region script files
		private bool ConfirmDiscard()
		{
			// true without a device, when the script is unchanged, or when the user answers Yes;
			// only the last case shows a dialog
			return m_objDevice == null || !m_objDevice.ScriptChanged ||
				MessageBox.Show(this, "Discard the changes of the script?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		/// <summary>empty script</summary>
		public void NewScript()
		{
			m_objPane.ClearScript();
			m_strScriptFile = null;
			if (m_objDevice != null)
			{
				m_objDevice.ScriptChanged = false;
			}
			UpdateState();
		}

		private void OpenScriptDialog()
		{
			// with no device there is no script to open into, so the command does nothing
			if (m_objDevice == null || !ConfirmDiscard())
			{
				return;
			}
			using (OpenFileDialog objDialog = new OpenFileDialog())
			{
				objDialog.Filter = "Measurement scripts (*" + ScriptFile.Extension + ")|*" + ScriptFile.Extension + "|All files|*.*";
				objDialog.InitialDirectory = m_objDevice.EditMode.InitialDirectory;
				if (objDialog.ShowDialog(this) == DialogResult.OK)
				{
					OpenScript(objDialog.FileName);
				}
			}
		}

		/// <summary>opens a script file</summary>
		public void OpenScript(string strFile)
		{
			LoadScript(FileHandling.Load(strFile));
			// the file name and folder are stored only after the load succeeded, so a failing load
			// leaves the old script name
			m_strScriptFile = strFile;
			m_objDevice.EditMode.InitialDirectory = Path.GetDirectoryName(strFile);
			// cleared after filling the pane so the newly opened script counts as unchanged
			m_objDevice.ScriptChanged = false;
			AddMessage("Opened " + strFile);
			UpdateState();
		}

		private void LoadScript(GarlarioFile objFile)
		{
			StripeList objList = new StripeList();
			// the file's steps are filled into a fresh list that then replaces the pane's content
			// as a whole
			ScriptFile.Fill(objFile, objList, (XFluorDeviceReaderBase)m_objDevice);
			m_objPane.ShowList(objList);
		}

		private void SaveScriptDialog(bool bAskName)
		{
			if (m_objDevice == null)
			{
				return;
			}
			string strFile = m_strScriptFile;
			// Save asks for a name only when the script has none; Save as always asks
			if (bAskName || strFile == null)
			{
				using (SaveFileDialog objDialog = new SaveFileDialog())
				{
					objDialog.Filter = "Measurement scripts (*" + ScriptFile.Extension + ")|*" + ScriptFile.Extension;
					objDialog.DefaultExt = ScriptFile.Extension;
					objDialog.InitialDirectory = m_objDevice.EditMode.InitialDirectory;
					// cancelling the dialog saves nothing
					if (objDialog.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					strFile = objDialog.FileName;
				}
			}
			SaveScript(strFile);
		}

		/// <summary>saves the script to the file</summary>
		public void SaveScript(string strFile)
		{
			// the script's name inside the file is the file name without folder or extension
			FileHandling.Save(ScriptFile.Build(m_objPane.List, m_objDevice, Path.GetFileNameWithoutExtension(strFile)), strFile);
			m_strScriptFile = strFile;
			// the next open or save dialog starts in the folder of this file
			m_objDevice.EditMode.InitialDirectory = Path.GetDirectoryName(strFile);
			m_objDevice.ScriptChanged = false;
			AddMessage("Saved " + strFile);
			UpdateState();
		}
		#endregion

		#region validation and run
		/// <summary>
		/// validates every step, then the final checks of the steps against the reader, then the
		/// script on the measurement server
		/// </summary>
		/// <returns>the script when it is valid, else null</returns>
		public GarlarioFile ValidateScript()
		{
			// step validation comes first, because the error and warning counts read below are set
			// by it
			m_objPane.ValidateAll();
			List<string> lstErrors = new List<string>();
			foreach (StripeData objData in m_objPane.List.Items)
			{
				if (objData.NumErrors > 0)
				{
					// numbers are one-based: a step at StripeIndex 2 with an error is reported as
					// "3 Title: ...", and any error blocks the script
					lstErrors.Add((objData.StripeIndex + 1) + " " + objData.StripeTitle + ": " + objData.GetErrorString());
				}
				else if (objData.NumWarnings > 0)
				{
					// warnings are shown at once but do not make the script invalid
					AddMessage((objData.StripeIndex + 1) + " " + objData.StripeTitle + ": " + objData.GetErrorString());
				}
			}
			if (m_objPane.List.Count == 0)
			{
				lstErrors.Add("The script is empty.");
			}
			// the checks against the reader run only when no step has errors and a reader is
			// connected; without a connection they are skipped
			if (lstErrors.Count == 0 && m_bConnected)
			{
				List<FinalCheckError> lstFinal = new List<FinalCheckError>();
				foreach (StripeData objData in m_objPane.List.Items)
				{
					XFluorStripeData objStripe = objData as XFluorStripeData;
					if (objStripe != null)
					{
						objStripe.FinalChecksBeforeStart(m_objReader, lstFinal);
					}
				}
				foreach (FinalCheckError objError in lstFinal)
				{
					lstErrors.Add((objError.StripeIndex + 1) + ": " + objError.ErrorText);
				}
			}
			GarlarioFile objFile = null;
			if (lstErrors.Count == 0)
			{
				objFile = ScriptFile.Build(m_objPane.List, m_objDevice, m_strScriptFile == null ? "" : Path.GetFileNameWithoutExtension(m_strScriptFile));
				// the server's refusal is explained by its error-level validation messages, and
				// the built file is thrown away
				if (m_bConnected && !m_objReader.ValidateScript(objFile))
				{
					lstErrors.Add("The measurement server refuses the script.");
					foreach (ValidationMessage objMessage in m_objReader.Server.Validate(ValidationLevel.Error))
					{
						lstErrors.Add(objMessage.ToString());
					}
					objFile = null;
				}
			}
			foreach (string strError in lstErrors)
			{
				AddMessage(strError);
			}
			// the summary comes last, after the collected errors, so it ends the block of messages
			AddMessage(objFile != null ? "The script is valid." : "The script is not valid.");
			return objFile;
		}

		/// <summary>
		/// validates the script and starts it on the reader with the output chosen in the settings
		/// </summary>
		public bool StartMeasurement()
		{
			// a second start during a run, or a start without a connection, is refused before
			// anything is validated
			if (!m_bConnected || m_objRun != null)
			{
				return false;
			}
			GarlarioFile objFile = ValidateScript();
			if (objFile == null)
			{
				return false;
			}
			// an unsaved script is run as "Untitled" in the open/save folder; that path names the
			// run output and, without its extension, the run
			string strScript = m_strScriptFile ?? Path.Combine(XFluorSettings.OpenSaveDirectory, "Untitled" + ScriptFile.Extension);
			// m_objRun is set before StartScript, so a stop notification that arrives later finds
			// the run in FinishRun
			m_objRun = new RunOutput(XFluorSettings.OutputDest, this, strScript);
			ShowRunState(true, "Starting");
			try
			{
				m_objReader.StartScript(objFile, Path.GetFileNameWithoutExtension(strScript), m_objDevice.Capabilities, this, m_objRun.Output);
			}
			catch (Exception ex)
			{
				AddMessage("The measurement could not be started: " + ex.Message);
				// a failed start clears the run and unlocks the editor again; RunFinished is not
				// raised
				m_objRun = null;
				ShowRunState(false, "");
				return false;
			}
			return true;
		}

		/// <summary>
		/// a user request step of the running script: the user confirms (the run goes on) or cancels
		/// (the run stops); other custom actions go on
		/// </summary>
		private bool AskUser(IExternalRuntimeState objState)
		{
			ActionWrapper objAction = new ActionWrapper(objState.Action);
			// any action other than a user request returns true at once, so the run goes on
			// without asking
			if (objAction.Action != ActionType.UserRequest)
			{
				return true;
			}
			objAction.MessageButtons = MessageBoxButtons.OKCancel;
			// Invoke, unlike BeginInvoke, blocks until the dialog is answered, because the answer
			// must go back to the running script
			object objResult = Invoke(new Func<object>(delegate
			{
				return MessageBox.Show(this, objAction.Description, Application.ProductName, objAction.MessageButtons, objAction.MessageIcon);
			}));
			// only OK continues the run; Cancel returns false
			return (DialogResult)objResult == DialogResult.OK;
		}

		/// <summary>after a run: saves the workbook and tells where the results went</summary>
		private void FinishRun()
		{
			// without an open run, for example after a failed start, a stop notification does
			// nothing
			if (m_objRun == null)
			{
				return;
			}
			try
			{
				// a failure while saving the results is reported, and the run is still closed
				// below so the editor does not stay locked
				foreach (string strLine in m_objRun.Finish())
				{
					AddMessage(strLine);
				}
			}
			catch (Exception ex)
			{
				AddMessage("Results could not be saved: " + ex.Message);
			}
			m_objRun = null;
			ShowRunState(false, "Measurement finished");
			// raised after the run state is cleared, so handlers see a window that is ready for
			// the next run
			if (RunFinished != null)
			{
				RunFinished(this, EventArgs.Empty);
			}
		}
		#endregion
	}
}
