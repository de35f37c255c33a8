/*
 * Describes the reader to the XFluor core: its display names, which step data objects it offers
 * for an edit mode, and which it rebuilds from a saved id. GetStrips builds its list in a fixed
 * order. Each entry is gated by an edit-mode flag, and absorbance and shaking also need the
 * device's own capability flags. Specification entries depend only on UseSpecification.
 * MakeNewStripeData maps four ids to reader-specific types and passes every other id to the base
 * class.
 */
using System.Collections.Generic;
using Garlario.At.XFluor.Device;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device.SunriseMini
{
  public class XFluorDeviceSunriseMini : XFluorDeviceReader
  {
    /// <summary>
    /// Get the short name of the instrument
    /// </summary>
 		public override string InstrumentName
		{
   		get { return Properties.Resources.InstrumentShortName; }
		}
    /// <summary>
    /// Get the long name of the instrument, valid as a product name of the instrument
    /// </summary>
 		public override string InstrumentProductName
		{
   		get
      {
        // The name starts as the resource long name. A customization translation table, when one
        // is present, may replace it.
        string productName = Properties.Resources.InstrumentLongName;
        if (CoreHelperClass.Customization.ProductNameTranslation != null)
        {
          string translatedName = null;
          // TryGetValue leaves translatedName null when the key is missing. An empty translation
          // is ignored as well, so the resource name is kept in both cases.
          CoreHelperClass.Customization.ProductNameTranslation.TryGetValue(productName, out translatedName);
          if (!string.IsNullOrEmpty(translatedName))
          {
            productName = translatedName;
          }
        }
        return productName;
      }
		}


    public override List<GroupData> GetGroups(EditModeBase objMode)
    {
      return base.GetGroups(objMode);
    }
 
    public override List<StripeData> GetStrips(EditModeBase objMode)
    {
      List<StripeData> strips = new List<StripeData>();

      if (objMode.HasStripPlate)
      {
        strips.Add(new SunriseMiniPlateData());
      }

      if (objMode.HasStripRange)
      {
        strips.Add(new RangeData());
      }

      if (objMode.HasStripAbsFixed)
      {
        // The step is added only when both the mode and the device allow fixed absorbance.
        // Otherwise it is left out without any notice.
        if (HasAbsorbanceFixed)
          strips.Add(new SunriseMiniAbsorbanceSingleData());
      }

      if (objMode.HasStripShaking)
      {
        if (HasShaking)
          strips.Add(new SunriseMiniShakingData());
      }

      if (objMode.HasStripMovePlate)
      {
        strips.Add(new MovePlateData());
      }

      if (objMode.HasStripKineticCycle)
      {
        strips.Add(new KineticCycleData());
      }

      if (objMode.HasStripKineticCondition)
      {
        strips.Add(new KineticConditionData());
      }

      if (objMode.HasStripComment)
      {
        strips.Add(new CommentData());
      }

      if (objMode.HasStripUserRequenst)
      {
        strips.Add(new UserRequestData());
      }

      if (objMode.HasStripWaitTimer)
      {
        strips.Add(new WaitTimerData());
      }

       if (objMode.HasStripIncubation)
      {
        strips.Add(new SunriseMiniIncubationData());
      }

      // Unlike the steps above, this does not check any edit-mode flag, and the two specification
      // entries are always added together.
      if(UseSpecification)
      {
        strips.Add(new SpecificationData());
        strips.Add(new SpecificationItemData());
      }

      return strips;
    }

    protected override StripeData MakeNewStripeData(string strStripe)
    {
      StripeData result = null;          

      // These ids must match the ids the stripe data was saved under. An unknown id goes to the
      // base factory, which decides the result.
      switch (strStripe)
      {
        case "idAbsorbanceSingle":
          result = new SunriseMiniAbsorbanceSingleData();
          break;

        case "idShaking":
          result = new SunriseMiniShakingData();
          break;

        // Plate steps loaded by id get the reader-specific plate data, the same type that
        // GetStrips adds.
        case "idPlate":
          result = new SunriseMiniPlateData();
          break;
       
        case "idIncubation":
          result = new SunriseMiniIncubationData();
          break;
         
        default:
          result = base.MakeNewStripeData(strStripe);
          break;
      }

      return result;
    }
  }
}
