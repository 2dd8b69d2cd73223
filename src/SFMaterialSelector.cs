using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fill material picker of the selection panel. It shows the selected shape's material; the panel
/// lists every material, and picking one gives it to all selected shapes.
/// </summary>
public class SFMaterialSelector : MonoBehaviour
{
    public RectTransform Panel;
    public Material[] Materials = new Material[0];
    public Image SelectedImage;
    public Button MaterialButtonTemplate;

    private void Start()
    {
        for (int i = 0; i < Materials.Length; i++)
        {
            Button button = Instantiate(MaterialButtonTemplate);
            button.transform.SetParent(MaterialButtonTemplate.transform.parent, false);
            button.gameObject.SetActive(true);
            SetImage(button.GetComponent<Image>(), Materials[i]);
            int index = i;
            button.onClick.AddListener(delegate { OnMaterialClicked(index); });
        }
        MaterialButtonTemplate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only shows the material; the shapes are not changed.
    /// </summary>
    public void SetSelectedMaterial(int index)
    {
        if (index < 0 || index >= Materials.Length) return;
        SetImage(SelectedImage, Materials[index]);
    }

    public void OnSelectedButtonClicked()
    {
        Panel.gameObject.SetActive(!Panel.gameObject.activeSelf);
    }

    private void OnMaterialClicked(int index)
    {
        SFSelectionGizmo gizmo = FindObjectOfType<SFSelectionGizmo>();
        var selection = new List<Transform>(gizmo.GetSelection());
        // Rebuilding replaces the renderers, so the highlight is taken off first and put back after.
        gizmo.ClearSelection();
        foreach (Transform t in selection)
        {
            SFSpline spline = t.GetComponent<SFSpline>();
            if (spline == null) continue;
            spline.FillMaterial = Materials[index];
            spline.BuildMesh(spline.RenderPoints);
            SFGooGlobals.Modified = true;
        }
        foreach (Transform t in selection)
        {
            gizmo.AddToSelection(t);
        }
        SetSelectedMaterial(index);
    }

    private static void SetImage(Image image, Material material)
    {
        Texture2D texture = material != null ? material.mainTexture as Texture2D : null;
        if (image == null || texture == null) return;
        image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
