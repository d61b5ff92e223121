using UnityEngine;

/// <summary>
/// Base for procedural meshes: builds the mesh from a point shape; subclasses fill the vertices,
/// indexes and uvs.
/// </summary>
public abstract class RenderNode
{
	protected const string NODE_SHADER = "Mobile/Particles/Additive";
	protected const float HALO_HEIGHT = 20f;
	private const float HALO_ALPHA = 0.5f;

	/// <summary>
	/// Indexed by (int)BeamColor, so the enum order must match these three colours.
	/// </summary>
	private static readonly Color[] _beamColors = { new Color(1f, 0.93f, 0.6f), new Color(1f, 0.3f, 0.25f), new Color(0.3f, 0.6f, 1f) };
	private static readonly Color _darkColor = new Color(0.25f, 0.05f, 0.35f);

	protected RenderType _renderType;
	protected GameObject _rendGameObject;
	protected Mesh _mesh;
	protected MeshRenderer _renderer;

	protected Vector3[] _shape;
	protected int _shapeLen;

	protected Vector3[] _vertexes;
	protected int[] _indexes;
	protected Vector2[] _uvs;

	protected int _singleElemVertCount;
	protected int _singleElemTrianglesCount;
	protected int _additionalVertsCount;
	protected int _additionalTrisCount;
	protected int _baseVertexCount;
	protected int _baseTrianglesCount; // in indexes, where the gags start
	protected bool _gagSwitched;

	protected Vector2 _uvOffset = Vector2.zero;
	protected Vector2 _uvBaseVerticalLimits = new Vector2(0f, 1f);

	protected RenderNode(RenderType renderType, Material material, float height = 0f)
	{
		_renderType = renderType;
		_rendGameObject = new GameObject(renderType + "RenderNode");
		_rendGameObject.transform.position = new Vector3(0f, height, 0f);

		_mesh = new Mesh();
		_rendGameObject.AddComponent<MeshFilter>().mesh = _mesh;
		_renderer = _rendGameObject.AddComponent<MeshRenderer>();
		// A given material is shared. Without one, a new material is made from NODE_SHADER.
		// Reading _renderer.material later gives this renderer its own copy, which CleanUp
		// destroys.
		if (material != null)
			_renderer.sharedMaterial = material;
		else
			_renderer.material = new Material(Shader.Find(NODE_SHADER));
	}

	public GameObject gameObject
	{
		get
		{
			return _rendGameObject;
		}
	}

	public abstract void CalculateVertsIndsUvs();

	// every element (a segment between two shape points) has its verts and triangles, the additional ones go after them;
	// a shape of less than two points has none
	public void SetShape(Vector3[] shape)
	{
		_shape = shape;
		_shapeLen = shape.Length;

		// Example: 5 points with 4 verts and 2 triangles per element gives 4 elements, 16 base
		// verts and 24 base indexes; the additional counts come after these.
		var elemCount = Mathf.Max(_shapeLen - 1, 0);
		_baseVertexCount = elemCount * _singleElemVertCount;
		_baseTrianglesCount = elemCount * _singleElemTrianglesCount * 3;
		var vertCount = elemCount > 0 ? _baseVertexCount + _additionalVertsCount : 0;
		var indCount = elemCount > 0 ? _baseTrianglesCount + _additionalTrisCount * 3 : 0;
		// Arrays are reused when the sizes match, so CalculateVertsIndsUvs must overwrite every
		// entry.
		if (_gagSwitched || _vertexes == null || _vertexes.Length != vertCount || _indexes.Length != indCount)
		{
			_vertexes = new Vector3[vertCount];
			_uvs = new Vector2[vertCount];
			_indexes = new int[indCount];
			_gagSwitched = false;
		}

		CalculateVertsIndsUvs();

		// Clearing first keeps the old triangles from being checked against a shorter new vertex
		// array.
		_mesh.Clear();
		_mesh.vertices = _vertexes;
		_mesh.uv = _uvs;
		_mesh.triangles = _indexes;
	}

	public void SetVisible(bool on)
	{
		_renderer.enabled = on;
	}

	public void SetColor(BeamColor colour)
	{
		SetNodeColor(_beamColors[(int)colour]);
	}

	public void SetDarkColor()
	{
		SetNodeColor(_darkColor);
	}

	public void SetDefaultColor()
	{
		SetNodeColor(Color.white);
	}

	private void SetNodeColor(Color colour)
	{
		if (_renderType == RenderType.HALO)
			colour.a *= HALO_ALPHA;
		_renderer.material.SetColor("_Color", colour);
	}

	public void CleanUp()
	{
		if (_rendGameObject != null)
		{
			Object.Destroy(_renderer.material);
			Object.Destroy(_mesh);
			Object.Destroy(_rendGameObject);
		}
	}
}
