// Sample content types for the server replacement: the components of its Table, Chair and (paid) Robot library objects.
using Evvavo;
using UnityEngine;

namespace Evvavo.Samples
{
    [EvvavoInspector("Furniture", "Мебель")]
    public class SampleFurniture : MonoBehaviour
    {
        [field: SerializeField] [EvvavoInspector("Label", "Надпись")] public string Label { get; set; } = "";
        [field: SerializeField] [EvvavoInspector("Legs", "Ножки")] public int Legs { get; set; } = 4;
        [field: SerializeField] [EvvavoInspector("Height", "Высота")] public float Height { get; set; }
        [field: SerializeField] [EvvavoInspector("Size", "Размер")] public Vector3 Size { get; set; } = Vector3.one;
        [field: SerializeField] [EvvavoInspector("Grid", "Сетка")] public Vector2Int Grid { get; set; }
        [field: SerializeField] [EvvavoInspector("Tags", "Метки")] public string[] Tags { get; set; } = new string[0];
    }

    [EvvavoInspector("Robot", "Робот")]
    public class SampleRobot : MonoBehaviour
    {
        [field: SerializeField] [EvvavoInspector("Speed", "Скорость")] public float Speed { get; set; } = 1f;
        [field: SerializeField] [EvvavoInspector("Screen offset", "Смещение экрана")] public Vector2 Offset { get; set; }
        [field: SerializeField] [EvvavoInspector("Waypoints", "Точки пути")] public Vector3[] Waypoints { get; set; } = new Vector3[0];
        [field: SerializeField] [EvvavoInspector("Greeting", "Приветствие")] [EvvavoTextArea] public string Greeting { get; set; } = "";

        [EvvavoInspector("Wave", "Помахать")]
        public void Wave() => Debug.Log($"{name} waves: {Greeting}");
    }
}
