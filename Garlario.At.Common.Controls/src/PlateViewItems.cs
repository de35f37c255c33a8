using System.Collections.Generic;
using System.Drawing;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// One well of a PlateView. The view keeps Selected in step with its selected ranges; a caller may
    /// also set the flag and the colours of a single well and repaint the view.
    /// </summary>
    public class Well
    {
        internal readonly int m_iRow;
        internal readonly int m_iColumn;
        /// <summary>
        /// Pre-selection the well lies in (set by PlateView.UpdatePreSelection) and how many lie on it.
        /// </summary>
        internal PreSelectionValue m_oPreSelection;
        internal int m_iPreSelectionCount;

        internal Well(int iRow, int iColumn)
        {
            m_iRow = iRow;
            m_iColumn = iColumn;
        }

        /// <summary>
        /// Gets or sets whether the well is drawn as selected.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Colour of the well when selected; Color.Empty uses the view's BrushWellActivate.
        /// </summary>
        public Color ColorSelected { get; set; }

        /// <summary>
        /// Colour of the well when not selected; Color.Empty uses the view's BrushWellDeactivate.
        /// </summary>
        public Color ColorUnSelected { get; set; }
    }

    /// <summary>
    /// Colour a pre-selection of a given kind is drawn with.
    /// </summary>
    public class TypeColorCombinationValues
    {
        internal readonly eWellPreSelection m_eType;
        internal readonly Color m_oColor;
        internal readonly bool m_bFill;

        /// <param name="type">Kind of pre-selection (compared with PlateView.WellPreInterestetIn).</param>
        /// <param name="color">Colour of the pre-selected wells.</param>
        /// <param name="bFill">true fills the wells with the colour, false draws a ring around them.</param>
        public TypeColorCombinationValues(eWellPreSelection type, Color color, bool bFill)
        {
            m_eType = type;
            m_oColor = color;
            m_bFill = bFill;
        }
    }

    /// <summary>
    /// The colours of one pre-selection, one per kind.
    /// </summary>
    public class PreSelectionValue
    {
        private List<TypeColorCombinationValues> m_oTypeColorCombinationValues = new List<TypeColorCombinationValues>();

        public List<TypeColorCombinationValues> TypeColorCombinationValues
        {
            get { return m_oTypeColorCombinationValues; }
            set { m_oTypeColorCombinationValues = value ?? new List<TypeColorCombinationValues>(); }
        }
    }
}
