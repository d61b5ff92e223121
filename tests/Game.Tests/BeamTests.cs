// Beams (J6) on level 1-1: colour shields, lenses, the collector, the hoarder, the black hole and energy.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Build;

/// <summary>
/// Each test builds level 1-1 through StartLevel, adds or changes an object in the `change`
/// callback before the level's objects wake, and checks beams as they are recast over simulated
/// frames.
/// </summary>
public class BeamTests : GameTest
{
	// an object of type T below the mirror, with the defaults of the level's objects
	static T Place<T>(GameObject level, string name) where T : LevelObject
	{
		T placed = Go(name, level.transform, 0f, 0f, -250f).AddComponent<T>();
		Scenes.Defaults(placed);
		return placed;
	}

	static BeamObject Output(LevelObject source)
	{
		// Matches the beam whose source is the given object; no match gives null, which the tests
		// read as the object not shooting.
		return Object.FindObjectsOfType<BeamObject>().FirstOrDefault(b => b.sourceObject == (IControlable)source);
	}

	// a beam the way a source object makes one, from `from` along `direction`, recast on every new beam as sources do
	static BeamObject Shoot(Vector3 from, Vector3 direction, BeamIntensity intensity = BeamIntensity.NORMAL)
	{
		// The beam is owned by Player.instance, like the player's own beam, and Act casts it once
		// straight away.
		BeamObject beam = BeamObject.CreateBeam(intensity, BeamColor.NORMAL, Player.instance);
		beam.SetOrigin(from);
		beam.SetDirection(direction);
		beam.Act();
		// Every new beam in the level recasts this one, so it follows objects whose state changed;
		// once the beam is destroyed, Unity's bool conversion of `beam` is false and the handler
		// does nothing, though it stays subscribed.
		LevelDummyHolder.instance.NewBeam_Event += () => { if (beam) beam.Act(); };
		return beam;
	}

	[Theory]
	[InlineData(BeamColor.NORMAL, true)]
	[InlineData(BeamColor.COLOR1, false)]
	public void ColourShieldPassesItsOwnColourAndStopsOthers(BeamColor mirrorColour, bool lit)
	{
		StartLevel(change: level =>
		{
			// Set in the callback so the mirror has its colour settings before it wakes; the
			// assertion below checks that it made its colour shield.
			MirrorObject levelMirror = level.GetComponentInChildren<MirrorObject>();
			levelMirror.isColorDependent = true;
			levelMirror.dependColor = mirrorColour;
		});
		MirrorObject mirror = Object.FindObjectOfType<MirrorObject>();
		Assert.NotNull(mirror.colorShield);
		Play.AimAtMirror();
		Play.StepSeconds(2f);
		BeamObject beam = Player.instance.initialBeam;
		// With a NORMAL dependColor the mirror is lit and reflects; with COLOR1 there is no
		// reflection and the beam stops on the shield's own collider.
		Assert.Equal(lit, mirror.objectState == LevelObjectState.ACTIVATED);
		Assert.Equal(lit, beam.reflection != null);
		if (!lit)
			Assert.Same(mirror.colorShield.gameObject, beam.currentHitInfo.collider.gameObject);
	}

	// a lens half way from the player to the mirror, facing the player's beam, as a level prefab would have it
	static GlassObject Lens(GameObject level, GlassObject.GlassType type)
	{
		Vector3 from = Scenes.PlayerPos, to = Scenes.MirrorPos;
		var go = Go("Lens", level.transform);
		// Midway between player and mirror, and LookRotation(from - to) turns the lens's forward
		// towards the player, so the aimed beam meets it head on.
		go.transform.position = (from + to) * 0.5f;
		go.transform.rotation = Quaternion.LookRotation(from - to);
		var glass = go.AddComponent<GlassObject>();
		glass.type = type;
		Scenes.Control(go, ControlType.STATIC);
		// One proxy serves as both animModel and animStatic.
		glass.animModel = glass.animStatic = Proxy(go, "ActivateHandler", "activation");
		glass.glow = Go("Glow", go.transform).transform;
		var rotation = Go("Rotation", go.transform);
		glass.surface1 = Go("surface", rotation.transform, 0f, 30f, 10f).transform;
		glass.surface2 = Go("surface", rotation.transform, 0f, 30f, -10f).transform;
		Box(glass.surface1.gameObject, 60f, 60f, 4f);
		Box(glass.surface2.gameObject, 60f, 60f, 2f);
		// Only surface1 carries a BeamRecieverHolder, so beams are received through that box;
		// surface2 has a collider but no receiver.
		glass.surface1.gameObject.AddComponent<BeamRecieverHolder>().reciever = glass;
		Scenes.Defaults(glass);
		return glass;
	}

