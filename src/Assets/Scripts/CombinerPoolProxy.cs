/*
 * A pooled holder of a MeshFilter: Init keeps only the filter, and ResetForPool destroys that
 * filter's mesh and clears it before reuse.
 */
using UnityEngine;

public class CombinerPoolProxy : CustomBehaviour, IPoolable
{
	public MeshFilter Filter { get; private set; }

	public void Init(MeshRenderer meshRenderer, MeshFilter filter)
	{
		Filter = filter;
	}

	public void ResetForPool()
	{
		Destroy(Filter.sharedMesh);
		Filter.sharedMesh = null;
	}
}
