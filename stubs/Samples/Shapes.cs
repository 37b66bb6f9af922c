// Sample content types for the server replacement: the components of its Cube, Sphere and Lamp library objects.
using Evvavo;
using UnityEngine;

namespace Evvavo.Samples
{
    [EvvavoInspector("Shape", "Фигура")]
    public class SampleShape : MonoBehaviour
    {
        [field: SerializeField] [EvvavoInspector("Colour", "Цвет")] public Color Colour { get; set; } = Color.white;
        [field: SerializeField] [EvvavoInspector("Glossy", "Глянец")] public bool Glossy { get; set; }
        [field: SerializeField] [EvvavoInspector("Opacity", "Непрозрачность")] [EvvavoInspectorRange(0f, 1f)] public float Opacity { get; set; } = 1f;
    }

    public enum LampMode
    {
        [Item("Steady", "Ровный")] Steady,
        [Item("Blinking", "Мигающий")] Blinking,
        [Item("Pulsing", "Пульсирующий")] Pulsing,
    }

    [EvvavoInspector("Lamp", "Лампа")]
    public class SampleLamp : MonoBehaviour
    {
        [field: SerializeField] [EvvavoInspector("On", "Включена")] public bool On { get; set; } = true;
        [field: SerializeField] [EvvavoInspector("Intensity", "Яркость")] [EvvavoInspectorRange(0f, 8f)] public float Intensity { get; set; } = 1f;
        [field: SerializeField] [EvvavoInspector("Mode", "Режим")] public LampMode Mode { get; set; }
        [field: SerializeField] [EvvavoInspector("Light colour", "Цвет света")] public Color LightColour { get; set; } = Color.white;

        [EvvavoInspector("Switch", "Переключить")]
        public void Switch()
        {
            On = !On;
            Debug.Log($"{name}: lamp {(On ? "on" : "off")}");
        }
    }
}
