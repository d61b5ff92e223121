// Stand-in for Unity's MeshRenderer (UnityEngine): renders the MeshFilter's mesh (as data).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Mesh boundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}
	}
}