	/// <summary>
	/// A plain lens makes the beam FAT and keeps its type NORMAL; an ice or dark lens changes the
	/// beam's type and keeps its intensity NORMAL.
	/// </summary>
	[Theory]
	[InlineData(GlassObject.GlassType.LENS, BeamType.NORMAL, BeamIntensity.FAT)]
	[InlineData(GlassObject.GlassType.ICE_LENS, BeamType.ICE, BeamIntensity.NORMAL)]
	[InlineData(GlassObject.GlassType.DARK_LENS, BeamType.DARK, BeamIntensity.NORMAL)]
	public void LensPassesTheBeamOnAsItsKind(GlassObject.GlassType type, BeamType rayType, BeamIntensity intensity)
	{
		StartLevel(change: level => Lens(level, type));
		GlassObject lens = Object.FindObjectOfType<GlassObject>();
		Play.AimAtMirror();
		BeamObject beam = Player.instance.initialBeam;
		Until(() => beam.reflection != null, "the lens passes the beam on");
		Assert.Same(lens, beam.targetObject);
		Assert.Equal(rayType, beam.reflection.RayType);
		Assert.Equal(intensity, beam.reflection.Intensity);
		// The passed beam keeps its direction to within half a degree, and only the ice and dark
		// lenses have a BeamShield with an enabled collider.
		Assert.True(Vector3.Angle(beam.direction, beam.reflection.direction) < 0.5f);
		Assert.Equal(type != GlassObject.GlassType.LENS, lens.GetComponentInChildren<BeamShield>() != null && lens.GetComponentInChildren<BeamShield>().collider.enabled);
		Until(() => Object.FindObjectOfType<MirrorObject>().objectState == LevelObjectState.ACTIVATED, "the passed beam reaches the mirror");
	}

	// a collector below the mirror: two input surfaces facing west and east, its output to the south
	static CollectorController Collector(GameObject level)
	{
		var collector = Place<CollectorController>(level, "Collector");
		var go = collector.gameObject;
		// The output takes the collector's own COLOR2, not the NORMAL colour of the beams that
		// Shoot feeds in.
		collector.beamColor = BeamColor.COLOR2;
		collector.inputSurface1 = Go("inputSurface1", go.transform, -30f, 30f, 0f).transform;
		collector.inputSurface2 = Go("inputSurface2", go.transform, 30f, 30f, 0f).transform;
		foreach (Transform input in new[] { collector.inputSurface1, collector.inputSurface2 })
		{
			// Each input box is thin along x and deep along z, so it faces a beam travelling along
			// x from the west or from the east.
			Box(input.gameObject, 4f, 60f, 40f);
			input.gameObject.AddComponent<BeamRecieverHolder>().reciever = collector;
		}
		collector.outputSurface = Go("Output", go.transform, 0f, 30f, -40f).transform;
		collector.uvMuver = Mover(go.transform, "UV", "Glowing");
		Wire(collector);
		return collector;
	}

	[Fact]
	public void CollectorShootsOnlyWhileBothInputsAreLit()
	{
		StartLevel(change: level => Collector(level));
		CollectorController collector = Object.FindObjectOfType<CollectorController>();
		// The west beam travels +x at y 30, z -250 and the east beam -x along the same line; one
		// lit input is not enough, both make the collector shoot FAT towards Vector3.back, and
		// destroying the east beam stops it within half a second.
		BeamObject west = Shoot(new Vector3(-200f, 30f, -250f), Vector3.right, BeamIntensity.FAT);
		Play.StepSeconds(1f);
		Assert.Same(collector, west.targetObject);
		Assert.Null(Output(collector));
		BeamObject east = Shoot(new Vector3(200f, 30f, -250f), Vector3.left, BeamIntensity.FAT);
		Until(() => Output(collector) != null, "collector shoots");
		BeamObject shot = Output(collector);
		Assert.Equal(BeamColor.COLOR2, shot.Colour);
		Assert.Equal(BeamIntensity.FAT, shot.Intensity);
		Assert.True(Vector3.Angle(Vector3.back, shot.direction) < 0.5f);
		east.DestroySelf();
		Play.StepSeconds(0.5f);
		Assert.Null(Output(collector));
	}

