/*
 * Builds a TMP_Dropdown's options from serialized items, giving each one a localized label and a
 * language-specific image. Options are rebuilt in Awake and whenever Items is assigned, replacing
 * anything already in the list.
 */
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;
using Evvavo.UI;

namespace Evvavo
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class LocalizedDropdown : MonoBehaviour
    {
        private TMP_Dropdown _dropdown;
        
        [SerializeField] 
        private LocalizedDropdownItem[] _items;

        public TMP_Dropdown Dropdown
        {
            get
            {
                // Looked up lazily, so the property works even when it is read before Awake has
                // run.
                if (!_dropdown)
                {
                    _dropdown = GetComponent<TMP_Dropdown>();
                }
                
                return _dropdown;
            }
        }

        public LocalizedDropdownItem[] Items
        {
            get => _items;
            set
            {
                _items = value;
                AddOptions();
            }
        }
        
        private void Awake()
        {
            AddOptions();
        }

        private void AddOptions()
        {
            Dropdown.options.Clear();
            
            foreach (var option in _items)
            {
                // The image is chosen for the current language; if that container has no image,
                // the English one is used instead.
                var imageContainer = option.ImageContainers.Find(a => a.LocalizationKey == GetLocale());
                    
                if (!imageContainer.Image)
                {
                    imageContainer = option.ImageContainers.Find(a => a.LocalizationKey == SystemLanguage.English);
                }
                
                Dropdown.options.Add(new TMP_Dropdown.OptionData(option.SmartLocalizationKey.Localize(), imageContainer.Image));
            }
        }

        private SystemLanguage GetLocale()
        {
            // Maps the loaded culture's language code to a SystemLanguage; any code other than en,
            // ru or cn falls back to English.
            return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode switch
            {
                "en" => SystemLanguage.English,
                "ru" => SystemLanguage.Russian,
                "cn" => SystemLanguage.Chinese,
                _ => SystemLanguage.English
            };
        }
    }

    [System.Serializable]
    public class LocalizedDropdownItem
    {
        /// <summary>
        /// Key passed to Localize to produce the option label.
        /// </summary>
        public string SmartLocalizationKey;
        [SerializeField] 
        public List<LocalizationImageContainer> ImageContainers;
    }
}
