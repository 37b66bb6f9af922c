/*
 * Represents one entry in the resource picker list. Init binds the entry to a ResourceWindow and a
 * resource record, sets its label, and chooses an icon. Pictures and models fetch a preview
 * texture and show it once it arrives, while text, audio and video use fixed sprites. Switching
 * the toggle on or pressing the entry reports the choice to the window, and pressing also closes
 * the window. Both paths check the component's enabled flag, which ResourceWindow clears to make
 * removed resources unselectable.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.WWW;

namespace Evvavo.DesktopEditor.UI
{
    public class ResourceToggleButton : MonoBehaviour, IPointerDownHandler
    {
        public TextMeshProUGUI Text;
        public Image Image;
        public Toggle Toggle;
        public string ResourceGuid;

        [SerializeField] private Sprite TextIcon;
        [SerializeField] private Sprite AudioIcon;
        [SerializeField] private Sprite VideoIcon;

        private ResourceWindow _resourceWindow;
        private Texture2D _texture2D;
        private const float PixelsPerUnit = 100.0f;

        private void Awake()
        {
            Toggle.onValueChanged.AddListener(OnToggle);
        }
        
        public void Init(ResourceWindow resourceWindow, ResourceDto resourceDto)
        {
            _resourceWindow = resourceWindow;
            ResourceGuid = resourceDto.Guid;
            Text.text = resourceDto.GetLocalizedName();
            gameObject.SetActive(true);
            // The image stays transparent until an icon is ready, and it stays transparent for a
            // resource matching none of the type branches.
            Image.color = Color.clear;

            if (resourceDto.IsPicture() || resourceDto.IsModel())
            {
                StartCoroutine(LoadWaitForImage(resourceDto));
            }
            else if (resourceDto.IsText())
            {
                Image.sprite = TextIcon;
                Image.color = Color.white;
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
        }

        private IEnumerator LoadWaitForImage(ResourceDto resourceDto)
        {
            RequestTexture(resourceDto);

            // Polls once per frame until the request callback assigns the texture. On error no
            // texture is assigned, so this waits until the button is deactivated or destroyed,
            // either of which stops the coroutine.
            while (!_texture2D)
            {
                yield return null;
            }
            
            // The sprite covers the whole texture with its pivot at the bottom-left corner. For
            // example, a 256x128 preview becomes a 2.56x1.28 unit sprite at 100 pixels per unit.
            Sprite sprite = Sprite.Create(_texture2D, new Rect(0.0f, 0.0f, _texture2D.width, _texture2D.height), new Vector2(0, 0), PixelsPerUnit);
            Image.sprite = sprite;
            Image.color = Color.white;
        }

        private void RequestTexture(ResourceDto resource)
        {
            // The preview path is appended directly to the API host.
            RequestTexture imageRequest = new RequestTexture(Settings.Instance.ApiHost + resource.Preview);
            imageRequest.OnFinish += response => { _texture2D = ((ResponseTexture) response).Texture; };
            imageRequest.OnError += message =>
            {
                string localizedMessage = SmartLocalization.LanguageManager.Instance.GetTextValue("LOAD_RESOURCE_ERROR") + " " + resource.Name;
                Debug.LogError(localizedMessage + ". " + message);
                // A failed preview logs a localized message naming the resource and stops the
                // pending requests with that message.
                RequestManager.Instance.StopRequestsWithError(localizedMessage);
            };
        }

        private void OnToggle(bool state)
        {
            // Only the switch to on selects the resource; a disabled, removed button or one
            // without a window is ignored.
            if (_resourceWindow && state && enabled)
            {
                _resourceWindow.OnToggle(this);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // clickCount is at least 1 for every press, so a single press both selects the
            // resource and closes the window.
            if (eventData.clickCount >= 1 && _resourceWindow && enabled)
            {
                _resourceWindow.OnToggle(this);
                _resourceWindow.HideWindow();
            }
        }
    }
}
