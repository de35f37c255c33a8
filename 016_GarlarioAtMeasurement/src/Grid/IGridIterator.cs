using System;

namespace Garlario.At.Measurement.Grid {

    /// <summary>
    /// Direction values share the 0x100/0x200 bits with IterationStepping but keep clear of the
    /// start and optimization bits, so they can be combined as flags.
    /// </summary>
    public enum IterationDirection {
        Rowwise     = 0x100,
        Columnwise  = 0x200,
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
        Position    = 0x100,    //Move like position (A1, A2, B2, B1)
        Line        = 0x200,    //Move like line (A1, A2, A3, B3)
    };

    public enum IterationStart {
        LeftTop     = 0x1,
        RightTop    = 0x2,
        LeftBottom  = 0x3,
        RightBottom = 0x4
    };

    public enum IterationOptimization {
        Bidirectional   = 0x10,
        Unidirectional  = 0x20,
    };

    public enum MultipleReadsWell {
        Circular        = 0x0,
        Rectangular     = 0x1,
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
    };

    public enum MultipleReadsGridOverlapping {
        Allowed         = 0x0,
        Avoid           = 0x1
    };
}
