/*
 * Keeps the Image on this object showing the sprite for the current SmartLocalization culture. It
 * sets the sprite in Awake, subscribes to language changes, updates on each change and
 * unsubscribes in OnDestroy. Locales must hold an English entry and entries for every mapped
 * language, because Find returns null otherwise and reading Image then throws.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.UI
{
    [RequireComponent(typeof(Image))]
    public class LocalizedImage : MonoBehaviour
    {
        private Image _image;

        public List<LocalizationImageContainer> Locales;

        private void Awake()
        {
            _image = GetComponent<Image>();
            _image.sprite = GetCurrentLocale().Image;
            LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
        }

        private void OnLanguageChanged(LanguageManager languageManager)
        {
            _image.sprite = GetCurrentLocale().Image;
        }

        private LocalizationImageContainer GetCurrentLocale()
        {
            // Without a manager or a loaded culture, English is used.
            if (!LanguageManager.HasInstance || LanguageManager.Instance.CurrentlyLoadedCulture == null)
            {
                return Locales.Find(a => a.LocalizationKey == SystemLanguage.English);
            }

            LocalizationImageContainer locale;
            
            // Only the codes "ru" and "cn" pick another language; any other code falls back to
            // English.
            switch (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
            {
                case "ru":
                    locale = Locales.Find(a => a.LocalizationKey == SystemLanguage.Russian);
                    break;
                case "cn":
                    locale = Locales.Find(a => a.LocalizationKey == SystemLanguage.Chinese);
                    break;
                default:
                    locale = Locales.Find(a => a.LocalizationKey == SystemLanguage.English);
                    break;
            }
            
            return locale;
        }
        
        private void OnDestroy()
        {
            // Unity's bool check skips unsubscribing when the manager is already destroyed.
            if (LanguageManager.Instance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
            }
        }
    }
}
