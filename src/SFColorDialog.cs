using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Picks a color with hue, saturation and lightness sliders (0 to 1). Every change is reported at once
/// through ColorChangedAction; Cancel reports the color the dialog was opened with.
/// </summary>
public class SFColorDialog : MonoBehaviour
{
    public Slider HueSlider;
    public Slider SaturationSlider;
    public Slider LightnessSlider;
    public Image PreviewImage;
    public UnityAction<Color> ColorChangedAction;

    private Color _original;
    private bool _updating;

    private void Start()
    {
        HueSlider.onValueChanged.AddListener(OnSliderChanged);
        SaturationSlider.onValueChanged.AddListener(OnSliderChanged);
        LightnessSlider.onValueChanged.AddListener(OnSliderChanged);
    }

    public void Show(Color color)
    {
        _original = color;
        float h, s, l;
        SFHSLConverter.RGB2HSLFloat(color, out h, out s, out l);

        // Setting the sliders fires their listeners, which must not report the same color back.
        _updating = true;
        HueSlider.value = h;
        SaturationSlider.value = s;
        LightnessSlider.value = l;
        _updating = false;

        PreviewImage.color = color;
        SFButtonShortcut.DisableShortcuts();
        gameObject.SetActive(true);
    }

    public void OnSliderChanged(float value)
    {
        if (_updating) return;
        Color color = SFHSLConverter.HSL2RGB(HueSlider.value, SaturationSlider.value, LightnessSlider.value);
        color.a = _original.a;
        PreviewImage.color = color;
        if (ColorChangedAction != null) ColorChangedAction(color);
    }

    public void OnOkButtonClicked(bool ok)
    {
        if (!ok && ColorChangedAction != null) ColorChangedAction(_original);
        SFButtonShortcut.EnableShortcuts();
        gameObject.SetActive(false);
    }
}
