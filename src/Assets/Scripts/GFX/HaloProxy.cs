/*
 * Animates a halo's size between three levels: initialSize, activeSize and fullSize.
 * HaloProxyParams holds the sizes and timings. Setup must run first: it creates the render node
 * and caches the params. GlowUp and GlowDown each stop any running coroutine and change the size
 * at a constant speed, with the duration scaled by the part of the range still to cover. They then
 * fire Activate_Event or Deactivate_Event.
 */
using UnityEngine;

[System.Serializable]
public class HaloProxyParams
{
	public float activationTime;
	public float initialSize;
	
	public float deactivationTime = 3;
	
	public float activeSize = 2;
	public float fullSize = 3;
	public float aspect = 1;
	
	/// <summary>
	/// When true, GlowDown stops at activeSize instead of initialSize once a glow-up has completed.
	/// </summary>
	public bool shouldSaveActive = true;
	/// <summary>
	/// When true, GlowUp first jumps to activeSize if the halo is smaller.
	/// </summary>
	public bool startFromActive = true;
}

public class HaloProxy : CustomBehaviour
{
	private HaloProxyParams _cachedParams;
	
	private float _currentSize;
	
	private RectangularRenderNode _haloRenderNode;
	
	[HideInInspector] public bool isActivated = false;
	
	private bool _paramsIsUpdated;
	
	private LevelObject _owner;
	
	#region HaloEvents
	public event System.Action Activate_Event;
	public event System.Action Deactivate_Event;
	#endregion
	
	public void Setup(HaloProxyParams p)
	{
		// The node is created only on the first Setup; later calls change only the aspect and the
		// cached params, not the size or direction.
		if(_haloRenderNode == null)
		{
			_haloRenderNode = new RectangularRenderNode(transform.position);
			
			_currentSize = p.initialSize;
			
			_haloRenderNode.SetSize(_currentSize);
			_haloRenderNode.SetDirection(transform.forward);
		}

		_haloRenderNode.SetAspect(p.aspect);

		_cachedParams = p;
	}
	
	void OnDestroy()
	{
		_haloRenderNode.CleanUp();
	}
	
	public void GlowUp()
	{
		StopAllCoroutines();
		// StopAllCoroutines ensures only one glow animation runs at a time.
		StartCoroutine("GlowUpCor");
	}
	
	public void GlowDown()
	{
		StopAllCoroutines();
		StartCoroutine("GlowDownCor");	
	}
	
	public void UpdatePosition()
	{
		_haloRenderNode.SetPosition(transform.position);
	}
	
	public void UpdatePosition(Vector3 pos)
	{
		_haloRenderNode.SetPosition(pos);
	}
	
	public void UpdateDirection(Vector3 dir)
	{
		_haloRenderNode.SetDirection(dir);
	}
	
	public void UpdateParams(HaloProxyParams p)
	{
		_cachedParams = p;
		// Once set, this flag suppresses Activate_Event; nothing in this class clears it.
		_paramsIsUpdated = true;
	}
	
	public void SetSize(float size)
	{
		_currentSize = size;
		_haloRenderNode.SetSize(_currentSize);
	}
	
	private System.Collections.IEnumerator GlowUpCor()
	{
		if(_haloRenderNode == null)
		{
			Debug.LogError("_haloRenderNode is NULL!!!");
			yield break;
		}
		
		float durationTime = 0.0f;
		
		float part = 0.0f;
		float sizeToGo = 0.0f;
		float modificationSpeed = 0.0f;
		
		if(_cachedParams.startFromActive && _currentSize < _cachedParams.activeSize)
		{
			_currentSize = _cachedParams.activeSize;
			_haloRenderNode.SetSize(_currentSize);
		}
		
		// Part of the active-to-full range still to grow. Example: activeSize 2, fullSize 3 and
		// current 2.5 give part 0.5, so the halo grows 0.5 over half of activationTime.
		part = 1.0f - (_currentSize - _cachedParams.activeSize) / 
				(_cachedParams.fullSize - _cachedParams.activeSize);
		
		durationTime = part * _cachedParams.activationTime;
		
		sizeToGo = part * (_cachedParams.fullSize - _cachedParams.activeSize);
		modificationSpeed = sizeToGo / durationTime;

		float time = 0.0f;		
		
		while(time < durationTime)
		{
			_currentSize += modificationSpeed * Time.deltaTime;
			_haloRenderNode.SetSize(_currentSize);
			
			yield return null;
			
			time += Time.deltaTime;
		}
		
		// Snaps to fullSize, because the per-frame steps do not land on it exactly.
		_currentSize = _cachedParams.fullSize;
		_haloRenderNode.SetSize(_currentSize);

		isActivated = true;
		
		if(Activate_Event != null && ! _paramsIsUpdated)
		{
			Activate_Event();
		}
	}
	
	private System.Collections.IEnumerator GlowDownCor()
	{		
		if(_haloRenderNode == null)
		{
			Debug.LogError("_haloRenderNode is NULL!!!");
			yield break;
		}
		
		float durationTime = 0.0f;
		
		float sizeToGo = 0.0f;
		float modificationSpeed = 0.0f;
		
		float part = 0.0f;
		
		float finalSize;
		
		// Returns to activeSize only after a completed glow-up; otherwise it shrinks back to
		// initialSize.
		if(_cachedParams.shouldSaveActive && isActivated)
		{
			finalSize = _cachedParams.activeSize;
		}
		else
		{
			finalSize = _cachedParams.initialSize;
		}
		
		sizeToGo = _currentSize - finalSize;
		
		// Example: current 3, final 2 and full 3 give part 1, so the full deactivationTime of 3 s
		// is used at 1 unit per second.
		part = (_currentSize - finalSize) / (_cachedParams.fullSize - finalSize);
		
		durationTime =  part * _cachedParams.deactivationTime;
		modificationSpeed = sizeToGo / durationTime;
		
		float time = 0.0f;
		
		while(time < durationTime)
		{
			_currentSize -= modificationSpeed * Time.deltaTime;
			_haloRenderNode.SetSize(_currentSize);
			
			yield return null;
			
			time += Time.deltaTime;
		}
		
		_currentSize = finalSize;
		_haloRenderNode.SetSize(_currentSize);

		if(Deactivate_Event != null)
		{
			Deactivate_Event();
		}
	}
}
