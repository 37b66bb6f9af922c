// Stand-in for DesperateDevs.Utils: the Type extensions that tell whether a type implements an interface or is a number.
using System;
using System.Linq;

namespace DesperateDevs.Utils
{
    public static class TypeExtensions
    {
        public static bool ImplementsInterface<T>(this Type type) => !type.IsInterface && type.GetInterfaces().Contains(typeof(T));

        private static readonly Type[] Integers = { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong) };

        /// <summary>Whether the type is a whole-number type.</summary>
        public static bool TypeIsNumeric(this Type type) => Integers.Contains(type);

        public static bool TypeIsFloatingPointNumeric(this Type type) => type == typeof(float) || type == typeof(double) || type == typeof(decimal);
    }
}
