// A stand-in for the Unity engine (UnityEngine): the frame loop, scenes, life cycle, coroutines and
// destruction, driven by a host (stubs/UnityPlayer or a test). See shared/unity-standin.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// The engine's side of the player: the host names the scenes, builds each one when it loads
	/// and steps frames; everything the scripts see happens here.
	/// </summary>
	public static class PlayerLoop {

		/// <summary>
		/// Where scene loads, sounds and Debug.Log lines go.
		/// </summary>
		public static Action<string> Output = Console.WriteLine;

		/// <summary>
		/// Scene names in index order, for Application.loadedLevel and LoadLevel(index).
		/// </summary>
		public static string[] SceneNames = new string[0];

		/// <summary>
		/// Builds the named scene. Nothing is called on what it creates until it returns.
		/// </summary>
		public static Action<string> SceneBuilder;

		public static float DeltaTime = 1f / 60f;

		public static bool QuitRequested { get; internal set; }

		/// <summary>
		/// Every exception a script threw, in order; the frame goes on as Unity's does.
		/// </summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static bool buildingPrefab;
		private static bool buildingScene;
		private static bool cloning;
		private static long orderSeq;
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Object> doomed = new List<Object>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static string pendingLevel;
		internal static int loadedLevel;
		internal static float time;
		private static int frameCount;

		internal static long NextOrder() {
			return ++orderSeq;
		}

		internal static void Register(GameObject go) {
			if (!go.prefab) {
				objects.Add(go);
			}
		}

		/// <summary>
		/// The live objects of the loaded scene and those kept across loads, in creation order.
		/// </summary>
		public static IEnumerable<GameObject> LiveObjects {
			get { return objects; }
		}

		/// <summary>
		/// A template outside every scene: no life cycle, not found by lookups.
		/// </summary>
		public static GameObject CreatePrefab(string name, Action<GameObject> fill) {
			buildingPrefab = true;
			try {
				GameObject go = new GameObject(name);
				fill(go);
				return go;
			} finally {
				buildingPrefab = false;
			}
		}

		internal static void LoadLevel(string name) {
			pendingLevel = name;
		}

		/// <summary>
		/// Destroys every root not kept across loads, builds the scene, then wakes it.
		/// </summary>
		public static void LoadLevelNow(string name) {
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null && !go.persistent && !go.destroyed) {
					DestroyNow(go);
				}
			}
			loadedLevel = Array.IndexOf(SceneNames, name);
			Output("scene: " + name);
			buildingScene = true;
			try {
				SceneBuilder(name);
			} catch (Exception e) {
				Report(e);
			} finally {
				buildingScene = false;
			}
			foreach (MonoBehaviour mb in Behaviours(false)) {
				if (!mb.awake && Alive(mb)) {
					mb.awake = true;
					Call(mb, "Awake", null);
				}
			}
		}

		/// <summary>
		/// One frame: Start for behaviours not yet started, Update, coroutines, then the end of the
		/// frame (destruction, input, a pending scene load). Behaviours made active during the frame
		/// wait for the next one.
		/// </summary>
		public static void Frame() {
			frameCount++;
			time += DeltaTime;
			List<MonoBehaviour> live = Behaviours(true);
			foreach (MonoBehaviour mb in live) {
				if (!mb.started && Alive(mb)) {
					mb.started = true;
					Call(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in live) {
				if (mb.started && Alive(mb)) {
					Call(mb, "Update", null);
				}
			}
			foreach (Coroutine co in coroutines.ToArray()) {
				if (!coroutines.Contains(co)) {
					continue;
				}
				if (!Alive(co.owner)) {
					coroutines.Remove(co);
				} else if (co.frame < frameCount && time + 0.0001f >= co.resumeAt) {
					Resume(co);
				}
			}
			while (doomed.Count > 0) {
				Object obj = doomed[0];
				doomed.RemoveAt(0);
				if (obj is GameObject) {
					DestroyNow((GameObject)obj);
				} else if (!obj.destroyed) {
					Component c = (Component)obj;
					if (c is MonoBehaviour && ((MonoBehaviour)c).awake && c.gameObject.activeInHierarchy) {
						Call(c, "OnDisable", null);
					}
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				}
			}
			Input.EndFrame();
			if (pendingLevel != null) {
				LoadLevelNow(pendingLevel);
			}
		}

		/// <summary>
		/// Destroys everything, kept objects included, and starts the clock again; for tests.
		/// </summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent == null && !go.destroyed) {
					DestroyNow(go);
				}
			}
			objects.Clear();
			doomed.Clear();
			coroutines.Clear();
			Exceptions.Clear();
			pendingLevel = null;
			QuitRequested = false;
			time = 0;
			frameCount = 0;
			Input.SetKeys(new KeyCode[0]);
			Input.EndFrame();
		}

		private static bool Alive(MonoBehaviour mb) {
			return !mb.destroyed && mb.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Behaviours(bool awakeOnly) {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects) {
				if (go.destroyed || !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.components) {
					if (c is MonoBehaviour && (!awakeOnly || ((MonoBehaviour)c).awake)) {
						list.Add((MonoBehaviour)c);
					}
				}
			}
			return list.OrderBy(mb => mb.order).ToList();
		}

		/// <summary>
		/// Awake, once, for the behaviours of an object that is now active at run time.
		/// </summary>
		internal static void Wake(GameObject go) {
			if (buildingScene || cloning || go.prefab || !go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.awake) {
					mb.awake = true;
					Call(mb, "Awake", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				Wake(child.gameObject);
			}
		}

		/// <summary>
		/// OnDisable for the awake behaviours of an active object being switched off or destroyed;
		/// their coroutines stop.
		/// </summary>
		internal static void Disable(GameObject go) {
			if (!go.activeInHierarchy) {
				return;
			}
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awake) {
					coroutines.RemoveAll(co => co.owner == mb);
					Call(mb, "OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				Disable(child.gameObject);
			}
		}

		internal static void Destroy(Object obj) {
			if (!ReferenceEquals(obj, null) && !doomed.Contains(obj)) {
				doomed.Add(obj);
			}
		}

		private static void DestroyNow(GameObject go) {
			if (go.destroyed) {
				return;
			}
			Disable(go);
			if (go.transform.parent != null) {
				go.transform.parent.children.Remove(go.transform);
			}
			MarkDestroyed(go);
		}

		private static void MarkDestroyed(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) {
				c.destroyed = true;
			}
			coroutines.RemoveAll(co => co.owner.gameObject == go);
			foreach (Transform child in go.transform.children) {
				MarkDestroyed(child.gameObject);
			}
		}

		/// <summary>
		/// Copies the object tree: a new instance of each component, into which only what Unity
		/// serialises is copied, with references inside the tree pointed at their copies.
		/// </summary>
		internal static Object Instantiate(Object original) {
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			cloning = true;
			try {
				copy = Clone(source, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = source.transform.position;
				Func<object, object> remap = null;
				remap = value => {
					object mapped;
					if (value is Object) {
						return map.TryGetValue(value, out mapped) ? mapped : value;
					}
					if (value is Array) {
						Array array = (Array)value;
						Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
						for (int i = 0; i < array.Length; i++) {
							result.SetValue(remap(array.GetValue(i)), i);
						}
						return result;
					}
					if (value is IList && value.GetType().IsGenericType) {
						IList list = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value) {
							list.Add(remap(item));
						}
						return list;
					}
					return value;
				};
				foreach (KeyValuePair<object, object> pair in map.ToArray()) {
					if (pair.Key is Component) {
						((Component)pair.Value).CopyFrom((Component)pair.Key, remap);
					}
				}
			} finally {
				cloning = false;
			}
			Wake(copy);
			return (Object)map[original];
		}

		private static GameObject Clone(GameObject source, Dictionary<object, object> map) {
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.layer = source.layer;
			go.active = source.activeSelf;
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = Clone(child.gameObject, map);
				childCopy.transform.parent = go.transform;
				childCopy.transform.localPosition = child.localPosition;
			}
			return go;
		}

		/// <summary>
		/// Calls a method by name at any visibility, in the class or a base class; with a value, the
		/// one-parameter form. A script's exception is reported and the call returns null.
		/// </summary>
		internal static object Call(Component target, string methodName, object value) {
			Type type = target.GetType();
			int arity = value == null ? 0 : 1;
			string key = type.FullName + "." + methodName + "/" + arity;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == arity);
				}
				methods[key] = method;
			}
			if (method == null) {
				return null;
			}
			try {
				return method.Invoke(target, arity == 0 ? null : new object[] { value });
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
				return null;
			}
		}

		/// <summary>
		/// Runs a coroutine to its next yield: WaitForSeconds waits game time, anything else one frame.
		/// </summary>
		internal static void Resume(Coroutine co) {
			bool more;
			try {
				more = co.routine != null && co.routine.MoveNext();
			} catch (Exception e) {
				Report(e);
				more = false;
			}
			if (!more) {
				coroutines.Remove(co);
				return;
			}
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.resumeAt = time + (wait != null ? wait.seconds : 0f);
			co.frame = frameCount;
			if (!coroutines.Contains(co)) {
				coroutines.Add(co);
			}
		}

		internal static void Report(Exception e) {
			Exceptions.Add(e);
			Output("Exception: " + e);
		}
	}
}
