// The frame loop of the engine stand-in, which Unity's player would run: scenes the host
// registers, Awake/OnEnable/Start/Update/OnGUI, then coroutines, deferred Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static bool assetMode;
		static bool building;
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Action> posted = new List<Action>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingAsync;
		static int asyncFrame;

		public static int frameCount { get; private set; }
		public static string sceneName { get; private set; }
		public static bool quitRequested { get; internal set; }
		// Exceptions thrown by the game's scripts, logged as Unity would and kept for the tests.
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Builds prefabs and other assets: objects made inside stay out of the scene and their
		// scripts do not run until they are instantiated.
		public static T Asset<T>(Func<T> build)
		{
			bool was = assetMode;
			assetMode = true;
			try { return build(); }
			finally { assetMode = was; }
		}

		// Runs at the start of the next frame, as answers from the device's side arrive.
		public static void Post(Action action) { posted.Add(action); }

		public static IEnumerable<GameObject> Objects() { return objects.ToArray(); }

		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.transform.root.gameObject.persistent) DestroyNow(go);
			}
			sceneName = name;
			Action build;
			// By this point the non-persistent objects are already destroyed and sceneName already
			// changed, so a missing scene leaves an empty world, unlike Unity, which logs this
			// error and keeps the current scene.
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			building = true;
			try { build(); }
			finally { building = false; }
			MonoBehaviour[] pending = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in pending)
			{
				if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		internal static void RequestLoad(string name) { pendingScene = name; }

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			pendingAsync = new AsyncOperation();
			pendingScene = null;
			asyncFrame = frameCount;
			asyncName = name;
			return pendingAsync;
		}

		static string asyncName;

		public static void Step()
		{
			Time.Advance();
			Action[] msgs = posted.ToArray();
			posted.Clear();
			foreach (Action a in msgs) Guard(a);

			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					any = true;
					Call(mb, "Start");
				}
				if (!any) break;
			}
			// Only Start, Update and OnGUI are called, so FixedUpdate and LateUpdate, which Unity
			// also calls each frame, never run here.
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Update");
			}
			GUI.BeginFrame();
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnGUI");
			}
			// Coroutines resume after OnGUI, whereas Unity resumes yields of null, WaitForSeconds
			// and WWW after Update and before LateUpdate and OnGUI.
			RunCoroutines();

			Object[] dead = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in dead) DestroyNow(o);
			Input.EndFrame();
			frameCount++;

			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			else if (pendingAsync != null && frameCount > asyncFrame + 1)
			{
				AsyncOperation op = pendingAsync;
				pendingAsync = null;
				LoadScene(asyncName);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		// Sends a message to every running script, as the player does for OnApplicationPause.
		public static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMethod(mb.GetType(), message);
				if (m != null) Invoke(mb, m, value);
			}
		}

		// Back to an empty world: every object, the persistent ones too, pending work and time. The
		// frame count goes on, as frames of one process do.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			posted.Clear();
			pendingAwake.Clear();
			pendingScene = null;
			pendingAsync = null;
			sceneName = null;
			quitRequested = false;
			exceptions.Clear();
			Time.Reset();
			Input.EndFrame();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) list.Add(mb);
				}
			}
			return list;
		}

		internal static void Register(GameObject go)
		{
			if (!go.asset) objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.asset) return;
			if (building) pendingAwake.Add(mb);
			else if (c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.asset) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (nowActive)
				{
					if (building) continue;
					if (!mb.awoken) Wake(mb);
					else if (mb.enabled) Call(mb, "OnEnable");
				}
				else
				{
					if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
			}
		}

		internal static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, 2);
			foreach (GameObject go in objects)
			{
				if (go.destroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static void Destroy(Object obj)
		{
			if (Object.Alive(obj) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		/// <summary>
		/// Scripts get only OnDisable here and never OnDestroy, whereas Unity calls OnDestroy on
		/// each destroyed script.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			if (go.activeInHierarchy) ActivationChanged(go, false);
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			go.transform.parent = null;
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool was = assetMode;
			assetMode = false;
			GameObject copy;
			try { copy = CloneTree(src, null, map); }
			finally { assetMode = was; }
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (!building && copy.activeInHierarchy) ActivationChanged(copy, true);
			else if (building)
			{
				foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>(true)) pendingAwake.Add(mb);
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(src.name);
			copy.activeFlag = src.activeFlag;
			copy.layer = src.layer;
			copy.tag = src.tag;
			map[src] = copy;
			map[src.transform] = copy.transform;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = src.transform.localPosition;
			copy.transform.localRotation = src.transform.localRotation;
			copy.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// Copies what Unity serializes: public fields and [SerializeField] ones; arrays and lists
		// are copied, and references into the original hierarchy point at the copy's counterparts.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Readonly public fields are copied too, and dictionaries and objects of custom
			// serializable classes pass through Remap unchanged, so the clone shares them with the
			// original, whereas Unity skips readonly fields and dictionaries and gives the clone
			// its own copies of serializable classes.
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if ((value is GameObject || value is Component) && map.TryGetValue(value, out mapped)) return mapped;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) list.Add(Remap(item, map));
				return list;
			}
			return value;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			Advance(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == owner) c.done = true;
			}
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Report(e);
				c.done = true;
				return;
			}
			c.wait = c.routine.Current;
			c.frame = frameCount;
			WaitForSeconds w = c.wait as WaitForSeconds;
			if (w != null) c.until = Time.time + w.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is WaitForSeconds) return Time.time >= c.until;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			if (c.wait is WWW) return ((WWW)c.wait).isDone;
			if (c.wait is AsyncOperation) return ((AsyncOperation)c.wait).isDone;
			return frameCount > c.frame;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0)) found = m;
				}
			}
			methods[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m != null) Invoke(mb, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object value)
		{
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
				IEnumerator routine = result as IEnumerator;
				// Any message whose method returns IEnumerator becomes a coroutine here, Update
				// and Awake included, whereas Unity runs only some messages, such as Start, as
				// coroutines.
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
