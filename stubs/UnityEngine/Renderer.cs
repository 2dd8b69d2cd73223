// Stand-in for UnityEngine.Renderer and its kinds: they hold materials (with Unity's per-renderer instance copies), sorting, property block and bounds; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private bool _instanced;
        private MaterialPropertyBlock _block = new MaterialPropertyBlock();
        private Bounds? _bounds;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { SetFirst(value); _instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])(value ?? new Material[0]).Clone(); _instanced = false; }
        }

        /// <summary>Reading makes the renderer's own copies of its shared materials once, as Unity does.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { SetFirst(value); _instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        private void SetFirst(Material value)
        {
            if (_materials.Length == 0) _materials = new Material[1];
            else _materials = (Material[])_materials.Clone();
            _materials[0] = value;
        }

        private void Instance()
        {
            if (_instanced) return;
            _materials = _materials.Select(m => m == null ? m : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            _instanced = true;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(_block); }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            if (properties != null) _block.CopyFrom(properties);
        }

        /// <summary>World bounds of what the renderer shows (mesh or sprite through the transform), unless set.</summary>
        public Bounds bounds
        {
            get { return _bounds ?? WorldBounds(LocalBounds()); }
            set { _bounds = value; }
        }

        internal virtual Bounds? LocalBounds() { return null; }

        private Bounds WorldBounds(Bounds? local)
        {
            if (local == null) return new Bounds(transform.position, Vector3.zero);
            var m = transform.localToWorldMatrix;
            Vector3 min = local.Value.min, max = local.Value.max;
            var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            return b;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds? LocalBounds() { return sprite?.bounds; }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds() { return GetComponent<MeshFilter>()?.sharedMesh?.bounds; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }

        internal override Bounds? LocalBounds() { return sharedMesh?.bounds; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count) { Array.Resize(ref _positions, count); }

        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }

        /// <summary>
        /// The widths are ignored in this stub, while Unity's LineRenderer.SetWidth sets the start
        /// and end widths.
        /// </summary>
        public void SetWidth(float start, float end) { }
    }

    public class TrailRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }
}
