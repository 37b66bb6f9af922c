using System.Collections;
using UnityEngine;
using Evvavo;

/// <summary>
/// Forces windowed mode on start, after five seconds, on Escape and on focus changes; the button
/// shows only while still fullscreen.
/// </summary>
public class FullscreenDisabler : MonoBehaviour
{
    public GameObject FullScreenButton;

    void Awake()
    {
        // Дополнительные вызовы для корректного запрета полноэкранного режима на WebGL
        StartCoroutine(DelayedForbidFullscreen(5f));
        ForbidFullscreen();
    }

    void Update()
    {
        FullScreenButton.SetActive(Screen.fullScreen && ProjectData.PlatformMode != PlatformMode.NettleDesk);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Дополнительные вызовы для корректного запрета полноэкранного режима на WebGL
            ForbidFullscreen();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Дополнительные вызовы для корректного запрета полноэкранного режима на WebGL
        ForbidFullscreen();
    }

    /// <summary>
    /// The delayed call repeats the switch after startup has settled.
    /// </summary>
    IEnumerator DelayedForbidFullscreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        ForbidFullscreen();
    }

    public void ForbidFullscreen()
    {
        Screen.fullScreenMode = FullScreenMode.Windowed;
        Screen.fullScreen = false;
    }
}
