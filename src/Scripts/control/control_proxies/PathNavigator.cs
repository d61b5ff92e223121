/*
 * Moves this object along an array of points at Speed units per second, one leg per coroutine run.
 * SetPath places it on the first point's x and z, keeping its own height. Each leg ends by
 * choosing the next point and starting a new run, until the last point is reached. The array needs
 * at least two points.
 */
using System.Collections;
using UnityEngine;

public class PathNavigator : CustomBehaviour
{
    #region Move Direction Enum
	public enum MoveDirection
	{
		UP,UP_RIGHT,RIGHT,DOWN_RIGHT,DOWN,DOWN_LEFT,LEFT,UP_LEFT
	}
    #endregion

    private Vector3[] _pathArray = null;
    private Vector3 _prevWP;
    private Vector3 _nextWP;

    private int _nextWPIndex;

    private float _comparer;

    public float Speed = 100f;

    private void SetPath(Vector3[] pathArray)
    {
        _pathArray = pathArray;

        Vector3 vec = _pathArray[0];
        transform.position = new Vector3(vec.x, transform.position.y, vec.z);

        _nextWPIndex = 1;
        _nextWP = _pathArray[_nextWPIndex];

        
        StartCoroutine(MoveCharacterCor());
    }

    IEnumerator MoveCharacterCor()
    {
        _comparer = (_nextWP - transform.position).magnitude;
        _prevWP = transform.position;
        // Loops until the distance travelled from the leg's start equals the starting gap;
        // MoveTowards never overshoots, so the loop ends on arrival. For example, a 250-unit leg
        // at 100 units per second takes about 2.5 seconds.
        while ((transform.position - _prevWP).magnitude < _comparer)
        {
            transform.position = Vector3.MoveTowards(transform.position, _nextWP, Time.deltaTime * Speed);
            yield return new WaitForEndOfFrame();
        }

        ChooseTarget();
    }

    private void ChooseTarget()
    {
        if (_nextWPIndex < _pathArray.Length - 1)
        {
            _nextWPIndex++;
            _nextWP = _pathArray[_nextWPIndex];
            StartCoroutine(MoveCharacterCor());
        }
        else
        {
            // At the final point only x and z are snapped; the current height is kept.
            transform.position = new Vector3(_nextWP.x, transform.position.y, _nextWP.z);
        }
    }
}
