/*
 * Builds a flat ribbon mesh of width _splineWidth along the points in _shape, with every vertex at
 * y = 0. Each segment is one element of 6 vertices and 4 triangles in three rows: one edge, the
 * centre line and the other edge. Corners are mitred by intersecting the offset edges of
 * neighbouring segments. U runs on across segments from uvCurrentStart, while V spans the range in
 * _uvBaseVerticalLimits. Two optional end caps ("gags") are added after the base elements and
 * sample the upper half of the texture. SetUVStart lets a caller start U at a chosen value for the
 * next rebuild only.
 */
using UnityEngine;

public class SplineRenderNode : RenderNode
{
	protected float _splineWidth;
	protected int _additionalSegCount; // both gags
	protected float _tileFactor; // used to stretch along with legnth
	/// <summary>
	/// SetUVStart sets this, and the end of CalculateVertsIndsUvs clears it, so a custom start
	/// applies to a single rebuild.
	/// </summary>
	private bool _nonZeroStart = false;

	/// <summary>
	/// Subclasses use this constructor and supply the shape later.
	/// </summary>
	protected SplineRenderNode(RenderType renderType, Material material, float width, float tileFactor) :
		base(renderType, material)
	{
		InitSplineRenderNode(tileFactor, width);
	}
	public SplineRenderNode(Vector3[] shapes, Material material, float width, float height, float tileFactor = 1f) :
		base(RenderType.OTHER, material, height: height)
	{
		InitSplineRenderNode(tileFactor, width);
		SetShape(shapes);
	}

	public Vector3 this[int index]
	{
		get
		{
			return _shape[index];
		}
	}

	private void InitSplineRenderNode(float tile, float width)
	{
		_singleElemVertCount = 6;
		_singleElemTrianglesCount = 4; //instead of 2;
		_additionalSegCount = 2;
		// With both caps, 6 * 2 = 12 extra vertices and 4 * 2 = 8 extra triangles are added.
		_additionalVertsCount = _singleElemVertCount * _additionalSegCount;
		_additionalTrisCount = _singleElemTrianglesCount * _additionalSegCount;
		
		// Segments use V from 0 to 0.5, and the cap UVs below add this vector to move into 0.5 to
		// 1.
		_uvBaseVerticalLimits = new Vector2(0.0f, 0.5f);
		_tileFactor = tile;
		_splineWidth = width;
	}

	public float Width
	{
		get
		{
			return _splineWidth;
		}
	}

	public void SwitchGags(bool on)
	{
		int prevAdditionalSegCount = _additionalSegCount;
		// Counts are recomputed, and _gagSwitched is raised, only when the cap state actually
		// changes.
		_additionalSegCount = on ? 2 : 0;
		if (prevAdditionalSegCount != _additionalSegCount)
		{
			_gagSwitched = true;
			_additionalVertsCount = _singleElemVertCount * _additionalSegCount;
			_additionalTrisCount = _singleElemTrianglesCount * _additionalSegCount;
		}
	}

	public float uvCurrentStart { get; private set; }

	public void SetUVStart(float start)
	{
		uvCurrentStart = start;
		_nonZeroStart = true;
	}

