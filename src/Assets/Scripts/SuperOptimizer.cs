/*
 * Draws registered level objects as one combined mesh per material. Adding or removing an object
 * sets a dirty flag, and LateUpdate then rebuilds at most once per frame. A rebuild returns the
 * previous combiners to the pool and groups each object's mesh by shared material in world space.
 * It then hides the originals and puts each combined mesh on a pooled or newly created
 * CombinerPoolProxy. Entering a level scene clears the pool and the combiner list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuperOptimizer : SingleScript<SuperOptimizer>
{
	/// <summary>
	/// Several adds and removes in one frame lead to a single rebuild in LateUpdate.
	/// </summary>
	private bool _needCombine = false;
	private List<GameObject>	_levelObjects = new List<GameObject>();
	private List<CombinerPoolProxy> _combiners = new List<CombinerPoolProxy>();
	private Dictionary<Material, List<CombineInstance>> _combineInstances = new Dictionary<Material, List<CombineInstance>>();
	private ObjectPool<CombinerPoolProxy> _pool = new ObjectPool<CombinerPoolProxy>();

	private void Awake()
	{
		InitialiseInstance();
		SceneLoader.StartScene_Event += SceneLoadHandler;
	}
	public void addMesh(GameObject go)
	{
		_levelObjects.Add(go);
		_needCombine = true;
	}

	public void removeMesh(GameObject go)
	{
		_levelObjects.Remove(go);
		// The object is shown again because the next combine no longer covers it.
		go.SetActive(true);
		_needCombine = true;
	}

	public bool containsItem(GameObject go)
	{
		return _levelObjects.Contains(go);
	}

	public void CombineMeshes()
	{
        for (var i = 0; i < _combiners.Count; i++)
        {
            _pool.Return(_combiners[i]);
        }
		_combiners.Clear();
		_combineInstances.Clear();
		var bakedMeshes = new List<Mesh>();

		for (var i = 0; i < _levelObjects.Count; i++)
		{
			var thisRenderer = _levelObjects[i].GetComponent<MeshRenderer>();
			var combine = new CombineInstance();
			if(thisRenderer != null)
			{
				// The inverse of worldToLocalMatrix is the local-to-world matrix, so the combined
				// vertices land in world coordinates.
				combine.transform = _levelObjects[i].transform.worldToLocalMatrix;
				combine.transform = combine.transform.inverse;
				combine.mesh = _levelObjects[i].GetComponent<MeshFilter>().mesh;
				// The first object with a given material creates that material's list.
				if (!_combineInstances.ContainsKey(thisRenderer.sharedMaterial))
				{
					_combineInstances.Add(thisRenderer.sharedMaterial, new List<CombineInstance>());
					_combineInstances[thisRenderer.sharedMaterial].Add(combine);
				}
				else
				{
					_combineInstances[thisRenderer.sharedMaterial].Add(combine);
				}
			}
			else
			{
				// An object with neither kind of renderer adds nothing but is still deactivated
				// below.
				var skinned = _levelObjects[i].GetComponent<SkinnedMeshRenderer>();
				combine.transform = _levelObjects[i].transform.worldToLocalMatrix;
				combine.transform = combine.transform.inverse;
				if(skinned != null)
				{
					// Baking takes a snapshot of the skinned mesh's current pose into a temporary
					// mesh, which is destroyed once combining is done.
					combine.mesh = new Mesh();
					bakedMeshes.Add(combine.mesh);
					skinned.BakeMesh(combine.mesh);
					if (!_combineInstances.ContainsKey(skinned.sharedMaterial))
					{
						_combineInstances.Add(skinned.sharedMaterial, new List<CombineInstance>());
						_combineInstances[skinned.sharedMaterial].Add(combine);
					}
					else
					{
						_combineInstances[skinned.sharedMaterial].Add(combine);
					}
				}
			}
			_levelObjects[i].SetActive(false);
		}

		foreach (var mat in _combineInstances.Keys)
		{
			var combinedMesh = new Mesh();
			combinedMesh.CombineMeshes(_combineInstances[mat].ToArray());
			// A pooled combiner is reused when one is available; otherwise a child object is built
			// with shadows off and the same renderer, filter and proxy setup.
			if (_pool.CanGetObject)
			{
				var newCombiner = _pool.SimpleGetObject();
				newCombiner.renderer.material = mat;
				newCombiner.Filter.sharedMesh = combinedMesh;
				_combiners.Add(newCombiner);
			}
			else
			{
				var newCombiner = new GameObject(mat.name + "combiner");
				newCombiner.transform.parent = transform;
				var renderer = newCombiner.AddComponent<MeshRenderer>();
				renderer.receiveShadows = false;
				renderer.castShadows = false;
				renderer.material = mat;
				var filter = newCombiner.AddComponent<MeshFilter>();
				filter.sharedMesh = combinedMesh;
				var proxy = newCombiner.AddComponent<CombinerPoolProxy>();
				proxy.Init(renderer, filter);
				_combiners.Add(proxy);
			}
		}
		// The temporary baked meshes are no longer needed once the combined meshes are built.
		foreach (var baked in bakedMeshes)
			Destroy(baked);
    }

	private void LateUpdate()
	{
		if(_needCombine)
		{
			CombineMeshes();

			_needCombine = false;
		}
	}

	private void SceneLoadHandler(SceneType sceneType, SceneType prev)
	{
		if (sceneType == SceneType.LEVEL)
		{
			// Loading a level empties both the pool and the combiner list without returning any
			// combiners.
			_pool.Clear();
			_combiners.Clear();
		}
	}
}
