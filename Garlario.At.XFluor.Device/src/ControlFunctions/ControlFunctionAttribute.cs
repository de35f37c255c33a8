using System;

namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Marks a control of this assembly as a control function of a specification item. Tools.GetControlFunctions
  /// creates one attribute object per marked class with its Name and a fresh Control.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ControlFunctionAttribute : Attribute
  {
    private string m_sTitle;
    private string m_sName;
    private ControlFunctionParent m_oControl;

    public ControlFunctionAttribute()
    {
    }

    public ControlFunctionAttribute(string title)
    {
      m_sTitle = title;
    }

    /// <summary>
    /// Title shown to the user; the class name when no title is given.
    /// </summary>
    public string Title
    {
      get { return string.IsNullOrEmpty(m_sTitle) ? m_sName : m_sTitle; }
    }

    /// <summary>
    /// Class name of the control function, the "type:" value of its stored parameters.
    /// </summary>
    public string Name
    {
      get { return m_sName; }
    }

    /// <summary>
    /// The control that edits this function's parameters.
    /// </summary>
    public ControlFunctionParent Control
    {
      get { return m_oControl; }
    }

    internal void Bind(Type type)
    {
      m_sName = type.Name;
      m_oControl = (ControlFunctionParent)Activator.CreateInstance(type);
    }
  }
}
