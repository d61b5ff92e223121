/*
 * A flat rectangle for halos, kept as a two-point shape: its centre and a point one unit ahead
 * along its facing. CalculateVertsIndsUvs turns that shape into four corners: _size long along the
 * facing and _size * _aspect wide across it, with the whole texture mapped from the uv offset.
 * Each setter updates one value and then rebuilds the shape.
 */
using UnityEngine;

public class RectangularRenderNode : RenderNode
{
	/// <summary>
	/// _size starts at 0, so the rectangle has no area until SetSize is called.
	/// </summary>
	private float _size;
	private float _aspect = 1f;
	private Vector3 _direction = Vector3.forward;

	// the shape is the point and the point ahead of it in the direction the rectangle faces
	public RectangularRenderNode(Vector3 position, Material material = null, float height = HALO_HEIGHT) :
		base(RenderType.HALO, material, height)
	{
		_singleElemVertCount = 4;
		_singleElemTrianglesCount = 2;
		SetPosition(position);
	}

	public void SetPosition(Vector3 position)
	{
		SetShape(new Vector3[] { position, position + _direction });
	}

	public void SetDirection(Vector3 direction)
	{
		// The y part is dropped before normalizing, so the facing stays horizontal.
		_direction = new Vector3(direction.x, 0f, direction.z).normalized;
		// The centre is kept, and the point ahead is recomputed from the new direction.
		SetPosition(_shape[0]);
	}

	public void SetSize(float size)
	{
		_size = size;
		SetShape(_shape);
	}

	public void SetAspect(float aspect)
	{
		_aspect = aspect;
		SetShape(_shape);
	}

	public override void CalculateVertsIndsUvs()
	{
		var center = new Vector3(_shape[0].x, 0f, _shape[0].z);
		var forward = (_shape[1] - _shape[0]) * _size * 0.5f;
		forward.y = 0f;
		// The shape points are 1 apart, so forward is half the size. With facing (0,0,1), size 2
		// and aspect 0.5: forward is (0,0,1) and right is (0.5,0,0), giving a rectangle 2 long and
		// 1 wide.
		var right = Vector3.Cross(Vector3.up, forward) * _aspect;

		_vertexes[0] = center - forward - right;
		_vertexes[1] = center + forward - right;
		_vertexes[2] = center + forward + right;
		_vertexes[3] = center - forward + right;

		_uvs[0] = _uvOffset + new Vector2(0f, 0f);
		_uvs[1] = _uvOffset + new Vector2(0f, 1f);
		_uvs[2] = _uvOffset + new Vector2(1f, 1f);
		_uvs[3] = _uvOffset + new Vector2(1f, 0f);

		// Two triangles, 0-1-2 and 0-2-3, share the diagonal from corner 0 to corner 2.
		_indexes[0] = 0;
		_indexes[1] = 1;
		_indexes[2] = 2;
		_indexes[3] = 0;
		_indexes[4] = 2;
		_indexes[5] = 3;
	}
}
