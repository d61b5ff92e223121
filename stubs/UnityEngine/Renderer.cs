// Stand-in for Unity's Renderer (UnityEngine): materials and world bounds as data; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// The first read of materials or write of material copies the shared materials for this
	/// renderer, tracked by the owner id; bounds transforms the 8 corners of the local box and
	/// keeps their world minimum and maximum.
	/// </summary>
	public class Renderer : Component
	{
		private Material[] _materials = new Material[0];
		private int _materialsOwner;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				Material[] mats = _materials.Length > 1 ? (Material[])_materials.Clone() : new Material[1];
				mats[0] = value;
				_materials = mats;
				_materialsOwner = 0;
			}
		}

		public Material material
		{
			get { return materials.Length > 0 ? _materials[0] : null; }
			set
			{
				sharedMaterial = value;
				_materialsOwner = GetInstanceID();
			}
		}

		// the first use copies the shared materials for this renderer alone (a clone of it copies them again)
		public Material[] materials
		{
			get
			{
				if (_materialsOwner != GetInstanceID())
				{
					_materials = System.Array.ConvertAll(_materials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
					_materialsOwner = GetInstanceID();
				}
				return (Material[])_materials.Clone();
			}
		}

		internal virtual Mesh boundsMesh { get { return null; } }

		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				TextMesh text = GetComponent<TextMesh>();
				Mesh mesh = boundsMesh;
				if (text != null)
					text.LocalBox(out min, out max);
				else if (mesh != null)
				{
					min = mesh.bounds.min;
					max = mesh.bounds.max;
				}
				else
					return new Bounds(transform.position, Vector3.zero);
				Vector3 wMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), wMax = -wMin;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
					wMin = Vector3.Min(wMin, p);
					wMax = Vector3.Max(wMax, p);
				}
				return new Bounds((wMin + wMax) * 0.5f, wMax - wMin);
			}
		}
	}
}
