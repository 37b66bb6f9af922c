/*
 * Shows a notification panel with a two-step animation: the panel slides from its resting position
 * to TargetPosition, then widens to fit the message text. The resting position and size are
 * captured in Awake and restored before each animation and by HideImmediate. Instance points to
 * the most recently awakened copy.
 */
#region

using System.Collections;
using TMPro;
using UnityEngine;

#endregion

namespace Evvavo.Desktop
{
    public class MenuNotificationMessage : MonoBehaviour
    {
        #region Instance

        public static MenuNotificationMessage Instance { get; private set; }

        #endregion
        
        #region Constants

        /// <summary>
        /// Length in seconds of each of the two animation steps, so a full show takes about 0.25 s.
        /// </summary>
        private const float AnimationTime = 0.125f;

        #endregion
        
        #region Values and Parameters
        
        public TMP_Text TextField;

        public float TextPadding = 22f;

        public RectTransform PanelRectTransform;

        public Vector2 TargetPosition;
        
        /// <summary>
        /// Panel size and position as laid out in the scene, read in Awake; Awake must run before
        /// Show or HideImmediate so these hold real values.
        /// </summary>
        private Vector2 _startSize;

        private Vector2 _startPosition;

        #endregion

        #region Unity Events

        private void Awake()
        {
            Instance = this;
            
            _startSize = PanelRectTransform.sizeDelta;
            _startPosition = PanelRectTransform.anchoredPosition;
        }

        #endregion

        #region Public Methods

        public void HideImmediate()
        {
            // Stopping the animation first keeps a running coroutine from moving the panel again
            // after the reset.
            StopAllCoroutines();
            
            ResetParameters();
        }

        #endregion

        #region Private Methods

        private void ResetParameters()
        {
            PanelRectTransform.anchoredPosition = _startPosition;
            PanelRectTransform.sizeDelta = _startSize;
        }

        public void Show(string message)
        {
            // An earlier animation is stopped first, so two quick calls do not fight over the same
            // transforms.
            StopAllCoroutines();
            StartCoroutine(ShowCoroutine(message));
        }
        
        private IEnumerator ShowCoroutine(string message)
        {
            ResetParameters();
            
            var time = AnimationTime;

            // Анимация выезда сверху
            while (time > 0)
            {
                // time counts down from AnimationTime, so the lerp factor goes from 1 to 0 and the
                // panel moves from the start position toward TargetPosition; the loop can stop
                // just short of the target, hence the exact assignment after it.
                PanelRectTransform.anchoredPosition = Vector2.Lerp(TargetPosition, _startPosition, time / AnimationTime);
                
                time -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            PanelRectTransform.anchoredPosition = TargetPosition;

            time = AnimationTime;
            
            // Анимация раздвигания окна
            TextField.text = message;
            var preferredTextSize = TextField.GetPreferredValues();
            
            // Example: resting size (40, 30), preferred text width 100, padding 22: the text grows
            // from width 0 to 122 and the panel from 40 to 162 wide, height unchanged.
            var targetTextSize = new Vector2(preferredTextSize.x + TextPadding, _startSize.y);
            var targetRectSize = new Vector2(_startSize.x + preferredTextSize.x + TextPadding, _startSize.y);
            var startLocalSize = new Vector2(0, _startSize.y);
            
            while (time > 0)
            {
                TextField.rectTransform.sizeDelta = Vector2.Lerp(targetTextSize, startLocalSize, time / AnimationTime);
                PanelRectTransform.sizeDelta = Vector2.Lerp(targetRectSize, _startSize, time / AnimationTime);
                
                time -= Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            TextField.rectTransform.sizeDelta = targetTextSize;
            PanelRectTransform.sizeDelta = targetRectSize;
        }

        #endregion
    }
}
