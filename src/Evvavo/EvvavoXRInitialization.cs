/*
 * Shows a persistent OpenXR-loading widget while XR starts up, and keeps its label in step with
 * the current language. Start hides the object and hooks adapter and language events that switch
 * it on or off later.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.XR.Management;
using TMPro;

namespace Evvavo
{
    public class EvvavoXRInitialization : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _label;

        private void Start()
        {
            gameObject.SetActive(false);
            DontDestroyOnLoad(gameObject);

            SetWidgetLabel();
            LanguageManager.Instance.OnChangeLanguage += languageManager => { SetWidgetLabel(); };
            AdapterLoader.Instance.EvvavoXRStartLoading += () =>
            {
                // Shows the widget only while the XR manager has not finished initializing.
                gameObject.SetActive(!XRGeneralSettings.Instance.Manager.isInitializationComplete);
            };
            AdapterLoader.Instance.EvvavoXRCantInitialize += () =>
            {
                gameObject.SetActive(false);
            };
            
            gameObject.SetActive(false);
        }

        private void SetWidgetLabel()
        {
            var key = "OPENXR_INITIALIZATION";
            var translation = LanguageManager.Instance.GetTextValue(key);

            // When the lookup returns the key itself, the label is left empty rather than showing
            // the raw key.
            _label.text = translation == key ? "" : translation;
        }
    }
}
