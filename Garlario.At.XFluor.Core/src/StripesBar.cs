using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Garlario.At.XFluor.Core.Properties;

namespace Garlario.At.XFluor.Core
{
	/// <summary>
	/// Base panel of every stripe (one step of the script) in the script pane. The header on top
	/// shows the state colour, the image, the title and the one-line parameter summary of the step,
	/// with a button to collapse / expand the panel and, for stripes that can have children, one to
	/// show / hide them. The derived panels lay out their controls below the header
	/// (y >= HeaderHeight). The pane that hosts the stripes plugs in through the handler properties.
	/// </summary>
	public class StripesBar : UserControl
	{
		/// <summary>
		/// height of the header in pixels, the height of a collapsed stripe
		/// </summary>
		public const int HeaderHeight = 24;
		private const int ButtonSize = 16;

		// members
		private StripeData		m_objData = null;			// the data object shown by this stripe
		private string			m_strStripeTitle = "";		// title shown in the header
		private Image			m_imgStripeImage = null;	// image shown in the header
		private int				m_nStripeIndex = 0;			// index of the stripe in the list
		private StripesState	m_eState = StripesState.Valid;	// state of the last validation
		private bool			m_bSelected = false;		// stripe is selected in the pane
		private bool			m_bInitData = false;		// controls are being filled from the data
		private string			m_strParameter = "";		// one-line summary of the parameters
		private bool			m_bExpanded = true;			// controls below the header are shown
		private bool			m_bShowChildren = true;		// child stripes are shown
		private Point			m_ptMouseDown = Point.Empty;
		private Color			m_colBackgroundA = XFluorColors.StripesBackgroundA;
		private Color			m_colBackgroundB = XFluorColors.StripesBackgroundB;
		private ErrorProvider	m_objErrorProvider;
		private ToolTip			m_objToolTip;

		// handlers of the hosting pane
		private CreateStripeHandlerType		m_fctnCreateStripeHandler = null;
		private SelectionRequestHandlerType	m_fctnSelectionRequestHandler = null;
		private ShowChildrenHandlerType		m_fctnShowChildrenHandler = null;
		private ExpandHandlerType			m_fctnExpandHandler = null;

		#region constructor
		/// <summary>
		/// ctor
		/// </summary>
		public StripesBar()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			m_objErrorProvider = new ErrorProvider(this);
			m_objErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			m_objToolTip = new ToolTip();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_objErrorProvider.Dispose();
				m_objToolTip.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region properties
		/// <summary>
		/// The data object of this stripe. Setting it fills the controls from the data
		/// (InitializeValues, InitializeData, UpdateData, UpdateControlState) while InitData is set.
		/// </summary>
		public StripeData Data
		{
			get { return m_objData; }
			set
			{
				m_objData = value;
				if (m_objData != null)
				{
					InitData = true;
					InitializeValues();
					InitializeData();
					UpdateData();
					UpdateControlState();
					InitData = false;
					UpdateParameterString();
					CalcStripeHeight();
				}
				Invalidate();
			}
		}

		/// <summary>
		/// title shown in the header
		/// </summary>
		public string StripeTitle
		{
			get { return m_strStripeTitle; }
			set { m_strStripeTitle = value; InvalidateHeader(); }
		}

		/// <summary>
		/// image shown in the header
		/// </summary>
		public Image StripeImage
		{
			get { return m_imgStripeImage; }
			set { m_imgStripeImage = value; InvalidateHeader(); }
		}

		/// <summary>
		/// index of the stripe in the stripe list
		/// </summary>
		public int StripeIndex
		{
			get { return m_nStripeIndex; }
			set { m_nStripeIndex = value; }
		}

		/// <summary>
		/// state of the last validation, shown by the colour of the header
		/// </summary>
		public StripesState State
		{
			get { return m_eState; }
			set { m_eState = value; InvalidateHeader(); }
		}

		/// <summary>
		/// selection flag, set by the pane; the header is drawn in the selection colours
		/// </summary>
		public bool Selected
		{
			get { return m_bSelected; }
			set
			{
				m_bSelected = value;
				if (m_objData != null)
				{
					m_objData.Selected = value;
				}
				InvalidateHeader();
			}
		}

		/// <summary>
		/// true while the controls are filled from the data; the control handlers must not write
		/// back to the data then
		/// </summary>
		public bool InitData
		{
			get { return m_bInitData; }
			set { m_bInitData = value; }
		}

		/// <summary>
		/// one-line summary of the parameters, shown in the header
		/// </summary>
		public string Parameter
		{
			get { return m_strParameter; }
			set { m_strParameter = (value == null ? "" : value); InvalidateHeader(); }
		}

