// Stand-in for UnityEngine.Mesh and MeshFilter: vertex data and per-submesh triangles held as arrays (copied in and out, as Unity does), with real bounds and normals.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        private Vector4[] _tangents = new Vector4[0];
        private Matrix4x4[] _bindposes = new Matrix4x4[0];
        private BoneWeight[] _boneWeights = new BoneWeight[0];
        private List<int[]> _submeshes = new List<int[]> { new int[0] };

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(_vertices); } set { _vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
        public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
        public Vector4[] tangents { set { _tangents = Copy(value); } }
        public Matrix4x4[] bindposes { set { _bindposes = Copy(value); } }
        public BoneWeight[] boneWeights { set { _boneWeights = Copy(value); } }
        public int vertexCount { get { return _vertices.Length; } }
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get { return _submeshes.Count; }
            set
            {
                while (_submeshes.Count > value) _submeshes.RemoveAt(_submeshes.Count - 1);
                while (_submeshes.Count < value) _submeshes.Add(new int[0]);
            }
        }

        /// <summary>All submeshes' triangles; setting makes a single submesh.</summary>
        public int[] triangles
        {
            get { return _submeshes.SelectMany(t => t).ToArray(); }
            set { _submeshes = new List<int[]> { Copy(value) }; }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            _submeshes[submesh] = Copy(triangles);
        }

        public int[] GetTriangles(int submesh) { return Copy(_submeshes[submesh]); }

        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex's normal is the normalised sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                var face = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
                n[t[i]] += face;
                n[t[i + 1]] += face;
                n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void MarkDynamic() { }
        public void Optimize() { }
        /// <summary>
        /// All three do nothing here. In Unity, UploadMeshData(true) frees the readable copy, and
        /// reading vertices afterwards fails, but this mesh stays readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, so edits reach every filter that shares it. Unity's
        /// MeshFilter.mesh instead makes and assigns its own copy of the shared mesh on first
        /// access.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }
}
