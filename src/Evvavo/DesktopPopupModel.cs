/*
 * Holds the texts, callbacks and prefab for one popup request; DesktopPopupManager builds one per
 * request and queues it until a DesktopPopup shows it.
 */
using System;
using UnityEngine;

namespace Evvavo
{
    [Serializable]
    public class DesktopPopupModel
    {
        public string Title;
        public string Description;
        public string OkButtonTitle;
        public string CancelButtonTitle;
        public string SecondButtonTitle;

        public Action OkButtonAction;
        public Action CancelButtonAction;
        public Action SecondButtonAction;
        public GameObject Prefab;

        /// <summary>
        /// okButton defaults to "OK" here, while cancel and second titles default to null.
        /// DesktopPopupManager.ShowPopup passes all nine arguments, so its own defaults, such as
        /// "CANCEL", are the ones that apply there.
        /// </summary>
        public DesktopPopupModel(GameObject prefab, string title, string description, string okButton = "OK",
            Action okButtonAction = null, string cancelButton = null, Action cancelButtonAction = null, string secondButton = null, Action secondButtonAction = null)
        {
            Prefab = prefab;
            Title = title;
            Description = description;
            OkButtonTitle = okButton;
            CancelButtonTitle = cancelButton;
            OkButtonAction = okButtonAction;
            CancelButtonAction = cancelButtonAction;
            SecondButtonTitle = secondButton;
            SecondButtonAction = secondButtonAction;
        }
    }
}
