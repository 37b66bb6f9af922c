/*
 * Switches an array property between a collapsed placeholder and its expanded element container,
 * then has the owning ArrayPropertyField rebuild its layout on the next frame.
 */
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public class ArrayPropertyExpander : MonoBehaviour
    {
        [SerializeField] private GameObject Collapsed;
        [SerializeField] private ArrayPropertyField ArrayPropertyField;

        public void OnValueChanged(bool value)
        {
            Collapsed.SetActive(!value);
            ArrayPropertyField.ArrayContainer.gameObject.SetActive(value);

            // A coroutine can't start on an inactive GameObject, and OnDisable stops any pending
            // rebuild.
            if (gameObject && gameObject.activeInHierarchy)
            {
                StartCoroutine(ArrayPropertyField.RebuildLayoutOnNextFrame());
            }
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
