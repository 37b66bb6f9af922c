/*
 * Decides whether a mode-switching widget is visible and which of its buttons respond, based on
 * the platform and game mode. It redraws on enable, on Start, on every game or platform mode
 * change while enabled, and one second after any scene load or unload. Scene events start a
 * coroutine on this object, so an event arriving while the object is inactive cannot start the
 * delayed redraw.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class VrCanvasView : MonoBehaviour
    {
        [SerializeField] private GameObject Root;
        [SerializeField] private Button SaveButton;
        [SerializeField] private Button VrModeButton;
        [SerializeField] private Button DesktopEditorModeButton;
        [SerializeField] private Button DesktopPlayerModeButton;

        /// <summary>
        /// Seconds to wait after a scene load or unload before redrawing.
        /// </summary>
        private const float ShowDelay = 1f;

        private void OnEnable()
        {
            ProjectData.GameModeChanged += GameModeChanged;
            ProjectData.PlatformModeChanged += PlatformModeChanged;
            RedrawWidget();
        }

        private void OnDisable()
        {
            ProjectData.GameModeChanged -= GameModeChanged;
            ProjectData.PlatformModeChanged -= PlatformModeChanged;
        }

        private void Start()
        {
            // Unsubscribed in OnDestroy, so they fire for every scene change while this object exists.
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloaded;
            RedrawWidget();
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneUnloaded -= SceneUnloaded;
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            StartCoroutine(CheckWithDelay());
        }

        private void SceneUnloaded(Scene scene)
        {
            StartCoroutine(CheckWithDelay());
        }

        private void GameModeChanged(GameMode gameMode)
        {
            RedrawWidget();
        }

        private void PlatformModeChanged(PlatformMode platformMode)
        {
            RedrawWidget();
        }

        private IEnumerator CheckWithDelay()
        {
            yield return new WaitForSeconds(ShowDelay);
            RedrawWidget();
        }

        private void RedrawWidget()
        {
            // In the launcher or in tablet VR the widget is hidden and its buttons are left
            // unchanged.
            if (EditorController.IsLauncher || ProjectData.PlatformMode == PlatformMode.TabletVr)
            {
                Root.SetActive(false);
                return;
            }

            // Shown only outside the editor, outside computer VR and outside Simulation. The
            // buttons below are updated even while the root is hidden.
            Root.SetActive(!EditorController.IsEditor && ProjectData.PlatformMode != PlatformMode.ComputerVr && ProjectData.GameMode != GameMode.Simulation);

            PlatformMode platformMode = ProjectData.PlatformMode;
            GameMode gameMode = ProjectData.GameMode;

            SaveButton.interactable = gameMode == GameMode.Edit;
            VrModeButton.interactable = platformMode != PlatformMode.ComputerVr;
            // For example, on the DesktopEditor platform both desktop buttons respond. In
            // ComputerVr with Simulation, Save, VR and player are disabled while the editor button
            // responds.
            DesktopEditorModeButton.interactable = platformMode == PlatformMode.DesktopEditor || gameMode == GameMode.Simulation;
            DesktopPlayerModeButton.interactable = platformMode == PlatformMode.DesktopEditor || gameMode == GameMode.Edit;
        }
    }
}
