/// <summary>
/// A beam receiver that plays a list of animation clips in order while lit. Lighting it starts a
/// short pre-timer; when the timer runs out the object leaves the render batcher. After that, one
/// clip starts each time the previous one finishes, as long as the beam stays on. Once every clip
/// has played, the object is pushed back into the batcher.
/// </summary>
public class InteractiveObject : BeamReciever
{
    public UnityEngine.Animation animModel;
    public string[] animationNames;

    protected int _currentAnimationStep;
    protected int _animationsStepsNum;
    protected bool _isLightened;

    /* timer values section start*/
    protected float _timer;
    public float preTimer = 0.5F;
    /// <summary>
    /// It starts true with _timer at 0, so the first Update ends the wait at once.
    /// </summary>
    protected bool _preTimerWait = true;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.MUSHROOM; }
    }

    protected override void PostConstructObject()
    {
        _animationsStepsNum = animationNames.Length;
    }

    private void Update()
    {
        if (_preTimerWait)
        {
            _timer -= UnityEngine.Time.deltaTime;
            
            if (_timer <= 0F)
            {
                if (useBatching)
                {
                    _renderProxy.RemoveFromBatcher();
                }
                _preTimerWait = false;
            }
        }
        else
        {
            // A clip starts only when none is playing, and each start advances the step, so an
            // unlit object pauses between clips and resumes where it left off.
            if (_currentAnimationStep < _animationsStepsNum && _isLightened && !animModel.isPlaying)
            {
                animModel.Play(animationNames[_currentAnimationStep]);

                _currentAnimationStep++;
            }
            else if (_currentAnimationStep == _animationsStepsNum && useBatching)
            {
                // With all steps done, this branch runs on every frame that reaches it, repeating
                // the push.
                _renderProxy.PushToBatcher();
            }
        }
        
    }

    protected override void OnStartActivation()
    {
        // The timer restarts only on the transition from unlit to lit, so repeated start calls do
        // not keep postponing the clips.
        if (!_isLightened)
        {
            _preTimerWait = true;
            _timer = preTimer;
        }
        _isLightened = true;
    }

    protected override void OnBreakActivation()
    {
        _isLightened = false;
    }
}
