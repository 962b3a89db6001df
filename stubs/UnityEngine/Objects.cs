// Stand-in for the Unity engine's objects: Object, GameObject, Component, Transform, MonoBehaviour
// and the components the scripts use. Only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var copies = new Dictionary<Object, Object>();
			Copy(source, null, copies);
			foreach (Component c in copies.Values.OfType<Component>())
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object copy))
							f.SetValue(c, copy);
			return copies[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies) {
			var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components.Skip(1))
				copies[c] = copy.Add(c.CopyFor(copy));
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, copy.transform, copies);
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) {
			// Destroying a component or any other non-GameObject does nothing here; Unity removes
			// a destroyed component from its object.
			if (obj is GameObject g) Engine.doomed.Add(g);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = (Transform)Add(new Transform());
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes; Unity also calls OnDisable or OnEnable on the object's scripts.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		internal Component Add(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		// Calls the method on every script of this object that has it.
		public void SendMessage(string methodName, object value = null) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				Engine.Call(b, methodName, value);
		}

		public static GameObject Find(string name) { return Engine.Live().FirstOrDefault(g => g.name == name); }

		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Live().FirstOrDefault(g => g.tag == tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().Where(g => g.tag == tag).ToArray(); }
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		/// <summary>
		/// Copies every field, private and non-serialized ones included; Unity's Instantiate copies
		/// only serialized fields and leaves the rest as a new instance would have them.
		/// </summary>
		internal virtual Component CopyFor(GameObject owner) { return (Component)MemberwiseClone(); }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal List<Transform> children = new List<Transform>();
		Transform mParent;

		// Setting the parent keeps the world position and rotation, as in Unity.
		public Transform parent {
			get { return mParent; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (mParent != null) mParent.children.Remove(this);
				mParent = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return mParent == null ? localPosition : mParent.position + mParent.rotation * localPosition; }
			set { localPosition = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * (value - mParent.position); }
		}

		public Quaternion rotation {
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs the coroutine at once up to its first yield; the engine resumes it after that.
		public void StartCoroutine(IEnumerator routine) { Engine.Resume(new Engine.Routine { owner = this, body = routine }); }

		public void StopAllCoroutines() { Engine.routines.RemoveAll(r => r.owner == this); }

		internal override Component CopyFor(GameObject owner) {
			var copy = (MonoBehaviour)base.CopyFor(owner);
			copy.started = false;
			return copy;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Camera : Component {
		public static Camera main {
			get {
				GameObject g = GameObject.FindGameObjectWithTag("MainCamera");
				return g == null ? null : g.GetComponent<Camera>();
			}
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material {
		public Texture mainTexture;
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { }
	}

	public class AudioClip : Object {
	}

	// There is no sound device: a one-shot plays nothing.
	public class AudioSource : Component {
		public void PlayOneShot(AudioClip clip) { }
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