	[Fact]
	public void HoarderChargesBeforeItShootsAndShinesOnAfterTheBeamGoes()
	{
		StartLevel(change: level =>
		{
			HoarderObject placed = Place<HoarderObject>(level, "Hoarder");
			// STATIC control, with the body box as the part that receives the beam and takes the
			// taps.
			Scenes.Control(placed.gameObject, ControlType.STATIC);
			var body = Go("Body", placed.transform, 0f, 30f, 0f);
			Box(body, 60f, 60f, 60f);
			body.AddComponent<BeamRecieverHolder>().reciever = placed;
			placed.animModel = placed.animStatic = Proxy(placed.gameObject, "ActivateHandler", "activation");
			placed.outputPimple = Go("Pimple", placed.transform, 0f, 30f, -40f).transform;
			placed.uvMover = Mover(placed.transform, "UV", "Glowing");
			Wire(placed);
		});
		HoarderObject hoarder = Object.FindObjectOfType<HoarderObject>();
		BeamObject input = Shoot(new Vector3(-200f, 30f, -250f), Vector3.right, BeamIntensity.FAT);
		Until(() => hoarder.objectState == LevelObjectState.ACTIVATED, "hoarder wakes");
		// Taps go 30 units up from the hoarder's position: the tap right after it wakes gives no
		// beam, and a tap 1.5 s later shoots a FAT beam to the south.
		Vector3 tap = hoarder.transform.position + Vector3.up * 30f;
		Play.Tap(tap);
		Assert.Null(Output(hoarder));
		Play.StepSeconds(1.5f);
		Play.Tap(tap);
		BeamObject shot = Output(hoarder);
		Assert.NotNull(shot);
		Assert.Equal(BeamIntensity.FAT, shot.Intensity);
		Assert.True(Vector3.Angle(Vector3.back, shot.direction) < 0.5f);
		// After the input goes, the hoarder still shoots at 5 s and must stop within the next 8,
		// so the stored charge lasts between 5 and 13 s.
		input.DestroySelf();
		Play.StepSeconds(5f);
		Assert.NotNull(Output(hoarder));
		Until(() => Output(hoarder) == null, "the charge runs out", 8f);
	}

	[Fact]
	public void BlackHoleSwallowsAStraightBeamAndBendsAPassingOne()
	{
		StartLevel(change: level =>
		{
			BlackHoleObject placed = Place<BlackHoleObject>(level, "BlackHole");
			placed.animModel = Proxy(placed.gameObject, "ActivateHandler", "activation");
			placed.animSpiralModel = Proxy(Go("Spiral", Go("SpiralRoot", placed.transform).transform));
			placed.animSpiralModel2 = Proxy(Go("Spiral2", Go("SpiralRoot2", placed.transform).transform));
			placed.beamCollider = Go("Horizon", placed.transform, 0f, 30f, 0f).AddComponent<CapsuleCollider>();
			placed.beamCollider.gameObject.AddComponent<BeamRecieverHolder>().reciever = placed;
			Wire(placed);
		});
		BlackHoleObject hole = Object.FindObjectOfType<BlackHoleObject>();
		// The straight beam runs along z -250 and ends in the hole with no reflection; the passing
		// beam, 40 further along z, is taken and sent on bent towards negative z by more than 5
		// degrees.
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
		// a beam grazing the edge of the hole's pull leaves it after its first step, from where it left
		BeamObject grazing = Shoot(new Vector3(-300f, 30f, -250f + 69.99f), Vector3.right);
		Play.StepSeconds(0.5f);
		Assert.Same(hole, grazing.targetObject);
		Assert.True((grazing.reflection.origin - new Vector3(2.8f, 30f, -180f)).magnitude < 0.5f, "leaves past the edge: " + grazing.reflection.origin);
		Assert.True(Vector3.Angle(Vector3.right, grazing.reflection.direction) < 1f);
	}

	// a mirror turned in the level reflects off the surface it turned to
	[Fact]
	public void TurnedMirrorReflectsOffItsTurnedSurface()
	{
		// Euler(0, 90, 0) turns the mirror before it wakes; a beam sent along -x from x 300 comes
		// back along +x, within a degree.
		StartLevel(change: level => level.GetComponentInChildren<MirrorObject>().transform.rotation = Quaternion.Euler(0f, 90f, 0f));
		MirrorObject mirror = Object.FindObjectOfType<MirrorObject>();
		BeamObject beam = Shoot(new Vector3(300f, 30f, 0f), Vector3.left);
		Until(() => beam.reflection != null, "the turned mirror reflects");
		Assert.Same(mirror, beam.targetObject);
		Assert.True(Vector3.Angle(Vector3.right, beam.reflection.direction) < 1f);
	}

