/*
 * Compile-time defaults for the reader's absorbance settings: one read per well, no reference, no
 * wait between reads, and a size-4 YxMatrix grid when multiple reads are enabled.
 */
using Garlario.At.Measurement.Grid;

namespace Garlario.At.XFluor.Device.SunriseMini
{
  public class SunriseMiniDefaults
  {
    public class Abs 
    {
      public const bool UseReference = false;
      public const int NumbersOfReads = 1;
      public const int TimeBetweenReads = 0;
      public const int MinSettelTimeWithMRW = 10;
      public const bool MultipleReadsPerWell = false;
      public const MultipleReadsGridPattern MultipleReadsType = MultipleReadsGridPattern.YxMatrix;
      public const int MultipleReadsSize = 4;
    }
  }
}
