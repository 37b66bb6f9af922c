/*
 * A single escape menu that slides its main container in from above while fading the canvas in,
 * and does the reverse to hide. An optional settings panel fades in while the menu container
 * slides left to make room for it. Four coroutine handles track the running animations: starting
 * one stops the opposing animation or returns early if the same kind is already running. Static
 * methods forward to the one instance, and both ways of hiding report the overlap status to
 * ProjectData and reset an open settings panel.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Desktop
{
    public class DesktopEscapeMenu : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; the static members use it without checking it.
        /// </summary>
        private static DesktopEscapeMenu _instance;

        /// <summary>
        /// The canvas stays active until a hide animation ends, so Show and OpenSettingsWindow
        /// return early while a hide is still running.
        /// </summary>
        public static bool IsActive => _instance.Canvas.gameObject.activeSelf;
        
        public CanvasGroup Canvas;

        public RectTransform MainContainer;
        
        public RectTransform MenuContainer;
        
        public RectTransform SettingsContainer;
        public CanvasGroup SettingsContainerCanvasGroup;

        private Coroutine _hideCoroutine;
        private Coroutine _showCoroutine;
        private Coroutine _openSettingsCoroutine;
        private Coroutine _closeSettingsCoroutine;

        public float AnimationDuration = 0.3f;

        private void Awake()
        {
            if (_instance)
            {
                // Any later copy is destroyed at once, so only the first instance persists across
                // scene loads.
                DestroyImmediate(gameObject);
                return;
            }
            
            _instance = this;

            DontDestroyOnLoad(gameObject);
        }

        public static void Show()
        {
            if (IsActive) return;

            _instance.ShowPopup();
        }

        public static void OpenSettingsWindow()
        {
            if (IsActive) return;

            _instance.ShowPopup();
            _instance.StartCoroutine(_instance.OpenSettingsWindowCoroutine());
        }

        private IEnumerator OpenSettingsWindowCoroutine()
        {
            // Ten end-of-frame waits pass before the settings open, so the settings slide starts
            // after the show animation has been running for those frames.
            for(int i = 0; i < 10; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            
            _instance.OpenSettings();
        }

        public static void HideImmediate()
        {
            if (!IsActive)
            {
                return;
            }

            // Deactivates the canvas right away, with no animation.
            _instance.Canvas.gameObject.SetActive(false);
            ProjectData.OnUIOverlapStatusChanged(false);

            // A show still animating is stopped, so the next Show starts anew.
            if (_instance._showCoroutine != null)
            {
                _instance.StopCoroutine(_instance._showCoroutine);
                _instance._showCoroutine = null;
            }

            if (_instance.SettingsContainer.gameObject.activeSelf)
            {
                _instance.ResetSettingsWindow();
            }
        }

        public static void Hide()
        {
            if (!IsActive)
            {
                return;
            }

            _instance.HidePopup();
        }
        
        private void HidePopup()
        {
            // A hide already running is left to finish.
            if (_hideCoroutine != null)
            {
                return;
            }

            if (_showCoroutine != null)
            {
                StopCoroutine(_showCoroutine);
                _showCoroutine = null;
            }
            
            var target = MainContainer.anchoredPosition;
            // The slide ends at a y offset equal to the container's height, the same offset
            // ShowPopup starts from.
            target.y = MainContainer.rect.height;

            _hideCoroutine = StartCoroutine(MoveCoroutineWithAlpha(MainContainer, target, Canvas, 0f, () =>
            {
                // The canvas is turned off only once the fade to alpha 0 has finished.
                Canvas.gameObject.SetActive(false);
                _hideCoroutine = null;
                ProjectData.OnUIOverlapStatusChanged(false);
                
                if (SettingsContainer.gameObject.activeSelf)
                {
                    ResetSettingsWindow();
                }
            }));
        }

        private void ResetSettingsWindow()
        {
            // An opening still animating would move the menu aside again after the reset.
            if (_openSettingsCoroutine != null)
            {
                StopCoroutine(_openSettingsCoroutine);
                _openSettingsCoroutine = null;
            }

            var newMenuPosition = MenuContainer.anchoredPosition;
            // The menu goes back to x 0 and the settings panel to alpha 0, so the next opening
            // starts from that state.
            newMenuPosition.x = 0f;
            MenuContainer.anchoredPosition = newMenuPosition;
            SettingsContainer.gameObject.SetActive(false);
            SettingsContainerCanvasGroup.alpha = 0f;
        }

        private void ShowPopup()
        {
            if (_showCoroutine != null)
            {
                return;
            }

            var objectWasHidden = !Canvas.gameObject.activeSelf;
            Canvas.gameObject.SetActive(true);
            
            // Only a hidden menu is moved to the start offset; an active one keeps sliding from
            // wherever it is.
            if(objectWasHidden)
            {
                var newPosition = MainContainer.anchoredPosition;
                newPosition.y = MainContainer.rect.height;
                MainContainer.anchoredPosition = newPosition;
            }
            
            if (_hideCoroutine != null)
            {
                // Stopping the hide keeps its callback from deactivating the canvas after the
                // show.
                StopCoroutine(_hideCoroutine);
                _hideCoroutine = null;
            }

            ProjectData.OnUIOverlapStatusChanged(true);

            var target = MainContainer.anchoredPosition;
            target.y = 0f;
            
            _showCoroutine = StartCoroutine(MoveCoroutineWithAlpha(MainContainer, target, Canvas, 1f, () =>
            {
                _showCoroutine = null;
            }));
        }

        private IEnumerator MoveCoroutineWithAlpha(RectTransform targetTransform, Vector2 targetPosition,
            CanvasGroup targetCanvasGroup, float targetAlpha, Action callback)
        {
            // The start values are read when the coroutine begins, so an interrupted animation
            // continues from the current position and alpha.
            var startAnchoredPosition = targetTransform.anchoredPosition;
            var startAlpha = targetCanvasGroup.alpha;
            
            var time = 0f;
            // The last frame can overshoot AnimationDuration, and a duration of 0 skips the loop;
            // either way the exact target values are set after the loop.
            while (time < AnimationDuration)
            {
                time += Time.deltaTime;
                targetTransform.anchoredPosition = Vector2.Lerp(startAnchoredPosition, targetPosition, EaseInOut(time / AnimationDuration));
                targetCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, EaseInOut(time / AnimationDuration));
                yield return new WaitForEndOfFrame();
            }

            targetTransform.anchoredPosition = targetPosition;
            targetCanvasGroup.alpha = targetAlpha;
            callback?.Invoke();
        }

        public void SwitchSettings()
        {
            if (SettingsContainer.gameObject.activeSelf)
            {
                CloseSettings();
                return;
            }
            
            OpenSettings();
        }

        private void OpenSettings()
        {
            // The closing is stopped first so its callback cannot turn the panel off during the
            // opening.
            if (_closeSettingsCoroutine != null)
            {
                StopCoroutine(_closeSettingsCoroutine);
                _closeSettingsCoroutine = null;
            }
            
            if(_openSettingsCoroutine != null)
            {
                return;
            }
            
            SettingsContainer.gameObject.SetActive(true);
            // The layout is rebuilt so the rect sizes read below are up to date.
            LayoutRebuilder.ForceRebuildLayoutImmediate(SettingsContainer);

            var postitonSettings = SettingsContainer.anchoredPosition;
            // Centres the panel vertically against the menu: a panel height of 400 and a menu
            // height of 200 give y = -100.
            postitonSettings.y = -(SettingsContainer.rect.height - MenuContainer.rect.height) / 2;
            SettingsContainer.anchoredPosition = postitonSettings;

            var position = MenuContainer.anchoredPosition;
            // The menu moves left by half the panel width, half its own width and 10 more: widths
            // of 300 and 200 give a shift of 260.
            position.x -= SettingsContainer.rect.width / 2 + MenuContainer.rect.width/ 2 + 10;
            
            // The menu container moves while the settings panel only fades; the panel's own
            // position stays as set above.
            _openSettingsCoroutine = StartCoroutine(MoveCoroutineWithAlpha(MenuContainer, position, SettingsContainerCanvasGroup, 1f, () =>
            {
                _openSettingsCoroutine = null;
            }));
        }

        private void CloseSettings()
        {
            if (_openSettingsCoroutine != null)
            {
                StopCoroutine(_openSettingsCoroutine);
                _openSettingsCoroutine = null;
            }
            
            if (_closeSettingsCoroutine != null)
            {
                return;
            }
            
            var position = MenuContainer.anchoredPosition;
            position.x = 0;
            
            _closeSettingsCoroutine = StartCoroutine(MoveCoroutineWithAlpha(MenuContainer, position, SettingsContainerCanvasGroup, 0f, () =>
            {
                // The panel is turned off only after its fade to 0 has finished.
                SettingsContainer.gameObject.SetActive(false);
                _closeSettingsCoroutine = null;
            }));
        }

        private float EaseInOut(float t)
        {
            // Quadratic easing: t = 0.25 gives 0.125, t = 0.5 gives 0.5, t = 0.75 gives 0.875, and
            // t = 1 gives 1.
            return t <= 0.5f ? 2f * t * t : 2f * (t - 0.5f) * (1 - (t - 0.5f)) + 0.5f;
        }
    }
}
