// Stand-in for Unity's SkinnedMeshRenderer (UnityEngine): a renderer with its own mesh; no bones, so baking copies the mesh.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		internal override Mesh boundsMesh { get { return sharedMesh; } }

		public void BakeMesh(Mesh mesh)
		{
			mesh.CopyFrom(sharedMesh);
		}
	}
}
