using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace Garlario.At.Common.Controls
{
    /// <summary>
    /// Called after the user has changed the selection of a PlateView.
    /// </summary>
    public delegate void PlateRangeChangedType(object sender, EventArgs e);

    /// <summary>
    /// Draws a microplate from its geometry (rows, columns, distances and well size in µm) and lets the
    /// user select wells and rectangles of wells. The selection is a list of rectangles, read and
    /// written as "A1:C4|E5|" (rectangles by their corners, ':' or '~' between them, each followed by
    /// '|'); the order of the rectangles is kept.
    /// </summary>
    public class PlateView : UserControl
    {
        /// <summary>
        /// Wells drawn in the colours of a PreSelectionValue, e.g. a range chosen earlier.
        /// </summary>
        public class PreSelection
        {
            internal readonly string m_sRanges;
            internal readonly PreSelectionValue m_oValue;

            /// <param name="ranges">Ranges in the format of SetSelectedPlateRange.</param>
            /// <param name="value">Colours of the pre-selected wells.</param>
            public PreSelection(string ranges, PreSelectionValue value)
            {
                m_sRanges = ranges;
                m_oValue = value;
            }
        }

        #region Members
        private int m_iRows = 8;
        private int m_iColumns = 12;
        private Point m_oDistancesFirstWell = new Point(14000, 10500);
        private Point m_oDistancesLastWell = new Point(112500, 73500);
        private Size m_oWellSize = new Size(6500, 6500);
        private eWellForm m_eWellForm = eWellForm.Round;
        private eCaptionType m_eColumnCaption = eCaptionType.Auto;
        private eCaptionType m_eRowCaption = eCaptionType.Auto;
        private eSelectionMode m_eSelectionMode = eSelectionMode.MultipleWells;
        private bool m_bSelectable = true;
        private bool m_bSelectAllWellsOnRefresh;
        private ReadDirection m_eReadDirection = ReadDirection.Horizontal;
        private eFitControlTo m_eFitControlTo = eFitControlTo.BestFit;
        private eWellPreSelection m_eWellPreInterestetIn = eWellPreSelection.None;
        private Font m_oFontCursorText = new Font("Arial", 8F);
        private int m_iMinimalCaptionFontSize = 8;
        private Color m_oBackgroundColorA = Color.Lavender;
        private Color m_oBackgroundColorB = Color.LightBlue;
        private Color m_oBorderColor = Color.DimGray;
        private Color m_oBrushCursorText = Color.LightYellow;
        private Color m_oBrushWellActivate = Color.Gold;
        private Color m_oBrushWellDeactivate = Color.SteelBlue;
        private Color m_oBrushWellInProcess = Color.Red;
        private Color m_oBrushMultiSelection = Color.SeaGreen;
        private Color m_oBrushBlankRangeEquals = Color.PaleVioletRed;

        /// <summary>
        /// Row-major: row r, column c at r * m_iColumns + c.
        /// </summary>
        private Well[] m_aWells;
        /// <summary>
        /// Selected rectangles in well coordinates (X = column, Y = row, both zero-based).
        /// </summary>
        private List<Rectangle> m_oRanges = new List<Rectangle>();
        private readonly List<PreSelection> m_oPreSelections = new List<PreSelection>();
        private PlateRangeChangedType m_oRangeChangedHandler;

        // Drag state: the rectangle under the mouse-down point and the rectangle dragged so far.
        private bool m_bDragging;
        private Rectangle m_oDragAnchor;
        private Rectangle m_oDragRange;
        private Point m_oMousePosition;
        private Well m_oHoverWell;

        // Layout of the last paint, in pixels / µm.
        private float m_fScale;
        private PointF m_oOrigin;
        private float m_fFirstX, m_fFirstY, m_fPitchX, m_fPitchY, m_fWellX, m_fWellY;
        private float m_fPlateWidth, m_fPlateHeight;
        private float m_fCaptionFontSize;
        #endregion

        public PlateView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            RebuildWells();
        }

        #region Geometry
        public int Rows
        {
            get { return m_iRows; }
            set
            {
                if (value != m_iRows)
                {
                    m_iRows = Math.Max(0, value);
                    RebuildWells();
                }
            }
        }

        public int Columns
        {
            get { return m_iColumns; }
            set
            {
                if (value != m_iColumns)
                {
                    m_iColumns = Math.Max(0, value);
                    RebuildWells();
                }
            }
        }

        /// <summary>
        /// Distance in µm from the top left plate corner to the centre of the first well (A1).
        /// </summary>
        public Point DistancesFirstWell_MueM
        {
            get { return m_oDistancesFirstWell; }
            set { m_oDistancesFirstWell = value; Invalidate(); }
        }

        /// <summary>
        /// Distance in µm from the top left plate corner to the centre of the last well.
        /// </summary>
        public Point DistancesLastWell_MueM
        {
            get { return m_oDistancesLastWell; }
            set { m_oDistancesLastWell = value; Invalidate(); }
        }

        /// <summary>
        /// Size of a well in µm.
        /// </summary>
        public Size WellSizeMueM
        {
            get { return m_oWellSize; }
            set { m_oWellSize = value; Invalidate(); }
        }

        public eWellForm WellForm
        {
            get { return m_eWellForm; }
            set { m_eWellForm = value; Invalidate(); }
        }

        public eCaptionType ColumnCaption
        {
            get { return m_eColumnCaption; }
            set { m_eColumnCaption = value; Invalidate(); }
        }

        public eCaptionType RowCaption
        {
            get { return m_eRowCaption; }
            set { m_eRowCaption = value; Invalidate(); }
        }

        public eFitControlTo FitControlTo
        {
            get { return m_eFitControlTo; }
            set { m_eFitControlTo = value; Invalidate(); }
        }

        /// <summary>
        /// Order the wells are numbered in the text shown beside the cursor.
        /// </summary>
        public ReadDirection ReadDirection
        {
            get { return m_eReadDirection; }
            set { m_eReadDirection = value; Invalidate(); }
        }
        #endregion

        #region Selection settings
        public eSelectionMode SelectionMode
        {
            get { return m_eSelectionMode; }
            set { m_eSelectionMode = value; }
        }

        /// <summary>
        /// false locks the selection against the mouse.
        /// </summary>
        public bool Selectable
        {
            get { return m_bSelectable; }
            set { m_bSelectable = value; }
        }

        /// <summary>
        /// true selects the whole plate whenever Rows or Columns change.
        /// </summary>
        public bool SelectAllWellsOnRefresh
        {
            get { return m_bSelectAllWellsOnRefresh; }
            set { m_bSelectAllWellsOnRefresh = value; }
        }

        /// <summary>
        /// Kind of pre-selection whose colours are shown (None shows none).
        /// </summary>
        public eWellPreSelection WellPreInterestetIn
        {
            get { return m_eWellPreInterestetIn; }
            set { m_eWellPreInterestetIn = value; Invalidate(); }
        }
        #endregion

        #region Fonts and colours
        public Font FontCursorText
        {
            get { return m_oFontCursorText; }
            set { m_oFontCursorText = value; }
        }

        public int MinimalCaptionFontSize
        {
            get { return m_iMinimalCaptionFontSize; }
            set { m_iMinimalCaptionFontSize = Math.Max(1, value); Invalidate(); }
        }

        /// <summary>
        /// Plate body colours (gradient from A to B).
        /// </summary>
        public Color BackgroundColorA
        {
            get { return m_oBackgroundColorA; }
            set { m_oBackgroundColorA = value; Invalidate(); }
        }

        public Color BackgroundColorB
        {
            get { return m_oBackgroundColorB; }
            set { m_oBackgroundColorB = value; Invalidate(); }
        }

        /// <summary>
        /// Outline of the plate and the wells.
        /// </summary>
        public Color BorderColor
        {
            get { return m_oBorderColor; }
            set { m_oBorderColor = value; Invalidate(); }
        }

        /// <summary>
        /// Background of the text beside the cursor.
        /// </summary>
        public Color BrushCursorText
        {
            get { return m_oBrushCursorText; }
            set { m_oBrushCursorText = value; Invalidate(); }
        }

        /// <summary>
        /// Selected wells.
        /// </summary>
        public Color BrushWellActivate
        {
            get { return m_oBrushWellActivate; }
            set { m_oBrushWellActivate = value; Invalidate(); }
        }

        /// <summary>
        /// Wells not selected.
        /// </summary>
        public Color BrushWellDeactivate
        {
            get { return m_oBrushWellDeactivate; }
            set { m_oBrushWellDeactivate = value; Invalidate(); }
        }

        /// <summary>
        /// Well being measured.
        /// </summary>
        public Color BrushWellInProcess
        {
            get { return m_oBrushWellInProcess; }
            set { m_oBrushWellInProcess = value; }
        }

        /// <summary>
        /// Wells under the rectangle being dragged.
        /// </summary>
        public Color BrushMultiSelection
        {
            get { return m_oBrushMultiSelection; }
            set { m_oBrushMultiSelection = value; Invalidate(); }
        }

        /// <summary>
        /// Wells lying in more than one pre-selection (e.g. a measurement blank range that is also the
        /// G-factor blank range).
        /// </summary>
        public Color BrushMeasurementBlankRangeEqualsGFactorBlankRange
        {
            get { return m_oBrushBlankRangeEquals; }
            set { m_oBrushBlankRangeEquals = value; Invalidate(); }
        }
        #endregion

        #region Selection
        /// <summary>
        /// The selected rectangles, e.g. "A1:C4|E5|" (a single well without its second corner, except
        /// in eRangeSelection mode); "" when nothing is selected.
        /// </summary>
        public string SelectedPlateRanges
        {
            get
            {
                StringBuilder oText = new StringBuilder();
                foreach (Rectangle oRange in m_oRanges)
                {
                    oText.Append(WellName(oRange.Top, oRange.Left));
                    if (oRange.Width > 1 || oRange.Height > 1 || m_eSelectionMode == eSelectionMode.eRangeSelection)
                    {
                        oText.Append(':').Append(WellName(oRange.Bottom - 1, oRange.Right - 1));
                    }
                    oText.Append('|');
                }
                return oText.ToString();
            }
        }

        /// <summary>
        /// Selects the given ranges: "A1:C4", "A1~C4", single wells, lists joined by '|' (a trailing '|'
        /// is allowed). Text naming a well outside the plate, or not a well at all, is refused as a whole
        /// and the selection stays as it was. null or "" clears the selection.
        /// </summary>
        /// <param name="ranges">The ranges.</param>
        /// <param name="bNotify">true calls the range changed handler afterwards.</param>
        /// <returns>true when the text selected at least one well.</returns>
        public bool SetSelectedPlateRange(string ranges, bool bNotify)
        {
            List<Rectangle> oRanges = new List<Rectangle>();
            if (!string.IsNullOrEmpty(ranges) && !TryParseRanges(ranges, oRanges))
            {
                return false;
            }
            SetRanges(oRanges, bNotify);
            return oRanges.Count > 0;
        }

        public void UnselectAllWells()
        {
            SetRanges(new List<Rectangle>(), false);
        }

        /// <summary>
        /// The handler is called with (this, EventArgs.Empty) after each change of the selection by the
        /// user; it replaces the handler set before.
        /// </summary>
        public void SetRangeChangedHandler(PlateRangeChangedType handler)
        {
            m_oRangeChangedHandler = handler;
        }

        /// <summary>
        /// Returns the well named e.g. "B7", or null when the plate has no such well.
        /// </summary>
        public Well GetWell(string name)
        {
            int iRow, iColumn;
            return TryParseWell(name, out iRow, out iColumn) ? m_aWells[iRow * m_iColumns + iColumn] : null;
        }
        #endregion

        #region Pre-selection
        public void AddPreSelection(PreSelection preSelection)
        {
            m_oPreSelections.Add(preSelection);
            UpdatePreSelection();
        }

        public void ResetPreSelection()
        {
            m_oPreSelections.Clear();
            UpdatePreSelection();
        }

        /// <summary>
        /// Lays the pre-selections onto the wells of the current plate; call after Rows / Columns have
        /// changed. Ranges that do not fit the plate are left out.
        /// </summary>
        public void UpdatePreSelection()
        {
            foreach (Well oWell in m_aWells)
            {
                oWell.m_oPreSelection = null;
                oWell.m_iPreSelectionCount = 0;
            }
            foreach (PreSelection oPreSelection in m_oPreSelections)
            {
                List<Rectangle> oRanges = new List<Rectangle>();
                if (!string.IsNullOrEmpty(oPreSelection.m_sRanges) && TryParseRanges(oPreSelection.m_sRanges, oRanges))
                {
                    foreach (Well oWell in WellsIn(oRanges))
                    {
                        oWell.m_oPreSelection = oPreSelection.m_oValue;
                        oWell.m_iPreSelectionCount++;
                    }
                }
            }
            Invalidate();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Row name of a zero-based row: A..Z, then AA, AB, ...
        /// </summary>
        private static string RowName(int iRow)
        {
            string sName = "";
            for (int n = iRow + 1; n > 0; n = (n - 1) / 26)
            {
                sName = (char)('A' + (n - 1) % 26) + sName;
            }
            return sName;
        }

        private static string WellName(int iRow, int iColumn)
        {
            return RowName(iRow) + (iColumn + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a well name ("B7", "b07", "AA12") to zero-based row and column; false when it is no
        /// well name or the well is not on the plate.
        /// </summary>
        private bool TryParseWell(string sName, out int iRow, out int iColumn)
        {
            sName = (sName ?? "").Trim().ToUpperInvariant();
            int i = 0;
            int iLetters = 0;
            while (i < sName.Length && sName[i] >= 'A' && sName[i] <= 'Z' && i < 3)
            {
                iLetters = iLetters * 26 + (sName[i] - 'A' + 1);
                i++;
            }
            iRow = iLetters - 1;
            if (i == 0 || !int.TryParse(sName.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out iColumn))
            {
                iColumn = -1;
                return false;
            }
            iColumn--;
            return iRow < m_iRows && iColumn >= 0 && iColumn < m_iColumns;
        }

        private bool TryParseRanges(string sRanges, List<Rectangle> oRanges)
        {
            foreach (string sRange in sRanges.Split('|'))
            {
                if (sRange.Trim().Length == 0)
                {
                    continue;
                }
                string[] asCorners = sRange.Split(':', '~');
                int iRow1, iColumn1, iRow2, iColumn2;
                if (asCorners.Length > 2 || !TryParseWell(asCorners[0], out iRow1, out iColumn1))
                {
                    return false;
                }
                iRow2 = iRow1;
                iColumn2 = iColumn1;
                if (asCorners.Length == 2 && !TryParseWell(asCorners[1], out iRow2, out iColumn2))
                {
                    return false;
                }
                oRanges.Add(Rectangle.FromLTRB(Math.Min(iColumn1, iColumn2), Math.Min(iRow1, iRow2),
                                               Math.Max(iColumn1, iColumn2) + 1, Math.Max(iRow1, iRow2) + 1));
            }
            return true;
        }

        private IEnumerable<Well> WellsIn(List<Rectangle> oRanges)
        {
            foreach (Rectangle oRange in oRanges)
            {
                for (int iRow = oRange.Top; iRow < oRange.Bottom; iRow++)
                {
                    for (int iColumn = oRange.Left; iColumn < oRange.Right; iColumn++)
                    {
                        yield return m_aWells[iRow * m_iColumns + iColumn];
                    }
                }
            }
        }

        private void RebuildWells()
        {
            m_aWells = new Well[m_iRows * m_iColumns];
            for (int i = 0; i < m_aWells.Length; i++)
            {
                m_aWells[i] = new Well(i / m_iColumns, i % m_iColumns);
            }
            m_oHoverWell = null;
            m_bDragging = false;
            List<Rectangle> oRanges = new List<Rectangle>();
            if (m_bSelectAllWellsOnRefresh && m_aWells.Length > 0)
            {
                oRanges.Add(new Rectangle(0, 0, m_iColumns, m_iRows));
            }
            SetRanges(oRanges, false);
        }

        private void SetRanges(List<Rectangle> oRanges, bool bNotify)
        {
            m_oRanges = oRanges;
            foreach (Well oWell in m_aWells)
            {
                oWell.Selected = false;
            }
            foreach (Well oWell in WellsIn(m_oRanges))
            {
                oWell.Selected = true;
            }
            Invalidate();
            if (bNotify && m_oRangeChangedHandler != null)
            {
                m_oRangeChangedHandler(this, EventArgs.Empty);
            }
        }

        private string Caption(eCaptionType eType, bool bRow, int iIndex)
        {
            if (eType == eCaptionType.Capital || (eType == eCaptionType.Auto && bRow))
            {
                return RowName(iIndex);
            }
            return (iIndex + 1).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Layout and painting
        /// <summary>
        /// Works out the scale and the positions of plate, wells and captions for the client area.
        /// A plate without usable geometry (e.g. 1 x 1 with all distances 0) gets a 9 mm pitch.
        /// </summary>
        private void CalculateLayout(Graphics oGraphics)
        {
            m_fPitchX = m_iColumns > 1 ? (m_oDistancesLastWell.X - m_oDistancesFirstWell.X) / (m_iColumns - 1f) : 0f;
            m_fPitchY = m_iRows > 1 ? (m_oDistancesLastWell.Y - m_oDistancesFirstWell.Y) / (m_iRows - 1f) : 0f;
            if (m_fPitchX <= 0f) m_fPitchX = m_oWellSize.Width > 0 ? m_oWellSize.Width * 1.4f : 9000f;
            if (m_fPitchY <= 0f) m_fPitchY = m_oWellSize.Height > 0 ? m_oWellSize.Height * 1.4f : 9000f;
            m_fFirstX = m_oDistancesFirstWell.X > 0 ? m_oDistancesFirstWell.X : m_fPitchX;
            m_fFirstY = m_oDistancesFirstWell.Y > 0 ? m_oDistancesFirstWell.Y : m_fPitchY;
            m_fWellX = m_oWellSize.Width > 0 ? Math.Min(m_oWellSize.Width, m_fPitchX) : m_fPitchX * 0.7f;
            m_fWellY = m_oWellSize.Height > 0 ? Math.Min(m_oWellSize.Height, m_fPitchY) : m_fPitchY * 0.7f;
            // The plate is taken as symmetric: the margin behind the last well equals the one before the first.
            m_fPlateWidth = 2 * m_fFirstX + m_fPitchX * Math.Max(0, m_iColumns - 1);
            m_fPlateHeight = 2 * m_fFirstY + m_fPitchY * Math.Max(0, m_iRows - 1);

            // Two passes: the caption size depends on the scale and the scale on the space the captions take.
            m_fCaptionFontSize = m_iMinimalCaptionFontSize;
            for (int iPass = 0; iPass < 2; iPass++)
            {
                float fLeft = 0f, fTop = 0f;
                using (Font oFont = new Font(Font.FontFamily, m_fCaptionFontSize))
                {
                    if (m_eRowCaption != eCaptionType.None && m_iRows > 0)
                    {
                        fLeft = oGraphics.MeasureString(Caption(m_eRowCaption, true, m_iRows - 1), oFont).Width + 2f;
                    }
                    if (m_eColumnCaption != eCaptionType.None && m_iColumns > 0)
                    {
                        fTop = oFont.GetHeight(oGraphics) + 2f;
                    }
                }
                float fScaleX = (ClientSize.Width - fLeft - 2f) / m_fPlateWidth;
                float fScaleY = (ClientSize.Height - fTop - 2f) / m_fPlateHeight;
                m_fScale = Math.Max(0.00001f, m_eFitControlTo == eFitControlTo.Width ? fScaleX : Math.Min(fScaleX, fScaleY));
                m_oOrigin = new PointF(fLeft + 1f, fTop + 1f);
                float fPitch = Math.Min(m_fPitchX, m_fPitchY) * m_fScale;
                m_fCaptionFontSize = Math.Max(m_iMinimalCaptionFontSize, Math.Min(fPitch * 0.45f, 14f));
            }
        }

        private RectangleF WellBounds(Well oWell)
        {
            float fX = m_oOrigin.X + (m_fFirstX + oWell.m_iColumn * m_fPitchX) * m_fScale;
            float fY = m_oOrigin.Y + (m_fFirstY + oWell.m_iRow * m_fPitchY) * m_fScale;
            float fWidth = m_fWellX * m_fScale;
            float fHeight = m_fWellY * m_fScale;
            return new RectangleF(fX - fWidth / 2, fY - fHeight / 2, fWidth, fHeight);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics oGraphics = e.Graphics;
            oGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            CalculateLayout(oGraphics);

            RectangleF oPlate = new RectangleF(m_oOrigin.X, m_oOrigin.Y, m_fPlateWidth * m_fScale, m_fPlateHeight * m_fScale);
            if (oPlate.Width >= 1f && oPlate.Height >= 1f)
            {
                using (LinearGradientBrush oBrush = new LinearGradientBrush(oPlate, m_oBackgroundColorA, m_oBackgroundColorB, LinearGradientMode.ForwardDiagonal))
                {
                    oGraphics.FillRectangle(oBrush, oPlate);
                }
            }
            using (Pen oBorder = new Pen(m_oBorderColor))
            {
                oGraphics.DrawRectangle(oBorder, oPlate.X, oPlate.Y, oPlate.Width, oPlate.Height);
                foreach (Well oWell in m_aWells)
                {
                    PaintWell(oGraphics, oWell, oBorder);
                }
            }
            PaintCaptions(oGraphics);
            PaintCursorText(oGraphics);
        }

        private void PaintWell(Graphics oGraphics, Well oWell, Pen oBorder)
        {
            Color oColor;
            if (m_bDragging && m_oDragRange.Contains(oWell.m_iColumn, oWell.m_iRow))
            {
                oColor = m_oBrushMultiSelection;
            }
            else if (oWell.Selected)
            {
                oColor = oWell.ColorSelected.IsEmpty ? m_oBrushWellActivate : oWell.ColorSelected;
            }
            else
            {
                oColor = oWell.ColorUnSelected.IsEmpty ? m_oBrushWellDeactivate : oWell.ColorUnSelected;
            }

            // Pre-selection: the colour of the kind the view is interested in, filled or as a ring.
            Color oRing = Color.Empty;
            if (oWell.m_oPreSelection != null && m_eWellPreInterestetIn != eWellPreSelection.None)
            {
                if (oWell.m_iPreSelectionCount > 1)
                {
                    oColor = m_oBrushBlankRangeEquals;
                }
                else
                {
                    foreach (TypeColorCombinationValues oCombination in oWell.m_oPreSelection.TypeColorCombinationValues)
                    {
                        if (oCombination.m_eType == m_eWellPreInterestetIn)
                        {
                            if (oCombination.m_bFill)
                                oColor = oCombination.m_oColor;
                            else
                                oRing = oCombination.m_oColor;
                        }
                    }
                }
            }

            RectangleF oBounds = WellBounds(oWell);
            using (SolidBrush oBrush = new SolidBrush(oColor))
            {
                if (m_eWellForm == eWellForm.Round)
                {
                    oGraphics.FillEllipse(oBrush, oBounds);
                    oGraphics.DrawEllipse(oBorder, oBounds);
                }
                else
                {
                    oGraphics.FillRectangle(oBrush, oBounds);
                    oGraphics.DrawRectangle(oBorder, oBounds.X, oBounds.Y, oBounds.Width, oBounds.Height);
                }
            }
            if (!oRing.IsEmpty)
            {
                float fWidth = Math.Max(2f, oBounds.Width / 8f);
                oBounds.Inflate(fWidth / 2, fWidth / 2);
                using (Pen oPen = new Pen(oRing, fWidth))
                {
                    if (m_eWellForm == eWellForm.Round)
                        oGraphics.DrawEllipse(oPen, oBounds);
                    else
                        oGraphics.DrawRectangle(oPen, oBounds.X, oBounds.Y, oBounds.Width, oBounds.Height);
                }
            }
        }

        private void PaintCaptions(Graphics oGraphics)
        {
            using (Font oFont = new Font(Font.FontFamily, m_fCaptionFontSize))
            using (SolidBrush oBrush = new SolidBrush(ForeColor))
            using (StringFormat oFormat = new StringFormat())
            {
                oFormat.LineAlignment = StringAlignment.Center;
                if (m_eColumnCaption != eCaptionType.None)
                {
                    oFormat.Alignment = StringAlignment.Center;
                    // A caption that would overlap the one before it is left out.
                    float fRight = float.MinValue;
                    for (int iColumn = 0; iColumn < m_iColumns; iColumn++)
                    {
                        string sCaption = Caption(m_eColumnCaption, false, iColumn);
                        float fX = m_oOrigin.X + (m_fFirstX + iColumn * m_fPitchX) * m_fScale;
                        float fHalf = oGraphics.MeasureString(sCaption, oFont).Width / 2;
                        if (fX - fHalf >= fRight + 3f)
                        {
                            oGraphics.DrawString(sCaption, oFont, oBrush, fX, m_oOrigin.Y / 2, oFormat);
                            fRight = fX + fHalf;
                        }
                    }
                }
                if (m_eRowCaption != eCaptionType.None)
                {
                    oFormat.Alignment = StringAlignment.Far;
                    float fBottom = float.MinValue;
                    float fHalf = oFont.GetHeight(oGraphics) / 2;
                    for (int iRow = 0; iRow < m_iRows; iRow++)
                    {
                        float fY = m_oOrigin.Y + (m_fFirstY + iRow * m_fPitchY) * m_fScale;
                        if (fY - fHalf >= fBottom)
                        {
                            oGraphics.DrawString(Caption(m_eRowCaption, true, iRow), oFont, oBrush, m_oOrigin.X - 1f, fY, oFormat);
                            fBottom = fY + fHalf;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name of the well under the cursor and its number in read direction, e.g. "B3 (15)".
        /// </summary>
        private void PaintCursorText(Graphics oGraphics)
        {
            if (m_oHoverWell == null)
            {
                return;
            }
            int iNumber = (m_eReadDirection == ReadDirection.Downwards)
                ? m_oHoverWell.m_iColumn * m_iRows + m_oHoverWell.m_iRow + 1
                : m_oHoverWell.m_iRow * m_iColumns + m_oHoverWell.m_iColumn + 1;
            string sText = string.Format("{0} ({1})", WellName(m_oHoverWell.m_iRow, m_oHoverWell.m_iColumn), iNumber);
            SizeF oSize = oGraphics.MeasureString(sText, m_oFontCursorText);
            float fX = Math.Min(m_oMousePosition.X + 12, ClientSize.Width - oSize.Width - 1);
            float fY = Math.Min(m_oMousePosition.Y + 12, ClientSize.Height - oSize.Height - 1);
            using (SolidBrush oBack = new SolidBrush(m_oBrushCursorText))
            using (SolidBrush oText = new SolidBrush(ForeColor))
            using (Pen oBorder = new Pen(m_oBorderColor))
            {
                oGraphics.FillRectangle(oBack, fX, fY, oSize.Width, oSize.Height);
                oGraphics.DrawRectangle(oBorder, fX, fY, oSize.Width, oSize.Height);
                oGraphics.DrawString(sText, m_oFontCursorText, oText, fX, fY);
            }
        }
        #endregion

        #region Mouse
        /// <summary>
        /// Wells a click at the point means: one well, a whole column (column caption), a whole row
        /// (row caption), the whole plate (corner between the captions); empty outside the plate.
        /// </summary>
        private Rectangle HitRange(Point oPoint)
        {
            if (m_fScale <= 0f || m_aWells.Length == 0)
            {
                return Rectangle.Empty;
            }
            int iColumn = (int)Math.Floor((oPoint.X - m_oOrigin.X - (m_fFirstX - m_fPitchX / 2) * m_fScale) / (m_fPitchX * m_fScale));
            int iRow = (int)Math.Floor((oPoint.Y - m_oOrigin.Y - (m_fFirstY - m_fPitchY / 2) * m_fScale) / (m_fPitchY * m_fScale));
            bool bColumnOk = iColumn >= 0 && iColumn < m_iColumns;
            bool bRowOk = iRow >= 0 && iRow < m_iRows;
            bool bAbove = oPoint.Y < m_oOrigin.Y;
            bool bLeft = oPoint.X < m_oOrigin.X;
            if (bColumnOk && bRowOk && !bAbove && !bLeft)
                return new Rectangle(iColumn, iRow, 1, 1);
            if (bAbove && bLeft)
                return new Rectangle(0, 0, m_iColumns, m_iRows);
            if (bAbove && bColumnOk)
                return new Rectangle(iColumn, 0, 1, m_iRows);
            if (bLeft && bRowOk)
                return new Rectangle(0, iRow, m_iColumns, 1);
            return Rectangle.Empty;
        }

        private bool MouseSelects
        {
            get { return m_bSelectable && Enabled && m_eSelectionMode != eSelectionMode.None; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!MouseSelects || e.Button != MouseButtons.Left)
            {
                return;
            }
            Rectangle oHit = HitRange(e.Location);
            if (oHit.IsEmpty)
            {
                return;
            }
            if (m_eSelectionMode == eSelectionMode.SingleWell)
            {
                if (oHit.Width == 1 && oHit.Height == 1)
                {
                    SetRanges(new List<Rectangle> { oHit }, true);
                }
                return;
            }
            m_bDragging = true;
            m_oDragAnchor = oHit;
            m_oDragRange = oHit;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            m_oMousePosition = e.Location;
            Rectangle oHit = HitRange(e.Location);
            if (m_bDragging && !oHit.IsEmpty)
            {
                m_oDragRange = Rectangle.Union(m_oDragAnchor, oHit);
            }
            m_oHoverWell = (oHit.Width == 1 && oHit.Height == 1) ? m_aWells[oHit.Y * m_iColumns + oHit.X] : null;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!m_bDragging)
            {
                return;
            }
            m_bDragging = false;
            List<Rectangle> oRanges = new List<Rectangle>();
            if (m_eSelectionMode != eSelectionMode.eRangeSelection && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                oRanges.AddRange(m_oRanges);
            }
            oRanges.Add(m_oDragRange);
            SetRanges(oRanges, true);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_oHoverWell = null;
            Invalidate();
        }
        #endregion
    }
}
