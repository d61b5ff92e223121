// Beams (J6) on level 1-1: colour shields, lenses, the collector, the hoarder and the black hole.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Build;

public class BeamTests : GameTest
{
	// level 1-1 as the example builds it, changed before its objects wake
	static void StartLevelWith(Action<GameObject> change)
	{
		BootToMenu();
		Host.RegisterScene("1-1", () => change(Scenes.BuildLevel_1_1()));
		PlayerProfile.instance.SetCurrentLevel(0, 0);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Until(() => !LevelDummyHolder.isNull && InputManager.instance.isEnabled, "level 1-1 takes touches", 15f);
	}

	[Theory]
	[InlineData(BeamColor.NORMAL, true)]
	[InlineData(BeamColor.COLOR1, false)]
	public void ColourShieldPassesItsOwnColourAndStopsOthers(BeamColor mirrorColour, bool lit)
	{
		StartLevelWith(level =>
		{
			MirrorObject m = level.GetComponentInChildren<MirrorObject>();
			m.isColorDependent = true;
			m.dependColor = mirrorColour;
		});
		MirrorObject mirror = Object.FindObjectOfType<MirrorObject>();
		Assert.NotNull(mirror.colorShield);
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Play.StepSeconds(1f);
		Play.Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
		Play.StepSeconds(2f);
		BeamObject beam = Player.instance.initialBeam;
		Assert.Equal(lit, mirror.objectState == LevelObjectState.ACTIVATED);
		Assert.Equal(lit, beam.reflection != null);
		if (!lit)
			Assert.Same(mirror.colorShield.gameObject, beam.currentHitInfo.collider.gameObject);
		Assert.Empty(Host.Errors);
	}

	// a lens half way from the player to the mirror, facing the player's beam, as a level prefab would have it
	static GlassObject Lens(GameObject level, GlassObject.GlassType type)
	{
		Vector3 from = Scenes.PlayerPos, to = Scenes.MirrorPos;
		var go = Go("Lens", level.transform);
		go.transform.position = (from + to) * 0.5f;
		go.transform.rotation = Quaternion.LookRotation(from - to);
		var glass = go.AddComponent<GlassObject>();
		glass.type = type;
		var control = go.AddComponent<ControlProxy>();
		control.controlCaps = ControlType.STATIC;
		control.TelepotrPoint = new ControlProxy.TransformPair[0];
		control.waypoints = new WaypointProxy[0];
		TouchCollider(go.transform, control, 80f);
		glass.animModel = glass.animStatic = Proxy(go, "ActivateHandler", "activation");
		glass.glow = Go("Glow", go.transform).transform;
		var rotation = Go("Rotation", go.transform);
		glass.surface1 = Go("surface", rotation.transform, 0f, 30f, 10f).transform;
		glass.surface2 = Go("surface", rotation.transform, 0f, 30f, -10f).transform;
		Box(glass.surface1.gameObject, 60f, 60f, 4f);
		Box(glass.surface2.gameObject, 60f, 60f, 2f);
		glass.surface1.gameObject.AddComponent<BeamRecieverHolder>().reciever = glass;
		glass.GUID = "lens";
		glass.haloProxyParams = new HaloProxyParams { activationTime = 0.5f, activeSize = 100f, fullSize = 200f };
		glass.rootPlaces = new Transform[0];
		return glass;
	}

