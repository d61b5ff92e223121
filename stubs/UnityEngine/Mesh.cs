// Stand-in for Unity's Mesh (UnityEngine): vertices, triangles, uvs and normals as data, bounds, and real mesh combining.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];

		public Bounds bounds { get; set; }
		public int vertexCount { get { return _vertices.Length; } }

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set { _triangles = value == null ? new int[0] : (int[])value.Clone(); RecalculateBounds(); }
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 n = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				sums[a] += n;
				sums[b] += n;
				sums[c] += n;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			_normals = sums;
		}

		// one sub-mesh: the instances' vertices (moved by their matrices), uvs, normals and re-indexed triangles in order
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			bool allNormals = true, allUvs = true;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				Matrix4x4 matrix = useMatrices ? ci.transform : Matrix4x4.identity;
				int start = verts.Count;
				foreach (Vector3 v in m._vertices)
					verts.Add(matrix.MultiplyPoint3x4(v));
				allNormals &= m._normals.Length == m._vertices.Length;
				foreach (Vector3 n in m._normals)
					norms.Add(matrix.MultiplyVector(n).normalized);
				allUvs &= m._uv.Length == m._vertices.Length;
				uvs.AddRange(m._uv);
				foreach (int t in m._triangles)
					tris.Add(start + t);
			}
			_vertices = verts.ToArray();
			_normals = allNormals ? norms.ToArray() : new Vector3[0];
			_uv = allUvs ? uvs.ToArray() : new Vector2[0];
			_triangles = tris.ToArray();
			RecalculateBounds();
		}

		internal void CopyFrom(Mesh source)
		{
			if (source == null)
			{
				Clear();
				return;
			}
			_vertices = (Vector3[])source._vertices.Clone();
			_normals = (Vector3[])source._normals.Clone();
			_uv = (Vector2[])source._uv.Clone();
			_triangles = (int[])source._triangles.Clone();
			bounds = source.bounds;
		}
	}
}
