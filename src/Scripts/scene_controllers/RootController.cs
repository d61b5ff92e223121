/*
 * Waits for the TextureMover on the same object to stop, then optionally adds a RenderProxy for
 * batching and removes both the mover and itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RootController : CustomBehaviour
{
    private TextureMover _mover;
    
    private bool _useBatching;

    private void Awake()
    {
        _mover = GetComponent<TextureMover>();
    }

    private void Start()
    {
        StartCoroutine(DefferedBathing());
    }

    /// <summary>
    /// Takes effect only if called before the coroutine stops waiting; if the mover is not active
    /// at Start, that happens in the same frame as Start.
    /// </summary>
    public void SetUp(bool useBatching)
    {
        _useBatching = useBatching;
    }

    private IEnumerator DefferedBathing()
    {
        while (_mover.isActive)
        {
            yield return null;
        }

        if (_useBatching)
        {
            gameObject.AddComponent<RenderProxy>();
        }

        Destroy(_mover);
        Destroy(this);
    }
}
