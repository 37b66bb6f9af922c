using TMPro;
using UnityEngine;

/// <summary>
/// Класс используется для отображения всплывающих подсказок к параметрам компонентов ядерных объектов в инспекторе.
/// </summary>
public class PropertyTooltipHandler : TooltipHandler
{
    [SerializeField]
    private TextMeshProUGUI _propertyLabel;

    /// <summary>
    /// Falls back to a label on this GameObject when none is assigned.
    /// </summary>
    private void Awake()
    {
        if (!_propertyLabel)
        {
            _propertyLabel = GetComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// Copies the label text after the base lookup, so the tooltip shows the property name as it
    /// stands at Start.
    /// </summary>
    void Start()
    {
        base.Start();
        Text = _propertyLabel.text;
    }
}
