/*
 * Scrolls the main texture offset of the first material on each listed object in one of four
 * directions. Awake caches each material and its starting offset, and Move resets the scroll and
 * activates it. Update then adds speed-scaled motion each frame on top of each material's own
 * start offset. With a non-zero maxcycles the scroll stops once it passes that many units and
 * isActive turns false, which RootController waits on.
 */
using UnityEngine;

public class TextureMover : CustomBehaviour
{
    protected bool _active;
    public bool isActive { get { return _active; } }

    public float speed = 1.0f;
    public UVMoveDirection moveDir = UVMoveDirection.UP;
    public GameObject[] objects;
    /// <summary>
    /// Units of offset to travel before stopping; 0 keeps scrolling indefinitely.
    /// </summary>
    public float maxcycles = 0;
    public bool playOnAwake = false;

    private Vector2[] _startOffsets;
    private Vector2 _maxOffset = Vector2.zero;
    private Vector2 _movingVector = Vector2.zero;
    private Vector2 _uvOffset = Vector2.zero;
    private Material[] _cachedMats;
    /// <summary>
    /// Number of objects, fixed at Awake; objects added later are not scrolled.
    /// </summary>
    private int arr_size = 0;
    
    private void Awake()
    {
        arr_size = objects.Length;
        _cachedMats = new Material[arr_size];
        for (int i = 0; i < arr_size; i++)
        {
            _cachedMats[i] = objects[i].renderer.materials[0];
        }

        _startOffsets = new Vector2[arr_size];
        for (int i = 0; i < arr_size; i++)
        {
            _startOffsets[i] = _cachedMats[i].GetTextureOffset("_MainTex");
        }
        if (playOnAwake) Move();

    }

    private void Update()
    {
        if (_active)
        {
            _uvOffset += _movingVector * speed * Time.deltaTime;

            // Stops once the offset's length passes maxcycles units and clamps it there. For
            // example, speed 1 moving UP with maxcycles 2 stops after about two seconds at (0, 2).
            if (_uvOffset.magnitude > _maxOffset.magnitude && maxcycles != 0)
            {
                _uvOffset = _maxOffset;
                _active = false;
            }

            for (int i = 0; i < arr_size; i++)
            {
                if (_cachedMats[i] != null)
                {
                    _cachedMats[i].SetTextureOffset("_MainTex", _uvOffset + _startOffsets[i]);
                }
            }
        }
    }

    /// <summary>
    /// SwitchMoveDirection must run before _maxOffset is computed, because the limit is the
    /// direction vector times maxcycles.
    /// </summary>
    private void Reset()
    {
        _maxOffset = Vector2.zero;
        _movingVector = Vector2.zero;
        _uvOffset = Vector2.zero;

        SwitchMoveDirection();
        ResetStartOffsets();
        _maxOffset = _movingVector * maxcycles;
    }

    private void ResetStartOffsets()
    {
        for (int i = 0; i < arr_size; i++)
        {
            if (_cachedMats[i] != null)
            {
                _cachedMats[i].SetTextureOffset("_MainTex", _startOffsets[i]);
            }
        }
    }

    private void SwitchMoveDirection()
    {
        switch (moveDir)
        {
            case UVMoveDirection.RIGHT:
                _movingVector = Vector2.right;
                break;
            case UVMoveDirection.LEFT:
                _movingVector = -Vector2.right;
                break;
            case UVMoveDirection.DOWN:
                _movingVector = -Vector2.up;
                break;
            case UVMoveDirection.UP:
                _movingVector = Vector2.up;
                break;
        }
    }

    /// <summary>
    /// Each call restarts from the start offsets rather than continuing.
    /// </summary>
    public void Move()
    {        
        Reset();
        _active = true;
    }
}
