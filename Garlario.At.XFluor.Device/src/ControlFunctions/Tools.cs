using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Helpers of the control functions: discovery of the functions and key filters of their edit boxes.
  /// </summary>
  public static class Tools
  {
    /// <summary>
    /// Change sent to every control function of a specification item.
    /// </summary>
    public enum NotificationMode
    {
      Refresh,
      Rename,
      Insert,
      Delete,
      DeleteAll
    }

    /// <summary>
    /// One entry of a specification item: its name, the function and the stored key/value.
    /// </summary>
    public class ControlFunctionItem
    {
      public string Name;
      public string OldName;
      public ControlFunctionAttribute Function;
      public KeyValue Item;

      public override string ToString()
      {
        return Name;
      }
    }

    /// <summary>
    /// Every control function of this assembly, each with a new control.
    /// </summary>
    public static ControlFunctionAttribute[] GetControlFunctions()
    {
      List<ControlFunctionAttribute> functions = new List<ControlFunctionAttribute>();
      foreach (Type type in typeof(Tools).Assembly.GetTypes())
      {
        object[] attributes = type.GetCustomAttributes(typeof(ControlFunctionAttribute), false);
        if (attributes.Length > 0)
        {
          ControlFunctionAttribute function = (ControlFunctionAttribute)attributes[0];
          function.Bind(type);
          functions.Add(function);
        }
      }
      return functions.ToArray();
    }

    /// <summary>
    /// Free text: everything but the ';' that separates the stored entries.
    /// </summary>
    public static void Default_KeyPressed(object sender, KeyPressEventArgs e)
    {
      Refuse(e, e.KeyChar == ';');
    }

    /// <summary>
    /// A decimal number: digits, one decimal separator and a leading sign.
    /// </summary>
    public static void Float_KeyPressed(object sender, KeyPressEventArgs e)
    {
      string text = (sender is TextBox) ? ((TextBox)sender).Text : "";
      string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      bool bOk = char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar)
        || (e.KeyChar.ToString() == separator && !text.Contains(separator))
        || ((e.KeyChar == '-' || e.KeyChar == '+') && text.IndexOfAny(new char[] { '-', '+' }) < 0);
      Refuse(e, !bOk);
    }

    /// <summary>
    /// Digits only.
    /// </summary>
    public static void Numeric_KeyPressed(object sender, KeyPressEventArgs e)
    {
      Refuse(e, !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar));
    }

    /// <summary>
    /// Letters and digits, as in a cell reference like "B3".
    /// </summary>
    public static void AlphaNumeric_KeyPressed(object sender, KeyPressEventArgs e)
    {
      Refuse(e, !char.IsLetterOrDigit(e.KeyChar) && !char.IsControl(e.KeyChar));
    }

    private static void Refuse(KeyPressEventArgs e, bool bRefuse)
    {
      if (bRefuse)
      {
        e.KeyChar = '\0';
        e.Handled = true;
      }
    }
  }
}