	static Vector3 Centre(MeshFilter node)
	{
		// The mean of the mesh's vertices; with no vertices the division by zero gives NaN
		// components.
		Vector3[] v = node.mesh.vertices;
		return v.Aggregate(Vector3.zero, (a, b) => a + b) / v.Length;
	}

	// a minigame jumper lit while idle jumps on, its halo glowing and following it until it idles again
	[Fact]
	public void LitJumperJumpsWithItsHaloFollowing()
	{
		StartLevel(change: level =>
		{
			JumperController placed = Place<JumperController>(level, "Jumper");
			placed.anim = Anim(placed.gameObject);
			// Nine clips named jump0-0 to jump2-2, each 0.6 s long: for i = 5, i / 3 is 1 and i %
			// 3 is 2, giving jump1-2.
			for (int i = 0; i < 9; i++)
				placed.anim.AddClip(Clip("jump" + i / 3 + "-" + i % 3, 0.6f), "jump" + i / 3 + "-" + i % 3);
			Box(Go("Body", placed.transform, 0f, 30f, 0f), 60f, 60f, 60f).gameObject.AddComponent<BeamRecieverHolder>().reciever = placed;
			Wire(placed);
		});
		JumperController jumper = Object.FindObjectOfType<JumperController>();
		// Of every mesh named HALORenderNode, the one whose vertex centre is nearest the jumper.
		MeshFilter halo = Object.FindObjectsOfType<MeshFilter>().Where(f => f.name == "HALORenderNode")
			.OrderBy(f => (Centre(f) - jumper.transform.position).magnitude).First();
		Shoot(new Vector3(-300f, 30f, -250f), Vector3.right);
		Play.StepSeconds(0.3f);
		Vector3 before = Centre(halo);
		// Moving the jumper 50 along x must move the halo's vertex centre by 50 within one step,
		// and by then a jump clip, not idle0, is playing.
		jumper.transform.position += Vector3.right * 50f;
		Play.Step();
		Assert.Equal(50f, (Centre(halo) - before).x, 1);
		Assert.True(jumper.anim.isPlaying && !jumper.anim.IsPlaying("idle0"));
		// The halo's size is the distance between its first two vertices: above 150 during the
		// jump, back to 100 after the further four seconds.
		System.Func<float> size = () => (halo.mesh.vertices[1] - halo.mesh.vertices[0]).magnitude;
		Play.StepSeconds(0.5f);
		Assert.True(size() > 150f, "glows up through the jump");
		Play.StepSeconds(4f);
		Assert.Equal(100f, size(), 1);
	}

	// the energy's model, with its animation, below the object, as EnergyObject hides the model once lit
	[Fact]
	public void LitEnergyFliesToTheSpawnerAndIsHarvested()
	{
		// Level index 7 is registered as 1-8 and built as 1-1, so the saved energy state is then
		// read for world 0, level 7.
		StartLevel(7, level =>
		{
			EnergyObject placed = Place<EnergyObject>(level, "Energy");
			// Midway between player and mirror, so AimAtMirror sends the beam through the energy.
			placed.transform.position = (Scenes.PlayerPos + Scenes.MirrorPos) * 0.5f;
			placed.animProxy = Proxy(Go("Model", placed.transform), "ActivateHandler", "born");
			placed.rayCastCollider = Box(Go("Body", placed.transform, 0f, 30f, 0f), 60f, 60f, 60f);
			placed.rayCastCollider.gameObject.AddComponent<BeamRecieverHolder>().reciever = placed;
			// overrideEnergy with energyAmount 3 is what the final energy count of 3 checks.
			placed.overrideEnergy = true;
			placed.energyAmount = 3;
			Wire(placed);
		});
		EnergyObject energy = Object.FindObjectOfType<EnergyObject>();
		// The flight's transform is taken before the energy is destroyed, so its end position can
		// be compared with the spawner's, to within 0.1.
		Transform flight = energy.moveParticles.transform;
		Play.AimAtMirror();
		Until(() => !energy, "the energy flies to the spawner and goes");
		Assert.True((FireflyManager.spawner.transform.position - flight.position).magnitude <= 0.1f);
		Assert.Equal(3, FireflyManager.instance.energy);
		Assert.True(SaveManager.GetEnergyState(0, 7));
	}
}
