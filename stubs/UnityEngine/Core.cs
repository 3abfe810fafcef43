// Stand-in for Unity: objects, components, coroutines and the player loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		/// <summary>
		/// Unity's overloaded == also reports destroyed objects as null. Here only this conversion
		/// does, and == compares references.
		/// </summary>
		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		/// <summary>
		/// Destruction takes effect at once, whereas Unity waits until the end of the frame. A
		/// destroyed component also stays in its object's list.
		/// </summary>
		public static void Destroy(Object o)
		{
			o.destroyed = true;
			GameObject g = o as GameObject;
			if (g == null) return;
			PlayerLoop.objects.Remove(g);
			g.components.ForEach(c => c.destroyed = true);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool active = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public static GameObject Find(string name) { return PlayerLoop.objects.FirstOrDefault(o => o.active && o.name == name); }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject o = new GameObject(type.ToString());
			o.AddComponent<Renderer>();
			o.AddComponent<BoxCollider>().size = type == PrimitiveType.Cube ? Vector3.one : new Vector3(10, 0, 10);
			return o;
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			// Unity runs Awake as soon as a script is added to an active object. Here Awake runs
			// at that point only after PlayerLoop.Start; scripts added earlier get it inside
			// Start.
			if (c is MonoBehaviour) PlayerLoop.added((MonoBehaviour)(object)c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// When no component has a matching method, nothing happens; Unity by default logs a
		/// missing-receiver error.
		/// </summary>
		public void SendMessage(string method) { send(method, new object[0]); }
		public void SendMessage(string method, object value) { send(method, new[] { value }); }

		// The method of that name, private ones too, whose parameters take the arguments given
		void send(string method, object[] args)
		{
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(mi => mi.Name == method
					&& mi.GetParameters().Length == args.Length && (args.Length == 0 || mi.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])));
				PlayerLoop.call(c, m, args);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return gameObject.camera; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public GUIText guiText { get { return gameObject.GetComponent<GUIText>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Transform : Component
	{
		Transform up;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent
		{
			get { return up; }
			// Unity keeps the world position when the parent changes; here localPosition stays.
			// position adds only the parent's position, ignoring its rotation and scale.
			set { if (up != null) up.children.Remove(this); up = value; if (up != null) up.children.Add(this); }
		}

		public Vector3 position
		{
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space space) { localPosition += space == Space.World ? v : rotation * v; }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal bool done;

		internal bool waiting
		{
			get
			{
				object w = routine.Current;
				return w is WaitForSeconds ? Time.time < ((WaitForSeconds)w).until : w is Coroutine && !((Coroutine)w).done;
			}
		}

		internal void next()
		{
			try { done = !routine.MoveNext(); }
			catch (Exception e) { Debug.Log(e); done = true; }
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine };
			c.next();
			PlayerLoop.coroutines.Add(c);
			return c;
		}

		public Coroutine StartCoroutine(string method)
		{
			return StartCoroutine((IEnumerator)GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
		}
	}

	// Runs the scene as Unity's player does: Awake and Start, then frames of physics, Update and coroutines
	public static class PlayerLoop
	{
		public static float step = 0.02f;
		public static bool running;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		static List<MonoBehaviour> behaviours(bool all)
		{
			return objects.Where(o => all || o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		// As Unity does, an exception in a script is logged and the game goes on
		internal static void call(object target, MethodInfo m, params object[] args)
		{
			try { if (m != null) m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
		}

		static void each(List<MonoBehaviour> list, string method)
		{
			foreach (MonoBehaviour b in list)
				if (!b.destroyed && (method != "Start" || !b.started))
				{
					b.started |= method == "Start";
					call(b, b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
				}
		}

		internal static void added(MonoBehaviour b) { if (running) each(new List<MonoBehaviour> { b }, "Awake"); }

		public static void Start()
		{
			running = true;
			each(behaviours(true), "Awake");
			each(behaviours(false), "Start");
		}

		public static void Frame()
		{
			each(behaviours(false), "Start");
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			if (Time.timeScale > 0)
			{
				each(behaviours(false), "FixedUpdate");
				foreach (GameObject o in objects.Where(o => o.active && o.rigidbody != null).ToList()) o.rigidbody.step();
			}
			each(behaviours(false), "Update");
			// Coroutines of inactive or destroyed objects keep running here, whereas Unity stops
			// them.
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && !c.waiting) c.next();
			coroutines.RemoveAll(c => c.done);
		}
	}
}
