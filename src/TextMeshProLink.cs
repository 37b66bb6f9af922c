/*
 * Makes links in TextMeshPro text react to the mouse. On click, it finds the link under the cursor
 * and acts on its ID: launching the default OpenXR runtime, switching to desktop mode, or opening
 * the settings window. While the pointer is over the text, TrackPointer checks on each frame the
 * mouse moves whether a link is under it. It sets the pointer cursor over links and removes it
 * elsewhere.
 */
using System.Collections;
using OpenXR.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo;
using Evvavo.Desktop;
using Evvavo.DesktopEditor;

public class TextMeshProLink : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    TMP_Text _text;
    Canvas _canvas;
    Camera _camera;

    private const string RunSteamVrViaSteam = "steam://rungameid/250820";

    void Awake()
    {
        this._text = gameObject.GetComponent<TMP_Text>();
        this._canvas = gameObject.GetComponentInParent<Canvas>();
        // Screen-space overlay canvases need a null camera for TMP hit testing; other render modes
        // use the canvas camera.
        this._camera = (this._canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            ? null : this._canvas.worldCamera;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Hit testing uses Input.mousePosition rather than the event's position.
        if (!FindLink(out TMP_LinkInfo linkInfo)) return;

        var linkId = linkInfo.GetLinkID();

        // Link IDs not listed here are ignored.
        switch (linkId)
        {
            case "start_openxr":
                OpenXRSubsystemInitializer.LaunchDefaultOpenXRRuntime();
                return;
            case "set_dp_mode":
                ProjectData.PlatformMode = PlatformMode.Desktop;
                return;
            case "open_settings":
                DesktopEscapeMenu.OpenSettingsWindow();
                return;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Started by name so that StopCoroutine can stop it by the same name in OnPointerExit.
        StartCoroutine("TrackPointer");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopCoroutine("TrackPointer");
        // The pointer may leave over a link, so the cursor it set is taken back here.
        CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Pointer);
    }

    IEnumerator TrackPointer()
    {
        // Starting at zero makes the first frame run a check, unless the mouse sits exactly at the
        // origin.
        Vector3 mousePos = Vector3.zero;

        // Runs until OnPointerExit stops it or the component is disabled.
        while (Application.isPlaying)
        {
            if (Input.mousePosition != mousePos)
            {
                if (FindLink(out var linkInfo))
                {
                    CursorChanger.AddCursorOverriding(CursorChanger.Instance.Pointer, false);
                }
                else
                {
                    CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Pointer);
                }

                mousePos = Input.mousePosition;
            }

            // Yielding 0 waits one frame, just like yielding null.
            yield return 0;
        }
    }

    bool FindLink(out TMP_LinkInfo linkInfo)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(this._text, Input.mousePosition, this._camera);

        // FindIntersectingLink returns -1 when no link is under the point.
        if (linkIndex == -1)
        {
            linkInfo = new TMP_LinkInfo();
            return false;
        }

        linkInfo = _text.textInfo.linkInfo[linkIndex];
        return true;
    }
}
