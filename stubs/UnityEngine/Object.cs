// Stand-in for the Unity engine (Unity 4): the base Object with Unity's null for destroyed objects,
// Destroy at the end of the frame, Instantiate as a deep copy, and the object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		string m_Name = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>
		/// Unity's Equals compares like the == operator, so a destroyed object equals null there.
		/// Here Equals is plain reference identity, so a destroyed object's Equals(null) gives
		/// false while == null gives true.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Takes effect at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			Host.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = Host.GameObjectOf(target);
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) {
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, position, rotation);
		}

		/// <summary>
		/// Copies the whole hierarchy with every serialized field; references that point inside the
		/// original hierarchy are pointed at the copy. Awake and OnEnable run on the copy at once.
		/// </summary>
		static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = Host.GameObjectOf(original);
			// Unity can also instantiate other objects such as materials, but this stub copies
			// only GameObjects and components and throws for anything else.
			if (source == null)
				throw new ArgumentException("Only GameObjects and components can be instantiated.");
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyTree(source, map, pairs);
			copy.name = source.name + "(Clone)";
			foreach (var pair in pairs)
				CopyFields(pair.Key, pair.Value, map);
			Transform t = copy.transform, s = source.transform;
			t.localPosition = position ?? s.position;
			t.localRotation = rotation ?? s.rotation;
			t.localScale = s.localScale;
			foreach (Transform x in t.Subtree()) x.gameObject.building = false;
			Host.Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject copy = new GameObject(source.name);
			copy.building = true;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfField = source.activeSelfField;
			map[source] = copy;
			foreach (Component c in source.components) {
				Component d = c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in source.transform.children.ToArray()) {
				GameObject cc = CopyTree(child.gameObject, map, pairs);
				cc.transform.AttachTo(copy.transform);
			}
			return copy;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || Attribute.IsDefined(f, typeof(NonSerializedAttribute))) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static bool Serializable(Type t) {
			if (t.IsArray) return Serializable(t.GetElementType());
			// Lists and arrays nest to any depth here, so a List of Lists counts as serializable
			// and is copied, though Unity's serializer skips nested lists and jagged arrays.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? string.Empty).StartsWith("System")) return false;
			return Attribute.IsDefined(t, typeof(SerializableAttribute));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) {
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Array a = v as Array;
			if (a != null) {
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			}
			IList l = v as IList;
			object copy = Activator.CreateInstance(v.GetType(), true);
			if (l != null) {
				foreach (object e in l) ((IList)copy).Add(CopyValue(e, map));
				return copy;
			}
			CopyFields(v, copy, map);
			return copy;
		}

		public static Object FindObjectOfType(Type type) {
			return FindObjectsOfType(type).FirstOrDefault();
		}

		/// <summary>Live components (or GameObjects) on active scene objects; the array has the asked element type.</summary>
		public static Object[] FindObjectsOfType(Type type) {
			return Typed(type, Host.Everything().Where(o => Host.GameObjectOf(o).inScene && Host.GameObjectOf(o).activeInHierarchy));
		}

		/// <summary>Also inactive objects and registered resources.</summary>
		public static Object[] FindObjectsOfTypeIncludingAssets(Type type) {
			return Typed(type, Host.Everything());
		}

		static Object[] Typed(Type type, IEnumerable<Object> all) {
			Object[] found = all.Where(o => type.IsInstanceOfType(o)).ToArray();
			Array r = Array.CreateInstance(type, found.Length);
			Array.Copy(found, r, found.Length);
			return (Object[])r;
		}
	}
}
