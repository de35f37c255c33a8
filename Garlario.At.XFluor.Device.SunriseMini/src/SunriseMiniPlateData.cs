/*
 * Plate step data for this reader. It creates the reader-specific plate stripe control and reports
 * a single stripe info entry that describes the selected plate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Garlario.At.XFluor.Core;
using Garlario.At.FileManagement;

namespace Garlario.At.XFluor.Device.SunriseMini
{
  /// <summary>
  /// Serializable so plate settings can be saved and restored; both directions go through the
  /// Garlario helpers so the field sets match.
  /// </summary>
  [Serializable]
  class SunriseMiniPlateData : PlateData, ISerializable
  {
    public SunriseMiniPlateData() : base()
    {
    }

    public SunriseMiniPlateData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioSetObjectData(objInfo, objContext);
    }

    #region ISerializable Members

    public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
    {
      GarlarioGetObjectData(objInfo, objContext);
    }

    #endregion

    /// <summary>
    /// Base-class hook for creating the editing control. Returning SunriseMiniPlateStripe applies
    /// its extra plate checks: 12 columns, 8 rows and a height of at most 15500.
    /// </summary>
    protected override StripesBar MakeNewStripe()
    { 
      return new SunriseMiniPlateStripe();
    }

    public override List<StripeInfo> GetStripeInfo()
    {
      List<StripeInfo> listRet = new List<StripeInfo>();

      // When no plate has been chosen, m_oPlateItem is null and the value shows the unknown marker
      // text instead of the plate's string form.
      listRet.Add(new StripeInfo(Properties.Resources.PlateDescription, (m_oPlateItem == null)
                                                                    ? Properties.Resources.MarkerUnknown
                                                                    : m_oPlateItem.ToString()));

      return listRet;
    }
  }
}
