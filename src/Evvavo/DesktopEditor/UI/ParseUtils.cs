/*
 * Parses text from an editor field into a boxed value of a requested type, reporting success
 * through a bool instead of throwing. TryParse first replaces a collection type by its element
 * type. It then dispatches to one helper per numeric kind or bool. Strings and the listed Unity
 * asset types pass the text through unchanged, and any other type fails. Each helper first tries
 * its exact type with the invariant culture and falls back to a wider parse on failure: byte,
 * sbyte, short and ushort fall back to int with clamping, int and uint to float, and long and
 * ulong to double.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using System.Globalization;
using System.Linq;

namespace Evvavo.DesktopEditor.UI
{
    public static class ParseUtils
    {
        public static bool TryParse(string value, Type type, out object outValue)
        {
            // This check guards the helpers, which call methods on the text.
            if (value == null)
            {
                outValue = null;
                return false;
            }

            if (type != typeof(string) && TypeEx.ImplementInterface(type, typeof(IEnumerable)))
            {
                // An array yields its element type, and any other enumerable yields its single
                // generic argument, so List<int> is parsed as int. Single throws when there is not
                // exactly one generic argument, as with Dictionary<K,V> or a non-generic
                // collection.
                type = type.IsArray ? type.GetElementType() : type.GetGenericArguments().Single();
            }

            if (type == typeof(bool))
            {
                bool result = TryParseBool(value, out bool parsedValue);
                // The parsed value is boxed even when the helper fails, so outValue holds that
                // type's fallback result rather than null.
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(byte))
            {
                bool result = TryParseByte(value, out byte parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(sbyte))
            {
                bool result = TryParseSByte(value, out sbyte parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(short))
            {
                bool result = TryParseShort(value, out short parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(ushort))
            {
                bool result = TryParseUShort(value, out ushort parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(int))
            {
                bool result = TryParseInt(value, out int parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(uint))
            {
                bool result = TryParseUInt(value, out uint parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(long))
            {
                bool result = TryParseLong(value, out long parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(ulong))
            {
                bool result = TryParseULong(value, out ulong parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(double))
            {
                bool result = TryParseDouble(value, out double parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(float))
            {
                bool result = TryParseFloat(value, out float parsedValue);
                outValue = parsedValue;
                return result;
            }

            if (type == typeof(string) || type == typeof(Texture) || type == typeof(Sprite) ||
                type == typeof(TextAsset) || type == typeof(GameObject))
            {
                outValue = value;
                return true;
            }

            outValue = null;
            return false;
        }

        private static bool TryParseBool(string value, out bool result)
        {
            if (!bool.TryParse(value, out result))
            {
                if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }

                // Numeric text is accepted as a bool, and only values above zero are true. "1"
                // gives true, while "0", "-2" and "0.5" (truncated to 0) give false, all reported
                // as success. Non-numeric text fails.
                bool intResult = TryParseInt(value, out int parsedValue);
                result = parsedValue > 0;
                return intResult;
            }

            return true;
        }

        private static bool TryParseFloat(string value, out float result)
        {
            // Commas become dots before parsing, so "1,5" reads as 1.5. By the same rule "1,000"
            // reads as 1, not 1000.
            return float.TryParse(value.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result) ||
                float.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
        }

        private static bool TryParseDouble(string value, out double result)
        {
            // The fallback parses the raw text in the current culture with NumberStyles.Number.
            // That style allows the culture's group separators and sign, but no exponent.
            return double.TryParse(value.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                out result) || double.TryParse(value, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out result);
        }

        private static bool TryParseByte(string value, out byte result)
        {
            bool success = byte.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseInt(value, out int parsedValue);
                // Success reflects only the int parse, so out-of-range text still succeeds with a
                // clamped value. For example, "300" gives 255 and "-5" gives 0.
                result = (byte)Mathf.Clamp(parsedValue, byte.MinValue, byte.MaxValue);
            }

            return success;
        }

        private static bool TryParseSByte(string value, out sbyte result)
        {
            bool success = sbyte.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseInt(value, out int parsedValue);
                // Same scheme as byte: "-200" gives -128 and "200" gives 127.
                result = (sbyte)Mathf.Clamp(parsedValue, sbyte.MinValue, sbyte.MaxValue);
            }

            return success;
        }

        private static bool TryParseShort(string value, out short result)
        {
            bool success = short.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseInt(value, out int parsedValue);
                // "40000" fails as short, parses as int and is clamped to 32767.
                result = (short)Mathf.Clamp(parsedValue, short.MinValue, short.MaxValue);
            }

            return success;
        }

        private static bool TryParseUShort(string value, out ushort result)
        {
            bool success = ushort.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseInt(value, out int parsedValue);
                // "-1" fails as ushort and is clamped to 0.
                result = (ushort)Mathf.Clamp(parsedValue, ushort.MinValue, ushort.MaxValue);
            }

            return success;
        }

        private static bool TryParseInt(string value, out int result)
        {
            // NumberStyles.Float admits a decimal point and an exponent, so "1e3" gives 1000 and
            // "2.0" gives 2. "2.7" fails here because it has a fractional part.
            bool success = int.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                // The float fallback is range-checked before the cast, which truncates toward
                // zero: "2.7" gives 2 and "-2.7" gives -2. Because of the comma handling in
                // TryParseFloat, "1,5" gives 1.
                success = TryParseFloat(value, out float parsedValue) && parsedValue >= int.MinValue && parsedValue < int.MaxValue;
                result = (int)parsedValue;
            }

            return success;
        }

        /// <summary>
        /// Text that fails the uint parse falls back to float, and a value outside the uint range
        /// fails.
        /// </summary>
        private static bool TryParseUInt(string value, out uint result)
        {
            bool success = uint.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseFloat(value, out float parsedValue) && parsedValue >= 0 && parsedValue < uint.MaxValue;
                // The cast truncates, so "3.9" gives 3.
                result = (uint)parsedValue;
            }

            return success;
        }

        private static bool TryParseLong(string value, out long result)
        {
            bool success = long.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                // Fractional text such as "2.5" reaches this fallback and is truncated to 2. The
                // double result is cast with no range comparison before it.
                success = TryParseDouble(value, out double parsedValue);
                result = (long)parsedValue;
            }

            return success;
        }

        private static bool TryParseULong(string value, out ulong result)
        {
            bool success = ulong.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            if (!success)
            {
                success = TryParseDouble(value, out double parsedValue);
                // This uses the same fallback as long, a truncating cast of the double result.
                result = (ulong)parsedValue;
            }

            return success;
        }
        
    }
}
