using System;

namespace Garlario.At.Measurement.Grid {

    /// <summary>
    /// Direction values share the 0x100/0x200 bits with IterationStepping but keep clear of the
    /// start and optimization bits, so they can be combined as flags.
    /// </summary>
    public enum IterationDirection {
        Undefined   = 0x0,      // treated as Rowwise
        Rowwise     = 0x100,
        Columnwise  = 0x200,
        XFastest    = Rowwise,
        Horizontal  = Rowwise,
        horizontal  = Rowwise,
        RightDown   = Rowwise,
        DirRight    = Rowwise,
        VERTICAL    = Columnwise,
        Vertical    = Columnwise,
        ColumnWise  = Columnwise,
    };
    
    public interface IIterator {
        GridPathItem Next();
        IterationDirection Direction { get; }
    };

    public enum IterationStepping {
        /// <summary>
        /// Position stepping goes back along the next row (A1, A2, B2, B1); line stepping keeps the
        /// column order (A1, A2, A3, B3).
        /// </summary>
        Undefined   = 0x0,      // treated as Position
        Position    = 0x100,    //Move like position (A1, A2, B2, B1)
        Line        = 0x200,    //Move like line (A1, A2, A3, B3)
        // one well per path item
        WellLoop    = Position,
        SINGLE      = Position,
        StepRight   = Position,
        Product     = Position,
        Vertical    = Position,
        ByColumn    = Position,
        // one row (or column) segment per path item, read on the fly
        OnTheFlyLoop = Line,
        AUTO_SCAN   = Line,
        horizontal  = Line,
        Serpentine  = Line,
        Columnwise  = Line,
    };

    public enum IterationStart {
        Undefined   = 0x0,      // treated as LeftTop
        LeftTop     = 0x1,
        RightTop    = 0x2,
        LeftBottom  = 0x3,
        RightBottom = 0x4,
        TopLeft     = LeftTop,
        TOP_LEFT    = LeftTop,
        StartTopLeftCorner = LeftTop,
        Left_Top    = LeftTop,
        UpperLeft   = LeftTop,
        Upper       = LeftTop,
        Dir         = LeftTop,
        centerOfGrid = LeftTop,
    };

    /// <summary>
    /// Bidirectional walks serpentine (every second row or column backwards), Unidirectional
    /// walks every row or column in the same direction.
    /// </summary>
    public enum IterationOptimization {
        Free            = 0x0,  // treated as Unidirectional
        Bidirectional   = 0x10,
        Unidirectional  = 0x20,
        SNAKE           = Bidirectional,
        ToBottom        = Bidirectional,
        FastestRun      = Bidirectional,
        MultiSelect     = Unidirectional,
        Stripe          = Unidirectional,
        Range           = Unidirectional,
        ChessBoard      = Unidirectional,
        AllWellsInCenterRange = Unidirectional,
    };

    public enum MultipleReadsWell {
        Circular        = 0x0,
        Rectangular     = 0x1,
        Round           = Circular,
        Rectangle       = Rectangular,
        Square          = Rectangular,
    };

    public enum MultipleReadsGridPattern {
        Single          = 0x0,
        Square          = 0x1,
        FilledSquare    = 0x2,
        Circle          = 0x3,
        FilledCircle    = 0x4,
        XLine           = 0x5,
        YLine           = 0x6,
        XYLines         = 0x7,
        Optimal         = 0x8,
        FivePointsStar  = 0x9,
        HorizontalZigZag = 0xA,
        VerticalZigZag  = 0xB,
        Standard        = 0xC,
        Custom          = 0xD,
        CircleFilled    = FilledCircle,
        SquareFilled    = FilledSquare,
        YxMatrix        = FilledSquare,
        LineX           = XLine,
        LineY           = YLine,
        LineXY          = XYLines,
        XYLine          = XYLines,
    };

    public enum MultipleReadsGridOverlapping {
        Allowed         = 0x0,
        Avoid           = 0x1,
        autoOptimization = 0x2, // behaves like Allowed
        NoOverlap       = Avoid,
        Automatic       = autoOptimization,
    };

    /// <summary>
    /// Scan names of the iteration values; they are cast to the Iteration* enums.
    /// </summary>
    public enum ScanStart {
        WellFromUpperRightCorner = IterationStart.RightTop,
    };

    public enum ScanDirection {
        WellYFirst = IterationDirection.Columnwise,
    };

    public enum ScanStepping {
        WellUsingSmallStepXY = IterationStepping.Position,
        PathItemUsingSmallStepXY = IterationStepping.Line,
    };

    public enum ScanOptimization {
        GridPosZigZagAxisX = IterationOptimization.Bidirectional,
    };
}
