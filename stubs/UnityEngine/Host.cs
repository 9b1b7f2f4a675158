// Stand-in for the Unity engine (headless, no rendering): the player loop, and the few calls a host
// makes that Unity itself lacks (scene builders, prefabs, resources, fed input, frames, a text view
// of the screen). One frame: time, pending Starts, FixedUpdate and the physics step, mouse events,
// Update, coroutines, animation and sound time, OnGUI (a Layout pass, then the input's), end-of-frame
// destroys and a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Runs a headless player loop for the game's scripts, keeping every scene object, running
	/// coroutine and pending destroy in static lists that Frame walks in a fixed order. Builders
	/// and Instantiate set the building flag so that Awake and OnEnable wait until the whole
	/// hierarchy exists, and then objects wake in creation order. Messages are found by reflection
	/// and cached per type, name and argument shape. An exception a script throws is recorded in
	/// Errors and ends only that call. Coroutines advance one step per frame after Update, or at
	/// once when a coroutine they wait on finishes.
	/// </summary>
	public static class Host
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> running = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static int pendingScene = -1;
		static GameObject mouseTarget;
		internal static bool building;
		internal static int frameCount;

		/// <summary>Exceptions thrown by scripts (printed, counted; each ended only its own call).</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Every line that Debug.Log and Debug.LogError printed.</summary>
		public static readonly List<string> Logs = new List<string>();
		public static bool QuitRequested { get; internal set; }

		// ---- host-facing calls ----

		public static void RegisterScene(int buildIndex, string name, Action builder)
		{
			scenes[buildIndex] = new KeyValuePair<string, Action>(name, builder);
		}

		/// <summary>Unloads every scene object and runs the builder for that build index now.</summary>
		public static void LoadScene(int buildIndex)
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear();
			running.Clear();
			toDestroy.Clear();
			mouseTarget = null;
			Application.loadedLevel = buildIndex;
			Application.loadedLevelName = scenes[buildIndex].Key;
			Build(scenes[buildIndex].Value);
		}

		/// <summary>Runs a builder: AddComponent calls no Awake until it returns, then every active
		/// object gets Awake and OnEnable in creation order.</summary>
		public static void Build(Action builder)
		{
			bool outer = !building;
			building = true;
			try { builder(); }
			finally { if (outer) building = false; }
			if (!outer) return;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy) WakeObject(g);
		}

		/// <summary>Keeps an object and its children out of the scene until Instantiate copies it.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (GameObject g in Subtree(go, true)) { g.isPrefab = true; objects.Remove(g); }
			return go;
		}

		public static void AddResource(string name, Object asset) { resources[name] = asset; }

		/// <summary>The scene object of that name, an active one first.</summary>
		public static GameObject Find(string name)
		{
			return objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? objects.FirstOrDefault(g => g.name == name);
		}

		public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
		public static void SetMouseButton(int button, bool down) { Input.SetButton(button, down); }
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void Type(string text) { Input.typed += text; }

		public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
		public static void RunFor(float seconds)
		{
			float end = Time.unscaled + seconds;
			while (Time.unscaled < end - 1e-4f && !QuitRequested) Frame();
		}
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		/// <summary>Clears the whole player state (for a fresh start in one process).</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); running.Clear(); toDestroy.Clear(); scenes.Clear(); resources.Clear();
			Errors.Clear(); Logs.Clear();
			pendingScene = -1; mouseTarget = null; QuitRequested = false; frameCount = 0;
			Time.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Application.logCallback = null; GUI.Reset();
		}

		/// <summary>The names and texts of what the main camera would show.</summary>
		public static string ScreenText()
		{
			StringBuilder sb = new StringBuilder();
			Camera cam = Camera.main;
			foreach (GameObject g in objects)
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					string text = null;
					if (c is TextMesh) text = g.GetComponent<Renderer>() == null || g.GetComponent<Renderer>().enabled ? ((TextMesh)c).text : null;
					else if (c is UI.Text && ((UI.Text)c).enabled) text = ((UI.Text)c).text;
					else if (c is Renderer && ((Renderer)c).enabled && cam != null && cam.Sees(g.transform.position))
						text = ((Renderer)c).material.mainTexture != null ? "[" + ((Renderer)c).material.mainTexture.name + "]" : "";
					if (text == null) continue;
					sb.Append(g.name);
					if (text.Length > 0) sb.Append(": ").Append(text.Replace("\n", " / "));
					sb.Append('\n');
					break;
				}
			}
			return sb.ToString();
		}

		// ---- the frame ----

		public static void Frame()
		{
			frameCount++;
			Time.Advance();
			Input.BeginFrame();

			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.awoken && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }

			// FixedUpdate and the physics step run exactly once per frame while timeScale is above
			// zero. Unity instead runs them zero or more times per frame to keep pace with
			// fixedDeltaTime, so here assigning Time.fixedDeltaTime changes no step count.
			if (Time.timeScale > 0f)
			{
				foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Call(b, "FixedUpdate");
				Physics.Step(objects.Where(g => g.activeInHierarchy).ToList());
			}

			MouseEvents();

			foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Call(b, "Update");

			foreach (Coroutine c in running.ToArray())
				if (!c.done && Ready(c)) Step(c);

			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) if (c is ITicking) ((ITicking)c).Tick();

			for (int pass = 0; pass < 2; pass++)
			{
				GUI.BeginFrame(pass == 0);
				foreach (MonoBehaviour b in Behaviours()) if (Live(b)) { GUI.changed = false; Call(b, "OnGUI"); }
			}

			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
				if (d.Value <= Time.time) { toDestroy.Remove(d); DestroyNow(d.Key); }

			Input.EndFrame();
			if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadScene(s); }
		}

		internal static void RequestScene(int buildIndex) { pendingScene = buildIndex; }

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		/// <summary>
		/// Only the left button drives these messages, aimed at the first raycast hit.
		/// OnMouseEnter, OnMouseExit and OnMouseUpAsButton, which Unity also sends, are never sent
		/// by this stub.
		/// </summary>
		static void MouseEvents()
		{
			Camera cam = Camera.main;
			GameObject hit = null;
			RaycastHit info;
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out info)) hit = info.collider.gameObject;
			if (hit != null) SendTo(hit, "OnMouseOver", null, false, false);
			if (Input.GetMouseButtonDown(0)) { mouseTarget = hit; if (hit != null) SendTo(hit, "OnMouseDown", null, false, false); }
			else if (Input.GetMouseButton(0) && mouseTarget != null) SendTo(mouseTarget, "OnMouseDrag", null, false, false);
			if (Input.GetMouseButtonUp(0) && mouseTarget != null) { GameObject t = mouseTarget; mouseTarget = null; SendTo(t, "OnMouseUp", null, false, false); }
		}

		// ---- objects ----

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed); }

		internal static List<GameObject> Subtree(GameObject root, bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			if (includeInactive || root.activeInHierarchy) Collect(root, includeInactive, list);
			return list;
		}
		static void Collect(GameObject g, bool includeInactive, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform c in g.transform.children.ToArray())
				if (!c.destroyed && (includeInactive || c.gameObject.activeSelf)) Collect(c.gameObject, includeInactive, list);
		}

		static bool InScene(GameObject g) { return !g.isPrefab && !g.destroyed; }

		internal static void ComponentAdded(Component c)
		{
			if (!building && InScene(c.gameObject) && c.gameObject.activeInHierarchy && c is MonoBehaviour) Wake((MonoBehaviour)c);
		}

		static void WakeObject(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && g.activeInHierarchy) Wake((MonoBehaviour)c);
		}
		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (building || !InScene(g)) return;
			foreach (GameObject o in Subtree(g, true))
			{
				if (o != g && !o.activeSelf) continue;
				if (nowActive) { if (o.activeInHierarchy) WakeObject(o); }
				else
					foreach (Component c in o.components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b == null) continue;
						if (b.awoken && b.enabled) Call(b, "OnDisable");
						b.StopAllCoroutines();
					}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				foreach (GameObject o in Subtree(g, true).AsEnumerable().Reverse())
				{
					foreach (Component c in o.components.ToArray()) DestroyComponent(c);
					o.destroyed = true;
					objects.Remove(o);
				}
				g.transform.SetParentRaw(null);
				if (mouseTarget == g) mouseTarget = null;
				return;
			}
			Component comp = obj as Component;
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			obj.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.destroyed && InScene(b.gameObject))
			{
				if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
				if (b.awoken) Call(b, "OnDestroy");
				b.StopAllCoroutines();
			}
			c.destroyed = true;
		}

		// ---- Instantiate: the hierarchy with every component, references inside it remapped ----

		internal static Object Instantiate(Object original, Action<Transform> place)
		{
			GameObject src = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (src == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool outer = !building;
			building = true;
			GameObject root;
			try
			{
				root = CloneObject(src, map);
				foreach (object v in map.Values.ToArray()) if (v is Component && !(v is Transform)) FixFields(v, v.GetType(), map);
				root.name = src.name + "(Clone)";
				if (place != null) place(root.transform);
			}
			finally { if (outer) building = false; }
			if (outer && root.activeInHierarchy)
				foreach (GameObject g in Subtree(root, false)) WakeObject(g);
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)c.ShallowCopy();
				copy.gameObject = go;
				copy.ResetClone();
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CloneObject(child.gameObject, map).transform.SetParentRaw(go.transform);
			return go;
		}

		static void FixFields(object target, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) f.SetValue(target, CloneValue(f.GetValue(target), map));
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)((Array)v).Clone();
				map[v] = a;
				for (int i = 0; i < a.Length; i++) a.SetValue(CloneValue(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				map[v] = list;
				foreach (object e in (IList)v) list.Add(CloneValue(e, map));
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				map[v] = copy;
				FixFields(copy, t, map);
				return copy;
			}
			return v;
		}

		// ---- messages ----

		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		/// <summary>The most derived method of that name, of any visibility.</summary>
		internal static MethodInfo FindMethod(Type type, string name, bool hasValue)
		{
			string key = type.FullName + ":" + name + ":" + hasValue;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
				if (ms.Length == 0) continue;
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (hasValue ? 1 : 0)) ?? ms[0];
			}
			methodCache[key] = found;
			return found;
		}

		internal static object[] Args(MethodInfo m, object value, bool hasValue)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0) return null;
			if (!hasValue || value == null)
				return new object[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
			if (!ps[0].ParameterType.IsInstanceOfType(value)) value = Convert.ChangeType(value, ps[0].ParameterType);
			return new object[] { value };
		}

		/// <summary>Calls the method on the behaviour if it has one; true if it did.</summary>
		internal static bool Call(MonoBehaviour b, string name) { return Call(b, name, null, false); }
		internal static bool Call(MonoBehaviour b, string name, object value, bool hasValue)
		{
			MethodInfo m = FindMethod(b.GetType(), name, hasValue);
			if (m == null || b.destroyed) return m != null;
			try
			{
				object result = m.Invoke(b, Args(m, value, hasValue));
				if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, null);
			}
			catch (TargetInvocationException e) { Report(e.InnerException, b, name); }
			catch (Exception e) { Report(e, b, name); }
			return true;
		}

		internal static bool SendTo(GameObject g, string name, object value, bool hasValue, bool requireReceiver)
		{
			bool any = false;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) any |= Call((MonoBehaviour)c, name, value, hasValue);
			if (!any && requireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}

		static void Report(Exception e, Object where, string what)
		{
			string line = e.GetType().Name + ": " + e.Message + " (in " + where.GetType().Name + "." + what + " on " + SafeName(where) + ")\n" + e.StackTrace;
			Errors.Add(line);
			Console.WriteLine(line);
		}
		static string SafeName(Object o) { try { return o.name; } catch { return "?"; } }

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy && !building)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			owner.coroutines.Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.stopped = true;
			Finish(c);
		}

		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (w is Coroutine && !((Coroutine)w).done) return false;
			if (frameCount <= c.yieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeTime;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e, c.owner, c.methodName ?? "coroutine"); more = false; }
			if (!more || c.stopped || c.owner.destroyed) { Finish(c); return; }
			c.wait = c.routine.Current;
			c.yieldFrame = frameCount;
			if (c.wait is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)c.wait).seconds;
		}

		static void Finish(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			running.Remove(c);
			c.owner.coroutines.Remove(c);
			foreach (Coroutine w in running.ToArray())
				if (w.wait == c && !w.done) Step(w);
		}
	}

	/// <summary>A component whose state runs with time (animation, sound, movie).</summary>
	internal interface ITicking { void Tick(); }
}
