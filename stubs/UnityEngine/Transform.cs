// Stand-in for Unity's Transform (UnityEngine): hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentInternal;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		/// <summary>
		/// This property can only be written here; Unity's localEulerAngles can also be read.
		/// </summary>
		public Vector3 localEulerAngles { set { _localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return ReferenceEquals(parentInternal, null) ? _localPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = ReferenceEquals(parentInternal, null) ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return ReferenceEquals(parentInternal, null) ? _localRotation : parentInternal.rotation * _localRotation; }
			set { _localRotation = ReferenceEquals(parentInternal, null) ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
		}
		/// <summary>
		/// This is just the per-axis product of the local scales up the parent chain, ignoring
		/// rotation; Unity derives lossyScale from the world matrix, so under a rotated parent with
		/// non-uniform scale the two differ.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				if (ReferenceEquals(parentInternal, null)) return _localScale;
				Vector3 p = parentInternal.lossyScale;
				return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return ReferenceEquals(parentInternal, null) ? local : parentInternal.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 point) { return localToWorldMatrix.MultiplyPoint3x4(point); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformPoint(Vector3 point) { return worldToLocalMatrix.MultiplyPoint3x4(point); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo) { Turn(Quaternion.Euler(eulerAngles), relativeTo); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Turn(Quaternion.Euler(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(Vector3 axis, float angle) { Turn(Quaternion.AngleAxis(angle, axis), Space.Self); }
		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public void Translate(float x, float y, float z) { position += TransformDirection(new Vector3(x, y, z)); }

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public Transform parent
		{
			get { return parentInternal; }
			set
			{
				if (ReferenceEquals(value, parentInternal)) return;
				for (Transform t = value; !ReferenceEquals(t, null); t = t.parentInternal)
					if (ReferenceEquals(t, this)) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				if (!ReferenceEquals(parentInternal, null)) parentInternal.children.Remove(this);
				parentInternal = value;
				if (!ReferenceEquals(value, null))
				{
					value.children.Add(this);
					Vector3 ps = value.lossyScale;
					scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				_localScale = scale;
				rotation = rot;
				position = pos;
				Host.ParentChanged(this, wasActive);
			}
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.parentInternal, null)) t = t.parentInternal;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (ReferenceEquals(t, null)) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