		/// <summary>
		/// true when the controls below the header are shown, false when only the header is
		/// </summary>
		public bool Expanded
		{
			get { return m_bExpanded; }
			set
			{
				m_bExpanded = value;
				CalcStripeHeight();
				Invalidate();
				if (m_fctnExpandHandler != null)
				{
					m_fctnExpandHandler(this, value);
				}
			}
		}

		/// <summary>
		/// true when the child stripes (the following stripes with a greater indent) are shown
		/// </summary>
		public bool ShowChildren
		{
			get { return m_bShowChildren; }
			set
			{
				m_bShowChildren = value;
				InvalidateHeader();
				if (m_fctnShowChildrenHandler != null)
				{
					m_fctnShowChildrenHandler(this, value);
				}
			}
		}

		/// <summary>
		/// upper colour of the background gradient
		/// </summary>
		public Color BackgroundColorA
		{
			get { return m_colBackgroundA; }
			set { m_colBackgroundA = value; Invalidate(); }
		}

		/// <summary>
		/// lower colour of the background gradient
		/// </summary>
		public Color BackgroundColorB
		{
			get { return m_colBackgroundB; }
			set { m_colBackgroundB = value; Invalidate(); }
		}

		/// <summary>
		/// error provider of the stripe, for the input checks of its controls
		/// </summary>
		public ErrorProvider ErrorProviderStripe
		{
			get { return m_objErrorProvider; }
		}

		/// <summary>
		/// owner window for the dialogs the stripe opens
		/// </summary>
		public IWin32Window ApplicationForm
		{
			get { return FindForm(); }
		}

		/// <summary>creates a stripe from its key (set by the pane)</summary>
		public CreateStripeHandlerType CreateStripeHandler
		{
			get { return m_fctnCreateStripeHandler; }
			set { m_fctnCreateStripeHandler = value; }
		}

		/// <summary>called when the user clicks the stripe; the pane decides the selection</summary>
		public SelectionRequestHandlerType SelectionRequestHandler
		{
			get { return m_fctnSelectionRequestHandler; }
			set { m_fctnSelectionRequestHandler = value; }
		}

		/// <summary>called when ShowChildren changes (set by the pane)</summary>
		public ShowChildrenHandlerType ShowChildrenHandler
		{
			get { return m_fctnShowChildrenHandler; }
			set { m_fctnShowChildrenHandler = value; }
		}

		/// <summary>called when Expanded changes (set by the pane)</summary>
		public ExpandHandlerType ExpandHandler
		{
			get { return m_fctnExpandHandler; }
			set { m_fctnExpandHandler = value; }
		}
		#endregion

		#region methods for the derived stripes
		/// <summary>
		/// called once when the data is set, before InitializeData
		/// </summary>
		protected virtual void InitializeValues()
		{
		}

		/// <summary>
		/// fill the controls from the data
		/// </summary>
		public virtual void InitializeData()
		{
		}

		/// <summary>
		/// refresh the controls from the data
		/// </summary>
		public virtual void UpdateData()
		{
			if (m_objData != null)
			{
				UpdateParameterString();
			}
		}

		/// <summary>
		/// enable / disable / show / hide the controls as the data requires
		/// </summary>
		public virtual void UpdateControlState()
		{
		}

		/// <summary>
		/// build the one-line summary (Parameter) from the data
		/// </summary>
		public virtual void UpdateParameterString()
		{
		}

		/// <summary>
		/// asks the pane to create a new stripe of the given key, placed after objAfter
		/// </summary>
		/// <returns>the new stripe, null when the pane did not create one</returns>
		public StripesBar CreateStripeFromKey(string strStripeKey, StripesBar objAfter)
		{
			if (m_fctnCreateStripeHandler == null)
			{
				return null;
			}
			return m_fctnCreateStripeHandler(strStripeKey, objAfter, false);
		}

		/// <summary>
		/// marks the option control that is chosen: its text ends with a colon (the input that
		/// belongs to it follows), the text of one not chosen has none
		/// </summary>
		public void SetControlColon(Control ctl, bool bActive)
		{
			string strText = ctl.Text.TrimEnd(' ', ':');
			ctl.Text = bActive ? strText + ":" : strText;
		}

		/// <summary>
		/// compute the height of the stripe: the header only when collapsed, else down to the
		/// lowest visible control
		/// </summary>
		public void CalcStripeHeight()
		{
			int nHeight = HeaderHeight;
			if (m_bExpanded)
			{
				foreach (Control ctl in Controls)
				{
					// before the stripe is shown every child reports Visible == false
					if ((ctl.Visible || !Visible) && ctl.Bottom + Padding.Bottom > nHeight)
					{
						nHeight = ctl.Bottom + Padding.Bottom;
					}
				}
			}
			Height = nHeight;
		}
		#endregion

