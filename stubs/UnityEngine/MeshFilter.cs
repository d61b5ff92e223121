// Stand-in for Unity's MeshFilter (UnityEngine): holds the mesh of its GameObject; `mesh` copies the shared one on first use.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh _mesh;
		private int _meshOwner;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; _meshOwner = 0; }
		}

		public Mesh mesh
		{
			get
			{
				if (_meshOwner != GetInstanceID())
				{
					Mesh copy = new Mesh();
					copy.CopyFrom(_mesh);
					copy.name = _mesh != null ? _mesh.name + " Instance" : "";
					_mesh = copy;
					_meshOwner = GetInstanceID();
				}
				return _mesh;
			}
			set { _mesh = value; _meshOwner = GetInstanceID(); }
		}
	}
}
