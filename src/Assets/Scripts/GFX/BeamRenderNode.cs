/*
 * A beam ribbon along a path at the beam height, whose colour follows the beam type and whose
 * width doubles when fat. _thinWidth keeps the constructor's width, so repeated intensity changes
 * never compound.
 */
using UnityEngine;

public class BeamRenderNode : SplineRenderNode
{
	private const float FAT_WIDTH_FACTOR = 2f;

	private float _thinWidth;

	public BeamRenderNode(Vector3[] shape, float tileFactor, float width) :
		base(RenderType.BEAM, null, width, tileFactor)
	{
		_thinWidth = width;
		_rendGameObject.transform.position = new Vector3(0f, BeamObject.HEIGHT_POSITION, 0f);
		SetShape(shape);
	}

	public void SetIntensity(BeamIntensity intensity)
	{
		// With a thin width of 2: FAT gives 4, and THIN goes back to 2; SetShape then rebuilds the
		// ribbon at that width.
		_splineWidth = intensity == BeamIntensity.FAT ? _thinWidth * FAT_WIDTH_FACTOR : _thinWidth;
		SetShape(_shape);
	}

	public void SetBeam(BeamType type, BeamColor colour, BeamIntensity intensity)
	{
		// Dark and ice beams use fixed colours, so `colour` applies only to other types.
		switch (type)
		{
			case BeamType.DARK:
				SetDarkColor();
				break;
			case BeamType.ICE:
				SetDefaultColor();
				break;
			default:
				SetColor(colour);
				break;
		}
		SetIntensity(intensity);
	}
}
