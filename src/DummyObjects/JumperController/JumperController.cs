/// <summary>
/// A beam receiver that hops between three positions. When a beam hits it while it is idle, it
/// lights its halo and plays a jump clip to a randomly chosen different position. The halo follows
/// the object until an idle clip plays again. A watcher coroutine restores the idle clip for the
/// new position once the jump clip ends.
/// </summary>
public class JumperController : BeamReciever
{
    private const int POSITIONS_COUNT = 3;

    public UnityEngine.Animation anim;
    public UnityEngine.Transform jumperRealPosition;

    private int _currentPosition;
    private bool _isFlyingNow;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.JUMPER; }
    }

    private bool isIdle
    {
        get
        {
            // Any of the three idle clips counts as idle; during a jump clip this is false, which
            // blocks new jumps and keeps MoveHalo running.
            return anim.IsPlaying("idle1") || anim.IsPlaying("idle2") || anim.IsPlaying("idle0");
        }
    }

    protected override void PostConstructObject()
    {
        PlayIdle();
    }

    public override void StartBeam(BeamObject beam)
    {
        // Starting a beam is handled the same way as processing one; the beam argument is not
        // used.
        ProcessBeam(null);
    }

    public override void ProcessBeam(BeamObject beam)
    {
        if (isIdle)
        {
            anim.Stop();
            _haloProxy.GlowUp();

            StartCoroutine(MoveHalo());

            Jump();
        }
    }

    private void PlayIdle()
    {
        anim.Play("idle" + _currentPosition);
    }

    private void Jump()
    {
        int nextPosition = NextJump();
        // The clip name encodes both positions, for example "jump0-2" when moving from position 0
        // to position 2.
        anim.Play("jump" + _currentPosition + "-" + nextPosition);
        _currentPosition = nextPosition;

        StartCoroutine(Watcher());
    }

    private int NextJump()
    {
        int nextPosition = _currentPosition;

        do
        {
            // Integer Range gives 0, 1 or 2, and the loop retries until the result differs from
            // the current position, so a jump always changes position.
            nextPosition = UnityEngine.Random.Range(0, POSITIONS_COUNT);
        } while (nextPosition == _currentPosition);

        return nextPosition;
    }

    private System.Collections.IEnumerator MoveHalo()
    {
        // The halo tracks the transform each frame until Watcher has switched back to an idle
        // clip, and then it dims.
        while (!isIdle)
        {
            _haloProxy.UpdatePosition(transform.position);
            yield return null;
        }

        _haloProxy.GlowDown();
    }

    private System.Collections.IEnumerator Watcher()
    {
        while (anim.isPlaying)
        {
            yield return null;
        }

        PlayIdle();
    }
}
