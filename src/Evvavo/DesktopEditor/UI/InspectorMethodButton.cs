/*
 * A button that, when clicked, calls each listed InspectorMethod by reflection on its component,
 * labeled with the first method's localized name.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class InspectorMethodButton : MonoBehaviour
    {
        public Button Button;
        public TMP_Text Label;
        public List<InspectorMethod> InspectorMethods;

        public void Init(List<InspectorMethod> inspectorMethods)
        {
            InspectorMethods = inspectorMethods;
            Label.text = inspectorMethods.First().LocalizedName.GetCurrentLocale();
            gameObject.SetActive(true);
        }

        private void Reset()
        {
            // Unity calls Reset in the editor, filling the references from child components.
            Button = GetComponentInChildren<Button>();
            Label = GetComponentInChildren<TMP_Text>();
        }

        private void OnEnable()
        {
            // The listener is added on enable and removed on disable, so re-enabling never
            // registers it twice.
            Button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            foreach (InspectorMethod inspectorMethod in InspectorMethods)
            {
                // Null arguments mean the methods are called without parameters.
                inspectorMethod.MethodInfo.Invoke(inspectorMethod.ComponentReference.Component, null);
            }
        }
    }
}
