// Stand-in for the Unity engine (Unity 4): ray casts against box colliders, and rigidbodies that
// only take an explosion's push (no other simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Collider : Component {
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled {
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class MeshCollider : Collider {
		public bool convex;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1f;

		/// <summary>
		/// Pushes away from the centre (lowered by the upward modifier), fading to nothing at the radius;
		/// every mode is taken as one push.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			float distance = Vector3.Distance(transform.position, explosionPosition);
			if (distance >= explosionRadius) return;
			float force = explosionForce * (1f - distance / explosionRadius);
			velocity += (transform.position - from).normalized * (mode == ForceMode.Impulse ? force / mass : force);
		}
	}

	public static class Physics {

		public static bool Raycast(Ray ray) {
			RaycastHit hit;
			return Raycast(ray, out hit);
		}

		/// <summary>The nearest enabled box collider on an active object that the ray enters.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			bool found = false;
			foreach (BoxCollider box in Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>()) {
				float distance;
				if (!box.enabled || !Enter(box, ray, out distance) || found && distance >= hit.distance) continue;
				found = true;
				hit.collider = box;
				hit.distance = distance;
				hit.point = ray.origin + ray.direction * distance;
			}
			return found;
		}

		/// <summary>Slab test in the collider's own space; a ray starting inside does not hit.</summary>
		static bool Enter(BoxCollider box, Ray ray, out float distance) {
			Transform t = box.transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - box.center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
			distance = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(ds[i]) < 1e-9) {
					if (Math.Abs(os[i]) > hs[i]) return false;
					continue;
				}
				float a = (-hs[i] - os[i]) / ds[i], b = (hs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || near < 0) return false;
			distance = Vector3.Distance(ray.origin, t.TransformPoint(o + d * near + box.center));
			return true;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) {
			Host.ignoredCollisions.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
		}
	}
}