		#region drawing and mouse
		private Rectangle ExpandButtonRect
		{
			get { return new Rectangle(Width - ButtonSize - 4, (HeaderHeight - ButtonSize) / 2, ButtonSize, ButtonSize); }
		}

		private Rectangle ChildButtonRect
		{
			get { return new Rectangle(Width - 2 * ButtonSize - 8, (HeaderHeight - ButtonSize) / 2, ButtonSize, ButtonSize); }
		}

		private bool HasChildButton
		{
			get { return m_objData != null && m_objData.ChildStripes; }
		}

		private void InvalidateHeader()
		{
			Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
			{
				return;
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, m_colBackgroundA, m_colBackgroundB, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Rectangle rcHeader = new Rectangle(0, 0, Width, HeaderHeight);
			if (rcHeader.Width <= 0)
			{
				return;
			}

			// header background: selection colours or the state colour
			Color colA = m_bSelected ? XFluorColors.SelectionA : StateColor(m_eState);
			Color colB = m_bSelected ? XFluorColors.SelectionB : m_colBackgroundA;
			using (LinearGradientBrush brush = new LinearGradientBrush(rcHeader, colA, colB, LinearGradientMode.Horizontal))
			{
				g.FillRectangle(brush, rcHeader);
			}
			// state mark on the left, also when selected
			using (SolidBrush brush = new SolidBrush(StateColor(m_eState)))
			{
				g.FillRectangle(brush, 0, 0, 6, HeaderHeight);
			}

			int x = 10;
			if (m_imgStripeImage != null)
			{
				g.DrawImage(m_imgStripeImage, x, (HeaderHeight - ButtonSize) / 2, ButtonSize, ButtonSize);
				x += ButtonSize + 4;
			}
			int nRight = (HasChildButton ? ChildButtonRect.Left : ExpandButtonRect.Left) - 4;
			using (Font fontTitle = new Font(Font, FontStyle.Bold))
			{
				Size sizeTitle = TextRenderer.MeasureText(g, m_strStripeTitle, fontTitle);
				TextRenderer.DrawText(g, m_strStripeTitle, fontTitle, new Rectangle(x, 0, Math.Max(0, nRight - x), HeaderHeight),
					ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				x += sizeTitle.Width + 8;
			}
			if (x < nRight && m_strParameter.Length > 0)
			{
				TextRenderer.DrawText(g, m_strParameter, Font, new Rectangle(x, 0, nRight - x, HeaderHeight),
					SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			}

			g.DrawImage(m_bExpanded ? Resources.imageExpandClose : Resources.imageExpandOpen, ExpandButtonRect);
			if (HasChildButton)
			{
				g.DrawImage(m_bShowChildren ? Resources.imageChildOpen : Resources.imageChildClose, ChildButtonRect);
			}
		}

		private static Color StateColor(StripesState eState)
		{
			switch (eState)
			{
				case StripesState.Warning:
					return XFluorColors.StateWarning;
				case StripesState.Error:
					return XFluorColors.StateError;
				case StripesState.Action:
					return XFluorColors.StateAction;
				default:
					return XFluorColors.StateNormal;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			m_ptMouseDown = e.Location;
			if (e.Y < HeaderHeight && (ExpandButtonRect.Contains(e.Location) || (HasChildButton && ChildButtonRect.Contains(e.Location))))
			{
				return;
			}
			if (m_fctnSelectionRequestHandler != null)
			{
				m_fctnSelectionRequestHandler(this, e.Button == MouseButtons.Left);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.None && e.Y < HeaderHeight && m_objData != null)
			{
				string strTip = m_objData.HasErrorString() ? m_objData.GetErrorString() : (m_objData.HasInfoString() ? m_objData.StripeInfo : "");
				if (m_objToolTip.GetToolTip(this) != strTip)
				{
					m_objToolTip.SetToolTip(this, strTip);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button != MouseButtons.Left || e.Y >= HeaderHeight)
			{
				return;
			}
			if (ExpandButtonRect.Contains(e.Location) && ExpandButtonRect.Contains(m_ptMouseDown))
			{
				Expanded = !m_bExpanded;
			}
			else if (HasChildButton && ChildButtonRect.Contains(e.Location) && ChildButtonRect.Contains(m_ptMouseDown))
			{
				ShowChildren = !m_bShowChildren;
			}
		}
		#endregion
	}
}
