/*
 * Scrolls a mesh's UV coordinates each frame by rewriting its uv array. Play copies the current
 * UVs and starts the per-frame shift. Stop freezes them where they are, and a later Play continues
 * from those shifted values.
 */
using UnityEngine;

public class UVMover : CustomBehaviour
{
    public float speed = 1.0f;
    public UVMoveDirection direction;
    public bool playOnAwake = false;

    public MeshFilter filter;

    private bool isPlaying { get { return _canPlay; } }

    //cached
    private Mesh _mesh;
    private int _arrLength;
    private float _curLen;
    private float _factor;
    private Vector2[] _newUv;

    private Vector2 _movingVector;
    
    private bool _canPlay;

    private void Awake()
    {
        if (!filter)
            filter = GetComponent<MeshFilter>();
        // Reading filter.mesh gives this renderer its own mesh instance, so the scroll does not
        // change other objects sharing the asset.
        _mesh = filter.mesh;
        _arrLength = _mesh.uv.Length;

        DefineVector();

        if (playOnAwake)
            Play();
    }

    private void OnEnable()
    {
        if (playOnAwake)
            Play();
    }

    private void Update()
    {
        if (_canPlay)
        {
            _factor = Time.deltaTime * speed;

            _curLen += _factor;

            for (int i = 0; i < _arrLength; i++)
            {
                // Every UV moves by movingVector * factor, and when the running length reaches 1 a
                // whole unit is also subtracted, keeping the coordinates near their start. With
                // speed 0.5 and 0.1-second frames, the shift is 0.05 a frame and every 20th frame
                // also removes one unit.
                _newUv[i] += _curLen < 1 ? (_movingVector * _factor) : (_movingVector * _factor - _movingVector);
            }

            if (_curLen >= 1) _curLen--;

            _mesh.uv = _newUv;
        }
    }

    /// <summary>
    /// Awake and OnEnable can both call this; the _canPlay guard makes the second call do nothing.
    /// </summary>
    public void Play()
    {
        if (!_canPlay)
        {
            _curLen = 0.0f;
            _newUv = _mesh.uv;
            _canPlay = true;
        }
    }

    public void Stop()
    {
        if (_canPlay)
        {
            _canPlay = false;
        }
    }

    private void DefineVector()
    {
        switch (direction)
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
}
