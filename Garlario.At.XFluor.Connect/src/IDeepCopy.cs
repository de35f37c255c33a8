/*
 * Declares one operation that returns a deep copy as an object.
 */
namespace Garlario.At.XFluor.Connect
{
    internal interface IDeepCopy
    {
        object CreateDeepCopy();
    }
}
