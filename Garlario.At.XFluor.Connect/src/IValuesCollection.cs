using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    ///	For simple handling of collections of values only.
    /// </summary>
    /// <remarks>This interface enables reducing the type count when using Values
    /// collections only. Normally, collections are implemented by first
    /// instantiating the container class for the values, and then implementing
    /// the collection class with the actual instance being of type
    /// IEnumerator or the like. This interface allows for avoiding the
    /// additional instantiation, reducing the type count by one.
    /// </remarks>
    internal interface IValuesCollection : ICollection
    {
        /// <summary>
        /// Gets <see cref="ICollection"/> with Values only.
        /// </summary>		
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Used to pass a message or other object"), SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Values", Justification = "Used to pass a message or other object")]
        ICollection Values
        {
            // Exposes only the stored values, so callers need no separate container type.
            [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "get_Values", Justification = "Used to pass a message or other object")]
            get;
        }
    }
}
