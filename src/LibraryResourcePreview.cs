/*
 * Library entry for a server resource that shows a preview and, when dragged, spawns a prefab
 * bound to that resource. Init serializes the prefab config and picks a preview image and a type
 * icon; pictures and models fetch a preview texture in a coroutine. Each drag event starts
 * SpawnObject. It requests the resource once, spawns the prefab, waits for it under the spawn
 * point and for the resource to load, then applies a sprite or a model copy. The ObjectSpawned
 * handler writes the resource guid into the matching inspector property and redraws the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.DesktopEditor;
using Evvavo.PlatformAdapter;
using Evvavo.Public;
using Evvavo.UI;
using Evvavo.WWW;
using SmartLocalization;
using Texture=UnityEngine.Texture;

public class LibraryResourcePreview : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    /// <summary>
    /// Inspector property names, one per resource kind, under which OnObjectSpawnedCoroutine stores
    /// the resource guid on the spawned object.
    /// </summary>
    private const string EvvavoImagePropertyName = "EvvavoImage_d7a101f7__Sprite";
    private const string EvvavoModelPropertyName = "EvvavoModel_ee6c6e9e__GameObject";
    private const string EvvavoAudioPropertyName = "EvvavoAudio_0__AudioClip";
    private const string EvvavoVideoPropertyName = "EvvavoVideo_0__VideoClip";
    /// <summary>
    /// Sprite scale used for both the preview and the spawned sprites: a 256 by 128 texture becomes
    /// 2.56 by 1.28 world units.
    /// </summary>
    private const float PixelsPerUnit = 100;

    public TextMeshProUGUI Text;
    public Image Image;

    [Space]
    [SerializeField]
    private Image TypeImage;

    /// <summary>
    /// Set by the preview request's OnFinish handler; LoadWaitForImage polls it.
    /// </summary>
    public Texture2D Texture { get; private set; }

    [SerializeField]
    private Sprite PictureIcon;
    
    [SerializeField]
    private Sprite ModelIcon;

    [SerializeField]
    private Sprite TextIcon;
    
    [SerializeField]
    private Sprite AudioIcon;
    
    [SerializeField]
    private Sprite VideoIcon;

    /// <summary>
    /// Guards GetResource so that repeated drags issue the API request only once.
    /// </summary>
    private bool _resourceRequested;
    private string _resourceGuid;
    /// <summary>
    /// Stays null until SetResourceObject runs, and both spawn coroutines wait on it.
    /// </summary>
    private ResourceObject _resourceObject;

    private EditorController _editorController;
    private string _jsonConfig;

    public void Init(EditorController editorController, PrefabObject prefabObject, ResourceDto resourceDto)
    {
        _editorController = editorController;
        
        _jsonConfig = JsonSerializer.ToJson(prefabObject);
        _resourceGuid = resourceDto.Guid;

        Text.text = resourceDto.GetLocalizedName();
        gameObject.SetActive(true);

        // Transparent until a preview is known; text and other kinds without a branch below stay
        // invisible.
        Image.color = Color.clear;

        if (resourceDto.IsPicture() || resourceDto.IsModel())
        {
            StartCoroutine(LoadWaitForImage(resourceDto));
        }
        else if (resourceDto.IsAudio())
        {
            Image.sprite = AudioIcon;
            Image.color = Color.white;
        }
        else if (resourceDto.IsVideo())
        {
            Image.sprite = VideoIcon;
            Image.color = Color.white;
        }

        TypeImage.sprite = GetTypeImageIcon(resourceDto);
    }

    private IEnumerator LoadWaitForImage(ResourceDto resourceDto)
    {
        RequestTexture(resourceDto);

        // Unity's implicit bool on an Object is false until the texture is assigned, so this
        // yields once per frame until OnFinish fires.
        while (!Texture)
            yield return null;

        // Uses a bottom-left pivot for the preview sprite, unlike the centered pivot used for the
        // spawned sprite.
        Image.sprite = Sprite.Create(Texture, new Rect(0.0f, 0.0f, Texture.width, Texture.height), new Vector2(0.0f, 0.0f),
            PixelsPerUnit);
        Image.color = Color.white;
    }

    private void RequestTexture(ResourceDto resource)
    {
        var www = new RequestTexture(Settings.Instance.ApiHost + resource.Preview, false);
        www.OnFinish += response => { Texture = (response as ResponseTexture).Texture; };
        www.OnError += message =>
        {
            var errorMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("LOAD_RESOURCE_ERROR") + " " +
                               resource.Name;
            Debug.LogError(errorMessage + ". " + message);
            RequestManager.Instance.StopRequestsWithError(errorMessage);
        };
    }

    /// <inheritdoc/>
    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    /// <inheritdoc/>
    public void OnDrag(PointerEventData eventData)
    {
        if (EditorCanvasEventSystem.IsPointerOverUI || EditorSpawnManager.IsSpawnBlocked)
        {
            return;
        }

        // Called for every drag movement, so each event starts its own SpawnObject coroutine.
        StartCoroutine(SpawnObject());
    }

    private IEnumerator SpawnObject()
    {
        if (_resourceObject == null)
        {
            // Only the first call reaches the API; later calls see _resourceRequested already set.
            GetResource();
        }
        
        // Subscribed before spawning so the event raised for this spawn is caught; the handler
        // unsubscribes itself.
        ProjectData.ObjectSpawned += OnObjectSpawned;
        _editorController.SpawnNewObject(_jsonConfig);

        Transform spawner = _editorController.SpawnManager.ObjectPlacer.SpawnPoint.transform;
        
        // Uses Unity null checks: waits until the spawn point's transform exists, re-reading it
        // each frame.
        while (!spawner)
        {
            yield return null;
            spawner = _editorController.SpawnManager.ObjectPlacer.SpawnPoint.transform;
        }
        
        // Waits for the spawned object to appear as a child, and ends the coroutine if the spawn
        // point is destroyed in the meantime.
        while (!spawner || spawner.childCount == 0)
        {
            if (!spawner)
            {
                yield break;
            }

            yield return null;
        }

        Transform spawningObject = spawner.GetChild(0);

        while (!spawningObject)
        {
            spawningObject = spawner.GetChild(0);
            yield return null;
        }
        
        // The resource may still be loading after GetResource, and its content is needed below.
        yield return new WaitUntil(() => _resourceObject != null);

        // Checked again because the object may have been destroyed during the wait.
        if (!spawningObject)
        {
            yield break;
        }
        
        // dynamic defers member lookup to runtime, so Sprite or GameObject must exist on the
        // component's actual type or the assignment throws.
        dynamic evvavoObject = spawningObject.GetComponentInChildren<EvvavoObject>();
        spawningObject.gameObject.AddComponent<SphereCollider>();

        if (_resourceObject.Data.IsPicture())
        {
            Texture2D texture = (Texture2D)_resourceObject.Value;
            // Uses a centered pivot at the same pixels-per-unit as the preview.
            evvavoObject.Sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), 0.5f * Vector2.one, PixelsPerUnit);
        }
        else if (_resourceObject.Data.IsModel())
        {
            // Assigns a fresh instance rather than the loaded object itself.
            evvavoObject.GameObject = Instantiate((GameObject)_resourceObject.Value);
        }
    }

    private void OnObjectSpawned(ObjectSpawnedEventArgs ea)
    {
        // Unsubscribing first makes this run once per subscription.
        ProjectData.ObjectSpawned -= OnObjectSpawned;
        StartCoroutine(OnObjectSpawnedCoroutine(ea));
    }

    private IEnumerator OnObjectSpawnedCoroutine(ObjectSpawnedEventArgs ea)
    {
        // Waits for the resource so that its kind decides which property receives the guid.
        yield return new WaitUntil(() => _resourceObject != null);

        if (_resourceObject.Data.IsModel())
        {
            ea.ObjectController.SetInspectorPropertyValue(EvvavoModelPropertyName, _resourceGuid);
        }
        else if (_resourceObject.Data.IsPicture())
        {
            ea.ObjectController.SetInspectorPropertyValue(EvvavoImagePropertyName, _resourceGuid);
        }
        else if (_resourceObject.Data.IsAudio())
        {
            ea.ObjectController.SetInspectorPropertyValue(EvvavoAudioPropertyName, _resourceGuid);
        }
        else if (_resourceObject.Data.IsVideo())
        {
            ea.ObjectController.SetInspectorPropertyValue(EvvavoVideoPropertyName, _resourceGuid);
        }

        // Redraws so the inspector shows the newly set property.
        EditorAttributeInspectorManager.Instance.RedrawAttributeInspector();
    }

    private void GetResource()
    {
        if (_resourceRequested == false)
        {
            API.GetResourceByGuid(_resourceGuid, GetResourceCallback);
            _resourceRequested = true;
        }
    }

    private void GetResourceCallback(ResourceDto resourceData)
    {
        // An empty guid in the response is treated as not found, and _resourceObject stays null.
        if (string.IsNullOrEmpty(resourceData.Guid))
        {
            Debug.LogError($"Resource with {_resourceGuid} not found");
            return;
        }

        // SetResourceObject picks up the result on the next ResourcesLoaded event.
        LoaderAdapter.LoadResources(new List<ResourceDto>() { resourceData });
        ProjectData.ResourcesLoaded += SetResourceObject;
    }

    private void SetResourceObject()
    {
        ProjectData.ResourcesLoaded -= SetResourceObject;
        // Reads the loaded resource from game state by the stored guid.
        _resourceObject = GameStateData.GetResource(_resourceGuid);
    }

    /// <summary>
    /// Checks model before picture, then text, audio and video; returns null for any other kind,
    /// which leaves the type image empty.
    /// </summary>
    private Sprite GetTypeImageIcon(ResourceDto resourceDto)
    {
        if (resourceDto.IsModel())
        {
            return ModelIcon;
        }
        else if (resourceDto.IsPicture())
        {
            return PictureIcon;
        }
        else if (resourceDto.IsText())
        {
            return TextIcon;
        }
        else if (resourceDto.IsAudio())
        {
            return AudioIcon;
        }
        else if (resourceDto.IsVideo())
        {
            return VideoIcon;
        }

        return null;
    }
}
