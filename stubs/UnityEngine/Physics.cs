// Stand-in for Unity's Physics (UnityEngine): raycasts against the scene's colliders and trigger messages at each fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				RaycastHit hit;
				// This filter does not look at isTrigger, so trigger colliders stay candidates;
				// Unity also hits them by default, but there Physics.queriesHitTriggers can turn
				// that off.
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out hit, distance)) continue;
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		// enabled colliders of active objects
		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			}
			return list;
		}

		struct Pair
		{
			public Collider a, b;
		}

		static Dictionary<long, Pair> _touching = new Dictionary<long, Pair>();

		static Physics() { Host.OnReset += () => _touching.Clear(); }

		// called once per fixed step: OnTriggerEnter / OnTriggerStay / OnTriggerExit for pairs where one collider is a trigger
		internal static void Simulate()
		{
			List<Collider> live = LiveColliders();
			Bounds[] bounds = new Bounds[live.Count];
			for (int i = 0; i < live.Count; i++) bounds[i] = live[i].bounds;
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					// Only the trigger flag and overlap are checked here; Unity also needs a
					// Rigidbody on at least one of the two objects before it sends any trigger
					// message.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j]) || !Overlap(a, b)) continue;
					int ia = a.GetInstanceID(), ib = b.GetInstanceID();
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					now[key] = new Pair { a = a, b = b };
				}
			}
			List<KeyValuePair<string, Pair>> messages = new List<KeyValuePair<string, Pair>>();
			foreach (KeyValuePair<long, Pair> p in now)
				messages.Add(new KeyValuePair<string, Pair>(_touching.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter", p.Value));
			foreach (KeyValuePair<long, Pair> p in _touching)
			{
				// a pair that ended because a collider was disabled, deactivated or destroyed gets no exit, as in Unity
				Pair q = p.Value;
				if (!now.ContainsKey(p.Key) && live.Contains(q.a) && live.Contains(q.b))
					messages.Add(new KeyValuePair<string, Pair>("OnTriggerExit", q));
			}
			_touching = now;
			foreach (KeyValuePair<string, Pair> m in messages)
			{
				if (m.Value.a && m.Value.b) m.Value.a.gameObject.SendMessage(m.Key, m.Value.b, SendMessageOptions.DontRequireReceiver);
				if (m.Value.a && m.Value.b) m.Value.b.gameObject.SendMessage(m.Key, m.Value.a, SendMessageOptions.DontRequireReceiver);
			}
		}

		static Vector3 Support(Collider a, Collider b, Vector3 d) { return a.Support(d) - b.Support(-d); }

		// GJK: do the convex shapes share a point (does their Minkowski difference contain the origin)?
		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = a.bounds.center - b.bounds.center;
			if (d.sqrMagnitude < 1E-12f) d = Vector3.right;
			List<Vector3> s = new List<Vector3> { Support(a, b, d) };
			d = -s[0];
			for (int iter = 0; iter < 64; iter++)
			{
				if (d.sqrMagnitude < 1E-12f) return true;
				Vector3 p = Support(a, b, d);
				if (Vector3.Dot(p, d) < 0f) return false;
				s.Add(p);
				if (NextSimplex(s, ref d)) return true;
			}
			return false;
		}

		// s: simplex with the newest point last; reduces it to the part nearest the origin and sets the next search direction
		static bool NextSimplex(List<Vector3> s, ref Vector3 d)
		{
			Vector3 A = s[s.Count - 1], AO = -A;
			if (s.Count == 2)
			{
				Vector3 AB = s[0] - A;
				if (Vector3.Dot(AB, AO) > 0f) d = Vector3.Cross(Vector3.Cross(AB, AO), AB);
				else { s.RemoveAt(0); d = AO; }
				return false;
			}
			if (s.Count == 3) return Triangle(s, ref d);
			Vector3 B = s[2], C = s[1], D = s[0];
			Vector3 abc = Vector3.Cross(B - A, C - A), acd = Vector3.Cross(C - A, D - A), adb = Vector3.Cross(D - A, B - A);
			if (Vector3.Dot(abc, D - A) > 0f) abc = -abc;
			if (Vector3.Dot(acd, B - A) > 0f) acd = -acd;
			if (Vector3.Dot(adb, C - A) > 0f) adb = -adb;
			if (Vector3.Dot(abc, AO) > 0f) { s.Clear(); s.Add(C); s.Add(B); s.Add(A); return Triangle(s, ref d); }
			if (Vector3.Dot(acd, AO) > 0f) { s.Clear(); s.Add(D); s.Add(C); s.Add(A); return Triangle(s, ref d); }
			if (Vector3.Dot(adb, AO) > 0f) { s.Clear(); s.Add(B); s.Add(D); s.Add(A); return Triangle(s, ref d); }
			return true;
		}

		static bool Triangle(List<Vector3> s, ref Vector3 d)
		{
			Vector3 A = s[2], B = s[1], C = s[0], AO = -A, AB = B - A, AC = C - A;
			Vector3 abc = Vector3.Cross(AB, AC);
			if (Vector3.Dot(Vector3.Cross(abc, AC), AO) > 0f)
			{
				if (Vector3.Dot(AC, AO) > 0f)
				{
					s.Clear(); s.Add(C); s.Add(A);
					d = Vector3.Cross(Vector3.Cross(AC, AO), AC);
					return false;
				}
				s.Clear(); s.Add(B); s.Add(A);
				return NextSimplex(s, ref d);
			}
			if (Vector3.Dot(Vector3.Cross(AB, abc), AO) > 0f)
			{
				s.Clear(); s.Add(B); s.Add(A);
				return NextSimplex(s, ref d);
			}
			if (abc.sqrMagnitude < 1E-12f)
			{
				s.RemoveAt(0);
				return NextSimplex(s, ref d);
			}
			float side = Vector3.Dot(abc, AO);
			if (side == 0f) return true;
			d = side > 0f ? abc : -abc;
			return false;
		}
	}
}
