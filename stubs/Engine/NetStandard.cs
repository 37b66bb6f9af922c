// Stand-in for the Unity engine: .NET Standard 2.1 members Unity's profile has and net48 lacks.
using System.Runtime.CompilerServices;

namespace System.Collections.Generic
{
    public static class KeyValuePairDeconstructExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}

namespace System
{
    /// <summary>
    /// Unlike System.Index, this has only the constructor and GetOffset: no Value, IsFromEnd,
    /// Start, End or conversion from int.
    /// </summary>
    public readonly struct Index
    {
        private readonly int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Index(int value, bool fromEnd = false)
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(value), "Non-negative number required.");
            _value = fromEnd ? ~value : value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetOffset(int length) => _value < 0 ? length + _value + 1 : _value;
    }
}
