/// <summary>
/// A beam receiver that slides a material's texture offset between two UV positions. Lighting it
/// runs the On coroutine, which raises a 0..1 progress value over actionTime seconds. When full
/// progress is held without the beam, a Timeout coroutine waits and then starts Off, which lowers
/// the value again and dims the halo. Coroutines are started and stopped by name, so each
/// transition cancels the one it replaces.
/// </summary>
public class InteractiveObjectUV : BeamReciever
{
    /// <summary>
    /// Progress from startUVsState at 0 to endUVsState at 1, used directly as the interpolation
    /// factor in MoveUVs.
    /// </summary>
    private float stateValue;
    private bool _isTurningOn;
    private bool _isLit;

    public UnityEngine.Renderer _renderer;
    private UnityEngine.Material _mat;

    public UnityEngine.Vector2 startUVsState;
    public UnityEngine.Vector2 endUVsState;
    public float actionTime = 1.5F;
    private float timeout = 2F;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.INTERACTIVE_UV; }
    }

    protected override void PostConstructObject()
    {
        if (_renderer != null)
        {
            _mat = _renderer.materials[0];
        }
        // Applies the offset for the starting progress of 0, so the texture begins at
        // startUVsState.
        MoveUVs();
    }

    protected override void OnStartActivation()
    {
        _isLit = true;
        _isTurningOn = true;

        TurningOn();
    }

    protected override void OnBreakActivation()
    {
        _isLit = false;
        _isTurningOn = false;
        TurningOff();
    }

    private void TurningOn()
    {
        if (_isTurningOn)
        {
            StopCoroutine("Off");
            StopCoroutine("Timeout");
            StartCoroutine("On");
            _isTurningOn = true;
        }
    }

    private void TurningOff()
    {
        // A fade-out is scheduled only when the fill has finished at exactly 1 and the beam is
        // gone; a beam lost mid-fill is handled when On finishes.
        if ((!_isTurningOn && stateValue == 1F) && !_isLit)
        {
            StopCoroutine("On");
            StartCoroutine("Timeout");
        }
    }

    private System.Collections.IEnumerator On()
    {
        while (stateValue < 1F)
        {
            // With actionTime 1.5 at 60 fps, each frame adds about 0.011, so a fill from 0 takes
            // roughly 90 frames.
            stateValue += UnityEngine.Time.deltaTime / actionTime;
            MoveUVs();
            yield return null;
        }
        stateValue = 1F;
        MoveUVs();
        _isTurningOn = false;
        // If the beam left while filling, this call now schedules the timeout; if the beam is
        // still on, _isLit blocks it.
        TurningOff();
    }

    private System.Collections.IEnumerator Off()
    {
        while (stateValue > 0F)
        {
            stateValue -= UnityEngine.Time.deltaTime / actionTime;
            MoveUVs();
            yield return null;
        }
        stateValue = 0F;
        MoveUVs();
        _isTurningOn = false;
    }

    private System.Collections.IEnumerator Timeout()
    {
        // Full progress is held for timeout seconds (2) before Off starts and the halo dims.
        yield return new UnityEngine.WaitForSeconds(timeout);
        StartCoroutine("Off");
        _haloProxy.GlowDown();
    }

    private void MoveUVs()
    {
        if (_mat != null)
        {
            // Linear interpolation: at stateValue 0.5 the offset is halfway between the two UV
            // states.
            _mat.SetTextureOffset("_MainTex", startUVsState + (endUVsState - startUVsState) * stateValue);
        }
    }
}
