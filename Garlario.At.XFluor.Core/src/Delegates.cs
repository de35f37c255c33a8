/*
 * Defines the vocabulary for stripe notifications. Two enums name what happened to a stripe and
 * what state it is in. The delegate types fix the callback signatures: data-level callbacks
 * receive a StripeData, and bar-level callbacks receive a StripesBar plus a flag.
 */
using System;


namespace Garlario.At.XFluor.Core {
    #region Enums
    /// <summary>
    /// Aliases share the value of their target, so Removed == Deleted is true. Enum.ToString for
    /// that value may print any of the shared names.
    /// </summary>
    public enum StripeAction : int { Added = 0, Modified, Deleted, Moved,
        // other spellings of the callers; DragDropCopy, Released and ActionUpdate are raised by nobody
        Delete = Deleted, Removed = Deleted, DragDropCopy = 4, Released = 5, ActionUpdate = 6 }
    /// <summary>
    /// Values run Valid 0, Warning 1, Error 2, Action 3. Every alias resolves to 1 or 2.
    /// </summary>
    public enum StripesState : int { Valid = 0, Warning, Error, Action,
        // other spellings of the callers
        Invalid = Error, error = Error, StripeError = Error, eRed = Error, ERROR = Error, IsWarning = Warning, Warn = Warning }
	#endregion


	#region Delegates
    public delegate void StripeChangedType(StripeData objData);
	public delegate void UndoHandlerType(StripeData objData);


	public delegate StripesBar CreateStripeHandlerType(string strBar,StripesBar objStripe,bool bAppend);
	public delegate void DragDropHandlerType(StripesBar objBar);
	public delegate void SelectionChangedHandlerType(StripesBar objBar);
	public delegate void ChangedNotificationType(StripeAction eAction,StripeData objSender);
	public delegate void SelectionRequestHandlerType(StripesBar objBar,bool bLeftMouseButton);
	public delegate void ShowChildrenHandlerType(StripesBar objBar,bool bShow);
	public delegate void ExpandHandlerType(StripesBar objBar,bool bExpand);
	#endregion

}
