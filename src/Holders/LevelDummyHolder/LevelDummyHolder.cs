/// <summary>
/// A per-level singleton holding scene references. On Awake it registers itself as the instance,
/// applies the background materials from ResourcesManager and passes the firefly button to GameGUI.
/// Every touch-move it receives is forwarded as NewBeam_Event.
/// </summary>
public class LevelDummyHolder : SingleScript<LevelDummyHolder>
{
    public event System.Action NewBeam_Event;

    public UnityEngine.MeshRenderer back;
    public UnityEngine.MeshRenderer back2;
    public UnityEngine.Transform BackgroundPlane2;
    public UnityEngine.Transform InitialPlayerDirection;
    public FireflySpawner FireflyButton;
    public UnityEngine.GameObject skipHelper;
	
	private void Awake () {
        InitialiseInstance();

        InputManager.instance.TouchMoved_Event += TouchMoveHandler;

        back.material = ResourcesManager.instance.background;
        back2.material = ResourcesManager.instance.background2;

        GameGUI.instance.SetFireflySpawner(FireflyButton);
	}

    public void GenerateNewBeamEvent()
    {
        // The null check keeps the call from failing when nothing has subscribed.
        if (NewBeam_Event != null)
        {
            NewBeam_Event();
        }
    }

    private void TouchMoveHandler(iPhoneTouch возюкатьСвомЖирнымПотнымПальцемПоЭкрану)
    {
        GenerateNewBeamEvent();
    }
}
