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

	/// <summary>
	/// A script item that holds child items.
	/// </summary>
	public abstract class ItemListBase : Base, IItemList
	{
		protected readonly ArrayList m_oActions = new ArrayList();

		/// <summary>Child items.</summary>
		public IList Actions
		{
			get { return m_oActions; }
		}
	}
}
