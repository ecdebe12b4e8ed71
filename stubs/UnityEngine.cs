// Stand-in for the engine (UnityEngine), which can't be had here: the objects, components and
// calls that src/ uses, and the frame loop (Engine) that the host drives in the engine's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
	}

	public class GameObject : Object
	{
		public string tag;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!value)
					Engine.Stop(b, null);
				if (b.enabled)
					Engine.Call(b, value ? "OnEnable" : "OnDisable");
			}
		}

		internal MonoBehaviour[] Behaviours()
		{
			return components.OfType<MonoBehaviour>().ToArray();
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			// Only OnEnable runs on a new script here; Unity calls Awake before OnEnable.
			if (active && c is MonoBehaviour)
				Engine.Call((MonoBehaviour)c, "OnEnable");
			return c;
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		/// <summary>Calls the named method, private or not, on each script of this object; one that
		/// returns IEnumerator starts as a coroutine.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour b in Behaviours())
			{
				MethodInfo m = b.GetType().GetMethod(methodName, Engine.Flags);
				if (m == null)
					continue;
				received = true;
				object result = Engine.Call(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator)
					b.StartCoroutine((IEnumerator)result);
			}
			if (!received)
				Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled here only writes the field, so no OnEnable or OnDisable runs, unlike
		/// Unity, which calls them when the value changes on an active object.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(string methodName)
		{
			Engine.Start(this, methodName, (IEnumerator)Engine.Call(this, GetType().GetMethod(methodName, Engine.Flags), null));
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Start(this, null, routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.Stop(this, methodName);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.Timers.Add(new Engine.Timer { owner = this, name = methodName, at = Engine.Now + time });
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.Timers.Any(t => t.owner == this && t.routine == null && t.name == methodName);
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition { get; set; }
		/// <summary>
		/// Nothing here has a parent, so position is just localPosition; in Unity, position is the
		/// world position through all parents.
		/// </summary>
		public Vector3 position { get { return localPosition; } set { localPosition = value; } }
		public Vector3 localEulerAngles { get; set; }
		public Quaternion localRotation { get { return new Quaternion { eulerAngles = localEulerAngles }; } set { localEulerAngles = value.eulerAngles; } }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	/// <summary>Holds Euler angles, which is all that the game and the tweens ask of a rotation.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public enum TextAnchor { UpperCenter }
	public enum KeyCode { Escape }

	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>
		/// A fixed sixtieth of a second, scaled, unlike Unity, where deltaTime is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return timeScale / Engine.FramesPerSecond; } }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + random.Next(0, (1 << 24) + 1) / (float)(1 << 24) * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Saved as KEY=VALUE lines in a text file, so the next launch finds them.</summary>
	public static class PlayerPrefs
	{
		static string file = "playerprefs.txt";
		static Dictionary<string, int> prefs;

		public static string File
		{
			get { return file; }
			set { file = value; prefs = null; }
		}

		internal static Dictionary<string, int> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = System.IO.File.Exists(file) ? System.IO.File.ReadAllLines(file).Select(l => l.Split('='))
						.ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static int GetInt(string key)
		{
			int value;
			return Prefs.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
			// Each SetInt rewrites the whole file at once; Unity holds changes in memory until
			// PlayerPrefs.Save or quit.
			System.IO.File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Application
	{
		public static void LoadLevel(string name)
		{
			Console.WriteLine("scene " + name);
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				if (go.activeSelf)
					foreach (MonoBehaviour b in go.Behaviours().Where(b => b.enabled))
						Engine.Call(b, "OnDisable");
				// Objects are only marked destroyed after OnDisable, with no OnDestroy call, which
				// Unity makes for each script when a scene is unloaded.
				go.destroyed = true;
			}
			Engine.Objects.Clear();
			Engine.Timers.Clear();
			Engine.Scene = name;
			Engine.Scenes[name]();
		}

		public static void Quit()
		{
			Console.WriteLine("quit");
			// This only sets a flag that ends Run; in a built player, Unity closes the
			// application.
			Engine.HasQuit = true;
		}
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		internal static List<Touch> touches = new List<Touch>();
		internal static KeyCode? key;
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode code) { return key == code; }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				GameObject go = Engine.Objects.FirstOrDefault(o => o.activeSelf && o.CompareTag("MainCamera"));
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		/// <summary>The screen is laid over the world one to one, looking along z.</summary>
		public Ray ScreenPointToRay(Vector2 point)
		{
			return new Ray { origin = new Vector3(point.x, point.y, -10) };
		}
	}

	public struct Ray
	{
		public Vector3 origin;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public class Collider : Component { }

	public static class Physics
	{
		/// <summary>Hits the nearest active object with a Collider within 0.05 of the ray's x and y.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			// The distance argument is ignored, and the ray has no direction, so any collider near
			// the point counts; Unity tests collider shapes along the ray up to that distance.
			hit = new RaycastHit
			{
				collider = Engine.Objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Collider>())
					.Where(c => c != null && (new Vector3(c.transform.position.x, c.transform.position.y, 0) - new Vector3(ray.origin.x, ray.origin.y, 0)).magnitude < 0.05f)
					.FirstOrDefault()
			};
			return hit.collider != null;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class AudioClip : Object { }

	/// <summary>Sound is the device's part: nothing plays here.</summary>
	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) { }
	}

	/// <summary>Drawing is the renderer's part: nothing is drawn here.</summary>
	public class ParticleSystem : Component
	{
		public void Play(bool withChildren) { }
	}

	/// <summary>The engine's part that the host drives: the scene's objects, the scene table, and
	/// the frame loop with its coroutines and Invokes on scaled time.</summary>
	public static class Engine
	{
		public const int FramesPerSecond = 60;
		internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public static readonly List<GameObject> Objects = new List<GameObject>();
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static string Scene;
		public static bool HasQuit;
		internal static double Now;
		internal static readonly List<Timer> Timers = new List<Timer>();

		/// <summary>A coroutine waiting to resume, or an Invoke waiting to fire.</summary>
		internal class Timer
		{
			internal MonoBehaviour owner;
			internal string name;
			internal IEnumerator routine;
			internal double at;
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("error in " + b.GetType().Name + "." + m.Name + ": " + e.InnerException);
				return null;
			}
		}

		internal static void Call(MonoBehaviour b, string methodName)
		{
			MethodInfo m = b.GetType().GetMethod(methodName, Flags, null, Type.EmptyTypes, null);
			if (m != null)
				Call(b, m, null);
		}

		internal static void Start(MonoBehaviour owner, string name, IEnumerator routine)
		{
			if (routine != null)
				Resume(new Timer { owner = owner, name = name, routine = routine });
		}

		static void Resume(Timer t)
		{
			bool more;
			try
			{
				more = t.routine.MoveNext();
			}
			catch (Exception e)
			{
				Console.WriteLine("error in " + t.owner.GetType().Name + " coroutine: " + e);
				return;
			}
			if (!more || !Alive(t.owner))
				return;
			WaitForSeconds wait = t.routine.Current as WaitForSeconds;
			t.at = Now + (wait == null ? 0 : wait.seconds);
			Timers.Add(t);
		}

		/// <summary>Ends the owner's coroutines started under the name, or all its coroutines and
		/// Invokes when the name is null.</summary>
		internal static void Stop(MonoBehaviour owner, string name)
		{
			Timers.RemoveAll(t => t.owner == owner && (name == null || (t.routine != null && t.name == name)));
		}

		static bool Alive(MonoBehaviour b)
		{
			return !b.gameObject.destroyed && b.gameObject.activeSelf;
		}

		/// <summary>One frame: Start for new scripts, Update, then the tweens and whatever is due
		/// on the scaled clock.</summary>
		public static void Frame()
		{
			MonoBehaviour[] scripts = Objects.ToArray().SelectMany(o => o.Behaviours()).ToArray();
			foreach (MonoBehaviour b in scripts.Where(b => !b.started))
				if (Alive(b) && b.enabled)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in scripts)
				if (Alive(b) && b.enabled && b.started)
					Call(b, "Update");
			Now += Time.deltaTime;
			Holoville.HOTween.HOTween.Step(Time.deltaTime);
			foreach (Timer t in Timers.Where(t => t.at <= Now + 1e-6).OrderBy(t => t.at).ToArray())
			{
				if (!Timers.Remove(t))
					continue;
				if (t.routine != null)
					Resume(t);
				else
					Call(t.owner, t.name);
			}
		}

		/// <summary>Runs the engine for that many seconds of game time.</summary>
		public static void Run(double seconds)
		{
			for (int i = (int)Math.Round(seconds * FramesPerSecond); i > 0 && !HasQuit; i--)
				Frame();
		}

		/// <summary>One frame with a finger on the screen at that point.</summary>
		public static void Touch(Vector2 point)
		{
			Input.touches.Add(new Touch { position = point });
			Frame();
			Input.touches.Clear();
		}

		/// <summary>One frame with the key held.</summary>
		public static void Key(KeyCode code)
		{
			Input.key = code;
			Frame();
			Input.key = null;
		}
	}
}
