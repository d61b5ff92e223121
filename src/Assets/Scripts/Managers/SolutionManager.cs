/*
 * Builds a ghost overlay of a level's solution: beam paths become spline meshes and solution
 * objects become textured planes, all on the Ghost layer. A scene-load handler instantiates the
 * solution plane and loads the beam material when a level is entered from another scene, and
 * releases them on leaving. The material must therefore be loaded before CreateSolution runs.
 */
using UnityEngine;
public class SolutionManager : SingleScript<SolutionManager>
{
	private const float BEAM_WIDTH = 27f;
	private const float PLANE_SIZE = 100;
	private const float PLANE_SIZE_CONSTR = 160;
	private const float PLANE_HEIGHT = 100f;
	private const float BEAM_HEIGHT = 100f;
	
	private const string _solutionLayer = "Ghost";

	private SplineRenderNode splineNode;
	private RectangularRenderNode rectNode;

	private GameObject _solutionPlane;
	private Material _beamMaterial;

	/// <summary>
	/// Stops the overlay being built twice in one level; it is reset on every scene load.
	/// </summary>
	private bool _isCreated;

	private void Awake()
	{
		InitialiseInstance();
		SceneLoader.StartScene_Event += SceneLoadedHandler;
	}

	public void CreateSolution(int world, int level)
	{
		if (!_isCreated)
		{
			BeamContainer[] beams = SolutionEditor.LoadBeamScheme(world, level);
			foreach (var beam in beams)
			{
				splineNode = new SplineRenderNode(beam.shapes, _beamMaterial, BEAM_WIDTH, BEAM_HEIGHT, 1f);
				splineNode.gameObject.layer = LayerMask.NameToLayer(_solutionLayer);
			}

			FuncObjectContainer[] objs = SolutionEditor.LoadObjScheme(world, level);
			foreach (var obj in objs)
			{
				// The material is looked up by the object's type name under Materials/Solution.
				rectNode = new RectangularRenderNode(obj.position, Resources.Load("Materials/Solution/" + obj.objectType) as Material, PLANE_HEIGHT);
				rectNode.gameObject.transform.Translate(0f, -5f, 0f);
				// Construction objects get a 160-unit plane and everything else gets 100.
				rectNode.SetSize(obj.objectType.Contains("CONSTRUCTION") ? PLANE_SIZE_CONSTR : PLANE_SIZE);
				rectNode.SetDirection(obj.forvard);
				rectNode.gameObject.layer = LayerMask.NameToLayer(_solutionLayer);
			}
			_isCreated = true;
		}
	}

	public void Enable(bool status)
	{
		// Only valid inside a level, where the plane has been instantiated.
		_solutionPlane.SetActive(status);
	}

	private void SceneLoadedHandler(SceneType scene, SceneType prev)
	{
		if (scene == SceneType.LEVEL)
		{
			// Level-to-level transitions keep the existing plane and material.
			if (prev != SceneType.LEVEL)
			{
				_solutionPlane = Instantiate(Resources.Load("Prefabs/SolutionPlane"), new Vector3(0f, 270f, 0f), Quaternion.identity) as GameObject;
				_solutionPlane.transform.parent = transform;
				_beamMaterial = Resources.Load("Materials/BeamGhost") as Material;
			}
		}
		else if (prev == SceneType.LEVEL)
		{
			// Unparents the plane and clears both references, so the next entry into a level
			// instantiates fresh ones.
			_solutionPlane.transform.parent = null;
			_solutionPlane = null;
			_beamMaterial = null;
		}
		_isCreated = false;
	}
}
