namespace Garlario.At.Common.Controls
{
    // The callers spell several of these values in different ways; every spelling is kept as an
    // alias of the same value.

    /// <summary>
    /// Shape a PlateView draws its wells with.
    /// </summary>
    public enum eWellForm
    {
        Round = 0,
        round = Round,
        RoundWell = Round,
        Circle = Round,
        Rect = 1,
        Rectangle = Rect,
        Square = Rect,
        SquareWell = Rect
    }

    /// <summary>
    /// Captions a PlateView writes above the columns / left of the rows.
    /// </summary>
    public enum eCaptionType
    {
        /// <summary>No caption.</summary>
        None = 0,
        FreeText = None,
        /// <summary>1, 2, 3, ...</summary>
        Number = 1,
        Numeric = Number,
        isWellNumber = Number,
        /// <summary>A, B, C, ... (after Z: AA, AB, ...)</summary>
        Capital = 2,
        Alphabetic = Capital,
        ABC = Capital,
        Character = Capital,
        Letters = Capital,
        isAlpha = Capital,
        /// <summary>Numbers for the columns, letters for the rows.</summary>
        Auto = 3,
        Above = Auto,
        Left = Auto
    }

    /// <summary>
    /// What the user may select on a PlateView with the mouse.
    /// </summary>
    public enum eSelectionMode
    {
        /// <summary>Nothing.</summary>
        None = 0,
        /// <summary>One well at a time.</summary>
        SingleWell = 1,
        oneWell = SingleWell,
        /// <summary>Rectangles of wells; with Ctrl held a new rectangle is added to the selection.</summary>
        MultipleWells = 2,
        Multiple = MultipleWells,
        Multi = MultipleWells,
        MultiSelection = MultipleWells,
        multiSelection = MultipleWells,
        Mode2 = MultipleWells,
        /// <summary>One rectangle, always reported with both corners ("B3:B3" for one well).</summary>
        eRangeSelection = 3
    }

    /// <summary>
    /// Kind of pre-selection a PlateView shows (see PlateView.PreSelection).
    /// </summary>
    public enum eWellPreSelection
    {
        None = 0,
        NoPreselection = None,
        NoValue = None,
        nothingSelected = None,
        WellCorner = 1,
        White = 2
    }

    /// <summary>
    /// How a PlateView scales the plate into its client area.
    /// </summary>
    public enum eFitControlTo
    {
        /// <summary>The whole plate fits into the control.</summary>
        BestFit = 0,
        Smallest = BestFit,
        Panel = BestFit,
        eFitToControl = BestFit,
        /// <summary>The plate fills the width of the control.</summary>
        Width = 1,
        Columns = Width
    }

    /// <summary>
    /// Order in which the wells are read (A1, A2, ... or A1, B1, ...).
    /// </summary>
    public enum ReadDirection
    {
        /// <summary>Along a row first: A1, A2, ...</summary>
        Horizontal = 0,
        HorizontalFirst = Horizontal,
        normal = Horizontal,
        ColumnsThenRows = Horizontal,
        /// <summary>Down a column first: A1, B1, ...</summary>
        Downwards = 1,
        ColumnFirst = Downwards
    }
}
