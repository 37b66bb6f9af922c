/*
 * Fills a popup prefab from a DesktopPopupModel and tears it down when one of its wired buttons is
 * pressed. ShowPopup stores the model and close callback. UpdateInterface then shows or hides each
 * label and button from the model's strings, and wires each button to run its model action and
 * then HidePopup. HidePopup clears the listeners, runs the close callback and destroys the popup
 * object. On the next Update, the button labels are capped to a common font size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization.Editor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Desktop
{
    public class DesktopPopup : MonoBehaviour
    {
        #region Values and Parameters
        public DesktopPopupModel PopupModel;
        
        public TMP_Text Title;
        public TMP_Text Description;
        public Button OkButton;
        public TMP_Text OkButtonText;
        public Button SecondButton;
        public TMP_Text SecondButtonText;
        public Button CancelButton;
        public TMP_Text CancelButtonText;

        /// <summary>
        /// Run by HidePopup after the button listeners are cleared and before the object is
        /// destroyed; may be null.
        /// </summary>
        private Action CloseAction;
        /// <summary>
        /// Set at the end of UpdateInterface and cleared by Update after the one pass that
        /// equalizes the button font sizes.
        /// </summary>
        private bool _forceSizeUpdate;

        #endregion

        #region Public Methods

        /// <summary>
        /// The model replaces any earlier one and the callback is kept for HidePopup;
        /// UpdateInterface adds button listeners on top of any already attached, and they stay
        /// until HidePopup clears them.
        /// </summary>
        public void ShowPopup(DesktopPopupModel model, Action onClose = null)
        {
            PopupModel = model;
            CloseAction = onClose;
            UpdateInterface();
        }

        public void HidePopup()
        {
            if (OkButton)
            {
                OkButton.onClick.RemoveAllListeners();
            }
            
            if (CancelButton)
            {
                CancelButton.onClick.RemoveAllListeners();
            }

            if (SecondButton)
            {
                SecondButton.onClick.RemoveAllListeners();
            }

            // The close callback runs before Destroy, which Unity applies at the end of the frame,
            // so the callback can still reach this popup's objects.
            CloseAction?.Invoke();
            Destroy(gameObject);
        }

        #endregion

        #region Private Methods

        private void UpdateInterface()
        {
            // A null title hides the label; any other string, empty included, is shown and also
            // set as the localization key, so model strings serve both as text and as key.
            if (PopupModel.Title != null)
            {
                Title.gameObject.SetActive(true);
                Title.text = PopupModel.Title;
                LocalizedTextMeshPro titleLocaliz = Title.GetComponent<LocalizedTextMeshPro>();
                if (titleLocaliz)
                {
                    titleLocaliz.localizedKey = PopupModel.Title;
                }
            }
            else
            {
                Title.gameObject.SetActive(false);
            }

            if (PopupModel.Description != null)
            {
                Description.gameObject.SetActive(true);
                Description.text = PopupModel.Description;
                LocalizedTextMeshPro descripLocaliz = Description.GetComponent<LocalizedTextMeshPro>();
                if (descripLocaliz)
                {
                    descripLocaliz.localizedKey = PopupModel.Description;
                }
            }
            else
            {
                Description.gameObject.SetActive(false);
            }
            
            // The OK button is never hidden here, and its label and listener are set even if
            // OkButtonTitle is null; 30 is the starting maximum that Update may lower.
            if (OkButton && OkButtonText)
            {
                OkButtonText.fontSizeMax = 30f;
                OkButtonText.text = PopupModel.OkButtonTitle;
                LocalizedTextMeshPro okButtonLocalization = OkButtonText.GetComponent<LocalizedTextMeshPro>();
                if (okButtonLocalization)
                {
                    okButtonLocalization.localizedKey = PopupModel.OkButtonTitle;
                }
                // Model action first, then HidePopup, so the action runs while the popup still
                // exists and before the close callback.
                OkButton.onClick.AddListener(() =>
                                             {
                                                 PopupModel.OkButtonAction?.Invoke();
                                                 HidePopup();
                                             });
            }

            if (CancelButton && CancelButtonText)
            {
                CancelButtonText.fontSizeMax = 30f;

                // A null cancel title hides the button and attaches no listener.
                if (PopupModel.CancelButtonTitle != null)
                {
                    CancelButton.gameObject.SetActive(true);
                    CancelButtonText.text = PopupModel.CancelButtonTitle;
                    LocalizedTextMeshPro cancelButtonLocalization = CancelButtonText.GetComponent<LocalizedTextMeshPro>();
                    if (cancelButtonLocalization)
                    {
                        cancelButtonLocalization.localizedKey = PopupModel.CancelButtonTitle;
                    }
                    CancelButton.onClick.AddListener(() =>
                                                     {
                                                         PopupModel.CancelButtonAction?.Invoke();
                                                         HidePopup();
                                                     });
                }
                else
                {
                    CancelButton.gameObject.SetActive(false);
                }
            }
            
            if (SecondButton && SecondButtonText)
            {
                SecondButtonText.fontSizeMax = 30f;

                if (PopupModel.SecondButtonTitle != null)
                {
                    SecondButton.gameObject.SetActive(true);
                    SecondButtonText.text = PopupModel.SecondButtonTitle;
                    LocalizedTextMeshPro secondButtonLocalization = SecondButtonText.GetComponent<LocalizedTextMeshPro>();
                    if (secondButtonLocalization)
                    {
                        secondButtonLocalization.localizedKey = PopupModel.SecondButtonTitle;
                    }
                    SecondButton.onClick.AddListener(() =>
                    {
                        PopupModel.SecondButtonAction?.Invoke();
                        HidePopup();
                    });
                }
                else
                {
                    SecondButton.gameObject.SetActive(false);
                }
            }

            _forceSizeUpdate = true;
        }

        /// <summary>
        /// Runs on the frame after UpdateInterface, once the labels hold their new texts, and reads
        /// their current font sizes. Example: OK at 30, second at 24 and cancel at 27 give 24,
        /// which becomes the maximum for all three so they match.
        /// </summary>
        private void Update()
        {
            if (_forceSizeUpdate)
            {
                // A label counts whenever its field is assigned, even if its button was hidden.
                List<float> fontSizes = new List<float>();
                if (OkButtonText)
                {
                    fontSizes.Add(OkButtonText.fontSize);
                }
                
                if (SecondButtonText)
                {
                    fontSizes.Add(SecondButtonText.fontSize);
                }

                if (CancelButtonText)
                {
                    fontSizes.Add(CancelButtonText.fontSize);
                }

                float minFontSize = fontSizes.Min();
                
                if (OkButtonText)
                {
                    OkButtonText.fontSizeMax = minFontSize;
                }
                
                if (SecondButtonText)
                {
                    SecondButtonText.fontSizeMax = minFontSize;
                }

                if (CancelButtonText)
                {
                    CancelButtonText.fontSizeMax = minFontSize;
                }

                _forceSizeUpdate = false;
            }
        }

        #endregion
    }
}
