/*
 * Opens or closes the desktop escape menu when Escape is pressed, except in the launcher and the
 * desktop editor. If the menu is open, Escape hides it. Otherwise the menu is shown only when the
 * active scene has build index -1, which Unity reports for scenes not listed in the build
 * settings.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Evvavo.DesktopEditor;
using Evvavo.PlatformAdapter;

namespace Evvavo.Desktop
{
    public class DesktopPopupController : MonoBehaviour
    {
        #region Values and Parameters

        [SerializeField] private EditorController _editorController;
        
        /// <summary>
        /// Found and cached on first use by DisableTeleportPointer.
        /// </summary>
        private TeleportPointer _teleportPointer;
        #endregion

        #region Unity Events

        private void Awake()
        {
            if (!_editorController)
            {
                // Falls back to a scene search when no reference was assigned in the inspector.
                _editorController = FindObjectOfType<EditorController>();
            }
        }

        private void Update()
        {
            if (EditorController.IsLauncher)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (ProjectData.IsDesktopEditor)
                {
                    return;
                }

                if (DesktopEscapeMenu.IsActive)
                {
                    DesktopEscapeMenu.Hide();
                }
                else
                {
                    Scene currentScene = SceneManager.GetActiveScene();

                    if (currentScene.buildIndex == -1)
                    {
                        ShowPopup();
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        private void ShowPopup()
        {
            // Exceptions from showing the menu are logged with their stack trace instead of
            // escaping Update.
            try
            {
                DesktopEscapeMenu.Show();
            }
            catch (System.Exception e)
            {
                Debug.LogError("ShowPopup " + e.Message + " " + e.StackTrace);
            }
        }

        private static void QuitApplication()
        {
            Application.Quit();
        }

        private void DisableTeleportPointer()
        {
            if (!_teleportPointer)
            {
                _teleportPointer = FindObjectOfType<TeleportPointer>();
            }

            // Stays null when no TeleportPointer exists, and then nothing is toggled; the search
            // is repeated on the next call.
            if (_teleportPointer)
            {
                _teleportPointer.Toggle(false);
            }
        }

        #endregion
    }
}
