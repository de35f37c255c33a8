using System;
using Garlario.At.Common;

namespace Garlario.At.Measurement.Server.Actions
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// True if type is baseType or derives from it.
        /// </summary>
        public static bool IsInheritedFrom(this Type type, Type baseType)
        {
            return Tools.IsInheritedFrom(type, baseType);
        }
    }
}
