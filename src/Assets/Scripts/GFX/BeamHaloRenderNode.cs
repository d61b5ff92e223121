/*
 * A halo ribbon along the given shape, raised to HALO_HEIGHT, with tile factor 1.
 */
using UnityEngine;

public class BeamHaloRenderNode : SplineRenderNode
{
	public BeamHaloRenderNode(Vector3[] shape, float width) :
		base(RenderType.HALO, null, width, 1f)
	{
		_rendGameObject.transform.position = new Vector3(0f, HALO_HEIGHT, 0f);
		SetShape(shape);
	}
}
