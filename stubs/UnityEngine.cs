// Stand-in for the Unity engine, 2D only: what the scripts and the start call; no renderer, no other physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
		public static readonly Vector3 zero, up = new Vector3(0f, 1f, 0f), down = -up, right = new Vector3(1f, 0f, 0f);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		/// <summary>
		/// A zero vector gives NaN parts here, unlike Unity, which returns zero.
		/// </summary>
		public Vector3 normalized => this / magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
		public static Vector3 operator -(Vector3 a) => a * -1f;
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => a * (1f / f);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
	}

	/// <summary>
	/// Holds only a turn about z in degrees, unlike Unity's four-part rotation.
	/// </summary>
	public struct Quaternion
	{
		public float angle;
		public static readonly Quaternion identity;
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
	}

	public static class Random
	{
		static readonly System.Random random = new();
		public static int Range(int min, int max) => random.Next(min, max);
		/// <summary>
		/// Never returns max here, unlike Unity, whose float Range can.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth, unlike Unity, where it is the measured length of the last frame.
		/// </summary>
		public const float deltaTime = 1f / 60f;
	}

	public static class Application
	{
		public static int targetFrameRate;
	}

	public static class Input
	{
		internal static bool tapped, down;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
	}

	public static class PlayerPrefs
	{
		public static string path = "playerprefs.txt";

		static Dictionary<string, int> Values() => File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new();
		public static bool HasKey(string key) => Values().ContainsKey(key);
		public static int GetInt(string key) => Values().GetValueOrDefault(key);

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> values = Values();
			values[key] = value;
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class GameObject
	{
		public string name;
		public string tag;
		internal bool active = true;
		internal readonly List<Component> components = new();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => active && transform.parent?.gameObject.activeInHierarchy != false;
		public void SetActive(bool value) => active = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component => GetComponent<T>()
			?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Copy(original, null);
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
			copy.transform.SetParent(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.angle = original.transform.angle;
			foreach (Component component in original.components.Skip(1))
			{
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach (Transform child in original.transform.children)
			{
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		internal float angle;
		internal readonly List<Transform> children = new();
		public Transform parent { get; private set; }
		internal float Scale => (parent?.Scale ?? 1f) * localScale.x;
		float Angle => (parent?.Angle ?? 0f) + angle;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + Turn(localPosition * parent.Scale, parent.Angle);
			set => localPosition = parent == null ? value : Turn(value - parent.position, -parent.Angle) / parent.Scale;
		}

		public Quaternion rotation
		{
			get => new Quaternion { angle = Angle };
			set => angle += value.angle - Angle;
		}

		public Vector3 up
		{
			get => Turn(Vector3.up, Angle);
			set => rotation = new Quaternion { angle = MathF.Atan2(-value.x, value.y) * 180f / MathF.PI };
		}

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			Quaternion turn = rotation;
			float scale = Scale / (newParent?.Scale ?? 1f);
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = world;
			rotation = turn;
			localScale = new Vector3(scale, scale, scale);
		}

		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Matches direct children by name only, unlike Unity, which also takes slash-separated
		/// paths.
		/// </summary>
		public Transform Find(string name) => children.Find(c => c.gameObject.name == name);
		/// <summary>
		/// x and y are ignored, unlike Unity, which turns about all three axes.
		/// </summary>
		public void Rotate(float x, float y, float z) => angle += z;

		static Vector3 Turn(Vector3 v, float degrees)
		{
			float r = degrees * MathF.PI / 180f;
			return new Vector3(v.x * MathF.Cos(r) - v.y * MathF.Sin(r), v.x * MathF.Sin(r) + v.y * MathF.Cos(r), v.z);
		}
	}

	public class MonoBehaviour : Component
	{
		internal int stage;
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public enum RigidbodyConstraints2D { None }

	public class Rigidbody2D : Component
	{
		public RigidbodyConstraints2D constraints;
	}

	public class Collider2D : Component
	{
		public float radius;
	}

	public class Sprite
	{
	}

	// Not Unity's: the part that the start calls.
	public static class Engine
	{
		public static Action[] scenes;
		public static readonly List<GameObject> objects = new();
		internal static int sceneToLoad = -1;
		static float time;
		static readonly Dictionary<IEnumerator, float> routines = new();
		static List<(Collider2D, Collider2D)> touching = new();

		public static void Tap() => Input.tapped = true;

		internal static void Resume(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				routines[routine] = time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
			}
		}

		public static void Frame()
		{
			(Input.down, Input.tapped) = (Input.tapped, false);
			List<GameObject> live = objects.FindAll(o => o.activeInHierarchy);
			List<MonoBehaviour> behaviours = live.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			// Awake and Start both run on the first frame an object is live, so an Instantiate
			// copy gets Awake a frame later, unlike Unity, which calls Awake during Instantiate.
			for (int stage = 0; stage < 2; stage++)
			{
				foreach (MonoBehaviour behaviour in behaviours.FindAll(b => b.stage == stage))
				{
					behaviour.stage++;
					Call(behaviour, stage == 0 ? "Awake" : "Start");
				}
			}
			behaviours.ForEach(b => Call(b, "Update"));
			foreach (IEnumerator routine in routines.Keys.Where(r => routines[r] <= time).ToList())
			{
				routines.Remove(routine);
				Resume(routine);
			}

			List<Collider2D> colliders = live.SelectMany(o => o.components.OfType<Collider2D>()).ToList();
			List<(Collider2D, Collider2D)> now = (from a in colliders
				from b in colliders
				where a != b && (a.GetComponent<Rigidbody2D>() ?? b.GetComponent<Rigidbody2D>()) != null
					&& (a.transform.position - b.transform.position).magnitude < a.radius * a.transform.Scale + b.radius * b.transform.Scale
				select (a, b)).ToList();
			// Every newly overlapping pair sends OnTriggerEnter2D with no trigger flag to check,
			// unlike Unity, which sends it only when one collider is a trigger.
			foreach ((Collider2D a, Collider2D b) in now.Except(touching))
			{
				a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Call(m, "OnTriggerEnter2D", b));
			}
			touching = now;

			time += Time.deltaTime;
			if (sceneToLoad >= 0)
			{
				objects.Clear();
				routines.Clear();
				scenes[sceneToLoad]();
				sceneToLoad = -1;
			}
		}

		static void Call(MonoBehaviour behaviour, string method, params object[] arguments) => behaviour.GetType()
			.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, arguments);
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Slider : Component
	{
		public float value;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
	}
}
