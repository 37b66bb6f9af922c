/*
 * Hides the listed canvases whenever the window is at most 900 pixels wide or at most 400 tall,
 * and re-enables them once both dimensions exceed those limits, checking every frame.
 */
using UnityEngine;

public class MinimizedWindowCanvasHider : MonoBehaviour
{
    [SerializeField] private Canvas[] _canvases;
    const int minWindowHeight = 400;
    const int minWindowWidth = 900;
    /// <summary>
    /// Remembers the last applied state so canvases are toggled only on a size transition, not on
    /// every frame.
    /// </summary>
    private bool canvasesWereHidden = false;

    void Update()
    {
        if (Screen.width <= minWindowWidth || Screen.height <= minWindowHeight)
        {
            if (!canvasesWereHidden)
            {
                foreach (Canvas canvas in _canvases)
                {
                    // Null or destroyed entries are skipped.
                    if (canvas)
                    {
                        canvas.enabled = false;
                    }
                }

                canvasesWereHidden = true;
            }
        }
        else
        {
            if (canvasesWereHidden)
            {
                foreach (Canvas canvas in _canvases)
                {
                    if (canvas)
                    {
                        canvas.enabled = true;
                    }
                }

                canvasesWereHidden = false;
            }
        }
    }
}
