using System;
using System.Windows.Forms;

using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// The script pane: the StripeList of the open script shown as the StripesBar panels of its
	/// stripes, one below the other, each shifted right by its indent. Hosts the panels' hooks
	/// (create a linked stripe, select, show children, expand) and keeps indents and the
	/// validation state of all stripes up to date after every change.
	/// </summary>
	public class StripePane : Panel
	{
		private const int IndentWidth = 24;

		private StripeList m_objList = new StripeList();
		private XFluorDeviceBase m_objDevice = null;
		private bool m_bValidatePending = false;
		private bool m_bInValidate = false;
		private int m_nErrors = 0;
		private int m_nWarnings = 0;

		/// <summary>raised after the stripes have been validated (counts, changed flag)</summary>
		public event EventHandler Validated;

		public StripePane()
		{
			AutoScroll = true;
			BackColor = XFluorColors.PaneBackgroundA;
		}

		#region properties
		/// <summary>the stripes of the open script</summary>
		public StripeList List
		{
			get { return m_objList; }
		}

		/// <summary>device that creates the stripes</summary>
		public XFluorDeviceBase Device
		{
			set { m_objDevice = value; }
		}

		/// <summary>the selected stripe, null when none is</summary>
		public StripeData SelectedData
		{
			get { return m_objList.SelectedStripe == null ? null : m_objList.SelectedStripe.Data; }
		}

		/// <summary>number of errors of the last validation</summary>
		public int Errors
		{
			get { return m_nErrors; }
		}

		/// <summary>number of warnings of the last validation</summary>
		public int Warnings
		{
			get { return m_nWarnings; }
		}
		#endregion

		#region editing
		/// <summary>
		/// creates a new stripe like the template (a toolbox entry) and inserts it after the selected
		/// stripe, or at the end when none is selected
		/// </summary>
		public StripesBar AddStripe(StripeData objTemplate)
		{
			StripeData objSelected = SelectedData;
			return InsertStripe(m_objDevice.CreateStripeData(objTemplate.StripeKey), objSelected == null ? m_objList.Count : objSelected.StripeIndex + 1);
		}

		/// <summary>
		/// inserts a new stripe at the position: child of the stripe before it when that one can have
		/// children, else its sibling; ends its default init, then creates, fills and selects its panel
		/// </summary>
		public StripesBar InsertStripe(StripeData objData, int nPos)
		{
			StripeData objPrev = nPos > 0 ? m_objList.Items[nPos - 1] : null;
			int nIndent = objPrev == null ? 0 : (objPrev.ChildStripes ? objPrev.Indent + 1 : objPrev.Indent);
			HookData(objData);
			objData.Indent = nIndent;
			m_objList.InsertStripe(nPos, objData);
			objData.InitDone(true);
			m_objList.ObjectAdded(objData);
			StripesBar objBar = CreateBar(objData);
			ValidateAll();
			SelectBar(objBar);
			return objBar;
		}

		/// <summary>deletes the stripe and its panel</summary>
		public void DeleteStripe(StripeData objData)
		{
			m_objList.RemoveStripe(objData);
			m_objList.ObjectDeleted(objData);
			if (objData.Stripe != null)
			{
				Controls.Remove(objData.Stripe);
				objData.Stripe.Dispose();
			}
			objData.CleanStripeData();
			m_objDevice.ScriptChanged = true;
			ValidateAll();
		}

		/// <summary>moves the stripe before the stripe now at nPos (nPos >= Count: to the end)</summary>
		public void MoveStripe(StripeData objData, int nPos)
		{
			if (nPos < 0 || nPos == objData.StripeIndex || nPos == objData.StripeIndex + 1)
			{
				return;
			}
			m_objList.MoveStripe(objData, nPos);
			m_objList.ObjectMoved(objData);
			m_objDevice.ScriptChanged = true;
			ValidateAll();
		}

		/// <summary>changes the indent (nesting level) of the stripe within its limits</summary>
		public void ChangeIndent(StripeData objData, int nDelta)
		{
			bool bChanged = m_objDevice.ScriptChanged;
			objData.ValidateMinMaxHandler();
			m_objDevice.ScriptChanged = bChanged;
			int nIndent = Math.Max(objData.MinIndent, Math.Min(objData.MaxIndent, objData.Indent + nDelta));
			if (nIndent != objData.Indent)
			{
				objData.Indent = nIndent;
			}
			ValidateAll();
		}

		/// <summary>removes all stripes and panels</summary>
		public void ClearScript()
		{
			foreach (StripeData objData in m_objList.Items)
			{
				if (objData.Stripe != null)
				{
					objData.Stripe.Dispose();
				}
				objData.CleanStripeData();
			}
			Controls.Clear();
			m_objList = new StripeList();
			ValidateAll();
		}

		/// <summary>shows the stripes of a freshly filled list</summary>
		public void ShowList(StripeList objList)
		{
			ClearScript();
			m_objList = objList;
			foreach (StripeData objData in m_objList.Items)
			{
				HookData(objData);
				CreateBar(objData);
			}
			ValidateAll();
		}
		#endregion

		#region validation and layout
		/// <summary>
		/// keeps every indent within the limits of its stripe and at most one deeper than the stripe
		/// before when that one can have children (else at most at its level), validates every stripe
		/// and lays out the panels
		/// </summary>
		public void ValidateAll()
		{
			m_bInValidate = true;
			try
			{
				CheckAll();
			}
			finally
			{
				m_bInValidate = false;
				m_bValidatePending = false;
			}
			LayoutBars();
			if (Validated != null)
			{
				Validated(this, EventArgs.Empty);
			}
		}

		private void CheckAll()
		{
			// the limits are set through setters that mark the script changed: only a moved indent changes it
			bool bChanged = m_objDevice != null && m_objDevice.ScriptChanged;
			int nMaxIndent = 0;
			foreach (StripeData objData in m_objList.Items)
			{
				objData.ValidateMinMaxHandler();
				int nIndent = Math.Max(objData.MinIndent, Math.Min(objData.MaxIndent, objData.Indent));
				nIndent = Math.Min(nIndent, nMaxIndent);
				if (nIndent != objData.Indent)
				{
					objData.Indent = nIndent;
					bChanged = true;
				}
				nMaxIndent = objData.ChildStripes ? nIndent + 1 : nIndent;
			}
			m_nErrors = 0;
			m_nWarnings = 0;
			foreach (StripeData objData in m_objList.Items)
			{
				objData.ValidateHandler();
				m_nErrors += objData.NumErrors;
				m_nWarnings += objData.NumWarnings;
			}
			if (m_objDevice != null)
			{
				m_objDevice.ScriptChanged = bChanged;
			}
		}

		/// <summary>validation after a change in a panel, once the change is done</summary>
		private void RequestValidate()
		{
			if (!m_bInValidate && !m_bValidatePending && IsHandleCreated)
			{
				m_bValidatePending = true;
				BeginInvoke(new MethodInvoker(ValidateAll));
			}
		}

		/// <summary>places the panels: indent to the right, children of a closed stripe hidden</summary>
		public void LayoutBars()
		{
			SuspendLayout();
			int y = AutoScrollPosition.Y + 4;
			int nHideBelow = int.MaxValue;
			foreach (StripeData objData in m_objList.Items)
			{
				StripesBar objBar = objData.Stripe;
				if (objBar == null)
				{
					continue;
				}
				bool bVisible = objData.Indent <= nHideBelow;
				if (bVisible)
				{
					nHideBelow = objBar.ShowChildren ? int.MaxValue : objData.Indent;
					int x = AutoScrollPosition.X + 4 + objData.Indent * IndentWidth;
					objBar.SetBounds(x, y, Math.Max(200, ClientSize.Width - 8 - SystemInformation.VerticalScrollBarWidth - objData.Indent * IndentWidth), objBar.Height);
					y += objBar.Height + 4;
				}
				objBar.Visible = bVisible;
			}
			ResumeLayout();
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			LayoutBars();
		}
		#endregion

		#region panels and their hooks
		private void HookData(StripeData objData)
		{
			// the device's handler marks the script changed; the pane validates after the change
			objData.SetStripeChangedHandler(delegate(StripeData objChanged)
			{
				m_objDevice.StripeChanged(objChanged);
				if (objChanged.Stripe != null)
				{
					objChanged.Stripe.UpdateParameterString();
				}
				RequestValidate();
			});
		}

		private StripesBar CreateBar(StripeData objData)
		{
			StripesBar objBar = objData.CreateStripe();
			objBar.CreateStripeHandler = CreateStripeFromKey;
			objBar.SelectionRequestHandler = delegate(StripesBar objSender, bool bLeft) { SelectBar(objSender); };
			objBar.ShowChildrenHandler = delegate(StripesBar objSender, bool bShow) { LayoutBars(); };
			objBar.ExpandHandler = delegate(StripesBar objSender, bool bExpand) { LayoutBars(); };
			objBar.SizeChanged += delegate { LayoutBars(); };
			Controls.Add(objBar);
			return objBar;
		}

		/// <summary>a panel asks for a linked stripe (e.g. a wait timer after shaking)</summary>
		private StripesBar CreateStripeFromKey(string strKey, StripesBar objAfter, bool bAppend)
		{
			int nPos = (bAppend || objAfter == null) ? m_objList.Count : objAfter.Data.StripeIndex + 1;
			return InsertStripe(m_objDevice.CreateStripeData(strKey), nPos);
		}

		/// <summary>selects one panel (null: none)</summary>
		public void SelectBar(StripesBar objBar)
		{
			foreach (StripeData objData in m_objList.Items)
			{
				if (objData.Stripe != null && objData.Stripe != objBar && objData.Stripe.Selected)
				{
					objData.Stripe.Selected = false;
				}
			}
			if (objBar != null)
			{
				if (!objBar.Selected)
				{
					objBar.Selected = true;
				}
				ScrollControlIntoView(objBar);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			SelectBar(null);
		}
		#endregion
	}
}
