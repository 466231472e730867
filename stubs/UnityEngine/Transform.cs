// Stand-in for the Unity engine (Unity 4): Transform with the hierarchy and real local/world maths.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		[SerializeField] Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>Assigning keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return m_Parent; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				AttachTo(value);
				position = p;
				rotation = r;
				m_LocalScale = value == null ? s : Divide(s, value.lossyScale);
				Host.Refresh(gameObject);
			}
		}

		internal void AttachTo(Transform p) {
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return children.Count; } }

		/// <summary>Throws when out of range, as Unity does.</summary>
		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count)
				throw new UnityException("Transform child out of bounds");
			return children[index];
		}

		/// <summary>A direct child by name, or a path of names separated by '/'.</summary>
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Enumerates a snapshot of the children taken when the loop starts, so children added,
		/// removed or reparented inside the loop do not change which ones it visits. Unity's
		/// enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal IEnumerable<Transform> Subtree() {
			yield return this;
			foreach (Transform c in children.ToArray())
				foreach (Transform d in c.Subtree())
					yield return d;
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Matrix4x4 worldToLocalMatrix {
			get {
				Quaternion inv = Quaternion.Inverse(m_LocalRotation);
				Vector3 s = Divide(Vector3.one, m_LocalScale);
				Vector3 t = Vector3.Scale(s, inv * -m_LocalPosition);
				Matrix4x4 own = Matrix4x4.Build(Vector3.Scale(s, inv * Vector3.right), Vector3.Scale(s, inv * Vector3.up),
					Vector3.Scale(s, inv * Vector3.forward), t);
				return m_Parent == null ? own : own * m_Parent.worldToLocalMatrix;
			}
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle) {
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		/// <summary>Turns around a local axis by an angle in radians.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle) {
			localRotation = m_LocalRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}

	public class UnityException : System.Exception {
		public UnityException(string message) : base(message) { }
	}
}
