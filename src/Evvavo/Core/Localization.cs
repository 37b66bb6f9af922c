using SmartLocalization;

namespace Evvavo
{
    public static class StringExtensions
    {
        /// <summary>The text of a key in the language chosen now (the key itself when it has none).</summary>
        public static string Localize(this string key)
        {
            string text = LanguageManager.HasInstance ? LanguageManager.Instance.GetTextValue(key) : null;
            return string.IsNullOrEmpty(text) ? key : text;
        }
    }
}
