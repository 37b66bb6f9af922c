using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evvavo.Public
{
    /// <summary>A text of content in several languages, by language code.</summary>
    public class LocalizationDictionary : Dictionary<string, string>
    {
        /// <summary>The text in the chosen language, else in English, else any.</summary>
        public string GetCurrentLocale()
            => TryGetValue(Settings.Instance.Language, out string text) || TryGetValue("en", out text) ? text : Values.FirstOrDefault();
    }
}
