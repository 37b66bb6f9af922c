/*
 * Shows a text area's scrollbar only when the content overflows, judging overflow by the
 * scrollbar's size being below 1. Each frame, Update caps the scrollbar value at 1. Whenever the
 * wanted visibility differs from the current state, a coroutine switches the scrollbar's
 * GameObject at the end of that frame. On enable the scrollbar starts hidden, and one frame later
 * it is scrolled to 0 and the input field's label is refreshed. On disable the field releases its
 * selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace Evvavo.DesktopEditor.UI
{
    public class ScrollableTextAreaUtil : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private Scrollbar _scrollbar;
        
        private void OnEnable()
        {
            _scrollbar.gameObject.SetActive(false);
            StartCoroutine(InitItems());
        }

        private void OnDisable()
        {
            _inputField.ReleaseSelection();
        }

        private void Update()
        {
            UpdateScrollbarOnResize();
            UpdateScrollbarStatus();
        }

        private void UpdateScrollbarOnResize()
        {
            if (_scrollbar && _scrollbar.value > 1)
            {
                _scrollbar.value = 1;
            }
        }

        private void UpdateScrollbarStatus()
        {
            var scrollbarRequired = _scrollbar.size < 1;
            if (scrollbarRequired != _scrollbar.IsActive())
            {
                StartCoroutine(EnableAfterFrame(scrollbarRequired));
            }
        }

        private IEnumerator EnableAfterFrame(bool scrollbarRequired)
        {
            yield return new WaitForEndOfFrame();
            if (scrollbarRequired)
            {
                _scrollbar.gameObject.SetActive(true);
            }
            else
            {
                _scrollbar.gameObject.SetActive(false);
            }
        }

        private IEnumerator InitItems()
        {
            yield return null;
            _scrollbar.value = 0;
            _inputField.ForceLabelUpdate();
        }
    }
}
