// Stand-in for the Unity engine (UnityEngine, UnityEngine.Events, UnityEngine.SceneManagement): a 2D
// scene graph, frame loop, trigger physics and audio clock, run by the host through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using InControl;

namespace UnityEngine {
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) {} }
	public class ContextMenu : Attribute { public ContextMenu(string itemName) {} }

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static float Distance(Vector2 a, Vector2 b) => ((Vector3)a - b).magnitude;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public static Vector3 Normalize(Vector3 v) => v.magnitude > 0 ? v * (1 / v.magnitude) : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		/// <summary>
		/// Only x and y are printed, with one decimal; Unity's Vector3 prints all three components.
		/// </summary>
		public override string ToString() => $"({x:0.0;-0.0;0.0}, {y:0.0;-0.0;0.0})";
	}

	/// <summary>2D only: a rotation is its angle about z.</summary>
	public struct Quaternion {
		float z;
		public Vector3 eulerAngles => new Vector3(0, 0, Mathf.Repeat(z, 360));
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
		public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.z + b.z);
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color black => new Color(0, 0, 0, 1);
		public static Color white => new Color(1, 1, 1, 1);
		public static Color clear => new Color(0, 0, 0, 0);
	}

	public static class Mathf {
		public const float Deg2Rad = (float)Math.PI / 180f;
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Repeat(float t, float length) => ((t % length) + length) % length;
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time {
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }

		internal static void Advance(float delta) {
			unscaledDeltaTime = delta;
			unscaledTime += delta;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}
	}

	public class Object {
		public string name;

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Copy(original, position, rotation);
		public static void Destroy(GameObject obj, float t = 0) => Engine.Destroy(obj, t);
		public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Component =>
			Engine.live.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
	}

	public class ScriptableObject : Object {}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.live.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes; Unity would also call OnEnable or OnDisable on the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public bool CompareTag(string tag) => this.tag == tag;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => transform.Walk().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

		/// <summary>Like Unity's serializer, gives the new component's public lists and arrays empty values.</summary>
		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (typeof(IList).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
					field.SetValue(component, Activator.CreateInstance(field.FieldType, 0));
			}
			components.Add(component);
			// Unity calls Awake at once only for an active object; here it also runs on an
			// inactive live one, waits during a scene build and is skipped for prefabs.
			if (!Engine.building && Engine.live.Contains(this))
				Engine.Call(component, "Awake");
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		internal Component Copy() => (Component)MemberwiseClone();
	}

	public class Behaviour : Component {
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {}

	/// <summary>Keeps the local pose; the world pose is worked out through the parents.</summary>
	public class Transform : Component {
		Vector3 local;
		float angle;
		Vector3 scale = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localPosition { get => local; set => local = value; }
		public Vector3 localScale { get => scale; set => scale = value; }
		public Vector3 localEulerAngles { get => Quaternion.Euler(0, 0, angle).eulerAngles; set => angle = value.z; }
		float parentAngle => parent == null ? 0 : parent.worldAngle;
		float worldAngle => parentAngle + angle;
		public Quaternion rotation { get => Quaternion.Euler(0, 0, worldAngle); set => angle = value.eulerAngles.z - parentAngle; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parent == null ? scale : Multiply(parent.lossyScale, scale, false);
		public Vector3 up => Turn(new Vector3(0, 1), worldAngle);

		public Vector3 position {
			get => parent == null ? local : parent.position + Turn(Multiply(local, parent.lossyScale, false), parent.worldAngle);
			set => local = parent == null ? value : Multiply(Turn(value - parent.position, -parent.worldAngle), parent.lossyScale, true);
		}

		/// <summary>Keeps the world pose, as Unity's SetParent does.</summary>
		public void SetParent(Transform newParent) {
			var (where, turn, size) = (position, worldAngle, lossyScale);
			Attach(newParent);
			position = where;
			angle = turn - parentAngle;
			scale = parent == null ? size : Multiply(size, parent.lossyScale, true);
		}

		internal void Attach(Transform newParent) {
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
		}

		internal void CopyLocal(Transform from) => (local, angle, scale) = (from.local, from.angle, from.scale);

		internal IEnumerable<Transform> Walk() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Walk()));

		static Vector3 Turn(Vector3 v, float degrees) {
			float r = degrees * 0.017453292f, c = Mathf.Cos(r), s = Mathf.Sin(r);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}

		static Vector3 Multiply(Vector3 a, Vector3 b, bool divide) =>
			divide ? new Vector3(a.x / b.x, a.y / b.y, a.z / b.z) : new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Any active camera is returned; Unity's Camera.main looks for the camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectOfType<Camera>();
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour {
		public RenderMode renderMode;
		public Camera worldCamera;
		public string sortingLayerName;
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1;
	}

	public class SpriteRenderer : Component {
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	/// <summary>A silent clip: a name and a length.</summary>
	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		/// <summary>For the host, which shows the sounds that start.</summary>
		public static event Action<AudioSource> Played;
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		float end = -1;

		/// <summary>
		/// pitch is ignored: the clip lasts its length in unscaled time, where in Unity pitch
		/// changes how long it plays.
		/// </summary>
		public bool isPlaying => Time.unscaledTime < end;

		public void Play() {
			end = Time.unscaledTime + clip.length;
			Played?.Invoke(this);
		}
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public static class Application {
		/// <summary>Set by Quit, for the host.</summary>
		public static bool hasQuit;
		/// <summary>
		/// Unity would end the player; here only the flag is set, and the host stops running
		/// frames.
		/// </summary>
		public static void Quit() => hasQuit = true;
	}

	public struct Resolution {
		public int width, height;
	}

	/// <summary>The stand-in display: a few modes, and what SetResolution was last given.</summary>
	public static class Screen {
		public static int width = 1280, height = 720;
		public static bool fullScreen = true;

		/// <summary>
		/// Always these three modes, where Unity lists what the display supports.
		/// </summary>
		public static Resolution[] resolutions => new[] {
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1920, height = 1080 },
			new Resolution { width = 2560, height = 1440 }
		};

		public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
	}

	/// <summary>A circle trigger: radius times the largest world scale.</summary>
	public class Collider2D : Behaviour {
		/// <summary>
		/// Every collider is a circle trigger here; in Unity, Collider2D has no radius and the
		/// circle is CircleCollider2D.
		/// </summary>
		public float radius = 0.5f;
		internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		/// <summary>
		/// angularDrag is stored but never used, and there is no gravity, unlike Unity, where
		/// bodies fall under Physics2D.gravity unless gravityScale is zero.
		/// </summary>
		public float mass = 1, drag, angularDrag;
		Vector2 force;

		/// <summary>Applied at the next step, as one fixed step of 0.02 s.</summary>
		public void AddForce(Vector2 force) => this.force = this.force + force * (0.02f / mass);

		internal void Step(float delta) {
			velocity = (velocity + force) * (1 / (1 + drag * delta));
			force = Vector2.zero;
			transform.position = transform.position + (Vector3)(velocity * delta);
		}
	}

	public static class Physics2D {
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignored.Add(pair); else ignored.Remove(pair);
		}

		/// <summary>Moves the bodies, then sends OnTriggerEnter2D to both sides of each new overlap.</summary>
		internal static void Step(float delta) {
			// Bodies move with the frame's delta, not Unity's fixed 0.02 s step, and no collisions
			// push them apart.
			foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
				body.Step(delta);
			var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					var (a, b) = (colliders[i], colliders[j]);
					int la = a.gameObject.layer, lb = b.gameObject.layer;
					if (!ignored.Contains((Math.Min(la, lb), Math.Max(la, lb))) &&
						(a.transform.position - b.transform.position).magnitude < a.worldRadius + b.worldRadius)
						now.Add((a, b));
				}
			}
			// Only entering overlaps send messages, with no Stay or Exit, and overlapping
			// colliders trigger even when neither has a Rigidbody2D, which Unity requires of one
			// side.
			var entered = now.Where(pair => !touching.Contains(pair)).ToList();
			touching = now;
			foreach (var (a, b) in entered) {
				Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
				Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
			}
		}
	}

	/// <summary>
	/// The host's side of the stand-in: registers scene builders and runs frames. A frame runs Start,
	/// Update, tweens, physics, due Destroy calls, then a pending scene load.
	/// </summary>
	public static class Engine {
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static bool building;
		internal static string scene;
		static string pending;
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(GameObject obj, float due)> doomed = new List<(GameObject, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void RegisterScene(string name, Action build) => builders[name] = build;

		/// <summary>Takes an object and its children out of the scene: a prefab is not live.</summary>
		public static GameObject Prefab(GameObject obj) {
			foreach (var t in obj.transform.Walk())
				live.Remove(t.gameObject);
			return obj;
		}

		public static void Frame(float deltaTime) {
			Time.Advance(deltaTime);
			foreach (var b in Behaviours().Where(b => !b.started).ToList()) {
				b.started = true;
				Call(b, "Start");
			}
			foreach (var b in Behaviours().ToList()) {
				if (b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			}
			DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
			Physics2D.Step(Time.deltaTime);
			foreach (var d in doomed.Where(d => d.due <= Time.time).ToList()) {
				doomed.Remove(d);
				Kill(d.obj);
			}
			// The load happens at the end of the frame that asked for it; Unity completes a
			// LoadScene on the next frame.
			if (pending != null) {
				foreach (var obj in live.ToList())
					Kill(obj);
				doomed.Clear();
				// DOTween's safe mode drops the tweens of destroyed targets.
				DOTween.KillAll();
				(scene, pending) = (pending, null);
				building = true;
				builders[scene]();
				building = false;
				foreach (var c in live.SelectMany(o => o.components).ToList())
					Call(c, "Awake");
			}
			InputManager.EndFrame();
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			live.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled);

		internal static void Load(string name) => pending = name;

		internal static void Destroy(GameObject obj, float delay) => doomed.Add((obj, Time.time + delay));

		static void Kill(GameObject obj) {
			obj.transform.Attach(null);
			foreach (var t in obj.transform.Walk()) {
				if (live.Remove(t.gameObject))
					Send(t.gameObject, "OnDestroy");
			}
		}

		internal static void Send(GameObject obj, string method, params object[] args) {
			foreach (var c in obj.components.ToList())
				Call(c, method, args);
		}

		/// <summary>Calls a magic method (Awake, Start, Update...), private ones too, where the type has one.</summary>
		internal static void Call(Component c, string method, params object[] args) {
			var key = (c.GetType(), method);
			if (!methods.TryGetValue(key, out var info))
				methods[key] = info = c is MonoBehaviour ? key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			info?.Invoke(c, args);
		}

		/// <summary>Instantiate: copies the object, its children and components, then points their fields into the copy.</summary>
		internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<object, object>();
			var copy = Clone(original, map);
			foreach (var c in map.Values.OfType<Component>()) {
				for (var type = c.GetType(); type != typeof(Component); type = type.BaseType) {
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						var value = field.GetValue(c);
						if (value != null && map.TryGetValue(value, out var mapped))
							field.SetValue(c, mapped);
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var c in map.Values.OfType<Component>().ToList())
				Call(c, "Awake");
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<object, object> map) {
			var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
			copy.SetActive(original.activeSelf);
			copy.transform.CopyLocal(original.transform);
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components.Skip(1)) {
				var component = c.Copy();
				component.gameObject = copy;
				copy.components.Add(component);
				map[c] = component;
			}
			foreach (var child in original.transform.children)
				Clone(child.gameObject, map).transform.Attach(copy.transform);
			return copy;
		}
	}
}

namespace UnityEngine.Events {
	public class UnityEvent {
		Action calls;
		public void AddListener(Action call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		/// <summary>Loads at the end of the frame, with the builder the host registered under the name.</summary>
		public static void LoadScene(string sceneName) => Engine.Load(sceneName);
		public static Scene GetActiveScene() => new Scene { name = Engine.scene };
	}
}
