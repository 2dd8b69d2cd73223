// Stand-in for UnityEngine.Canvas, CanvasGroup and Font: they hold their values; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        // Layout is not computed by the stand-in, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Selectable.IsInteractable reads `interactable` of the groups on the object and its parents.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public class Font : Object { }
}
