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

    /// <summary>A content object that shows an image or a model given to it.</summary>
    public class EvvavoObject : MonoBehaviour
    {
        private GameObject _model;

        public Sprite Sprite { get; set; }

        /// <summary>The model shown, placed under this object in place of the one before.</summary>
        public GameObject GameObject
        {
            get => _model;
            set
            {
                if (_model && _model != value) Destroy(_model);
                _model = value;
                if (value) value.transform.SetParent(transform, false);
            }
        }
    }
}