	[Theory]
	[InlineData(GlassObject.GlassType.LENS, BeamType.NORMAL, BeamIntensity.FAT)]
	[InlineData(GlassObject.GlassType.ICE_LENS, BeamType.ICE, BeamIntensity.NORMAL)]
	[InlineData(GlassObject.GlassType.DARK_LENS, BeamType.DARK, BeamIntensity.NORMAL)]
	public void LensPassesTheBeamOnAsItsKind(GlassObject.GlassType type, BeamType rayType, BeamIntensity intensity)
	{
		StartLevelWith(level => Lens(level, type));
		GlassObject lens = Object.FindObjectOfType<GlassObject>();
		Play.Tap(Scenes.PlayerPos + Vector3.up * 30f);
		Play.StepSeconds(1f);
		Play.Drag(Scenes.PlayerPos, Scenes.MirrorAim, 12);
		BeamObject beam = Player.instance.initialBeam;
		Until(() => beam.reflection != null, "the lens passes the beam on");
		Assert.Same(lens, beam.targetObject);
		Assert.Equal(rayType, beam.reflection.RayType);
		Assert.Equal(intensity, beam.reflection.Intensity);
		Assert.True(Vector3.Angle(beam.direction, beam.reflection.direction) < 0.5f);
		Assert.Equal(type != GlassObject.GlassType.LENS, lens.GetComponentInChildren<BeamShield>() != null && lens.GetComponentInChildren<BeamShield>().collider.enabled);
		Until(() => Object.FindObjectOfType<MirrorObject>().objectState == LevelObjectState.ACTIVATED, "the passed beam reaches the mirror");
		Assert.Empty(Host.Errors);
	}

	// a collector below the mirror: two input surfaces facing west and east, its output to the south
	static CollectorController Collector(GameObject level)
	{
		var go = Go("Collector", level.transform, 0f, 0f, -250f);
		var collector = go.AddComponent<CollectorController>();
		collector.beamColor = BeamColor.COLOR2;
		collector.inputSurface1 = Go("inputSurface1", go.transform, -30f, 30f, 0f).transform;
		collector.inputSurface2 = Go("inputSurface2", go.transform, 30f, 30f, 0f).transform;
		foreach (Transform input in new[] { collector.inputSurface1, collector.inputSurface2 })
		{
			Box(input.gameObject, 4f, 60f, 40f);
			input.gameObject.AddComponent<BeamRecieverHolder>().reciever = collector;
		}
		collector.outputSurface = Go("Output", go.transform, 0f, 30f, -40f).transform;
		collector.uvMuver = Child<TextureMover>(go.transform, "UV");
		collector.uvMuver.objects = new[] { Quad(Go("Glowing", collector.uvMuver.transform)).gameObject };
		Wire(collector, 3, "uvMuver");
		collector.GUID = "collector";
		collector.haloProxyParams = new HaloProxyParams { activationTime = 0.5f, activeSize = 100f, fullSize = 200f };
		collector.rootPlaces = new Transform[0];
		return collector;
	}

	// a beam the way a source object makes one, from `from` along `direction`, recast on every new beam as sources do
	static BeamObject Shoot(Vector3 from, Vector3 direction, BeamIntensity intensity = BeamIntensity.NORMAL)
	{
		BeamObject beam = BeamObject.CreateBeam(intensity, BeamColor.NORMAL, Player.instance);
		beam.SetOrigin(from);
		beam.SetDirection(direction);
		beam.Act();
		LevelDummyHolder.instance.NewBeam_Event += () => { if (beam) beam.Act(); };
		return beam;
	}

	[Fact]
	public void CollectorShootsOnlyWhileBothInputsAreLit()
	{
		StartLevelWith(level => Collector(level));
		CollectorController collector = Object.FindObjectOfType<CollectorController>();
		System.Func<BeamObject> output = () => Object.FindObjectsOfType<BeamObject>().FirstOrDefault(b => b.sourceObject == (IControlable)collector);
		BeamObject west = Shoot(new Vector3(-200f, 30f, -250f), Vector3.right, BeamIntensity.FAT);
		Play.StepSeconds(1f);
		Assert.Same(collector, west.targetObject);
		Assert.Null(output());
		BeamObject east = Shoot(new Vector3(200f, 30f, -250f), Vector3.left, BeamIntensity.FAT);
		Until(() => output() != null, "collector shoots");
		BeamObject shot = output();
		Assert.Equal(BeamColor.COLOR2, shot.Colour);
		Assert.Equal(BeamIntensity.FAT, shot.Intensity);
		Assert.True(Vector3.Angle(Vector3.back, shot.direction) < 0.5f);
		east.DestroySelf();
		Play.StepSeconds(0.5f);
		Assert.Null(output());
		Assert.Empty(Host.Errors);
	}

	static T Place<T>(GameObject level, string name) where T : LevelObject
	{
		var go = Go(name, level.transform, 0f, 0f, -250f);
		T o = go.AddComponent<T>();
		o.GUID = name;
		o.haloProxyParams = new HaloProxyParams { activationTime = 0.5f, activeSize = 100f, fullSize = 200f };
		o.rootPlaces = new Transform[0];
		return o;
	}

