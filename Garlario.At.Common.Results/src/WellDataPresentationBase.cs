/*
 * Abstract base that resolves data keys to descriptive items. A derived class fills
 * m_oWellDataStrings with key-to-DataItem entries and names its mean-value key, while the other
 * key getters return fixed scan tag strings that it may override. Lookups never return null,
 * because an unknown key yields a blank DataItem.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.Common.Results
{
  public abstract class WellDataPresentationBase
  {
    #region Constants
    protected const string m_sTagSCAN_SIGNAL_COUNTS = "SCAN.SIGNAL.COUNTS";
    protected const string m_sTagSCAN_SIGNAL_TICKER = "SCAN.SIGNAL.TICKER";
    protected const string m_sTagSCAN_SIGNAL_VALUE = "SCAN.SIGNAL.VALUE";
    protected const string m_sTagSCAN_SIGNAL_VALIDATION = "SCAN.SIGNAL.VALIDATION";
    protected const string m_sTagSCAN_HEADER_EXFILTER = "SCAN.HEADER.EXFILTER";
    protected const string m_sTagSCAN_HEADER_EMFILTER = "SCAN.HEADER.EMFILTER";
    protected const string m_sTagSCAN_SIGNAL_VALIDATION_DETAILS = "SCAN.SIGNAL.VALIDATION.DETAILS";
    protected const string m_sTagSCAN_HEADER_GAIN = "SCAN.HEADER.GAIN";
    protected const string m_sTagSCAN_HEADER_ZPOSITION = "SCAN.HEADER.ZPOSITION";
    #endregion

    #region Attributes
    /// <summary>
    /// The default "0" is a .NET custom numeric format; applied to 12.6 it gives "13". Nothing in
    /// this class applies it.
    /// </summary>
    protected string m_sNumberFormatSpecifier = "0";

    /// <summary>
    /// Empty until a derived class fills it. Keys use the default ordinal comparer, and a null key
    /// makes ContainsKey and GetItem throw ArgumentNullException.
    /// </summary>
    protected Dictionary<string, DataItem> m_oWellDataStrings = new Dictionary<string, DataItem>();
    #endregion

    #region Class DataItem
    public class DataItem
    {
      private string m_sFriendlyName;
      private Type m_oType;

      /// <summary>
      /// This form leaves FriendlyName and Type null, which is what GetItem returns for a missing
      /// key.
      /// </summary>
      public DataItem()
      {
      }

      public DataItem(string sFriendlyName, Type oType)
      {
        this.m_sFriendlyName = sFriendlyName;
        this.m_oType = oType;
      }

      public string FriendlyName
      {
        get { return m_sFriendlyName; }
        set { m_sFriendlyName = value; }
      }

      public Type Type
      {
        get { return m_oType; }
        set { m_oType = value; }
      }
    }

    #endregion

    #region Types

    /// <summary>
    /// Each constant equals the Type.Name of the matching .NET type; for example,
    /// typeof(int[]).Name is "Int32[]".
    /// </summary>
    public class Types
    {
      public const string STRING = "String";
      public const string STRING_ARRAY = "String[]";
      public const string INT32 = "Int32";
      public const string INT32_ARRAY = "Int32[]";
      public const string DOUBLE = "Double";
      public const string DOUBLE_ARRAY = "Double[]";
    }

    #endregion

    #region Properties

    public string NumberFormatSpecifier
    {
      get { return m_sNumberFormatSpecifier; }
      set { m_sNumberFormatSpecifier = value; }
    }

    #endregion

    #region Methods

    public bool ContainsKey(string sKey)
    {
      return (m_oWellDataStrings.ContainsKey(sKey));
    }

    public DataItem GetItem(string sKey)
    {
      DataItem retValue = null;
      // A missing key yields a fresh blank item on each call, so a miss can only be told apart
      // from a stored blank item through ContainsKey.
      if (m_oWellDataStrings.TryGetValue(sKey, out retValue))
        return retValue;
      else
        return new DataItem();
    }

    #endregion

    #region Virtual Key-Methods

    /// <summary>
    /// Every derived class must supply this key; unlike the keys below, it has no default.
    /// </summary>
    public abstract string GetMeanValueKey();

    public virtual string GetTickerKey()
    {
      return m_sTagSCAN_SIGNAL_TICKER;
    }

    public virtual string GetValidationKey()
    {
      return m_sTagSCAN_SIGNAL_VALIDATION;
    }

    public virtual string GetExFilterKey()
    {
      return m_sTagSCAN_HEADER_EXFILTER;
    }

    public virtual string GetEmFilterKey()
    {
      return m_sTagSCAN_HEADER_EMFILTER;
    }

    public virtual string GetValidationDetailsKey()
    {
      return m_sTagSCAN_SIGNAL_VALIDATION_DETAILS;
    }

    public virtual string GetGainKey()
    {
      return m_sTagSCAN_HEADER_GAIN;
    }

    public virtual string GetZPositionKey()
    {
      return m_sTagSCAN_HEADER_ZPOSITION;
    }
    #endregion
  }
}
