using System.Windows.Forms;

using Garlario.At.XFluor.Core;
using Garlario.At.FileManagement;

namespace Garlario.At.XFluor.Device.SunriseMini
{
  class SunriseMiniPlateStripe : PlateStripe
  {
    

    //! Override plate checking to check for sunrise plates
    protected override bool checkPlateDimensions(PlateListItem plate, PlateData objData)
    {
      // Accepts a plate only if the base check passes and it is exactly 12 columns by 8 rows, 96
      // wells, with height at most 15500; anything else is rejected.
      if (base.checkPlateDimensions(plate, objData) &&
                    // for detecting systems with smaller chamber size as they are not supported
                    plate.PlateSizeCols == 12 && plate.PlateSizeRows == 8 && plate.PlateHeight <= 15500)
      {
        return true;
      }
      return false;
    }
    public override void UpdateControlState()
    {
      base.UpdateControlState();

      // Must run after the base update, otherwise the base call could show the cover option again;
      // it stays hidden and unchecked.
      checkBoxWithCoverVisibility = false;
      checkBoxWithCoverChecked = false;
    }
  };
};
