/*
 * Shows an object's name inside a tree view row and lets the user rename it in place. Pointer and
 * drag events are passed on to the enclosing TreeViewItem, so the row still selects and drags
 * while the field is idle. Editing starts on F2 or on a slow second click, and it stops when undo
 * or redo runs. While editing, spaces and line breaks are stored as non-breaking spaces. When
 * editing ends they are turned back into spaces and a RenameObjectCommand is executed. The field's
 * width follows its text and, while focused, is capped to the room left in the scroll view.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.Commands;

namespace Battlehub.UIControls
{
    public class HierarchyInputField : TMP_InputField
    {
        /// <summary>
        /// Passed as both event arguments of the RenameObjectCommand built in OnEndEdit.
        /// </summary>
        public static event Action<Evvavo.ObjectController> HierarchyObjectRenamed;

        /// <summary>
        /// Typed or pasted spaces, carriage returns and line feeds are stored as this character
        /// while editing, and OnEndEdit turns it back into a plain space, so a pasted line break
        /// ends up as a space in the name.
        /// </summary>
        private const char NonBreakingSpace = '\u00A0';
        /// <summary>
        /// A click starts editing only if it comes more than 0.4 s and less than 1 s after the
        /// row's previous click: 0.6 s starts editing, while 0.3 s (a double click) or 1.5 s does
        /// not.
        /// </summary>
        private const float DoubleClicktime = .4f;
        private const float MaxEditInputFieldClickTime = 1f;

        private TreeViewItem _holder;
        private RectTransform _layoutRect;
        private RectTransform _fieldRect;
        private RectTransform _textRect;
        private RectTransform _caretRect;
        private ScrollRect _scrollRect;

        private GameObject _editBackground;

        /// <summary>
        /// Looked up on first use and looked up again whenever the cached reference is missing or
        /// destroyed (Unity's bool conversion); it is null when no TMP_SelectionCaret child exists.
        /// </summary>
        private RectTransform CaretRect
        {
            get
            {
                if (!_caretRect)
                {
                    _caretRect = GetComponentInChildren<TMP_SelectionCaret>()?.rectTransform;
                }

                return _caretRect;
            }
        }

        /// <summary>
        /// Requires an ancestor ScrollRect, which is used by OnScroll and by the width cap in
        /// preferredWidth.
        /// </summary>
        private ScrollRect ScrollRect
        {
            get
            {
                if (!_scrollRect)
                {
                    _scrollRect = GetComponentInParent<ScrollRect>();
                }

                return _scrollRect;
            }
        }

        /// <summary>
        /// References are cached before base.Awake; _editBackground is the first Image on this
        /// object or its children, inactive ones included.
        /// </summary>
        protected override void Awake()
        {
            _holder = GetComponentInParent<TreeViewItem>();
            _layoutRect = transform.parent as RectTransform;
            _fieldRect = GetComponent<RectTransform>();
            _textRect = textComponent.rectTransform;
            _editBackground = GetComponentInChildren<UnityEngine.UI.Image>(true).gameObject;

            base.Awake();
        }

        /// <summary>
        /// The wheel scrolls the enclosing list instead of the text inside the field.
        /// </summary>
        public override void OnScroll(PointerEventData eventData)
        {
            ScrollRect.OnScroll(eventData);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            onEndEdit.AddListener(OnEndEdit);
            onValueChanged.AddListener(OnValueChanged);

            CommandsManager.OnUndo += OnFocusDisable;
            CommandsManager.OnRedo += OnFocusDisable;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // RemoveAllListeners drops every runtime listener on these two events, not only the
            // ones added in OnEnable.
            onEndEdit.RemoveAllListeners();
            onValueChanged.RemoveAllListeners();

            CommandsManager.OnUndo -= OnFocusDisable;
            CommandsManager.OnRedo -= OnFocusDisable;
        }

        private void Update()
        {
            // Layout is rebuilt only on the frame focus is gained, because preferredWidth switches
            // to its capped value while focused.
            if (_prevIsFocused != isFocused && isFocused)
            {
                RebuildInputField();
            }
            
            _prevIsFocused = isFocused;

            // F2 renames only an editable item that is the sole selected one.
            if (_holder.CanEdit && _holder.IsSelected && !_holder.TreeView.MoreThanOneItemsSelected && Input.GetKeyUp(KeyCode.F2))
            {
                _editBackground.SetActive(true);
                ActivateInputField();
            }
        }

        /// <summary>
        /// Width is text width + caret width + 1. Example: text 300 and caret 1 give 302; when
        /// focused in a 250-wide scroll view at x = 40, the cap is 250 - 40 - 16 = 194, so 194 is
        /// returned.
        /// </summary>
        public override float preferredWidth
        {
            get
            {
                if (!textComponent)
                {
                    return 0;
                }
                
                float preferredWidth = m_TextComponent.preferredWidth + caretWidth + 1;
                
                if (isFocused)
                {
                    return Mathf.Min(
                        preferredWidth,
                        ((RectTransform) ScrollRect.transform).rect.width - ((RectTransform) transform).anchoredPosition.x - 16
                    );
                }

                return preferredWidth;
            }
        }

        private void RebuildInputField()
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
            LayoutRebuilder.MarkLayoutForRebuild(transform.parent as RectTransform);
                
            Evvavo.UiUtils.RebuildLayouts(transform.parent, true);
        }

        /// <summary>
        /// Base drag handling (text selection) always runs, but the row is dragged only while not
        /// editing; OnDrag and OnEndDrag follow the same rule.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            if (!isFocused)
            {
                _holder.CallOnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);

            if (!isFocused)
            {
                _holder.CallOnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            if (!isFocused)
            {
                _holder.CallOnEndDrag(eventData);
            }
        }

        /// <summary>
        /// Up, enter and exit always reach the row first and then the field.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            _holder.CallOnPointerUp(eventData);
            base.OnPointerUp(eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            _holder.CallOnPointerEnter(eventData);
            base.OnPointerEnter(eventData);
        }

        /// <summary>
        /// The row always gets the press, but the field handles it only while already editing, so a
        /// press on an idle name selects the row without placing a caret.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            _holder.CallOnPointerDown(eventData);

            if (isFocused)
            {
                base.OnPointerDown(eventData);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            _holder.CallOnPointerExit(eventData);
            base.OnPointerExit(eventData);
        }

        /// <summary>
        /// Base click handling is skipped; editing starts only on an editable row inside the click
        /// window described at DoubleClicktime.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            float runningTime = Time.time - _holder.PreviousClickTime;

            if (runningTime > DoubleClicktime && runningTime < MaxEditInputFieldClickTime && _holder.CanEdit)
            {
                _editBackground.SetActive(true);
                ActivateInputField();
            }
        }

        protected override void Append(char input)
        {
            if (input == ' ' || input == '\n' || input == '\r')
            {
                input = NonBreakingSpace;
            }

            base.Append(input);
        }

        /// <summary>
        /// After the converted text is appended, the width update is run one frame later.
        /// </summary>
        protected override void Append(string input)
        {
            input = HandleString(input);

            base.Append(input);

            StartCoroutine(DelayedOnValueChanged(input));
        }
        
        /// <summary>
        /// Lets other code schedule the same one-frame-delayed width update.
        /// </summary>
        public void StartDelayedOnValueChanged(string data)
        {
            StartCoroutine(DelayedOnValueChanged(data));
        }

        /// <summary>
        /// Waits one frame before resizing; the string is not used by OnValueChanged.
        /// </summary>
        private IEnumerator DelayedOnValueChanged(string data)
        {
            yield return null;
            OnValueChanged(data);
        }

        private void OnFocusDisable()
        {
            if (isFocused)
            {
                DeactivateInputField();
            }
        }

        /// <summary>
        /// Sets the field width to the text's preferred horizontal size and resets the text and
        /// caret offsets to zero. It then forces the parent layout to rebuild at once, so the row
        /// fits the new text.
        /// </summary>
        private void OnValueChanged(string data)
        {
            float width = LayoutUtility.GetPreferredSize(textComponent.rectTransform, 0);
            _fieldRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            _textRect.localPosition = Vector3.zero;
            CaretRect.offsetMin = Vector2.zero;
            CaretRect.offsetMax = Vector2.zero;

            LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutRect);
        }

        /// <summary>
        /// Runs on every end of editing; the rename command gets the name with the non-breaking
        /// spaces mapped back to spaces.
        /// </summary>
        private void OnEndEdit(string data)
        {
            data = data.Replace(NonBreakingSpace, ' ');

            var command = new RenameObjectCommand(_holder.ObjectController, data, HierarchyObjectRenamed,
                HierarchyObjectRenamed);
            command.Execute();

            _editBackground.SetActive(false);
        }
        
        /// <summary>
        /// Focus state of the previous frame, used by Update to detect the moment focus is gained.
        /// </summary>
        private bool _prevIsFocused;

        private static string HandleString(string text)
        {
            text = text.Replace('\n', NonBreakingSpace);
            text = text.Replace('\r', NonBreakingSpace);
            text = text.Replace(' ', NonBreakingSpace);
            return text;
        }
    }
}
