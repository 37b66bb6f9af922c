/*
 * A collapsible error popup that widens to fit its message, stays open for a while, then shrinks
 * back. Awake wires the click handler and the language-change hook, hides the popup and caches the
 * stay-open wait. Subclasses start ErrorPopupCoroutine and store it in PopupCoroutine, so
 * StopAnimationCoroutine can cancel a running animation before the next one begins. Clicking the
 * popup collapses it if it is expanded and opens the debug log window with the configured filter.
 */
using System.Collections;
using IngameDebugConsole;
using SmartLocalization;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopupBase : MonoBehaviour
{
    /// <summary>
    /// Fixed popup height, used for both the expanded and the collapsed size.
    /// </summary>
    private const float Height = 30f;

    [SerializeField] protected TextMeshProUGUI _errorMessageText;
    [SerializeField] protected DebugLogManager _debugLogManager;

    [SerializeField] protected GameObject _errorPopupObject;

    [SerializeField] protected Button _popupButton;
    [SerializeField] private RectTransform _popupRectTransform;
    [SerializeField] private DebugLogFilter _filterType;

    [Header("Animation properties")]
    [SerializeField] private float _expandTime;
    [SerializeField] private float _stayExpandedTime;
    [SerializeField] private AnimationCurve _easeCurve;

    /// <summary>
    /// Together with IsExpanded, this lets one animation replace another instead of running
    /// alongside it.
    /// </summary>
    protected Coroutine PopupCoroutine;
    protected bool IsExpanded;
    /// <summary>
    /// Built once in Awake from _stayExpandedTime, so later changes to that field have no effect.
    /// </summary>
    private WaitForSeconds _stayExpandedWait;
    private float _preferredTextWidth;

    protected virtual float CollapsedWidth => 69f;

    protected virtual void Awake()
    {
        if (_popupButton)
        {
            _popupButton.onClick.AddListener(OnPopupClicked);
        }

        // Translated text differs in length, so the expanded width is measured again after each
        // language change.
        LanguageManager.Instance.OnChangeLanguage += CalculatePreferredSize;
        _errorPopupObject.SetActive(false);
        _stayExpandedWait = new WaitForSeconds(_stayExpandedTime);
    }

    protected IEnumerator ErrorPopupCoroutine()
    {
        yield return ExpandCoroutine(_preferredTextWidth);
        yield return _stayExpandedWait;
        yield return HideCoroutine();
    }

    protected void StopAnimationCoroutine()
    {
        if (PopupCoroutine != null)
        {
            StopCoroutine(PopupCoroutine);
            PopupCoroutine = null;
        }
    }

    protected void CalculatePreferredSize(LanguageManager languageManager)
    {
        _preferredTextWidth = GetPreferredWidth();
    }

    protected virtual IEnumerator HideCoroutine()
    {
        // Cleared before the shrink starts, so a new show request can interrupt a collapse that is
        // still running.
        IsExpanded = false;
        yield return ExpandCoroutine(CollapsedWidth);
        _errorMessageText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tweens sizeDelta toward desiredWidth by Height. Each frame it evaluates the ease curve at
    /// elapsed time divided by _expandTime. For example, with _expandTime 0.5 and 0.25 s elapsed,
    /// the curve is read at 0.5. The loop ends only once the curve returns 1 or more, so the curve
    /// must reach 1.
    /// </summary>
    private IEnumerator ExpandCoroutine(float desiredWidth)
    {
        Vector2 desiredSize = new Vector2(desiredWidth, Height);

        // A zero or negative duration snaps to the target size at once, which also avoids dividing
        // by zero.
        if (_expandTime <= float.Epsilon)
        {
            _popupRectTransform.sizeDelta = desiredSize;
            yield break;
        }

        // Starting from the current size lets an interrupted animation continue from wherever it
        // stopped.
        Vector2 startSize = _popupRectTransform.sizeDelta;
        float startTime = Time.time;
        float animationLerp = 0f;

        while (animationLerp < 1f)
        {
            animationLerp = _easeCurve.Evaluate((Time.time - startTime) / _expandTime);
            _popupRectTransform.sizeDelta = Vector2.Lerp(startSize, desiredSize, animationLerp);
            yield return null;
        }

        // Snaps exactly to the target in case the curve overshoots past 1 on the last frame.
        _popupRectTransform.sizeDelta = desiredSize;
    }

    private void OnPopupClicked()
    {
        HidePopup();
        _debugLogManager.Show();
        _debugLogManager.SetFilter(_filterType);
    }

    private float GetPreferredWidth()
    {
        // Runs the localizer first so the current translation is in place before the text is
        // measured.
        if (_errorMessageText.TryGetComponent(out LocalizedTextMeshPro localizedTextMeshPro))
        {
            localizedTextMeshPro.Start();
        }

        // Adds the text's x offset to its preferred width so the popup also covers the left
        // margin; for example, 200 plus 40 gives 240.
        return _errorMessageText.GetPreferredValues().x + _errorMessageText.rectTransform.anchoredPosition.x;
    }

    private void HidePopup()
    {
        if (!IsExpanded)
        {
            return;
        }

        StopAnimationCoroutine();
        PopupCoroutine = StartCoroutine(HideCoroutine());
    }

    protected virtual void OnDestroy()
    {
        // Unity's object check skips the unsubscribe when the manager has already been destroyed,
        // for example during shutdown.
        if (LanguageManager.Instance)
        {
            LanguageManager.Instance.OnChangeLanguage -= CalculatePreferredSize;
        }

        if (_popupButton)
        {
            _popupButton.onClick.RemoveListener(OnPopupClicked);
        }
    }
}
