/// <summary>
/// A beam receiver that grows through five animated stages. While the beam stays on it chains one
/// clip per stage and becomes ACTIVATED after the fifth. If the beam breaks, the chain stops at the
/// stage reached so far.
/// </summary>
public class GreenBallObject : BeamReciever
{
    public AnimationProxy animProxy;

    private bool _inTransition;
    private bool _isLightened;
    private int _currentStage;
    /// <summary>
    /// Number of stages; _currentStage counts up to this value and never past it through
    /// StageTransition's chaining.
    /// </summary>
    private int _finalStage = 5;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.GREEN_BALL; }
    }

    /// <summary>
    /// Activation is ignored while a stage clip is playing, so repeated calls do not restart or
    /// skip clips.
    /// </summary>
    public override void OnActivate()
    {
        if (!_inTransition)
        {
            StageTransition();
        }
    }

    protected override void OnStartActivation()
    {
        _isLightened = true;
        ActivateHandler();
    }

    protected override void OnBreakActivation()
    {
        _isLightened = false;
        DeactivateHandler();
    }

    /// <summary>
    /// If the beam is still on, the next stage starts; otherwise the transition flag is cleared.
    /// Reaching stage 5 marks the object ACTIVATED, so a beam lost after stage 3 leaves it at 3,
    /// not activated.
    /// </summary>
    private void TransitionCompletedHandler()
    {
        if (_currentStage < _finalStage && _isLightened)
        {
            StageTransition();
        }
        else
        {
            _inTransition = false;
            if (_currentStage == _finalStage)
            {
                _objectState = LevelObjectState.ACTIVATED;
            }
        }
    }

    private void StageTransition()
    {
        _inTransition = true;

        switch (_currentStage)
        {
            case 0:
                animProxy.playClip("stage1");
                break;
            case 1:
                animProxy.playClip("stage2");
                break;
            case 2:
                animProxy.playClip("stage3");
                break;
            case 3:
                animProxy.playClip("stage4");
                break;
            case 4:
                animProxy.playClip("stage5");
                break;
        }

        // The counter advances after the clip is chosen, so stage index n plays "stage(n+1)"; for
        // example, 0 plays "stage1" and leaves the counter at 1.
        _currentStage++;
    }
}
