using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  Обертка изменения значения ползунка.
///  Позволяет вызывать события установки значения.
/// </summary>
public class EventAwareSlider : Slider
{
    /// <summary>
    /// Exposes the protected Set; pass false to change the value without firing onValueChanged.
    /// </summary>
    public void SetValue(float value, bool sendEvent)
    {
        Set(value, sendEvent);
    }
}
