// A stand-in for the Unity engine (UnityEngine): the object model that the game's scripts rely on.
// It renders nothing; see shared/unity-standin.md for the behaviour it keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Marks a private field that Instantiate copies, as Unity serialises it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {
	}

	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null.
	/// </summary>
	public class Object {

		internal bool destroyed;

		/// <summary>
		/// Creation order, which is the order of Awake, Start and Update.
		/// </summary>
		internal long order = PlayerLoop.NextOrder();

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name;
		}

		/// <summary>
		/// Copies a GameObject with its children and components, or the object of a component and
		/// returns the copy's component. The copy is a live object of the loaded scene.
		/// </summary>
		public static Object Instantiate(Object original) {
			return PlayerLoop.Instantiate(original);
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			PlayerLoop.Destroy(obj);
		}

		public static void DestroyObject(Object obj) {
			PlayerLoop.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : (GameObject)target;
			go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>
		/// Sees only active objects of the loaded scene and of the objects kept across loads.
		/// </summary>
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in PlayerLoop.LiveObjects) {
				if (!go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) {
						return c;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A named node of the scene with a Transform and components.
	/// </summary>
	public sealed class GameObject : Object {

		internal readonly List<Component> components = new List<Component>();
		internal bool prefab = PlayerLoop.buildingPrefab;
		internal bool persistent;
		internal bool active = true;

		public int layer { get; set; }

		public Transform transform { get; private set; }

		public GameObject gameObject {
			get { return this; }
		}

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			PlayerLoop.Register(this);
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Active in the hierarchy, as the scripts read it.
		/// </summary>
		public bool IsActive() {
			return activeInHierarchy;
		}

		/// <summary>
		/// Switching on wakes behaviours that have never been awake; switching off runs OnDisable.
		/// </summary>
		public void SetActive(bool value) {
			if (value == active) {
				return;
			}
			bool wasActive = activeInHierarchy;
			if (!value && wasActive) {
				PlayerLoop.Disable(this);
			}
			active = value;
			if (value) {
				PlayerLoop.Wake(this);
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			PlayerLoop.Wake(this);
			return c;
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components) {
				if (c is T) {
					return (T)c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// The object itself, then its descendants depth first, skipping inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject go, List<T> found) where T : Component {
			if (!go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components) {
				if (c is T) {
					found.Add((T)c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Collect(child.gameObject, found);
			}
		}

		public GUIText guiText {
			get { return GetComponent<GUIText>(); }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public AudioSource audio {
			get { return GetComponent<AudioSource>(); }
		}

		/// <summary>
		/// The first active object of that name, in creation order.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in PlayerLoop.LiveObjects) {
				if (go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A part of a GameObject.
	/// </summary>
	public class Component : Object {

		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return gameObject.GetComponentsInChildren<T>();
		}

		public GUIText guiText {
			get { return gameObject.guiText; }
		}

		public Renderer renderer {
			get { return gameObject.renderer; }
		}

		public AudioSource audio {
			get { return gameObject.audio; }
		}

		/// <summary>
		/// Calls the method of that name on every behaviour of this object, then of each ancestor.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null) {
			for (Transform t = transform; t != null; t = t.parent) {
				foreach (Component c in t.gameObject.components.ToArray()) {
					if (c is MonoBehaviour) {
						PlayerLoop.Call(c, methodName, value);
					}
				}
			}
		}

		/// <summary>
		/// Copies the built-in state of a component of the same type; see Instantiate.
		/// </summary>
		internal virtual void CopyFrom(Component original, Func<object, object> remap) {
		}
	}

	/// <summary>
	/// Position in the hierarchy. World position is the parent's plus the local one.
	/// </summary>
	public sealed class Transform : Component {

		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 localPosition { get; set; }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>
		/// Keeps the world position, as Unity does.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = world;
				PlayerLoop.Wake(gameObject);
			}
		}

		public Transform root {
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// Finds a child by name or by an "a/b" path, inactive children included.
		/// </summary>
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) {
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}
	}

	/// <summary>
	/// Returned by StartCoroutine.
	/// </summary>
	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;
	}

	/// <summary>
	/// Base of the game's scripts. Awake, Start, Update and OnDisable are found by name at any
	/// visibility, in the class or a base class.
	/// </summary>
	public class MonoBehaviour : Component {

		internal bool awake;
		internal bool started;

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		/// <summary>
		/// Runs the method to its first yield at once, then resumes it each frame after Update.
		/// </summary>
		public Coroutine StartCoroutine(string methodName, object value) {
			IEnumerator routine = (IEnumerator)PlayerLoop.Call(this, methodName, value);
			Coroutine co = new Coroutine { owner = this, routine = routine };
			PlayerLoop.Resume(co);
			return co;
		}

		/// <summary>
		/// Serialised fields are the public instance fields and the [SerializeField] ones.
		/// </summary>
		internal override void CopyFrom(Component original, Func<object, object> remap) {
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerialisable(f.FieldType)) {
						f.SetValue(this, remap(f.GetValue(original)));
					}
				}
			}
		}

		/// <summary>
		/// Unity keeps no multidimensional arrays, dictionaries or delegates.
		/// </summary>
		private static bool IsSerialisable(Type type) {
			if (type.IsArray) {
				return type.GetArrayRank() == 1 && IsSerialisable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return IsSerialisable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.Namespace == "UnityEngine" && type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type);
		}
	}
}
