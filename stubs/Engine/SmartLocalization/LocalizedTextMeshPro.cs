// Stand-in for SmartLocalization: LocalizedTextMeshPro, which shows the text of its key in the current language on its TextMeshPro text.
using TMPro;
using UnityEngine;

namespace SmartLocalization.Editor
{
    public class LocalizedTextMeshPro : MonoBehaviour
    {
        public string localizedKey = "";

        /// <summary>Shows the key's text now and again whenever the language changes.</summary>
        public void Start()
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(LanguageManager.Instance);
        }

        private void OnDestroy()
        {
            if (LanguageManager.HasInstance) LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            var text = GetComponent<TMP_Text>();
            if (text) text.text = languageManager.GetTextValue(localizedKey);
        }
    }
}
