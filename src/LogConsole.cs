/*
 * Shows one message at a time, in a text field with a background, for five seconds. The static
 * IsShown reports whether a message is visible. A new message stops the running timer, so it gets
 * the full time. Every frame the console is resized to span the horizontal gap between the left
 * and right sidebars.
 */
using System;
using System.Collections;
using System.Linq;
using DesktopEditor.Scripts.EditorUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Log;

public class LogConsole : MonoBehaviour
{
    [SerializeField] private RectTransform leftSidebar;
    [SerializeField] private RectTransform rightSidebar;
    [SerializeField] private TextMeshProUGUI textToShow;
    [SerializeField] private Image backgroundImage;

    public static bool IsShown { get; private set; }

    private const float DefaultShowTime = 5f;

    private const string ErrorHeader = "Error: ";

    /// <summary>
    /// Red text used for error messages.
    /// </summary>
    private readonly Color errorText = new Color(0.8f, 0.18f, 0.18f, 1);

    private Coroutine showCoroutine;

    private void Update()
    {
        Resize();
    }

    private void Start()
    {
        textToShow.text = "";
        backgroundImage.enabled = false;
    }

    private void OnEnable()
    {
        // A timer coroutine stopped by disabling never reaches its cleanup, so re-enabling clears
        // any leftover text.
        textToShow.text = "";
        backgroundImage.enabled = false;
    }

    private void OnDisable()
    {
        // Disabling stops coroutines, so the flag is reset here instead of in ShowMessage.
        IsShown = false;
    }

    /// <summary>
    /// Each call stops the previous message's coroutine, so a newer message keeps its full time.
    /// </summary>
    public void StartShowMessage(string message)
    {
        StartShowMessage(message, Color.white);
    }

    public void StartShowMessage(string message, Color color)
    {
        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
        }

        showCoroutine = StartCoroutine(ShowMessage(message, color, DefaultShowTime));
    }

    public void StartShowErrorMessage(int errorCode, string additionalMessage = "")
    {
        // Example: code 5 with "disk" gives "Error:  <description for 5> :: disk"; the header's
        // trailing space plus the format's space produce two spaces.
        var additionalMessageRow = string.IsNullOrEmpty(additionalMessage) ? "" : $":: {additionalMessage}";

        StartShowMessage($"{ErrorHeader} {ErrorHelper.GetErrorDescByCode(errorCode)} {additionalMessageRow}",
            errorText);
    }

    private IEnumerator ShowMessage(string message, Color color, float time)
    {
        backgroundImage.enabled = true;
        textToShow.text = message;
        textToShow.color = color;
        IsShown = true;
        yield return new WaitForSeconds(time);
        textToShow.text = "";
        backgroundImage.enabled = false;
        IsShown = false;
    }

    private void Resize()
    {
        var leftSidebarCorners = new Vector3[4];
        leftSidebar.GetWorldCorners(leftSidebarCorners);
        var rightSidebarCorners = new Vector3[4];
        rightSidebar.GetWorldCorners(rightSidebarCorners);

        // The right edge is the smallest x among the right sidebar's corners, capped at 10000; the
        // left edge is the largest x among the left sidebar's, floored at 0.
        float gapRight = rightSidebarCorners.Select(corner => corner.x).Concat(new float[] { 10000 }).Min();
        float gapLeft = leftSidebarCorners.Select(corner => corner.x).Concat(new float[] { 00000 }).Max();

        var rectTransform = gameObject.GetComponent<RectTransform>();
        var rect = rectTransform.rect;
        // The corners are in world space, so the gap is divided by the canvas scale factor: edges
        // at 300 and 1500 with a factor of 2 give a width of 600.
        float width = Math.Abs(gapLeft - gapRight) / CanvasDPIScaler.ScaleFactor;
        float height = rect.height;
        var pos = rect.position;
        rectTransform.sizeDelta = new Vector2(width, height);
        // X comes from the rect's local x-min, and the anchored y is kept.
        rectTransform.anchoredPosition = new Vector2(pos.x, rectTransform.anchoredPosition.y);
    }
}
