// The host's building blocks: blank placeholders for the game's art, made with the stand-in engine.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Makes the blank objects, meshes, materials and clips that scenes are assembled from; each method
/// returns what it added, so calls nest, as in Quad(Go(...)).
/// </summary>
public static class Build
{
	// every clip name the scripts play; clips that end an activation tell the object so, as the game's animations do
	public static readonly string[] ClipNames = { "activation", "activate", "idle", "open", "charge", "born", "StaticQuake", "grow", "hide",
		"active", "wakeUP", "final", "pulse", "sneeze", "color", "stage1", "stage2", "stage3", "stage4", "stage5", "jump",
		"idle0", "idle1", "idle2", "Left", "Right", "0", "1", "2", "3" };

	/// <summary>
	/// One quad mesh built once when the class is first used; every renderer from Quad shares it as
	/// sharedMesh, so a change to it shows on all of them.
	/// </summary>
	public static Mesh QuadMesh = MakeQuad();

	public static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, string layer = null)
	{
		var go = new GameObject(name);
		// The parent is set before the position, so x, y and z are local to the parent, or world
		// coordinates when there is none.
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		if (layer != null)
			go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	public static T Child<T>(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f) where T : Component
	{
		// The new child carries only the requested component, and that component is returned
		// instead of its GameObject.
		return Go(name, parent, x, y, z).AddComponent<T>();
	}

	public static Material BlankMaterial(string name)
	{
		// Each call makes a separate material, named so that objects can be told apart by it.
		return new Material(Shader.Find("Diffuse")) { name = name };
	}

	public static MeshRenderer Quad(GameObject go, string material = null)
	{
		go.AddComponent<MeshFilter>().sharedMesh = QuadMesh;
		var renderer = go.AddComponent<MeshRenderer>();
		// The mesh is shared, but the material is new per object and named after `material`, or
		// after the object when `material` is null.
		renderer.sharedMaterial = BlankMaterial(material ?? go.name);
		return renderer;
	}

	public static TextMesh Text(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		var go = Go(name, parent, x, y, z);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	public static BoxCollider Box(GameObject go, float sx, float sy, float sz, bool trigger = false)
	{
		var collider = go.AddComponent<BoxCollider>();
		collider.size = new Vector3(sx, sy, sz);
		collider.isTrigger = trigger;
		return collider;
	}

	public static AnimationClip Clip(string name, float length, string endEvent = null)
	{
		var clip = new AnimationClip(name, length);
		// Every clip whose name starts with "idle" loops: "idle", "idle0", "idle1" and "idle2" in
		// ClipNames.
		if (name.StartsWith("idle"))
			clip.wrapMode = WrapMode.Loop;
		if (endEvent != null)
			clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
		return clip;
	}

	// an Animation with every clip the scripts name; `endEvent` goes at the end of the clips in `evented`
	public static Animation Anim(GameObject go, string endEvent = null, params string[] evented)
	{
		var anim = go.AddComponent<Animation>();
		foreach (string name in ClipNames)
			anim.AddClip(Clip(name, name == "final" ? 1.5f : 0.6f, Array.IndexOf(evented, name) >= 0 ? endEvent : null), name);
		return anim;
	}

	public static AnimationProxy Proxy(GameObject go, string endEvent = null, params string[] evented)
	{
		// The Animation goes on the same object, where the proxy's GetComponentInChildren lookup
		// includes the object itself.
		Anim(go, endEvent, evented);
		return go.AddComponent<AnimationProxy>();
	}

	// a TextureMover over a blank `part` of its own
	public static TextureMover Mover(Transform parent, string name, string part)
	{
		var mover = Child<TextureMover>(parent, name);
		// The part quad is a child of the mover and is the only entry in `objects`.
		mover.objects = new[] { Quad(Go(part, mover.transform)).gameObject };
		return mover;
	}

	// a GolButton (GUI layer) sending `method` to `target` when tapped
	public static GolButton Button(Transform parent, string name, GameObject target, string method, float x, float y, float z, Type type = null)
	{
		var go = Go(name, parent, x, y, z, "GUI");
		// A 90 by 10 by 50 box gives the tap a collider to land on; Play.Tap aims at the centre of
		// its bounds.
		Box(go, 90f, 10f, 50f);
		Go("button_body", go.transform);
		// The "ON" body starts inactive, so only the plain body shows.
		Go("button_body_ON", go.transform).SetActive(false);
		Text(go.transform, "label");
		// `type` allows a GolButton subclass; a type that is not a GolButton makes the cast throw.
		var button = (GolButton)go.AddComponent(type ?? typeof(GolButton));
		button.target = target;
		// The down and helper methods are left empty, so the tap's method is carried by invokeOnUp
		// alone, which is also the field Play.FindButton matches.
		button.invokeOnDown = button.helperMethod = "";
		button.invokeOnUp = method;
		return button;
	}

	// a collider on the touch layer that hands touches to `listener`
	public static GameObject TouchCollider(Transform parent, InputListener listener, float size, string name = "TouchCollider")
	{
		// The object sits 30 units up and its box is 60 tall, so it spans y 0 to 60 relative to
		// the parent.
		var go = Go(name, parent, 0f, 30f, 0f, "TouchCollider");
		Box(go, size, 60f, size);
		go.AddComponent<InputListenerHolder>().listener = listener;
		return go;
	}

	// fills a script's empty public fields with blank children, as an artist's prefab would have them
	public static T Wire<T>(T c, int arrayLength = 3, params string[] skip) where T : Component
	{
		// Only public instance fields are looked at; private and static fields keep whatever they
		// hold.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object v = f.GetValue(c);
			// A field counts as empty when it is null or holds a UnityEngine.Object that tests
			// false; filled fields and names listed in `skip` are left alone.
			if (Array.IndexOf(skip, f.Name) < 0 && (v == null || (v is UnityEngine.Object o && !o)))
				f.SetValue(c, Blank(f.FieldType, f.Name, c.transform, arrayLength));
		}
		return c;
	}

	public static object Blank(Type t, string name, Transform parent, int arrayLength)
	{
		// Strings get "" and not null.
		if (t == typeof(string))
			return "";
		if (t.IsArray)
		{
			Type elementType = t.GetElementType();
			// An array gets `arrayLength` elements named by appending the index: a field "stars"
			// with length 3 gives stars0, stars1 and stars2. Nested arrays use the same length.
			Array array = Array.CreateInstance(elementType, arrayLength);
			for (int i = 0; i < arrayLength; i++)
				array.SetValue(Blank(elementType, name + i, parent, arrayLength), i);
			return array;
		}
		if (t == typeof(GameObject))
			return Go(name, parent);
		if (t == typeof(Transform))
			return Go(name, parent).transform;
		if (t == typeof(TextMesh))
			return Text(parent, name);
		if (t == typeof(Animation))
			return Anim(Go(name, parent));
		if (t == typeof(AnimationProxy))
			return Proxy(Go(name, parent));
		if (t == typeof(AnimationClip))
			return Clip(name, 1f);
		// A request for a plain Renderer is answered with a MeshRenderer on a quad.
		if (t == typeof(MeshRenderer) || t == typeof(Renderer))
			return Quad(Go(name, parent));
		if (t == typeof(Collider) || t == typeof(BoxCollider))
			return Box(Go(name, parent, 0f, 0f, 0f, "Ignore Raycast"), 50f, 50f, 50f, true);
		// Any other concrete component from the engine's own assembly goes on a fresh child;
		// components from other assemblies fall through to the checks below.
		if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Component).Assembly)
			return Go(name, parent).AddComponent(t);
		// Plain classes with a parameterless constructor are created. Everything else gets null,
		// and the field stays empty.
		if (!typeof(UnityEngine.Object).IsAssignableFrom(t) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(t);
		return null;
	}

	static Mesh MakeQuad()
	{
		var mesh = new Mesh();
		// A unit square in the XZ plane, centred on the origin, with its UVs running 0 to 1 along
		// x and z.
		mesh.vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f) };
		mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		// The bounds are recalculated after the vertices are set, so the bounds match the quad.
		mesh.RecalculateBounds();
		return mesh;
	}
}
