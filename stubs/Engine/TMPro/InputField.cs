// Stand-in for TextMeshPro: TMP_InputField (focus by pointer or selection, the focused field the selected object, typed characters through onValidateInput, Backspace, Ctrl+C/Ctrl+V, Enter submits, Escape cancels).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ILayoutElement
    {
        /// <summary>
        /// Only the enum is here: no field takes a content type, so IntegerNumber and DecimalNumber
        /// restrict nothing typed, unlike TextMeshPro, where the content type filters the
        /// characters a user can enter.
        /// </summary>
        public enum ContentType { Standard, IntegerNumber = 2, DecimalNumber = 3 }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] private string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent(), onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        [NonSerialized] public OnValidateInput onValidateInput;
        public bool onFocusSelectAll = true;
        /// <summary>
        /// Stored only: the label always gets the raw text, unlike TextMeshPro, where this turns
        /// rich-text tags on or off.
        /// </summary>
        public bool richText = true;
        /// <summary>
        /// Stored only, as no caret is drawn here, unlike TextMeshPro, which draws its caret this
        /// many pixels wide.
        /// </summary>
        public int caretWidth = 1;
        [NonSerialized] private bool _focused, _canceled;
        [NonSerialized] private int _anchor, _focus;
        [NonSerialized] private string _original = "";

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public bool isFocused => _focused;
        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public int caretPosition { get => _focus; set => _anchor = _focus = Clamp(value); }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get => _anchor; set => _anchor = Clamp(value); }
        public int selectionFocusPosition { get => _focus; set => _focus = Clamp(value); }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }
        private int Clamp(int position) => Mathf.Clamp(position, 0, m_Text.Length);

        public virtual float preferredWidth => m_TextComponent != null ? m_TextComponent.preferredWidth : 0f;
        public virtual float preferredHeight => m_TextComponent != null ? m_TextComponent.preferredHeight : 0f;

        private void SetText(string value, bool sendCallback)
        {
            value = (value ?? "").Replace("\0", "");
            if (m_Text == value) return;
            m_Text = value;
            _anchor = Clamp(_anchor);
            _focus = Clamp(_focus);
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        private void UpdateLabel() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }
        public void ForceLabelUpdate() => UpdateLabel();

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (_focused || !IsActive() || !IsInteractable()) return;
            // Focus starts at once here; TextMeshPro's field defers this to its next update.
            _focused = true;
            _canceled = false;
            _original = m_Text;
            _anchor = m_Text.Length;
            _focus = onFocusSelectAll ? 0 : _anchor;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_focused) return;
            _focused = false;
            if (_canceled) text = _original;
            _anchor = _focus;
            onEndEdit.Invoke(m_Text);
        }

        public void ReleaseSelection() => onEndEdit.Invoke(m_Text);

        private bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            base.OnPointerDown(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>
        /// Empty here: dragging selects no text, unlike TextMeshPro, where a drag moves the
        /// selection's end with the pointer.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }

        /// <summary>Takes the keyboard while focused: typed characters, Backspace, Delete, copy and paste, Enter and Escape.</summary>
        protected virtual void LateUpdate()
        {
            // Arrow keys, Home, End, Ctrl+A and Ctrl+X do nothing here, unlike TextMeshPro, which
            // moves the caret, selects all and cuts with them.
            if (!_focused) return;
            foreach (char c in Input.inputString)
                if (c == '\b') Erase(-1);
                else if (c != '\n' && c != '\r') Append(c);
            if (Input.GetKeyDown(KeyCode.Backspace)) Erase(-1);
            if (Input.GetKeyDown(KeyCode.Delete)) Erase(1);
            bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            if (ctrl && Input.GetKeyDown(KeyCode.C) && _anchor != _focus)
                GUIUtility.systemCopyBuffer = m_Text.Substring(Mathf.Min(_anchor, _focus), Mathf.Abs(_anchor - _focus));
            if (ctrl && Input.GetKeyDown(KeyCode.V)) Append(GUIUtility.systemCopyBuffer);
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _canceled = true;
                DeactivateInputField();
            }
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                onSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
        }

        protected virtual void Append(string input)
        {
            foreach (char c in input)
                if (c >= ' ' || c == '\t' || c == '\r' || c == '\n') Append(c);
        }

        protected virtual void Append(char input)
        {
            if (!_focused) return;
            int from = Mathf.Min(_anchor, _focus);
            if (onValidateInput != null) input = onValidateInput(m_Text.Remove(from, Mathf.Abs(_anchor - _focus)), from, input);
            if (input == 0) return;
            DeleteSelection();
            m_Text = m_Text.Insert(_focus, input.ToString());
            _anchor = ++_focus;
            UpdateLabel();
            onValueChanged.Invoke(m_Text);
        }

        private bool DeleteSelection()
        {
            if (_anchor == _focus) return false;
            int from = Mathf.Min(_anchor, _focus);
            m_Text = m_Text.Remove(from, Mathf.Abs(_anchor - _focus));
            _anchor = _focus = from;
            return true;
        }

        private void Erase(int direction)
        {
            if (!DeleteSelection())
            {
                int at = direction < 0 ? _focus - 1 : _focus;
                if (at < 0 || at >= m_Text.Length) return;
                m_Text = m_Text.Remove(at, 1);
                _anchor = _focus = at;
            }
            UpdateLabel();
            onValueChanged.Invoke(m_Text);
        }

        internal override string Describe() => "[input \"" + m_Text + "\"" + (_focused ? ", editing" : "") + Disabled + "]";
    }
}
