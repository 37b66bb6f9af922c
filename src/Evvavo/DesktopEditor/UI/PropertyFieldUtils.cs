/*
 * Converts field text into a boxed value of a requested type and returns null instead of throwing.
 * Parse uses the same dispatch as ParseUtils.TryParse: collection types are reduced to their
 * element type, there is one helper per numeric kind or bool, and strings and the listed Unity
 * asset types pass through. Its helpers return values rather than success flags. When both parse
 * attempts fail, ParseFloat and ParseDouble return 0, so non-numeric text for a numeric type
 * yields a boxed 0 rather than null. ValidateInput is a separate per-character filter for
 * TextMeshPro input fields.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using System.Globalization;
using System.Threading;
using System.Linq;

namespace Evvavo.DesktopEditor.UI
{
    public static class PropertyFieldUtils
    {
        public static object Parse(string value, Type type)
        {
            // This lookup sits outside the try, so an enumerable without exactly one generic
            // argument throws from Single instead of returning null.
            if (type != typeof(string) && TypeEx.ImplementInterface(type, typeof(IEnumerable)))
            {
                type = type.IsArray ? type.GetElementType() : type.GetGenericArguments().Single();
            }
            
            // The catch turns exceptions into a null result. For example, null text for any
            // numeric type or bool reaches value.Replace in ParseFloat or ParseDouble, and the
            // resulting exception ends here.
            try
            {
                if (type == typeof(bool))
                {
                    return ParseBool(value);
                }

                if (type == typeof(byte))
                {
                    return ParseByte(value);
                }

                if (type == typeof(sbyte))
                {
                    return ParseSByte(value);
                }

                if (type == typeof(short))
                {
                    return ParseShort(value);
                }

                if (type == typeof(ushort))
                {
                    return ParseUShort(value);
                }

                if (type == typeof(int))
                {
                    return ParseInt(value);
                }

                if (type == typeof(uint))
                {
                    return ParseUInt(value);
                }

                if (type == typeof(long))
                {
                    return ParseLong(value);
                }

                if (type == typeof(ulong))
                {
                    return ParseULong(value);
                }

                if (type == typeof(double))
                {
                    return ParseDouble(value);
                }

                if (type == typeof(float))
                {
                    return ParseFloat(value);
                }

                if (type == typeof(string) || type == typeof(Texture) || type == typeof(Sprite) || type == typeof(TextAsset) || type == typeof(GameObject))
                {
                    return value;
                }
            }
            catch
            {
                //ignore
            }

            // Types outside the list fall through to null as well.
            return null;
        }

        private static bool ParseBool(string value)
        {
            if (!bool.TryParse(value, out bool result))
            {
                // Text that bool.TryParse rejects is false if it equals "false" and true if it
                // equals "true", ignoring case in both checks. Otherwise it is read as a number
                // and is true only above zero: "3" gives true, while "0", "-1" and "abc" give
                // false.
                result = !string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) &&
                         (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || ParseInt(value) > 0);
            }

            return result;
        }

        private static float ParseFloat(string value)
        {
            // Commas become dots first, so "1,5" gives 1.5 and "1,000" gives 1. If both attempts
            // fail, result keeps TryParse's 0.
            if (!float.TryParse(value.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out float result))
            {
                float.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out result);
            }
            
            return result;
        }
        
        private static double ParseDouble(string value)
        {
            if (!double.TryParse(value.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out double result))
            {
                // The fallback uses the current culture with NumberStyles.Number, which allows
                // group separators but no exponent. If it fails as well, result is 0.
                double.TryParse(value, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out result);
            }

            return result;
        }

        private static byte ParseByte(string value)
        {
            if (!byte.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out byte result))
            {
                // Out-of-range integers are clamped, so "300" gives 255 and "-5" gives 0.
                return (byte) Mathf.Clamp(ParseInt(value), byte.MinValue, byte.MaxValue);
            }

            return result;
        }

        private static sbyte ParseSByte(string value)
        {
            if (!sbyte.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out sbyte result))
            {
                return (sbyte) Mathf.Clamp(ParseInt(value), sbyte.MinValue, sbyte.MaxValue);
            }

            return result;
        }

        private static short ParseShort(string value)
        {
            if (!short.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out short result))
            {
                // Unlike byte and sbyte, short, ushort and uint go through ParseFloat and a plain
                // cast, without clamping.
                return (short) ParseFloat(value);
            }

            return result;
        }

        private static ushort ParseUShort(string value)
        {
            if (!ushort.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out ushort result))
            {
                return (ushort) ParseFloat(value);
            }

            return result;
        }

        private static int ParseInt(string value)
        {
            if (!int.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out int result))
            {
                // There is no range comparison before this cast. "2.7" truncates to 2.
                return (int) ParseFloat(value);
            }

            return result;
        }

        private static uint ParseUInt(string value)
        {
            if (!uint.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out uint result))
            {
                return (uint) ParseFloat(value);
            }

            return result;
        }

        private static long ParseLong(string value)
        {
            if (!long.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out long result))
            {
                return (long) ParseDouble(value);
            }

            return result;
        }

        private static ulong ParseULong(string value)
        {
            if (!ulong.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out ulong result))
            {
                return (ulong) ParseDouble(value);
            }

            return result;
        }

        /// <summary>
        /// TextMeshPro calls this filter for each typed character, and returning '\0' rejects the
        /// character. Standard fields accept everything. Integer and decimal fields accept digits,
        /// a leading minus and, for decimals, a single separator. Every other content type rejects
        /// every character.
        /// </summary>
        public static char ValidateInput(string text, int charIndex, char addedChar, TMP_InputField.ContentType contentType = TMP_InputField.ContentType.Standard,
        TMP_InputField inputField = null)
        {
            switch (contentType)
            {
                case TMP_InputField.ContentType.Standard:
                    return addedChar;
                
                case TMP_InputField.ContentType.IntegerNumber:
                case TMP_InputField.ContentType.DecimalNumber:
                    // A character inserted at index 0 of text that already starts with '-' is
                    // rejected whatever it is, so nothing can go in front of the sign. For
                    // example, typing '5' at the start of "-12" returns '\0'.
                    var containStart = charIndex == 0 && text.Length > 0 && text[0] == '-';
                    // A selection whose anchor or focus is at position 0 also counts as typing at
                    // the start, so a '-' can replace such a selection.
                    var isSelectedTextAtBegin = inputField && (inputField.selectionStringAnchorPosition == 0 || inputField.selectionStringFocusPosition == 0);
                    if (containStart)
                    {
                        return '\0';
                    }
                    if (addedChar >= '0' && addedChar <= '9')
                    {
                        return addedChar;
                    }
                    
                    if ((addedChar == '-') && ((charIndex == 0) | isSelectedTextAtBegin))
                    {
                        return addedChar;   // because a "-" can be entered at the start of the string
                    }

                    // The current culture's separator, '.' and ',' all count as decimal
                    // separators. Text holding any of them blocks another one: typing ',' into
                    // "1.5" is rejected.
                    var separator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    var isFloat = text.Contains(separator) || text.Contains(".") || text.Contains(",");
                    
                    if ((addedChar == Convert.ToChar(separator) || addedChar == '.' || addedChar == ',') && contentType == TMP_InputField.ContentType.DecimalNumber && !isFloat)
                    {
                        return addedChar;   // because a "." can be entered at any position
                    }
                    break;
            }

            return '\0';
        }
    }
}
