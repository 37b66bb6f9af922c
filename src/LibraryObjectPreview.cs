/*
 * Library entry that spawns a prefab into the editor scene while it is dragged. Init serializes
 * the prefab config once and registers it in a static map keyed by root guid, so only one preview
 * per root survives until ResetCache. Paid objects under a demo license are dimmed and shown as
 * locked. OnPointerDown asks the controller whether spawning is allowed. That answer, together
 * with the UI and spawn-manager checks, gates each OnDrag call.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo;
using Evvavo.Data;
using Evvavo.DesktopEditor;
using Evvavo.PlatformAdapter;

public class LibraryObjectPreview : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerDownHandler
{
    public RawImage Icon;
    public TextMeshProUGUI Text;
    private EditorController _editorController;
    public Image LockedImage;
    public CanvasGroup IconCanvasGroup;

    private string _jsonConfig;
    private bool _canCrashEditor;
    /// <summary>
    /// Shared by all instances: maps a root guid to the guid of the first preview registered for
    /// it.
    /// </summary>
    private static readonly Dictionary<string, string> SessionIds = new Dictionary<string, string>();
    
    private bool _spawnIsBlocked = false;

    public void Init(PrefabObject objectConfig, EditorController controller)
    {
        _jsonConfig = JsonSerializer.ToJson(objectConfig);
        _editorController = controller;

        if (SessionIds.ContainsKey(objectConfig.RootGuid) && SessionIds[objectConfig.RootGuid] != objectConfig.Guid)
        {
            // Destroy takes effect at the end of the frame, so the rest of Init still runs for
            // this instance.
            Destroy(gameObject);
        }
        else
        {
            SessionIds[objectConfig.RootGuid] = objectConfig.Guid;
        }

        if (objectConfig.Paid && LicenseInfo.IsDemo)
        {
            IconCanvasGroup.alpha = 0.2f;
            LockedImage.gameObject.SetActive(true);
        }
    }

    public static void ResetCache()
    {
        SessionIds.Clear();
    }

    /// <inheritdoc/>
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    /// <inheritdoc/>
    public void OnDrag(PointerEventData eventData)
    {
        if (!EditorCanvasEventSystem.IsPointerOverUI &&
            !EditorSpawnManager.IsSpawnBlocked &&
            !_spawnIsBlocked)
        {
            _editorController.SpawnNewObject(_jsonConfig);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Evaluated once per press, before any drag event, so the result stays fixed for the whole
        // drag.
        _spawnIsBlocked = !_editorController.CanSpawnObject(_jsonConfig);
    }
}
