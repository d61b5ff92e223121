/*
 * Registers tagged child renderers with SuperOptimizer for batching and can later add or remove
 * them as a group. Awake collects the renderers once, so PushToBatcher and RemoveFromBatcher act
 * only on that saved set. If no SuperOptimizer instance exists during Awake, the set stays empty
 * and both do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderProxy : MonoBehaviour
{
    private const string BATCH_TAG = "BatchItem";

    private int _size;

    private void Awake()
    {
        if (SuperOptimizer.instance != null)
        {
            GameObject obj;
            // Inactive children are fetched too but filtered out below: mesh renderers must be
            // active in the hierarchy, while skinned ones only need activeSelf.
            MeshRenderer[] mrs = gameObject.GetComponentsInChildren<MeshRenderer>(true);

            int len = mrs.Length;
            for (int i = 0; i < len; i++)
            {
                obj = mrs[i].gameObject;
                if (obj.tag == BATCH_TAG && obj.activeSelf && obj.activeInHierarchy)
                {
                    _batchList.Add(mrs[i]);
                    SuperOptimizer.instance.addMesh(obj);
                }
            }


            SkinnedMeshRenderer[] smrs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            len = smrs.Length;
            for (int i = 0; i < len; i++)
            {
                obj = smrs[i].gameObject;
                if (obj.tag == BATCH_TAG && obj.activeSelf)
                {
                    _batchList.Add(smrs[i]);
                    SuperOptimizer.instance.addMesh(obj);
                }
            }

            // Fixed count of saved renderers, used by both batching loops.
            _size = _batchList.Count;
        }
    }

    #region BATCHING
    private List<Renderer> _batchList = new List<Renderer>();
    /// <summary>
    /// Adds back only the saved renderers the optimizer no longer holds, so repeated calls do not
    /// add one twice.
    /// </summary>
    public void PushToBatcher()
    {
        if (!SuperOptimizer.isNull)
        {
            for (int i = 0; i < _size; i++)
            {
                if (!SuperOptimizer.instance.containsItem(_batchList[i].gameObject))
                {
                    SuperOptimizer.instance.addMesh(_batchList[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Removes only the saved renderers the optimizer still holds.
    /// </summary>
    public void RemoveFromBatcher()
    {
        if (!SuperOptimizer.isNull)
        {
            for (int i = 0; i < _size; i++)
            {
                if (SuperOptimizer.instance.containsItem(_batchList[i].gameObject))
                {
                    SuperOptimizer.instance.removeMesh(_batchList[i].gameObject);
                }
            }
        }
    }
    #endregion
}
