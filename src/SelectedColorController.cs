/*
 * Keeps an RGBA and an HSV copy of the selected colour in step, whichever one is set. The image
 * shows the colour fully opaque, while the slider shows its alpha separately.
 */
using Empyrean.Utils;
using UnityEngine;
using UnityEngine.UI;
using Evvavo;

/// <summary>
/// Отбражение выбранного цвета и управление прозрачностью
/// </summary>
public class SelectedColorController : MonoBehaviour
{
    [SerializeField] private Image colorImage = default;

    [SerializeField] private Color rgba = default;
    [SerializeField] private HSVColor hsv = default;

    [SerializeField] private Slider slider = default;


    public Color RGBA
    {
        get => rgba;
        set => Select(value);
    }

    public HSVColor HSV
    {
        get => hsv;
        set => Select(value);
    }

    public void Select(Color rgba)
    {
        this.rgba = rgba;
        // HSV is derived from RGBA here, so both copies always describe the same colour.
        hsv = Colorist.RGBtoHSV(rgba);
        SetupComponents(rgba);
    }


    public void Select(HSVColor hsv)
    {
        this.rgba = Colorist.HSVtoRGB(hsv);
        this.hsv = hsv;
        SetupComponents(this.rgba);
    }

    private void SetupComponents(Color rgba)
    {
        // Assigning Slider.value also raises its onValueChanged event.
        slider.value = rgba.a;
        colorImage.color = new Color(rgba.r, rgba.g, rgba.b, 1f);
    }
}
