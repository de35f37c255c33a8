/*
 * Tab indices: tabStandard is 0, tabApplications is 1.
 */
namespace Garlario.At.XFluor.Core {
    #region Enums
    public enum XFluorTab : int { tabStandard=0, tabApplications }
    #endregion
}
