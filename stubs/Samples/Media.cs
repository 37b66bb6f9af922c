// Sample content types for the server replacement: components holding resources, those of its embedded Image,
// Model, Audio and Video library objects (with the property names the resource library writes) and one of resources
// loaded when first used.
using Evvavo;
using Evvavo.Public;
using UnityEngine;

namespace Evvavo.Samples
{
    [EvvavoInspector("Image", "Изображение", Id = "d7a101f7")]
    public class EvvavoImage : EvvavoObject
    {
        [field: SerializeField] [EvvavoInspector("Image", "Изображение")] public Sprite Sprite { get; set; }
    }

    [EvvavoInspector("Model", "Модель", Id = "ee6c6e9e")]
    public class EvvavoModel : EvvavoObject
    {
        [SerializeField] private GameObject _model;

        /// <summary>The model shown, placed under this object in place of the one before.</summary>
        [EvvavoInspector("Model", "Модель")]
        public GameObject GameObject
        {
            get => _model;
            set
            {
                if (_model && _model != value) Destroy(_model);
                _model = value;
                if (value) value.transform.SetParent(transform, false);
            }
        }
    }

    [EvvavoInspector("Audio", "Звук")]
    public class EvvavoAudio : EvvavoObject
    {
        [field: SerializeField] [EvvavoInspector("Sound", "Звук")] public AudioClip AudioClip { get; set; }
        [field: SerializeField] [EvvavoInspector("Volume", "Громкость")] [EvvavoInspectorRange(0f, 1f)] public float Volume { get; set; } = 1f;
        [field: SerializeField] [EvvavoInspector("Loop", "Повтор")] public bool Loop { get; set; }
    }

    [EvvavoInspector("Video", "Видео")]
    public class EvvavoVideo : EvvavoObject
    {
        [field: SerializeField] [EvvavoInspector("Video", "Видео")] public EvvavoVideoClip VideoClip { get; set; }
        [field: SerializeField] [EvvavoInspector("Loop", "Повтор")] public bool Loop { get; set; }
    }

    [EvvavoInspector("Display", "Витрина")]
    public class SampleDisplay : MonoBehaviour
    {
        [field: SerializeField] [EvvavoInspector("Poster", "Постер")] public TextureOnDemand Poster { get; set; }
        [field: SerializeField] [EvvavoInspector("Badge", "Значок")] public SpriteOnDemand Badge { get; set; }
        [field: SerializeField] [EvvavoInspector("Jingle", "Мелодия")] public AudioClipOnDemand Jingle { get; set; }
        [field: SerializeField] [EvvavoInspector("Clip", "Ролик")] public VideoOnDemand Clip { get; set; }
        [field: SerializeField] [EvvavoInspector("Gallery", "Галерея")] public Texture[] Gallery { get; set; } = new Texture[0];
    }
}
