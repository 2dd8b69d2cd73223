/*
 * Applies the configured sorting layer and order to a renderer each time the component is enabled.
 */
using UnityEngine;

public class SFSorting : MonoBehaviour {
    public Renderer ren;
    public string Layer;
    public int Sorting;
    void OnEnable()
    {
        ren.sortingLayerName = Layer;
        ren.sortingOrder = Sorting;
    }
}
