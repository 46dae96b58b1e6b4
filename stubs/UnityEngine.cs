// Stand-in for the Unity engine's core (UnityEngine), not the engine itself: only the members that
// src/ and the start call. It keeps the scene's objects, runs the frame loop in game time with
// coroutines, a plain box physics with triggers, and PlayerPrefs. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>The host's part: the scene's objects and the frame loop at a fixed step.</summary>
	public static class Engine {
		public const float step = 0.02f;
		public static int frame;
		public static float time => frame * step;
		public static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<(MonoBehaviour owner, IEnumerator body, int frame, float wake)> routines = new List<(MonoBehaviour, IEnumerator, int, float)> ();
		static List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)> ();

		public static void Clear () {
			objects.Clear ();
			routines.Clear ();
			touching.Clear ();
			frame = 0;
		}

		public static void Run (float seconds) {
			for (int n = (int)Math.Round (seconds / step); n > 0; n--) {
				Frame ();
			}
		}

		/// <summary>Awake then Start for new behaviours, FixedUpdate, a physics step, Update, then coroutines.</summary>
		public static void Frame () {
			frame++;
			var behaviours = Live<MonoBehaviour> ().ToList ();
			foreach (var b in behaviours.Where (b => !b.awoken)) {
				b.awoken = true;
				Send (b, "Awake");
			}
			foreach (var b in behaviours.Where (b => !b.started)) {
				b.started = true;
				Send (b, "Start");
			}
			behaviours.ForEach (b => Send (b, "FixedUpdate"));
			Physics ();
			behaviours.ForEach (b => Send (b, "Update"));
			foreach (var r in routines.ToList ()) {
				if (r.frame < frame && time >= r.wake - 0.0001f) {
					routines.Remove (r);
					if (objects.Contains (r.owner.gameObject) && r.body.MoveNext ()) {
						Wait (r.owner, r.body);
					}
				}
			}
		}

		internal static void Wait (MonoBehaviour owner, IEnumerator body) {
			routines.Add ((owner, body, frame, time + ((body.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		/// <summary>The components of type T on objects active in the scene.</summary>
		public static IEnumerable<T> Live<T> () {
			return objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ());
		}

		/// <summary>Calls a script's message by name, private or not, as Unity does, while its object is active in the scene.</summary>
		static void Send (MonoBehaviour b, string message, params object[] args) {
			if (!objects.Contains (b.gameObject) || !b.gameObject.activeInHierarchy) {
				return;
			}
			try {
				b.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (b, args);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
			}
		}

		static bool Overlap (Collider2D a, Collider2D b) {
			Vector3 p = a.transform.position, q = b.transform.position;
			return Math.Abs (p.x - q.x) < (a.size.x + b.size.x) / 2 && Math.Abs (p.y - q.y) < (a.size.y + b.size.y) / 2;
		}

		/// <summary>Moves bodies that are not kinematic, pushes them out of solid boxes vertically, then
		/// sends OnTriggerEnter2D to both sides of each trigger overlap that has just begun.</summary>
		static void Physics () {
			foreach (var rb in Live<Rigidbody2D> ()) {
				if (!rb.isKinematic) {
					rb.velocity.x += rb.force.x * step;
					rb.velocity.y += (rb.force.y - 9.81f) * step;
					rb.transform.position.x += rb.velocity.x * step;
					rb.transform.position.y += rb.velocity.y * step;
					var box = rb.GetComponent<Collider2D> ();
					foreach (var solid in Live<Collider2D> ().Where (c => !c.isTrigger && c != box && Overlap (box, c))) {
						float reach = (box.size.y + solid.size.y) / 2, y = solid.transform.position.y;
						bool above = rb.transform.position.y > y;
						rb.transform.position.y = above ? y + reach : y - reach;
						rb.velocity.y = above ? Math.Max (rb.velocity.y, 0) : Math.Min (rb.velocity.y, 0);
					}
				}
				rb.force = new Vector2 (0, 0);
			}
			var boxes = Live<Collider2D> ().ToList ();
			var now = new List<(Collider2D, Collider2D)> ();
			for (int i = 0; i < boxes.Count; i++) {
				for (int j = i + 1; j < boxes.Count; j++) {
					if ((boxes [i].isTrigger || boxes [j].isTrigger) && Overlap (boxes [i], boxes [j])) {
						now.Add ((boxes [i], boxes [j]));
					}
				}
			}
			foreach (var (a, b) in now.Except (touching)) {
				foreach (var script in a.gameObject.components.OfType<MonoBehaviour> ().ToList ()) {
					Send (script, "OnTriggerEnter2D", b);
				}
				foreach (var script in b.gameObject.components.OfType<MonoBehaviour> ().ToList ()) {
					Send (script, "OnTriggerEnter2D", a);
				}
			}
			touching = now;
		}
	}

	public class Object {
		public virtual string name { get; set; }

		/// <summary>Clones a prefab object and its components into the scene at a position.</summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			var prefab = original as GameObject;
			var copy = new GameObject (prefab.name + "(Clone)", prefab.tag);
			copy.components.AddRange (prefab.components.Select (c => c.CopyTo (copy)));
			copy.transform.position = position;
			return copy as T;
		}

		/// <summary>Removes the object and its children from the scene at once.</summary>
		public static void Destroy (Object obj) {
			Engine.objects.RemoveAll (o => o.transform.IsChildOf ((obj as GameObject).transform));
		}

		/// <summary>The root object of the component passed survives scene loads.</summary>
		public static void DontDestroyOnLoad (Object target) {
			(target as Component).transform.root.gameObject.kept = true;
		}
	}

	public sealed class GameObject : Object {
		public string tag;
		public bool activeSelf = true;
		internal bool kept;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name, string tag = "Untagged") {
			this.name = name;
			this.tag = tag;
			transform = new Transform { gameObject = this };
			Engine.objects.Add (this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T AddComponent<T> () where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public static GameObject Find (string name) {
			return Engine.objects.FirstOrDefault (o => o.activeInHierarchy && o.name == name);
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			return Engine.objects.FirstOrDefault (o => o.activeInHierarchy && o.tag == tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		internal Component CopyTo (GameObject target) {
			var copy = (Component)MemberwiseClone ();
			copy.gameObject = target;
			return copy;
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Transform parent;
		public Transform root => parent == null ? this : parent.root;

		public bool IsChildOf (Transform ancestor) {
			return this == ancestor || parent != null && parent.IsChildOf (ancestor);
		}

		public void SetParent (Transform parent) {
			this.parent = parent;
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		/// <summary>Runs to the first yield at once; the rest runs in the frame loop while this behaviour's object is in the scene.</summary>
		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) {
				Engine.Wait (this, routine);
			}
		}
	}

	public class WaitForSeconds {
		public readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool isKinematic;
		internal Vector2 force;

		public void AddForce (Vector2 force) {
			this.force.x += force.x;
			this.force.y += force.y;
		}
	}

	/// <summary>A box of the given size around its object's position.</summary>
	public class Collider2D : Component {
		public Vector2 size = new Vector2 (1, 1);
		public bool isTrigger;
	}

	public class Animator : Component {
		public string state;

		public void Play (string stateName) {
			state = stateName;
		}
	}

	public class ParticleEmitter : Component {
		public bool emit;
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	public class Sprite : Object {
	}

	public class Material : Object {
	}

	public class Camera : Component {
	}

	public enum RenderMode { ScreenSpaceCamera }

	public class Canvas : Component {
		public RenderMode renderMode;
		public Camera worldCamera;
	}

	public static class RenderSettings {
		public static Material skybox;
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator * (Vector2 vector, float factor) {
			return new Vector2 (vector.x * factor, vector.y * factor);
		}

		public static Vector2 ClampMagnitude (Vector2 vector, float maxLength) {
			float length = (float)Math.Sqrt (vector.x * vector.x + vector.y * vector.y);
			return length > maxLength ? new Vector2 (vector.x * maxLength / length, vector.y * maxLength / length) : vector;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>Rotations are not used by the box physics.</summary>
	public struct Quaternion {
		public Quaternion (float x, float y, float z, float w) {
		}
	}

	public struct Color {
		public float r, g, b;

		public Color (float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
		}

		public static Color red => new Color (1, 0, 0);
		public static Color green => new Color (0, 1, 0);
		public static Color blue => new Color (0, 0, 1);
		public static Color black => new Color (0, 0, 0);
		public static Color yellow => new Color (1, 0.92f, 0.016f);
		public static Color cyan => new Color (0, 1, 1);
		public static Color magenta => new Color (1, 0, 1);
	}

	/// <summary>The frame loop runs one Update per physics step, so a frame lasts one step.</summary>
	public static class Time {
		public static float deltaTime => Engine.step;
		public static float fixedDeltaTime => Engine.step;
	}

	public static class Mathf {
		public static int FloorToInt (float f) {
			return (int)Math.Floor (f);
		}
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static void InitState (int seed) {
			random = new System.Random (seed);
		}

		/// <summary>The upper bound is left out.</summary>
		public static int Range (int min, int max) {
			return random.Next (min, max);
		}

		public static float Range (float min, float max) {
			return min + (float)random.NextDouble () * (max - min);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.WriteLine ("Error: " + message);
		}
	}

	/// <summary>Set by the start: the keys held and the touches.</summary>
	public static class Input {
		public static int touchCount;
		public static readonly HashSet<string> keys = new HashSet<string> ();

		public static bool GetKey (string name) {
			return keys.Contains (name);
		}
	}

	public static class Application {
		/// <summary>Prints the address; nothing is opened.</summary>
		public static void OpenURL (string url) {
			Console.WriteLine ("Open URL: " + url);
		}
	}

	/// <summary>Kept in the text file that the start names, one key=value a line; with no file, in memory.</summary>
	public static class PlayerPrefs {
		public static string file;
		static Dictionary<string, float> prefs;

		static Dictionary<string, float> Prefs => prefs ??= file != null && File.Exists (file)
			? File.ReadAllLines (file).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => float.Parse (p [1], CultureInfo.InvariantCulture))
			: new Dictionary<string, float> ();

		public static float GetFloat (string key, float defaultValue) {
			return Prefs.TryGetValue (key, out float value) ? value : defaultValue;
		}

		public static void SetFloat (string key, float value) {
			Prefs [key] = value;
			if (file != null) {
				File.WriteAllLines (file, Prefs.Select (p => p.Key + "=" + p.Value.ToString (CultureInfo.InvariantCulture)));
			}
		}
	}
}
