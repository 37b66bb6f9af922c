// Stand-in for DesperateDevs.Utils: the Type extension that tells whether a class or struct implements an interface.
using System;
using System.Linq;

namespace DesperateDevs.Utils
{
    public static class TypeExtensions
    {
        public static bool ImplementsInterface<T>(this Type type) => !type.IsInterface && type.GetInterfaces().Contains(typeof(T));
    }
}