	static BeamObject Output(LevelObject source)
	{
		return Object.FindObjectsOfType<BeamObject>().FirstOrDefault(b => b.sourceObject == (IControlable)source);
	}

	[Fact]
	public void HoarderChargesBeforeItShootsAndShinesOnAfterTheBeamGoes()
	{
		StartLevelWith(level =>
		{
			HoarderObject h = Place<HoarderObject>(level, "Hoarder");
			var control = h.gameObject.AddComponent<ControlProxy>();
			control.controlCaps = ControlType.STATIC;
			control.TelepotrPoint = new ControlProxy.TransformPair[0];
			control.waypoints = new WaypointProxy[0];
			TouchCollider(h.transform, control, 80f);
			var body = Go("Body", h.transform, 0f, 30f, 0f);
			Box(body, 60f, 60f, 60f);
			body.AddComponent<BeamRecieverHolder>().reciever = h;
			h.animModel = h.animStatic = Proxy(h.gameObject, "ActivateHandler", "activation");
			h.outputPimple = Go("Pimple", h.transform, 0f, 30f, -40f).transform;
			h.uvMover = Child<TextureMover>(h.transform, "UV");
			h.uvMover.objects = new[] { Quad(Go("Glowing", h.uvMover.transform)).gameObject };
			Wire(h, 3, "uvMover");
		});
		HoarderObject hoarder = Object.FindObjectOfType<HoarderObject>();
		BeamObject input = Shoot(new Vector3(-200f, 30f, -250f), Vector3.right, BeamIntensity.FAT);
		Until(() => hoarder.objectState == LevelObjectState.ACTIVATED, "hoarder wakes");
		Vector3 tap = hoarder.transform.position + Vector3.up * 30f;
		Play.Tap(tap);
		Assert.Null(Output(hoarder));
		Play.StepSeconds(1.5f);
		Play.Tap(tap);
		BeamObject shot = Output(hoarder);
		Assert.NotNull(shot);
		Assert.Equal(BeamIntensity.FAT, shot.Intensity);
		Assert.True(Vector3.Angle(Vector3.back, shot.direction) < 0.5f);
		input.DestroySelf();
		Play.StepSeconds(5f);
		Assert.NotNull(Output(hoarder));
		Until(() => Output(hoarder) == null, "the charge runs out", 8f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BlackHoleSwallowsAStraightBeamAndBendsAPassingOne()
	{
		StartLevelWith(level =>
		{
			BlackHoleObject h = Place<BlackHoleObject>(level, "BlackHole");
			h.animModel = Proxy(h.gameObject, "ActivateHandler", "activation");
			h.animSpiralModel = Proxy(Go("Spiral", Go("SpiralRoot", h.transform).transform));
			h.animSpiralModel2 = Proxy(Go("Spiral2", Go("SpiralRoot2", h.transform).transform));
			h.beamCollider = Go("Horizon", h.transform, 0f, 30f, 0f).AddComponent<CapsuleCollider>();
			h.beamCollider.gameObject.AddComponent<BeamRecieverHolder>().reciever = h;
			Wire(h);
		});
		BlackHoleObject hole = Object.FindObjectOfType<BlackHoleObject>();
		BeamObject straight = Shoot(new Vector3(-300f, 30f, -250f), Vector3.right);
		Until(() => hole.objectState == LevelObjectState.ACTIVATED, "black hole wakes");
		BeamObject passing = Shoot(new Vector3(-300f, 30f, -210f), Vector3.right);
		Play.StepSeconds(1f);
		Assert.Same(hole, straight.targetObject);
		Assert.Null(straight.reflection);
		Assert.Same(hole, passing.targetObject);
		Assert.NotNull(passing.reflection);
		Vector3 bent = passing.reflection.direction;
		Assert.True(bent.z < -0.05f, "bent towards the hole: " + bent);
		Assert.True(Vector3.Angle(Vector3.right, bent) > 5f);
		Assert.Empty(Host.Errors);
	}
}
