using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales the editor UI by changing the canvas scalers' reference height and persists the factor
/// between sessions.
/// </summary>
public class SFResizeDialog : MonoBehaviour
{
    public Canvas UiCanvas;
    public CanvasScaler[] CanvasScalers;
    public Text SizeText;

    

    float _scale = 1f;

    // Start is called before the first frame update
    void Start()
    {
        _scale = PlayerPrefs.GetFloat("EditorScale", 1f);
        ApplyScale();
    }
   
    /// <summary>
    /// Steps by 5 percent, and no lower than 5 percent, so the reference height stays finite and positive.
    /// </summary>
    public void OnChangeSize(bool increase)
    {
        if (increase)
        {
            _scale += 0.05f;
        }
        else
        {
            _scale = Mathf.Max(_scale - 0.05f, 0.05f);
        }

        ApplyScale();

        PlayerPrefs.SetFloat("EditorScale", _scale);
    }

    void ApplyScale()
    {
        foreach (var c in CanvasScalers)
            c.referenceResolution = new Vector2(c.referenceResolution.x, 600f / _scale);

        SizeText.text = string.Empty + Mathf.Round(_scale * 100) + "%";
    }

    public void OnOkButtonClicked()
    {
        UiCanvas.gameObject.SetActive(false);
    }

    public void OnUIScaleButtonClicked()
    {
        UiCanvas.gameObject.SetActive(true);
    }
}
