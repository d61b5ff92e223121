// Graphics (J18): the level's meshes batched into one combined mesh a material.
using System.Linq;
using UnityEngine;
using Xunit;
using static Build;

public class GraphicsTests : GameTest
{
	// a batched mesh is hidden in its material's combined mesh and shown again when taken out; a recombine frees the mesh it replaces
	[Fact]
	public void RecombiningHidesTheBatchedAndFreesTheReplacedMesh()
	{
		StartLevel();
		GameObject rock = Go("Rock");
		Quad(rock);
		SuperOptimizer.instance.addMesh(rock);
		// One frame is stepped before the combiner is read.
		Play.Step();
		// The combiner's name is the batched object's name plus "combiner", e.g. "Rock" gives
		// "Rockcombiner".
		MeshFilter combiner = SuperOptimizer.instance.GetComponentsInChildren<MeshFilter>().Single(f => f.name == "Rockcombiner");
		Mesh first = combiner.sharedMesh;
		Assert.False(rock.activeSelf);
		Assert.Equal(QuadMesh.vertices.Length, first.vertices.Length);
		SuperOptimizer.instance.removeMesh(rock);
		Assert.True(rock.activeSelf);
		Play.StepSeconds(0.1f);
		// This uses Unity's == so that a destroyed mesh counts as null. Assert.Null would see a
		// live C# reference.
		Assert.True(first == null, "the replaced combined mesh is destroyed");
		SuperOptimizer.instance.addMesh(rock);
		Play.StepSeconds(0.1f);
		Assert.NotNull(combiner.sharedMesh);
		Assert.False(rock.activeSelf);
	}
}
