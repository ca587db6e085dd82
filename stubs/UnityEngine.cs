// Stand-in for the Unity engine, which is not rebuilt here: only the members that the game's scripts
// and its start call, and a plain player loop in place of the engine's.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// A new, independent copy of a prefab and its children, in the scene; references inside the
		/// prefab point at the copy's own objects, as in Unity.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var copies = new Dictionary<object, object>();
			Copy(original as GameObject, copies);
			foreach (object copy in copies.Values)
				for (Type type = copy.GetType(); type != null; type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue(copy) is Object value && copies.TryGetValue(value, out object mapped))
							field.SetValue(copy, mapped);
			PlayerLoop.scene.AddRange(copies.Values.OfType<GameObject>());
			return (T)copies[original];
		}

		static void Copy(GameObject original, Dictionary<object, object> copies)
		{
			var copy = (GameObject)original.MemberwiseClone();
			copies[original] = copy;
			copy.components = original.components.Select(c => { var k = (Component)c.MemberwiseClone(); copies[c] = k; return k; }).ToList();
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, copies);
			((Transform)copies[original.transform]).children = original.transform.children.Select(c => (Transform)copies[c]).ToList();
		}

		/// <summary>
		/// A component leaves its object; an object leaves its parent and, with its children, the scene.
		/// </summary>
		public static void Destroy(Object obj)
		{
			// Destroy acts at once in this stub, whereas Unity destroys the object after the
			// current frame's updates.
			if (obj is Component component)
			{
				component.gameObject.components.Remove(component);
				return;
			}
			var gameObject = (GameObject)obj;
			gameObject.transform.SetParent(null);
			TakeOut(gameObject);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		internal static void TakeOut(GameObject gameObject)
		{
			if (PlayerLoop.scene.Remove(gameObject))
				foreach (Component component in gameObject.components.ToArray())
					PlayerLoop.Send(component, "OnDisable");
			foreach (Transform child in gameObject.transform.children)
				TakeOut(child.gameObject);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			PlayerLoop.scene.Add(this);
		}

		public Transform transform => (Transform)components[0];

		public bool activeSelf { get; private set; } = true;

		/// <summary>
		/// Only the flag changes here: no OnDisable or OnEnable is sent, and children stay live,
		/// since the loop checks only each object's own flag; in Unity, deactivating an object
		/// sends OnDisable and deactivates its children in the hierarchy.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component
		{
			// Unity calls Awake before OnEnable on a new component; this stub never sends Awake.
			var component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			PlayerLoop.Send(component, "OnEnable");
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool started;

		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			PlayerLoop.Resume(routine);
		}
	}

	/// <summary>
	/// A child's world position follows its parent's position and rotation; a new parent keeps the
	/// world position.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		Quaternion rotation => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			position = world;
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		/// <summary>
		/// A zero vector gives NaN components here; Unity's normalized returns the zero vector when
		/// the magnitude is too small.
		/// </summary>
		public Vector3 normalized => this * (1f / magnitude);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		/// <summary>Turns about z, then x, then y, as Unity does.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return About(0, 1, 0, y) * About(1, 0, 0, x) * About(0, 0, 1, z);
		}

		static Quaternion About(float x, float y, float z, float degrees)
		{
			float half = degrees * MathF.PI / 360f, sin = MathF.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		/// <summary>Turns the vector v by q.</summary>
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Min(float a, float b) => MathF.Min(a, b);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
	}

	public static class Random
	{
		public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
	}

	public static class Time
	{
		/// <summary>
		/// This is a fixed step, unlike Unity, where deltaTime is the measured length of each
		/// frame.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float time { get; internal set; }
	}

	public enum KeyCode { E }

	/// <summary>The host sets the touches and keys of the frames that they last.</summary>
	public static class Input
	{
		public static int touchCount;
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	/// <summary>Kept in a file beside the program, written at each change.</summary>
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		internal static Dictionary<string, int> values;

		static Dictionary<string, int> Values => values ??= File.Exists(file)
			? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
			: new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;

		/// <summary>
		/// Each SetInt writes the file here; Unity keeps changes in memory until Save is called or
		/// the application quits.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	/// <summary>
	/// Text assets are read from the Resources folder beside the program; prefabs are registered by
	/// the scene.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		/// <summary>The prefab leaves the scene and takes no part in the loop.</summary>
		public static void Register(string path, GameObject prefab)
		{
			Object.TakeOut(prefab);
			prefabs[path] = prefab;
		}

		public static T Load<T>(string path) where T : Object
		{
			if (prefabs.TryGetValue(path, out Object prefab))
				return prefab as T;
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
		}
	}

	public class TextAsset : Object
	{
		public readonly string text;

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
		public float radius;
	}

	public class LineRenderer : Component
	{
		Vector3 start, end;

		public void SetPosition(int index, Vector3 position)
		{
			if (index == 0)
				start = position;
			else
				end = position;
		}

		public Vector3 GetPosition(int index) => index == 0 ? start : end;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
	}

	public class Animator : Component
	{
		public string state { get; private set; }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
		}
	}

	/// <summary>The leaderboard service: it prints the score and the board, then calls back.</summary>
	public static class Social
	{
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("leaderboard " + board + ": score " + score);
			callback(true);
		}
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// The engine's player loop, which the host runs. A frame of a fixed time step runs Start once,
	/// then Update, on each component of each active object, resumes the coroutines whose wait has
	/// run out, and sends OnTriggerEnter to both objects when two sphere colliders begin to overlap.
	/// </summary>
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<(IEnumerator routine, float at)> waiting = new List<(IEnumerator, float)>();
		static HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

		/// <summary>Empties the scene, as a new run of the program starts.</summary>
		public static void Clear()
		{
			foreach (GameObject gameObject in scene.ToArray())
				Object.Destroy(gameObject);
			waiting.Clear();
			touching.Clear();
			PlayerPrefs.values = null;
			Advertisements.Advertisement.ready.Clear();
		}

		public static void Run(float seconds)
		{
			for (float end = Time.time + seconds - Time.deltaTime / 2; Time.time < end; )
				Frame();
		}

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			foreach (Component component in Live())
				if (!component.started)
				{
					component.started = true;
					Send(component, "Start");
				}
			foreach (Component component in Live())
				if (component.started)
					Send(component, "Update");
			foreach (var wait in waiting.ToArray())
				if (wait.at <= Time.time)
				{
					waiting.Remove(wait);
					Resume(wait.routine);
				}
			List<SphereCollider> colliders = Live().OfType<SphereCollider>().ToList();
			var now = new HashSet<(SphereCollider, SphereCollider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					SphereCollider a = colliders[i], b = colliders[j];
					// Any two overlapping sphere colliders get OnTriggerEnter here; Unity sends it
					// only when a collider is marked as a trigger and one of the objects has a
					// Rigidbody.
					if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
						continue;
					if (!touching.Contains((a, b)))
					{
						foreach (Component component in a.gameObject.components.ToArray())
							Send(component, "OnTriggerEnter", b);
						foreach (Component component in b.gameObject.components.ToArray())
							Send(component, "OnTriggerEnter", a);
					}
					now.Add((a, b));
				}
			touching = now;
		}

		static List<Component> Live() => scene.Where(g => g.activeSelf).SelectMany(g => g.components).ToList();

		internal static void Resume(IEnumerator routine)
		{
			// A routine that yields null or anything other than WaitForSeconds is due at once, so
			// when it was started during Update it resumes in the same frame; in Unity, yield null
			// waits until the next frame.
			if (routine.MoveNext())
				waiting.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
		}

		/// <summary>Calls a message by name, private ones included, as Unity does.</summary>
		internal static void Send(Component component, string message, params object[] args)
		{
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.GetParameters().Length == args.Length)
				method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}
}
