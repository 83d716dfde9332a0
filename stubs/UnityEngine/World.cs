// Stand-in for the engine: the world's bookkeeping. It keeps the scene's objects, delivers the
// messages of each frame in the engine's order, runs coroutines, destroys and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static string activeScene = "";
		internal static bool buildingAsset;

		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly HashSet<GameObject> changing = new HashSet<GameObject>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static bool inFrame, loadingScene;
		static int frameCount;
		static double fixedTime;
		static string pendingLoad;
		static AsyncOperation pendingOperation;
		static int pendingLoadFrame;

		sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public bool waitsForFixedUpdate;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			scenes.Clear();
			resources.Clear();
			pendingDestroy.Clear();
			routines.Clear();
			changing.Clear();
			activeScene = "";
			inFrame = loadingScene = buildingAsset = false;
			frameCount = 0;
			fixedTime = 0;
			pendingLoad = null;
			pendingOperation = null;
			SceneManager.ClearSceneLoaded();
		}

		internal static GameObject[] SceneObjects() { return objects.ToArray(); }

		internal static void Add(GameObject go) { if (!go.isAsset) objects.Add(go); }

		/// <summary>Takes an object and its children out of the scene: assets get no messages.</summary>
		internal static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
		}

		// ---------- components and activation ----------

		internal static Component AddComponent(GameObject go, Type type)
		{
			// Only the first type named by each RequireComponent is added in this stub. Unity's
			// attribute can name three types and adds them all.
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(required.m_Type0) == null) AddComponent(go, required.m_Type0);
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = go;
			Serializer.ApplyDefaults(component);
			go.components.Add(component);
			if (!loadingScene && go.activeInHierarchy) Enable(component);
			return component;
		}

		static void Enable(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (!mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake", null, false);
				}
				if (mb.enabledValue && !mb.enableDelivered && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					mb.enableDelivered = true;
					Call(mb, "OnEnable", null, false);
				}
			}
			else if (!(c is Behaviour b) || b.enabledValue) c.OnEngineEnable();
		}

		static void Disable(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				DeliverDisable(mb);
			}
			else if (!(c is Behaviour b) || b.enabledValue) c.OnEngineDisable();
		}

		/// <summary>OnDisable, only after an OnEnable, so the two stay paired.</summary>
		static void DeliverDisable(MonoBehaviour mb)
		{
			if (!mb.enableDelivered) return;
			mb.enableDelivered = false;
			Call(mb, "OnDisable", null, false);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledValue == value) return;
			b.enabledValue = value;
			if (b.destroyed || loadingScene || !b.gameObject.activeInHierarchy) return;
			if (b is MonoBehaviour mb)
			{
				if (value) Enable(mb);
				else DeliverDisable(mb);
			}
			else if (value) b.OnEngineEnable();
			else b.OnEngineDisable();
		}

		/// <summary>
		/// The rule for a SetActive on an object that is being activated or deactivated, or whose
		/// ancestor is: as in the engine, it is refused with an error and changes nothing.
		/// </summary>
		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelfValue == value || go.destroyed) return;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (changing.Contains(t.gameObject))
				{
					Debug.LogError("GameObject " + go.name + " is already being activated or deactivated.");
					return;
				}
			}
			bool wasActive = go.activeInHierarchy;
			go.activeSelfValue = value;
			HierarchyChanged(go, wasActive);
		}

		internal static void HierarchyChanged(GameObject go, bool wasActive)
		{
			bool nowActive = go.activeInHierarchy;
			if (wasActive == nowActive || loadingScene) return;
			changing.Add(go);
			try
			{
				if (nowActive) ActivateTree(go);
				else DeactivateTree(go);
			}
			finally { changing.Remove(go); }
		}

		static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Enable(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) ActivateTree(child.gameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Disable(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) DeactivateTree(child.gameObject);
		}

		// ---------- destruction ----------

		internal static void RequestDestroy(Object obj)
		{
			if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static bool DestroyPending(Component c)
		{
			if (pendingDestroy.Contains(c)) return true;
			for (Transform t = c.transform; t != null; t = t.parent)
				if (pendingDestroy.Contains(t.gameObject)) return true;
			return false;
		}

		static void ProcessDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		/// <summary>OnDisable, then OnDestroy, for everything in the object; then it is gone.</summary>
		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				var all = new List<GameObject>();
				CollectTree(go, all);
				foreach (GameObject member in all)
					foreach (Component c in member.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null, false);
				go.transform.parent?.children.Remove(go.transform);
				foreach (GameObject member in all)
				{
					member.destroyed = true;
					foreach (Component c in member.components) c.destroyed = true;
					objects.Remove(member);
				}
			}
			else if (o is Component c)
			{
				if (c is Transform) throw new InvalidOperationException("Can't destroy Transform component of '" + c.name + "'.");
				if (c.gameObject.activeInHierarchy) Disable(c);
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null, false);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void CollectTree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children) CollectTree(child.gameObject, all);
		}

		// ---------- cloning ----------

		/// <summary>Clones the object with its children, components and field values, then wakes the clone.</summary>
		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(original, null, map);
			foreach (var pair in map)
				if (pair.Key is Component source && !(source is Transform))
					Serializer.CopyFields(source, (Component)pair.Value, map);
			clone.name = original.name + "(Clone)";
			if (clone.activeInHierarchy) ActivateTree(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(original.name) { tag = original.tag };
			clone.activeSelfValue = original.activeSelfValue;
			map[original] = clone;
			map[original.transform] = clone.transform;
			if (parent != null)
			{
				clone.transform.SetParent(parent);
				clone.transform.localPosition = original.transform.localPosition;
				clone.transform.localRotation = original.transform.localRotation;
				clone.transform.localScale = original.transform.localScale;
			}
			else
			{
				clone.transform.position = original.transform.position;
				clone.transform.rotation = original.transform.rotation;
				clone.transform.localScale = original.transform.localScale;
			}
			foreach (Component c in original.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.children)
				CloneTree(child.gameObject, clone.transform, map);
			return clone;
		}

		// ---------- messages and coroutines ----------

		/// <summary>Calls a message by name, whatever its visibility; true when the script has it.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo method = Find(mb.GetType(), name, hasValue);
			if (method == null) return false;
			object[] arguments = method.GetParameters().Length == 1 ? new[] { value } : null;
			try
			{
				object result = method.Invoke(mb, arguments);
				if (result is IEnumerator body) StartCoroutine(mb, body);
			}
			catch (TargetInvocationException e)
			{
				Host.log.Add("Exception: " + e.InnerException);
			}
			return true;
		}

		static MethodInfo Find(Type type, string name, bool hasValue)
		{
			if (methods.TryGetValue((type, name, hasValue), out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					int count = m.GetParameters().Length;
					if (m.Name != name || count > 1) continue;
					if (found == null || (count == 1) == hasValue) found = m;
				}
			}
			methods[(type, name, hasValue)] = found;
			return found;
		}

		static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { owner = owner, body = body };
			if (Step(routine)) routines.Add(routine);
		}

		static bool Step(Routine routine)
		{
			try
			{
				if (!routine.body.MoveNext()) return false;
			}
			catch (Exception e)
			{
				Host.log.Add("Exception: " + e);
				return false;
			}
			// Any other yielded value, WaitForSeconds included, resumes the routine on the next
			// frame in this stub. Unity waits the time it names.
			routine.waitsForFixedUpdate = routine.body.Current is WaitForFixedUpdate;
			return true;
		}

		static void StopCoroutines(MonoBehaviour mb) { routines.RemoveAll(r => r.owner == (object)mb); }

		static void Resume(bool fixedStep)
		{
			foreach (Routine routine in routines.ToArray())
			{
				if (routine.waitsForFixedUpdate != fixedStep || !routines.Contains(routine)) continue;
				if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy || !Step(routine))
					routines.Remove(routine);
			}
		}

		// ---------- the frame ----------

		static List<MonoBehaviour> Scripts()
		{
			var scripts = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) scripts.Add(mb);
			return scripts;
		}

		static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabledValue && mb.gameObject.activeInHierarchy; }

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && Running(mb)) Call(mb, message, null, false);
		}

		/// <summary>One frame: Starts, FixedUpdate, coroutines, Update, LateUpdate, audio, OnGUI, destroys, load.</summary>
		internal static void Frame(float deltaTime)
		{
			inFrame = true;
			frameCount++;
			try
			{
				float delta = deltaTime * Time.timeScale;
				Time.deltaTime = delta;
				Time.time += delta;
				Time.timeSinceLevelLoad += delta;

				foreach (MonoBehaviour mb in Scripts())
				{
					if (mb.started || !mb.awoken || !Running(mb) || DestroyPending(mb)) continue;
					mb.started = true;
					Call(mb, "Start", null, false);
				}

				fixedTime += delta;
				// Every fixed step that is owed runs here, with no cap. Unity limits a frame's
				// time to Time.maximumDeltaTime, which bounds how many FixedUpdate calls a long
				// frame gets.
				while (Time.fixedDeltaTime > 0f && fixedTime >= Time.fixedDeltaTime - 1E-05)
				{
					fixedTime -= Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Send("FixedUpdate");
					Resume(true);
				}
				Time.deltaTime = delta;

				// Coroutines that yielded null resume before Update in this stub. Unity resumes
				// them after all Update calls and before LateUpdate.
				Resume(false);
				Send("Update");
				Send("LateUpdate");

				foreach (GameObject go in objects.ToArray())
				{
					if (!go.activeInHierarchy) continue;
					foreach (AudioSource source in go.GetComponents<AudioSource>()) source.Advance(delta);
				}

				Host.drawn.Clear();
				foreach (MonoBehaviour mb in Scripts())
				{
					if (!mb.awoken || !Running(mb)) continue;
					GUI.color = Color.white;
					GUI.depth = 0;
					GUI.tooltip = "";
					// OnGUI runs once a frame in this stub. Unity can call it several times a
					// frame, once for each GUI event such as layout, repaint and input.
					Call(mb, "OnGUI", null, false);
				}

				ProcessDestroys();
				if (pendingLoad != null && (pendingOperation == null || frameCount > pendingLoadFrame))
				{
					string name = pendingLoad;
					AsyncOperation operation = pendingOperation;
					pendingLoad = null;
					pendingOperation = null;
					Load(name, operation);
				}
			}
			finally
			{
				inFrame = false;
				Input.pressed.Clear();
				Input.released.Clear();
				Input.typed = "";
				Host.click = null;
			}
		}

		// ---------- scenes ----------

		/// <summary>A plain load takes effect at the end of the frame (at once outside one); an asynchronous one at the end of the next frame.</summary>
		internal static void RequestLoad(string name, AsyncOperation operation)
		{
			if (!inFrame && operation == null)
			{
				Load(name, null);
				return;
			}
			pendingLoad = name;
			pendingOperation = operation;
			pendingLoadFrame = frameCount;
		}

		/// <summary>True for a registered scene; otherwise the engine's error is logged.</summary>
		internal static bool CanLoad(string name)
		{
			if (scenes.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		static void Load(string name, AsyncOperation operation)
		{
			if (!CanLoad(name)) return;
			Action build = scenes[name];
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
			ProcessDestroys();

			activeScene = name;
			Time.timeSinceLevelLoad = 0f;
			int first = objects.Count;
			loadingScene = true;
			try { build(); }
			finally { loadingScene = false; }
			foreach (GameObject go in objects.GetRange(first, objects.Count - first))
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Enable(c);

			if (operation != null) operation.isDone = true;
			SceneManager.RaiseSceneLoaded(name);
			ProcessDestroys();
		}
	}
}
