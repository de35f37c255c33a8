using System.Collections;

namespace Garlario.At.DocumentManagement
{
	/// <summary>
	/// A script item holding child items.
	/// </summary>
	public interface IItemList
	{
		/// <summary>
		/// The child items, in the order they run.
		/// </summary>
		IList Actions { get; }
	}
}
