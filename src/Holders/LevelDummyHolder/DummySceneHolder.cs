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

        SingleScript<InputManager>.instance.TouchMoved_Event += TouchMoveHandler;

        back.material = SingleScript<ResourcesManager>.instance.background;
        back2.material = SingleScript<ResourcesManager>.instance.background2;

        SingleScript<GameGUI>.instance.SetFireflySpawner(FireflyButton);
	}

    public void GenerateNewBeamEvent()
    {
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
