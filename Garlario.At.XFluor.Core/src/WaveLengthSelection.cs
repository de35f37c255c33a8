/*
 * Provides a selector for entries that each carry a wavelength, a bandwidth and an attenuation. It
 * shows them either in a drop-down list or in a numeric up-down that accepts only wavelengths
 * present in the list. Callers fill the list with AddValue, pick a mode with UseCombobox and read
 * back Wavelength, Bandwidth, Attenuation and SelectedIndex. SetSelection always goes through the
 * combo box, whose selection handler copies the chosen entry; in up-down mode it also moves the
 * numeric value, whose handlers check it against the list and step between neighbours. Errors go
 * to an optional ErrorProvider, set on ErrReference or on the control itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Garlario.At.Common.Controls;

namespace Garlario.At.XFluor.Core
{
	public class WaveLengthSelection : UserControl
	{
		/// <summary>
		/// Wavelength of the current choice; -1 means nothing has been chosen yet, which
		/// UseCombobox checks before it reselects.
		/// </summary>
		int m_iWavelength = -1;
        int m_iBandwidth = 0;
        int m_iAttenuation = 0;
        /// <summary>
        /// Position of the current entry in m_oValues, or -1 when the typed or stepped value
        /// matches no entry; the up and down handlers fall back to a search when it is -1.
        /// </summary>
        int m_iIndex = -1;
		bool m_bShowCombo = true;
        bool m_bButtonChanged = false;
        /// <summary>
        /// When set, the bandwidth label shows the stored bandwidth divided by ten, e.g. 25 is
        /// shown as (2.5).
        /// </summary>
        bool m_bDividBWforOutputThrough10 = false;
		ErrorProvider m_objErrProvider = null;
		Control m_objErrReference = null;
		/// <summary>
		/// Entries in the order they were added, re-sorted by wavelength whenever up-down mode is
		/// active, because NextIndices and the step buttons rely on that order.
		/// </summary>
		List<ListItem> m_oValues = new List<ListItem>();

		private System.ComponentModel.IContainer components = null;
		private GarlarioLabel labelBandWidth;
		private GarlarioLabel label1;
		private GarlarioNumericUpDown numericUpDownValues;
		private GarlarioComboBox comboBoxValues;

		#region Events

		[Description("Occurs when the value is changed")]
		public event EventHandler ValueChanged ;

		[Description("Occurs when the text is changed")]
		public event EventHandler GarlarioTextChanged ;

		#endregion Events

		#region Constructors

		/// <summary>
		/// The placeholder string is selected so the drop-down shows something before any entry
		/// exists. It is not a ListItem, so the selection handler ignores it, and the first
		/// AddValue clears it away.
		/// </summary>
		public WaveLengthSelection()
		{
			InitializeComponent();
            comboBoxValues.Items.Add(Properties.Resources.Empty);
            comboBoxValues.SelectedIndex = 0;
		}

		#endregion Constructors

		#region Methods

		public void AddValue(int Wavelength, int Bandwidth)
		{
			AddValue(Wavelength, Bandwidth, 0);
		}

		/// <summary>
		/// Widens the up-down range to include the new wavelength, rebuilds the combo items from
		/// the list and reselects the previous choice by wavelength and bandwidth. The first entry
		/// instead pins the range to its own wavelength and selects it: after Clear, adding 450
		/// gives a range of 450..450, and adding 520 then widens it to 450..520. Without the
		/// pinning, the widest range set by Clear would survive the Math.Min and Math.Max steps.
		/// </summary>
		public void AddValue(int iWavelength, int iBandwidth, int iAttenuation)
		{
			m_oValues.Add(new ListItem(iWavelength, iBandwidth, iAttenuation));
			numericUpDownValues.MinValue = Math.Min(numericUpDownValues.MinValue, iWavelength);
			numericUpDownValues.MaxValue = Math.Max(numericUpDownValues.MaxValue, iWavelength);
			// Only up-down mode sorts here; in combo mode the drop-down keeps insertion order.
			if (!UseCombobox)
				m_oValues.Sort();
			// Read before the items are cleared; it is null while the placeholder string is
			// selected.
			ListItem litOldSel = comboBoxValues.SelectedItem as ListItem;
			comboBoxValues.Items.Clear();
			comboBoxValues.Items.AddRange(m_oValues.ToArray());
			if (litOldSel != null)
                SetSelection(litOldSel.Wavelength, litOldSel.Bandwidth);
            if (m_oValues.Count == 1)
            {
                numericUpDownValues.MaxValue = iWavelength;
                numericUpDownValues.MinValue = iWavelength;
                numericUpDownValues.Value = iWavelength; 
                SetSelection(iWavelength, iBandwidth);
            }
		}

		/// <summary>
		/// Returns to the empty state: the placeholder is selected, there is no wavelength or
		/// index, and the up-down range is as wide as possible until the next first AddValue
		/// narrows it again.
		/// </summary>
		public void Clear()
		{
			m_oValues.Clear();
			comboBoxValues.Items.Clear();
			m_iWavelength = -1;
            m_iBandwidth = 0;
            m_iIndex = -1;
            comboBoxValues.Items.Add(Properties.Resources.Empty);
            comboBoxValues.SelectedIndex = 0;
            numericUpDownValues.Value = 0;
            numericUpDownValues.MaxValue = Int32.MaxValue;
            numericUpDownValues.MinValue = Int32.MinValue;
		}

		/// <summary>
		/// Selects the entry that has both the given wavelength and bandwidth, or else a new
		/// ListItem with zero attenuation. The selection goes through the combo box, whose handler
		/// then updates the stored fields. Clearing the selection first turns a repeat of an
		/// already selected entry into a real change, so the handler still runs; the handler
		/// ignores the null step itself.
		/// </summary>
		public void SetSelection(int Wavelength, int Bandwidth)
		{
			comboBoxValues.SelectedItem = null;
			ListItem litSel = m_oValues.Find(delegate(ListItem lit) { return lit.Wavelength == Wavelength && lit.Bandwidth == Bandwidth; });
			comboBoxValues.SelectedItem = (litSel != null) ? litSel : new ListItem(Wavelength, Bandwidth);
			// In up-down mode the numeric value follows as well, which runs its ValueChanged
			// handler.
			if (!m_bShowCombo)
				numericUpDownValues.Value = Wavelength;
		}

		#endregion Methods

		#region helper Methods

		/// <summary>
		/// The up-down with its two labels and the combo box are never visible at the same time.
		/// </summary>
		private void SetVisibility()
		{
			numericUpDownValues.Visible =
                label1.Visible = labelBandWidth.Visible = !m_bShowCombo;
			comboBoxValues.Visible = m_bShowCombo;
		}

		/// <summary>
		/// searches for 2 indices enclosing the given parameter
		/// </summary>
		/// <param name="LowerIndex">will contain the lower index</param>
		/// <param name="HigherIndex">will contain the higher index</param>
		/// <param name="Wavelength">the value to search for</param>
		private void NextIndices(int Wavelength, out int LowerIndex, out int HigherIndex)
		{
			// Needs a non-empty list sorted by wavelength. A value below the first entry yields
			// (0, 0) and one above the last yields (last, last). Otherwise a binary search leaves
			// the two indices adjacent, with the lower entry at or below the value and the higher
			// one at or above it. For 400, 450, 500, 550 and a value of 470 it narrows 0..3 to
			// 1..3 and then 1..2; for 450 it stops at 0..1, so an exact hit lands on the higher
			// index.
			LowerIndex = 0;
			HigherIndex = m_oValues.Count - 1;
			ListItem value = new ListItem(Wavelength);
			if (m_oValues[LowerIndex] > value)
			{
				HigherIndex = LowerIndex;
			}
			else if (m_oValues[HigherIndex] < value)
			{
				LowerIndex = HigherIndex;
			}
			else
				while (Math.Abs(HigherIndex - LowerIndex) > 1)
				{
					int iMiddle = (HigherIndex + LowerIndex) / 2;
					if (m_oValues[iMiddle] < value)
						LowerIndex = iMiddle;
					else
						HigherIndex = iMiddle;
				}
		}

		#endregion helper Methods

		#region Properties
		/// <summary>
		/// Stays -1 until something is chosen. After typing it holds the parsed text, or 0 if the
		/// text does not parse, even when no entry has that wavelength.
		/// </summary>
		public int Wavelength
		{
			get { return m_iWavelength; }
		}

		public int Count
		{
			get { return m_oValues.Count; }
		}

        public Int32 Bandwidth
        {
            get { return m_iBandwidth; }
        }

        public int Attenuation
        {
            get { return m_iAttenuation; }
        }

        /// <summary>
        /// Out-of-range values are ignored. In combo mode the combo's handler copies the entry;
        /// otherwise SetSelection moves the up-down, whose handler does the same.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_iIndex; }
            set
			{
				if (value >= 0 && value < m_oValues.Count)
				{
					m_iIndex = value;
					if (UseCombobox)
						comboBoxValues.SelectedIndex = value;
					else
						SetSelection(m_oValues[m_iIndex].Wavelength, m_oValues[m_iIndex].Bandwidth);
				}
			}
		}

		public bool BDividBWforOutputThrough10
		{
			get { return m_bDividBWforOutputThrough10; }
			set { m_bDividBWforOutputThrough10 = value; }
		}

		#region Bindable Properties

		/// <summary>
		/// Switching to the combo rebuilds its items from the list and drops the placeholder;
		/// switching to the up-down sorts the list for searching. In both cases the current
		/// wavelength and bandwidth are reselected when one is set.
		/// </summary>
		[Bindable(true)]
		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Specifies if a Combobox is used to display all items or a NumericUpDown.")]
		public bool UseCombobox
		{
			get { return m_bShowCombo; }
			set
			{
				m_bShowCombo = value;
				SetVisibility();
				if (m_bShowCombo)
				{
					comboBoxValues.Items.Clear();
					comboBoxValues.Items.AddRange(m_oValues.ToArray());
				}
				else if (m_oValues.Count > 0)
					m_oValues.Sort();
				if (m_iWavelength >= 0)
					SetSelection(m_iWavelength, m_iBandwidth);
			}
		}

		#endregion Bindables

		#region Error Handling

		[Bindable(true)]
		[DefaultValue(null)]
		[Category("Error Handling")]
		[Description("The ErrorProvider for this control.")]
		public ErrorProvider ErrProvider
		{
			get { return m_objErrProvider; }
			set { m_objErrProvider = value; }
		}

		[Bindable(true)]
		[DefaultValue(null)]
		[Category("Error Handling")]
		[Description("The control to set the Error description string of this control for.")]
		public Control ErrReference
		{	
			get {	return m_objErrReference;	}
			set {	m_objErrReference = value;	}
		}

        /// <summary>
        /// True when the ErrorProvider holds a non-empty message for the same control the handlers
        /// post errors to; with no ErrorProvider it is always false.
        /// </summary>
        public Boolean OutOfRange
        {
            get {
                Control referenceChecker;
                if (m_objErrReference != null)
                    referenceChecker = m_objErrReference;
                else
                    referenceChecker = this;

                if (m_objErrProvider != null && !String.IsNullOrEmpty(m_objErrProvider.GetError(referenceChecker)))
                    return true;
                else
                    return false;
            }
        }

		#endregion Error Handling

		#endregion Properties

		#region Event Handlers

		/// <summary>
		/// Copies the selected entry into the stored fields in both modes, since SetSelection
		/// always goes through the combo. Only in combo mode does it clear the error and raise the
		/// events, because in up-down mode the up-down handlers raise them.
		/// </summary>
		private void comboBoxValues_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListItem litWLB = comboBoxValues.SelectedItem as ListItem;
			if (litWLB != null)
			{
				m_iWavelength = litWLB.Wavelength;
                m_iBandwidth = litWLB.Bandwidth;
                m_iAttenuation = litWLB.Attenuation;
                m_iIndex = comboBoxValues.SelectedIndex;
                if (UseCombobox)
                {
                    if (m_objErrProvider != null)
                    {
                        Control objReference;
                        if (m_objErrReference != null)
                            objReference = m_objErrReference;
                        else
                            objReference = this;
                        m_objErrProvider.SetError(objReference, "");
                    }
                    if (GarlarioTextChanged != null)
                        GarlarioTextChanged(this, new EventArgs());
                    if (ValueChanged != null)
                        ValueChanged(this, new EventArgs());
                }
            }
		}

		/// <summary>
		/// With an empty list the value is held at 0. Otherwise the wavelength is looked up in the
		/// list. The probe has zero bandwidth, which ListItem.Equals matches on wavelength alone,
		/// so the first entry with that wavelength wins and its bandwidth and attenuation are
		/// stored.
		/// </summary>
		private void numericUpDownValues_ValueChanged(object sender, EventArgs e)
		{
            if (m_oValues.Count == 0)
            {
                if (numericUpDownValues.Value != 0)
                    numericUpDownValues.Value = 0;
            }
            else
            {
				int iValue = (int)numericUpDownValues.Value;
				m_iIndex = m_oValues.IndexOf(new ListItem(iValue));
				string strError = null;
				if (m_iIndex >= 0) {
					m_iWavelength = iValue;
					m_iBandwidth = m_oValues[m_iIndex].Bandwidth;
					m_iAttenuation = m_oValues[m_iIndex].Attenuation;
					if (BDividBWforOutputThrough10)
						labelBandWidth.Text = "(" + (m_iBandwidth / 10.0) + ")";
					else
						labelBandWidth.Text = "(" + m_iBandwidth + ")";
				} else {
					// No entry has this wavelength, so the stored fields keep their previous
					// values, the index stays -1 and the error names the nearest entry. Ties go to
					// the higher entry: with 450 and 500, a value of 475 is 25 away from each and
					// picks 500.
					int iIndex1;
					int iIndex2;
					NextIndices(iValue, out iIndex1, out iIndex2);
					strError = Properties.Resources.ERR_InvalidWavelength + " ";
					int index;
					if (iIndex1 == iIndex2)
						index = iIndex1;
					else if ((iValue - m_oValues[iIndex1].Wavelength) < (m_oValues[iIndex2].Wavelength - iValue))
						index = iIndex1;
					else
						index = iIndex2;
					strError += string.Format(Properties.Resources.ERR_ClosestValue, m_oValues[index]);
				}
				if (m_objErrProvider != null)
				{
					Control objReference = (m_objErrReference != null) ? m_objErrReference : this;
					m_objErrProvider.SetError(objReference, strError);
				}
				if (m_bButtonChanged)
				{
					m_bButtonChanged = false;
					return;
				}
				// Only up-down mode reports changes from here; in combo mode the combo handler
				// raises ValueChanged.
				if (!UseCombobox && ValueChanged != null)
					ValueChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Steps to the next entry in list order. When the current value matches no entry,
		/// NextIndices supplies the bracketing pair and the lower index is stepped up: 470 among
		/// 400, 450, 500 gives 1..2 and moves to 500. At either end both indices are equal, so the
		/// end entry is selected without stepping. A known index is simply incremented, clamped at
		/// the last entry.
		/// </summary>
		private void numericUpDownValues_ButtonUp(Object Sender, EventArgs e)
        {
            if (m_oValues.Count == 0)
                return;
			
			int iDummy2 = -1;
			if (m_iIndex < 0) {
				NextIndices((int)numericUpDownValues.Value, out m_iIndex, out iDummy2);
			}
			if (iDummy2 != m_iIndex)
                m_iIndex = Math.Min(m_oValues.Count - 1, m_iIndex + 1);
			SetSelection(m_oValues[m_iIndex].Wavelength, m_oValues[m_iIndex].Bandwidth);
        }

        /// <summary>
        /// Works like the up handler in reverse: the higher bracketing index is stepped down and a
        /// known index is decremented, clamped at 0, so 470 among 400, 450, 500 moves to 450.
        /// </summary>
        private void numericUpDownValues_ButtonDown(Object Sender, EventArgs e)
        {
            if (m_oValues.Count == 0)
                return;
			
			int iDummy1 = -1;
			if (m_iIndex < 0) {
				NextIndices((int)numericUpDownValues.Value, out iDummy1, out m_iIndex);
			}
			if (iDummy1 != m_iIndex)
                m_iIndex = Math.Max(0, m_iIndex - 1);
            SetSelection(m_oValues[m_iIndex].Wavelength, m_oValues[m_iIndex].Bandwidth);
        }

		/// <summary>
		/// Handles typed text: the stored wavelength becomes the parsed text, or 0 if it does not
		/// parse. An error reported by the up-down itself takes priority. Otherwise the text must
		/// match an entry's wavelength, which updates bandwidth, attenuation and the label and
		/// clears the error. GarlarioTextChanged is raised in every case.
		/// </summary>
		private void numericUpDownValues_GarlarioTextChanged(object sender, EventArgs e)
		{
            if (!Int32.TryParse(numericUpDownValues.GarlarioText, out m_iWavelength))
				m_iWavelength = 0;
			if (!String.IsNullOrEmpty(numericUpDownValues.ErrorText))
			{
				if (m_objErrProvider != null)
				{
					Control objReference;
					if (m_objErrReference != null)
						objReference = m_objErrReference;
					else
						objReference = this;
					m_objErrProvider.SetError(objReference, numericUpDownValues.ErrorText);
				}
			}
			else
			{
				m_iIndex = m_oValues.IndexOf(new ListItem(m_iWavelength));
				if (m_iIndex < 0)
				{
					if (m_objErrProvider != null)
					{
						Control objReference;
						if (m_objErrReference != null)
							objReference = m_objErrReference;
						else
							objReference = this;
						m_objErrProvider.SetError(objReference, global::Garlario.At.XFluor.Core.Properties.Resources.ERR_InvalidValue);
					}
				}
				else
				{
					m_iBandwidth = m_oValues[m_iIndex].Bandwidth;
                    m_iAttenuation = m_oValues[m_iIndex].Attenuation;
                    if (BDividBWforOutputThrough10)
                        labelBandWidth.Text = "("+(m_iBandwidth / 10.0)+")";
                    else 
					    labelBandWidth.Text = "(" + m_iBandwidth + ")";
					if (m_objErrProvider != null)
					{
						Control objReference;
						if (m_objErrReference != null)
							objReference = m_objErrReference;
						else
							objReference = this;
						m_objErrProvider.SetError(objReference, "");
					}
				}
			}
			if (GarlarioTextChanged != null)
				GarlarioTextChanged(this, new EventArgs());
		}

		#endregion Event Handlers

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Besides applying layout from resources, this subscribes the handlers above to the
		/// up-down's text, value and button events and to the combo's selection event. It also
		/// makes the combo a drop-down list, so only listed items can be chosen.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaveLengthSelection));
			this.labelBandWidth = new GarlarioLabel();
			this.label1 = new GarlarioLabel();
			this.numericUpDownValues = new GarlarioNumericUpDown();
			this.comboBoxValues = new GarlarioComboBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownValues)).BeginInit();
			this.SuspendLayout();
			// 
			// labelBandWidth
			// 
			resources.ApplyResources(this.labelBandWidth, "labelBandWidth");
			this.labelBandWidth.Name = "labelBandWidth";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// numericUpDownValues
			// 
			resources.ApplyResources(this.numericUpDownValues, "numericUpDownValues");
			this.numericUpDownValues.Increment = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.numericUpDownValues.TValue.IntValue = 0;
			this.numericUpDownValues.MaxChars = 10;
			this.numericUpDownValues.Maximum = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
			this.numericUpDownValues.MaxValue = new decimal(new int[] {
            9999999,
            0,
            0,
            0});
			this.numericUpDownValues.Minimum = new decimal(new int[] {
            9999999,
            0,
            0,
            -2147483648});
			this.numericUpDownValues.MinValue = new decimal(new int[] {
            9999999,
            0,
            0,
            -2147483648});
			this.numericUpDownValues.Name = "numericUpDownValues";
			this.numericUpDownValues.GarlarioTextChanged += new System.EventHandler(this.numericUpDownValues_GarlarioTextChanged);
			this.numericUpDownValues.ValueChanged += new System.EventHandler(this.numericUpDownValues_ValueChanged);
			this.numericUpDownValues.ButtonDownClicked += new System.EventHandler(this.numericUpDownValues_ButtonDown);
			this.numericUpDownValues.ButtonUpClicked += new System.EventHandler(this.numericUpDownValues_ButtonUp);
			// 
			// comboBoxValues
			// 
			resources.ApplyResources(this.comboBoxValues, "comboBoxValues");
			this.comboBoxValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxValues.FormattingEnabled = true;
			this.comboBoxValues.Name = "comboBoxValues";
			this.comboBoxValues.SelectedIndexChanged += new System.EventHandler(this.comboBoxValues_SelectedIndexChanged);
			// 
			// WaveLengthSelection
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelBandWidth);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numericUpDownValues);
			this.Controls.Add(this.comboBoxValues);
			this.MaximumSize = new System.Drawing.Size(0, 21);
			this.MinimumSize = new System.Drawing.Size(140, 21);
			this.Name = "WaveLengthSelection";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownValues)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion Component Designer generated code

		#region Nested classes

		/// <summary>
		/// One selectable entry. Ordering and hashing use only the wavelength, so sorting arranges
		/// entries by wavelength. A ListItem built from a wavelength alone serves as the search
		/// probe for IndexOf and NextIndices.
		/// </summary>
		private class ListItem : IComparable<ListItem>
		{
			int m_iWavelength;
            int m_iBandwidth;
            int m_iAttenuation;

			public ListItem(int Wavelength, int Bandwidth, int iAttenuation)
			{
				m_iWavelength = Wavelength;
                m_iBandwidth = Bandwidth;
                m_iAttenuation = iAttenuation;
            }

			public ListItem(int Wavelength, int Bandwidth)
				:this(Wavelength, Bandwidth, 0)
			{ }
 
			public ListItem(int Wavelength)
			: this(Wavelength, 0)
            { }

			public Int32 Wavelength
			{
				get { return m_iWavelength; }
			}

			public Int32 Bandwidth
			{
				get { return m_iBandwidth; }
			}

            public Int32 Attenuation
            {
                get { return m_iAttenuation; }
            }

			/// <summary>
			/// Display text for the combo box and for the closest-value message. The bandwidth
			/// appears only when it is positive, and the attenuator text is appended when the
			/// attenuation is positive.
			/// </summary>
			public override String ToString()
			{
				string strReturn;
				if (Bandwidth > 0)
					strReturn = String.Format(global::Garlario.At.XFluor.Core.Properties.Resources.MaskWavelengthBandwidth, Wavelength, Bandwidth);
				else
					strReturn = String.Format(global::Garlario.At.XFluor.Core.Properties.Resources.MaskWavelength, Wavelength);
                if (m_iAttenuation > 0)
                    strReturn += XFluorCoreLocalization.Attenuator;
				return strReturn;
			}

            /// <summary>
            /// An argument with zero bandwidth matches any entry with the same wavelength;
            /// otherwise wavelength, bandwidth and attenuation must all agree. The rule looks only
            /// at the argument's bandwidth, so a.Equals(b) and b.Equals(a) can differ when just one
            /// side has zero bandwidth.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                if (!(obj is ListItem))
                    return false;
                ListItem other = obj as ListItem;
                if (other.Bandwidth == 0)
                {
                    if (this.Wavelength == other.Wavelength)
                        return true;
                    else
                        return false;
                }
                else
                {
                    if ((m_iWavelength == other.m_iWavelength) && (m_iBandwidth == other.m_iBandwidth) && (m_iAttenuation == other.m_iAttenuation))
                        return true;
                    else
                        return false;
                }			
            }

            /// <summary>
            /// Null-safe on the left side only; otherwise the result follows Equals above,
            /// including its dependence on the right-hand bandwidth.
            /// </summary>
            public static bool operator ==(ListItem x, ListItem y) {
                if (Object.ReferenceEquals(x, null))
                    return Object.ReferenceEquals(y, null);
                else
                    return x.Equals(y);
            }

            public static bool operator!=(ListItem x, ListItem y) {
                return !(x == y);
            }

            /// <summary>
            /// Uses the wavelength only, so items that Equals can match always share a hash code.
            /// </summary>
            public override int GetHashCode()
            {
                return m_iWavelength.GetHashCode();
            }


            #region IComparable<ListItem> Members

            /// <summary>
            /// Compares wavelength only, so bandwidth and attenuation never affect the sort order
            /// or the relational operators below.
            /// </summary>
            public int CompareTo(ListItem other)
            {
                return this.m_iWavelength.CompareTo(other.m_iWavelength);
            }

            #endregion

            public static bool operator <(ListItem x, ListItem y)
            {
                return x.CompareTo(y) < 0;
            }

            public static bool operator >(ListItem x, ListItem y)
            {
                return x.CompareTo(y) > 0;
            }

            public static bool operator <=(ListItem x, ListItem y)
            {
                return x.CompareTo(y) <= 0;
            }

            public static bool operator >=(ListItem x, ListItem y)
            {
                return x.CompareTo(y) >= 0;
            }
        }
		#endregion Nested classes
	}
}
