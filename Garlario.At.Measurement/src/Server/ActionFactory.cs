namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// Base class for the runtime object factories.
    /// </summary>
    public abstract class ActionFactory
    {
        /// <summary>
        /// Creates a new instance of the specified type
        /// </summary>
        /// <param name="classType"></param>
        /// <returns>The new instance.</returns>
        public static object NewInstance(System.Type classType)
        {
            // Activator.CreateInstance needs a public parameterless constructor on classType;
            // otherwise it throws, and abstract types or interfaces cannot be created.
            return System.Activator.CreateInstance(classType);
        }
    }

    /// <summary>
    /// Class with handle the ActionFactory and New instance.
    /// </summary>
    public class DefaultFactory : IActionFactory
    {
        /// <summary>
        /// Call NewInstance by ActionFactory class.
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public object NewInstance(System.Type classType)
        {
            // Delegates to the static helper, so the interface-based factory and the static path
            // always create objects the same way.
            return ActionFactory.NewInstance(classType);
        }
    }
}
