// Stand-in for Unity's Mesh (UnityEngine): vertices, triangles and uvs as data, bounds, and real mesh combining.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];

		/// <summary>
		/// This is an internal field set by RecalculateBounds, where Unity's bounds is a public
		/// property.
		/// </summary>
		internal Bounds bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		/// <summary>
		/// Triangles can only be written here, and their indices are not checked against the vertex
		/// count; Unity's triangles can also be read, and its setter rejects indices that point
		/// past the vertices.
		/// </summary>
		public int[] triangles
		{
			set { _triangles = value == null ? new int[0] : (int[])value.Clone(); RecalculateBounds(); }
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			RecalculateBounds();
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

		// one sub-mesh: the instances' vertices (moved by their matrices), uvs and re-indexed triangles in order
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			bool allUvs = true;
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int start = verts.Count;
				foreach (Vector3 v in m._vertices)
					verts.Add(ci.transform.MultiplyPoint3x4(v));
				allUvs &= m._uv.Length == m._vertices.Length;
				uvs.AddRange(m._uv);
				foreach (int t in m._triangles)
					tris.Add(start + t);
			}
			_vertices = verts.ToArray();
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
			_uv = (Vector2[])source._uv.Clone();
			_triangles = (int[])source._triangles.Clone();
			bounds = source.bounds;
		}
	}
}
