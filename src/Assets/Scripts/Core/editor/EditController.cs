/*
 * Empty MonoBehaviour whose editor-functions region holds no code.
 */
using UnityEngine;

public class EditController : MonoBehaviour {
    //--------------------
    #region Editor functions
    //--------------------
    #endregion
    //--------------------
}