	public override void CalculateVertsIndsUvs()
	{
		// With fewer than two points there is no segment, and this return also skips the reset at
		// the end, so a pending SetUVStart carries over.
		if (_shapeLen < 2)
			return;
		if (!_nonZeroStart)
			uvCurrentStart = 0f;

		var halfScaledWidth = _splineWidth * 0.5f;

		var segStart = new Vector3[_shapeLen];
		var segEnd = new Vector3[_shapeLen];
		var lengths = new float[_shapeLen];
		float totalLenth = 0f;

		for (var i = 0; i < _shapeLen - 1; i++) // [shapeLen - 1] is initialized to 0
		{
			segStart[i] = _shape[i];
			segEnd[i] = _shape[i+1];
			lengths[i] += (segEnd[i] - segStart[i]).magnitude;
			totalLenth += lengths[i];
		}
		// The length is counted in widths and scaled by 0.5, and dividing by its rounded value
		// makes auto mode tile a whole number of times. For example, a length of 11 and a width of
		// 2 give 2.75, rounded to 3, so periodicity is about 0.917 and the segments' U spans add
		// up to exactly 3. Max(1, …) keeps very short splines from dividing by zero.
		var periodFactor = totalLenth / _splineWidth * _uvBaseVerticalLimits.y; 
		var periodicity = periodFactor / Mathf.Max(1f, Mathf.Round(periodFactor));

		// calculate verts, inds and uvs
		for (var vert_i = 0; vert_i < (_shapeLen - 1); vert_i++)
		{
			var vertI = vert_i * _singleElemVertCount;
			// Each element takes 4 triangles of 3 indices, so it starts 12 slots on.
			var trinagleI = vert_i * _singleElemTrianglesCount * 3;
			var rowDir = (segEnd[vert_i] - segStart[vert_i]).normalized;
			var colDir= Vector3.Cross(rowDir, Vector3.up).normalized;
			var hasPrevSegment = vert_i > 0;
			var hasNextSegment = vert_i < _shapeLen - 2;

			// variable verts
			Vector3 verBstartsTo = Vector3.zero;
			Vector3 verEfinishTo = Vector3.zero;
			Vector3 prevVecNorm = Vector3.zero;
			Vector3 nextVecNorm = Vector3.zero;
			// If the turn from the previous segment is under 90 degrees (positive dot), both
			// +colDir edge lines are extended one width past their ends and intersected in XZ.
			// verBstartsTo is then the shift that moves this start corner onto that point, and the
			// -colDir corner takes the mirrored shift. Sharper turns, or lines that miss, keep a
			// square corner.
			if (hasPrevSegment)
			{
				var A = _shape[vert_i - 1];
				var B = _shape[vert_i];
				prevVecNorm = (B - A).normalized;
				var prevColVec = Vector3.Cross(prevVecNorm, Vector3.up).normalized;
				var dotA = Vector3.Dot(prevVecNorm, rowDir);
				if (dotA > 0f)
				{
					var a = A + prevColVec*halfScaledWidth + -prevVecNorm * halfScaledWidth * 2f ;
					var b = B + prevColVec*halfScaledWidth + prevVecNorm * halfScaledWidth * 2f;
					var c = segStart[vert_i] + colDir * halfScaledWidth + -rowDir * halfScaledWidth * 2f;
					var d = segEnd[vert_i] + colDir * halfScaledWidth + rowDir * halfScaledWidth * 2f;
					var intersec = Vector2.zero;
					if (MathExt.IntersectionVec2(new Vector2(a.x, a.z), new Vector2(b.x, b.z), new Vector2(c.x, c.z), new Vector2(d.x, d.z), ref intersec))
					{
						// The y of this offset does not matter, because every vertex y is set to 0
						// below.
						var intersec3 = new Vector3(intersec.x, _rendGameObject.transform.position.y, intersec.y);
						verBstartsTo = intersec3 - (segStart[vert_i] + colDir * halfScaledWidth);
					}
				}
			}
			// The same mitre is applied to the end corner, using the next segment.
			if (hasNextSegment)
			{
				var A = _shape[vert_i + 2];
				var B = _shape[vert_i + 1];
				nextVecNorm = (A - B).normalized;
				var nextColVec = Vector3.Cross(nextVecNorm, Vector3.up).normalized;
				var dotA = Vector3.Dot(rowDir, nextVecNorm);
				if (dotA > 0f)
				{
					var a = segStart[vert_i] + colDir * halfScaledWidth + -rowDir * halfScaledWidth * 2f;
					var b = segEnd[vert_i] + colDir * halfScaledWidth + rowDir * halfScaledWidth * 2f;
					var c = B + nextColVec * halfScaledWidth + -nextVecNorm * halfScaledWidth * 2f;
					var d = A + nextColVec * halfScaledWidth + nextVecNorm * halfScaledWidth * 2f;
					var intersec = Vector2.zero;
					if (MathExt.IntersectionVec2(new Vector2(a.x, a.z), new Vector2(b.x, b.z), new Vector2(c.x, c.z), new Vector2(d.x, d.z), ref intersec))
					{
						var intersec3 = new Vector3(intersec.x, _rendGameObject.transform.position.y, intersec.y);
						verEfinishTo = intersec3 - (segEnd[vert_i] + colDir * halfScaledWidth);
					}
				}
			}

			_vertexes[vertI] = segEnd[vert_i] - colDir * halfScaledWidth - verEfinishTo;
			_vertexes[vertI + 1] = segStart[vert_i] - colDir * halfScaledWidth - verBstartsTo;
			_vertexes[vertI + 2] =  segStart[vert_i];
			_vertexes[vertI + 3] = segEnd[vert_i];
			_vertexes[vertI + 4] = segStart[vert_i] + colDir * halfScaledWidth + verBstartsTo;
			_vertexes[vertI + 5] = segEnd[vert_i] + colDir * halfScaledWidth + verEfinishTo;
			var newHeight = 0f;
			for (var ii = 0; ii < _singleElemVertCount; ii++)
				_vertexes[vertI + ii].y = newHeight;

			// The sign of the turn decides whether the mitre lengthens or shortens U on each edge.
			// With no neighbour the vector is zero, but the stretch is zero then too.
			var prevPole = Vector3.Cross(prevVecNorm, rowDir).y < 0f ? 1f : -1f;
			var nextPole = Vector3.Cross(nextVecNorm, rowDir).y < 0f ? 1f : -1f;
			float stretchBstartsTo, stretchEfinishesTo, segmentStretch;
			// A negative _tileFactor selects auto mode. Otherwise a segment 4 long and 2 wide with
			// _tileFactor 1 advances U by 4 / 2 * 0.5 / 1 = 1.
			if (_tileFactor < 0f)
			{// automatic streching mode
				stretchBstartsTo = verBstartsTo.magnitude/_splineWidth * _uvBaseVerticalLimits.y / periodicity;
				stretchEfinishesTo = verEfinishTo.magnitude/_splineWidth * _uvBaseVerticalLimits.y / periodicity;
				segmentStretch = lengths[vert_i]/_splineWidth * _uvBaseVerticalLimits.y / periodicity;
			}
			else
			{
				stretchBstartsTo = verBstartsTo.magnitude / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
				stretchEfinishesTo = verEfinishTo.magnitude / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
				segmentStretch = lengths[vert_i] / _splineWidth * _uvBaseVerticalLimits.y / _tileFactor;
			}

			_uvs[vertI] = _uvOffset + new Vector2(uvCurrentStart + segmentStretch - nextPole * stretchEfinishesTo,
				_uvBaseVerticalLimits.x);
			_uvs[vertI + 1] = _uvOffset + new Vector2(uvCurrentStart - prevPole * stretchBstartsTo, _uvBaseVerticalLimits.x);
			// Centre vertices sit at V 0.25, halfway between the edges at 0 and 0.5.
			_uvs[vertI + 2] = _uvOffset + new Vector2(uvCurrentStart, _uvBaseVerticalLimits.y * 0.5f);
			_uvs[vertI + 3] = _uvOffset + new Vector2(uvCurrentStart + segmentStretch, _uvBaseVerticalLimits.y*0.5f);
			_uvs[vertI + 4] = _uvOffset + new Vector2(uvCurrentStart + prevPole * stretchBstartsTo, _uvBaseVerticalLimits.y);
			_uvs[vertI + 5] = _uvOffset + new Vector2(uvCurrentStart +	segmentStretch+ nextPole * stretchEfinishesTo, _uvBaseVerticalLimits.y);

			// U carries on into the next segment, and after the loop the property holds the end U
			// for callers to read.
			uvCurrentStart += segmentStretch;

			// All four triangles share vertex 3, the end of the centre line: (3,0,1), (3,1,2),
			// (3,2,4) and (3,4,5).
			_indexes[trinagleI] = vertI + 3;
			_indexes[trinagleI + 1] = vertI;
			_indexes[trinagleI + 2] = vertI + 1;
			_indexes[trinagleI + 3] = vertI + 3;
			_indexes[trinagleI + 4] = vertI + 1;
			_indexes[trinagleI + 5] = vertI + 2;
			_indexes[trinagleI + 6] = vertI + 3;
			_indexes[trinagleI + 7] = vertI + 2;
			_indexes[trinagleI + 8] = vertI + 4;
			_indexes[trinagleI + 9] = vertI + 3;
			_indexes[trinagleI + 10] = vertI + 4;
			_indexes[trinagleI + 11] = vertI + 5;
		}

		// gag triangles	
		for (int gag_i = 0; gag_i < _additionalSegCount; gag_i++)
		{
			Vector3 gagStart = Vector3.zero;
			Vector3 gagEnd = Vector3.zero;
			Vector3 gagColVec = Vector3.zero;
			// This class only ever gives _additionalSegCount the value 0 or 2. Case 0 extends half
			// a width back from the first point, and case 1 extends half a width past the last
			// point, each along its end segment's direction.
			switch (gag_i)
			{
				case 0:
					gagColVec = (_shape[1] - _shape[0]).normalized;
					gagStart = _shape[0] - gagColVec * _splineWidth * 0.5f;
					gagEnd = _shape[0];
					break;
				case 1:
					gagColVec = (_shape[_shapeLen - 1] - _shape[_shapeLen - 2]).normalized;
					gagStart = _shape[_shapeLen - 1];
					gagEnd = _shape[_shapeLen - 1] + gagColVec * _splineWidth * 0.5f;
					break;
				default:
					break;
			}
			var colVec = Vector3.Cross(gagColVec, Vector3.up).normalized;
			// Caps go after the base elements, at the base class's vertex and triangle counts.
			var vertI = _baseVertexCount + gag_i * _singleElemVertCount;
			var trinagleI = _baseTrianglesCount + gag_i * _singleElemTrianglesCount * 3;

			_vertexes[vertI] = gagEnd - colVec * _splineWidth * 0.5f;
			_vertexes[vertI + 1] = gagStart - colVec * _splineWidth * 0.5f;
			_vertexes[vertI + 2] = gagStart;
			_vertexes[vertI + 3] = gagEnd;
			_vertexes[vertI + 4] = gagStart + colVec * _splineWidth * 0.5f;
			_vertexes[vertI + 5] = gagEnd + colVec * _splineWidth * 0.5f;
			var newHeight = 0f;
			for (var ii = 0; ii < _singleElemVertCount; ii++)
				_vertexes[vertI + ii].y = newHeight;

			// Cap 0 covers U 0 to 0.5 and cap 1 covers 0.5 to 1, while V runs 0.5, 0.75 and 1.0
			// across the three rows.
			_uvs[vertI] = _uvOffset + new Vector2(0.5f + 0.5f*gag_i, 0f) + _uvBaseVerticalLimits;
			_uvs[vertI + 1] = _uvOffset + new Vector2(0f + 0.5f * gag_i, 0f) + _uvBaseVerticalLimits;
			_uvs[vertI + 2] = _uvOffset + new Vector2(0f + 0.5f * gag_i, 0f) + _uvBaseVerticalLimits + _uvBaseVerticalLimits * 0.5f;
			_uvs[vertI + 3] = _uvOffset + new Vector2(0.5f + 0.5f * gag_i, 0f) + _uvBaseVerticalLimits + _uvBaseVerticalLimits * 0.5f;
			_uvs[vertI + 4] = _uvOffset + new Vector2(0f + 0.5f*gag_i, 0f) + _uvBaseVerticalLimits + _uvBaseVerticalLimits;
			_uvs[vertI + 5] = _uvOffset + new Vector2(0.5f + 0.5f * gag_i, 0f) + _uvBaseVerticalLimits + _uvBaseVerticalLimits;

			_indexes[trinagleI] = vertI + 3;
			_indexes[trinagleI + 1] = vertI;
			_indexes[trinagleI + 2] = vertI + 1;
			_indexes[trinagleI + 3] = vertI + 3;
			_indexes[trinagleI + 4] = vertI + 1;
			_indexes[trinagleI + 5] = vertI + 2;
			_indexes[trinagleI + 6] = vertI + 3;
			_indexes[trinagleI + 7] = vertI + 2;
			_indexes[trinagleI + 8] = vertI + 4;
			_indexes[trinagleI + 9] = vertI + 3;
			_indexes[trinagleI + 10] = vertI + 4;
			_indexes[trinagleI + 11] = vertI + 5;
		}

		_nonZeroStart = false;
	}
}
