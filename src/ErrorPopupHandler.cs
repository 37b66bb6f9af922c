/*
 * Expands the error popup whenever an error or exception is logged, except in the scene named by
 * LauncherSceneName or when ErrorHelper filters out the message. The object persists across scene
 * loads. Visibility follows the debug console's error count and scene load and clear events. While
 * collapsed, the popup shows a short error count; while expanded, it shows the full message.
 */
using System;
using System.Collections;
using IngameDebugConsole;
using SmartLocalization;
using Evvavo;
using Evvavo.Log;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ErrorPopupHandler : ErrorPopupBase
{
    private const string LauncherSceneName = "Launcher";
    [SerializeField] private TextMeshProUGUI _errorMessageShortText;

    protected override void Awake()
    {
        ProjectData.SceneLoaded += OnSceneLoaded;
        ProjectData.SceneCleared += OnSceneCleared;
        Application.logMessageReceived += OnLogReceived;
        _debugLogManager.OnErrorCountChanged += OnErrorCountChanged;

        DontDestroyOnLoad(gameObject);
        base.Awake();
    }

    private void OnSceneLoaded()
    {
        // After a scene load, the popup reappears only if errors are already recorded.
        _errorPopupObject.SetActive(_debugLogManager.ErrorEntryCount > 0);
    }

    private void OnSceneCleared()
    {
        _errorPopupObject.SetActive(false);
    }

    private void OnErrorCountChanged(int errorCount)
    {
        // Kept hidden while a loading process runs, even when errors exist.
        _errorPopupObject.SetActive(!LoaderAdapter.IsLoadingProcess && _debugLogManager.ErrorEntryCount > 0);
        _errorMessageShortText.text = GetShortNumber(errorCount);
    }

    private void OnLogReceived(string condition, string stacktrace, LogType type)
    {
        bool ignorePopup = ErrorHelper.IsPopupIgnoreMessage(condition) || ErrorHelper.NeedIgnoreMessage(condition);

        // Both checks are evaluated, because the non-short-circuit | is used on values that are
        // already computed.
        if (SceneManager.GetActiveScene().name == LauncherSceneName | ignorePopup)
        {
            return;
        }

        // Warnings, asserts and plain logs never expand the popup.
        if (type == LogType.Error || type == LogType.Exception)
        {
            ShowPopup();
        }
    }

    private void ShowPopup()
    {
        if (IsExpanded)
        {
            return;
        }

        IsExpanded = true;
        // Swaps the count label for the full message; HideCoroutine swaps them back when the
        // collapse finishes.
        _errorMessageShortText.gameObject.SetActive(false);
        _errorMessageText.gameObject.SetActive(true);
        StopAnimationCoroutine();
        PopupCoroutine = StartCoroutine(ErrorPopupCoroutine());
    }

    protected override IEnumerator HideCoroutine()
    {
        yield return base.HideCoroutine();
        _errorMessageShortText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Counts below 1000 are shown as they are. Larger counts are shown as whole thousands with a
    /// K, so 1999 gives "1K" and 25430 gives "25K".
    /// </summary>
    private static string GetShortNumber(int errorCount)
    {
        return errorCount < 1000
            ? errorCount.ToString()
            : $"{errorCount / 1000}K";
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        ProjectData.SceneLoaded -= OnSceneLoaded;
        ProjectData.SceneCleared -= OnSceneCleared;
        Application.logMessageReceived -= OnLogReceived;
        if (LanguageManager.Instance)
        {
            LanguageManager.Instance.OnChangeLanguage -= CalculatePreferredSize;
        }

        if (_debugLogManager)
        {
            _debugLogManager.OnErrorCountChanged -= OnErrorCountChanged;
        }
    }
}
