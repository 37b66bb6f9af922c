using System;
using System.Linq;

namespace Evvavo
{
    public static class TypeEx
    {
        /// <summary>Whether the type implements the interface (the interface itself does not count).</summary>
        public static bool ImplementInterface(this Type type, Type interfaceType) => type.GetInterfaces().Contains(interfaceType);
    }
}
