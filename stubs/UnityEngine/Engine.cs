// Stand-in for the Unity engine's player loop: it holds the scene, steps simulated frames at a fixed
// 1/60 s (Start, FixedUpdate, physics, Update, coroutines, LateUpdate, OnGUI, Destroy, level load)
// and prints what the game shows. The host builds the scenes and drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {

	public static class Engine {
		public const float step = 1f / 60f;
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static TextWriter output = Console.Out;
		public static bool quit;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static List<Touch> touches = new List<Touch>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> doomed = new List<GameObject>();
		internal static HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
		internal static string levelToLoad;
		internal static Dictionary<Rect, string> labels = new Dictionary<Rect, string>();
		static Dictionary<Rect, string> labelsBefore = new Dictionary<Rect, string>();
		internal static List<Routine> routines = new List<Routine>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int frame;

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int nextFrame;
			public double until;
		}

		// Empties the engine, as a new start of the program would.
		public static void Reset() {
			objects.Clear(); doomed.Clear(); routines.Clear(); touching.Clear(); resources.Clear();
			labels.Clear(); labelsBefore.Clear(); keys.Clear(); keysBefore.Clear(); touches.Clear();
			PlayerPrefs.values.Clear();
			frame = 0;
			Time.time = 0;
			quit = false;
			levelToLoad = null;
		}

		public static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed && g.activeInHierarchy); }

		// Takes a prefab or its hierarchy out of the scene: it stays as an asset to copy.
		public static void MakeAsset(GameObject g) {
			objects.Remove(g);
			foreach (Transform child in g.transform.children) MakeAsset(child.gameObject);
		}

		public static void LoadLevel(string name) {
			foreach (GameObject g in objects) Kill(g);
			objects.Clear();
			routines.Clear();
			touching.Clear();
			Application.loadedLevelName = name;
			scenes[name]();
		}

		public static void Step() {
			Time.time = frame * step;
			Time.deltaTime = step;
			List<MonoBehaviour> pending;
			while ((pending = Scripts().Where(b => !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour b in pending) { b.started = true; Call(b, "Start"); }
			List<MonoBehaviour> scripts = Scripts();
			// FixedUpdate runs once per frame here, before physics and with the 1/60 s step; Unity
			// runs it on its own fixed timestep, 0.02 s by default, zero or more times per frame.
			CallAll(scripts, "FixedUpdate");
			Physics();
			CallAll(scripts, "Update");
			foreach (Routine r in routines.ToList())
				if (!Alive(r.owner)) routines.Remove(r);
				else if (routines.Contains(r) && frame >= r.nextFrame && Time.time + 1e-4 >= r.until) Resume(r);
			CallAll(scripts, "LateUpdate");
			labels.Clear();
			CallAll(scripts, "OnGUI");
			foreach (var l in labels.Where(l => !labelsBefore.TryGetValue(l.Key, out string s) || s != l.Value))
				Debug.Log("GUI \"" + l.Value + "\"");
			foreach (var l in labelsBefore.Where(l => !labels.ContainsKey(l.Key)))
				Debug.Log("GUI \"" + l.Value + "\" gone");
			labelsBefore = new Dictionary<Rect, string>(labels);
			keysBefore = new HashSet<KeyCode>(keys);
			foreach (GameObject g in doomed.ToList()) Kill(g);
			doomed.Clear();
			objects.RemoveAll(g => g.destroyed);
			frame++;
			if (levelToLoad != null) {
				string name = levelToLoad;
				levelToLoad = null;
				LoadLevel(name);
			}
		}

		static bool Alive(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Scripts() {
			return Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static void CallAll(List<MonoBehaviour> scripts, string method) {
			foreach (MonoBehaviour b in scripts)
				if (Alive(b)) Call(b, method);
		}

		internal static void Call(MonoBehaviour b, string method, object arg = null) {
			var key = (b.GetType(), method);
			if (!methods.TryGetValue(key, out MethodInfo m))
				methods[key] = m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) return;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// Runs a coroutine up to its next yield: null or a number waits a frame, WaitForSeconds its time.
		internal static void Resume(Routine r) {
			if (!routines.Contains(r)) routines.Add(r);
			if (!r.body.MoveNext()) {
				routines.Remove(r);
				return;
			}
			r.nextFrame = frame + 1;
			r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		// Rigidbodies move by their velocity; colliders that have just come to overlap get OnTriggerEnter.
		static void Physics() {
			foreach (Rigidbody rb in Live().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
				rb.transform.position += rb.velocity * step;
			List<BoxCollider> boxes = Live().Where(g => !doomed.Contains(g)).SelectMany(g => g.components.OfType<BoxCollider>()).ToList();
			var now = new HashSet<(Collider, Collider)>();
			var entered = new List<(Collider, Collider)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
					if (Overlap(boxes[i], boxes[j])) {
						now.Add((boxes[i], boxes[j]));
						if (!touching.Contains((boxes[i], boxes[j]))) entered.Add((boxes[i], boxes[j]));
					}
			touching = now;
			// Every pair of overlapping box colliders gets OnTriggerEnter here, whatever their
			// objects carry; Unity sends it only when one of the colliders is a trigger and at
			// least one of the two objects has a Rigidbody.
			foreach (var (a, b) in entered)
				if (!doomed.Contains(a.gameObject) && !doomed.Contains(b.gameObject)) {
					a.gameObject.SendMessage("OnTriggerEnter", b);
					b.gameObject.SendMessage("OnTriggerEnter", a);
				}
		}

		static bool Overlap(BoxCollider a, BoxCollider b) {
			Vector3 d = a.transform.position - b.transform.position;
			return Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y && Math.Abs(d.z) * 2 < a.size.z + b.size.z;
		}

		static void Kill(GameObject g) {
			if (g.destroyed) return;
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			if (g.transform.parent != null && !g.transform.parent.destroyed) g.transform.parent.children.Remove(g.transform);
			foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
		}
	}

	public static class Debug {
		// Each line is led by the simulated time.
		public static void Log(object message) { Engine.output.WriteLine("{0,7:F2}  {1}", Time.time, message); }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}
}
