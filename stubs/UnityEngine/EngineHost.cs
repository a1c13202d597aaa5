// Stand-in for the Unity player loop. EngineHost is the stand-in's own host API (not Unity's): a program builds a scene's
// objects with BuildScene (no Awake runs until it ends, as when Unity loads a scene), runs frames with Frame/RunFrames,
// names the scenes and builds the one Application.LoadLevel asks for through SceneBuilder, and ends with Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly HashSet<GameObject> assets = new HashSet<GameObject>();
		class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static int buildDepth;
		static int pendingLevel = -1;
		static readonly object endOfFrame = new object();

		// Builds the scene with the given index when Application.LoadLevel asks for it.
		public static Action<int> SceneBuilder;
		public static string[] SceneNames = new string[0];
		public static bool QuitRequested { get; private set; }
		public static readonly List<string> Errors = new List<string>();

		public static string DataPath
		{
			get
			{
				if(dataPath == null)
				{
					dataPath = Environment.GetEnvironmentVariable("MAJOR_MAYHEM_DATA");
					if(string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MajorMayhem");
				}
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; PlayerPrefs.Reload(); }
		}
		static string dataPath;

		// Builds objects as a scene holds them: fields are set before any Awake runs.
		public static void BuildScene(Action build)
		{
			buildDepth++;
			try { build(); }
			finally { buildDepth--; }
			if(buildDepth == 0) foreach(GameObject go in objects.ToArray()) if(go.transform.parent == null) Reconcile(go);
		}

		// A prefab: an object kept out of the scene that Instantiate copies.
		public static GameObject Prefab(Func<GameObject> build)
		{
			buildDepth++;
			GameObject go;
			try { go = build(); }
			finally { buildDepth--; }
			MarkAsset(go);
			return go;
		}
		static void MarkAsset(GameObject go)
		{
			objects.Remove(go);
			assets.Add(go);
			foreach(Transform c in go.transform.children) MarkAsset(c.gameObject);
		}

		public static void RunFrames(int count) { RunFrames(count, 1f / 60f); }
		public static void RunFrames(int count, float realDeltaTime) { for(int i = 0; i < count && !QuitRequested; i++) Frame(realDeltaTime); }
		public static void RunSeconds(float realSeconds) { RunFrames(Mathf.CeilToInt(realSeconds * 60f)); }

		public static void Frame(float realDeltaTime)
		{
			Time.Advance(realDeltaTime);
			foreach(MonoBehaviour b in Live())
				if(b.isActiveAndEnabled && b.awoken && !b.started) { b.started = true; CallMessage(b, "Start", null); }
			// FixedUpdate runs once per frame whenever scaled time moved on in this stub, unlike
			// Unity, which runs it once for each whole fixedDeltaTime step that fits into the
			// elapsed time, so zero, one or several times in a frame.
			if(Time.deltaTime > 0f) Each("FixedUpdate");
			Each("Update");
			RunInvokes();
			StepCoroutines(false);
			foreach(GameObject go in objects.ToArray())
				if(!go.destroyed && go.activeInHierarchy)
					foreach(Component c in go.components.ToArray()) if(!c.destroyed) c.EngineFrame(Time.deltaTime, realDeltaTime);
			Each("LateUpdate");
			Camera view = Camera.main;
			foreach(GameObject go in objects.ToArray()) foreach(Component c in go.components.ToArray()) if(c is Renderer) ((Renderer)c).Cull(view);
			StepCoroutines(true);
			for(int i = delayedDestroys.Count - 1; i >= 0; i--)
				if(delayedDestroys[i].Value <= Time.time) { destroyQueue.Add(delayedDestroys[i].Key); delayedDestroys.RemoveAt(i); }
			while(destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if(o) DestroyNow(o);
			}
			if(pendingLevel >= 0) LoadPendingLevel();
		}

		// Sends a message to every active object, as Unity sends OnApplicationPause/Focus.
		public static void SendToAll(string message, object value)
		{
			foreach(GameObject go in objects.ToArray()) if(!go.destroyed && go.activeInHierarchy) Deliver(go, message, value);
		}

		// Ends the run as Unity does: OnApplicationQuit to every object, then everything is destroyed.
		public static void Quit()
		{
			SendToAll("OnApplicationQuit", null);
			foreach(GameObject go in objects.ToArray()) if(!go.destroyed && go.transform.parent == null) DestroyNow(go);
			QuitRequested = true;
		}

		// Clears the whole engine for a fresh run in the same process (tests).
		public static void Reset()
		{
			foreach(GameObject go in objects.ToArray()) if(!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); assets.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); delayedDestroys.Clear(); Errors.Clear();
			pendingLevel = -1; QuitRequested = false; SceneBuilder = null; SceneNames = new string[0];
			Application.loadedLevel = 0; Application.targetFrameRate = -1;
			Time.Reset(); Input.Reset(); Resources.Clear();
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void RequestLevel(int index) { pendingLevel = index; }
		internal static void RequestQuit() { QuitRequested = true; }

		static void LoadPendingLevel()
		{
			int index = pendingLevel;
			pendingLevel = -1;
			foreach(GameObject go in objects.ToArray())
				if(!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Application.loadedLevel = index;
			Time.LevelLoaded();
			BuildScene(() => { if(SceneBuilder != null) SceneBuilder(index); });
			SendToAll("OnLevelWasLoaded", index);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach(GameObject go in objects.ToArray())
				if(!go.destroyed && go.activeInHierarchy)
					foreach(Component c in go.components) if(c is MonoBehaviour && !c.destroyed) all.Add((MonoBehaviour)c);
			return all;
		}

		static void Each(string message)
		{
			foreach(MonoBehaviour b in Live())
				if(b.isActiveAndEnabled && b.started) CallMessage(b, message, null);
		}

		internal static void ComponentAdded(Component c)
		{
			if(buildDepth == 0 && c is MonoBehaviour && !assets.Contains(c.gameObject) && c.gameObject.transform != null && c.gameObject.activeInHierarchy)
				Reconcile(c.gameObject, c);
		}
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if(buildDepth == 0 && !assets.Contains(go)) Reconcile(go);
		}
		internal static void EnabledChanged(Behaviour b, bool wasActive)
		{
			if(buildDepth == 0 && b.gameObject != null && !assets.Contains(b.gameObject)) Reconcile(b.gameObject, b);
		}

		// Brings Awake/OnEnable/OnDisable up to date with the objects' active and enabled state.
		static void Reconcile(GameObject go, Component only = null)
		{
			if(go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach(Component c in (only != null ? new List<Component> { only } : go.components.ToList()))
			{
				MonoBehaviour b = c as MonoBehaviour;
				if(b == null || b.destroyed) continue;
				if(active && !b.awoken) { b.awoken = true; CallMessage(b, "Awake", null); }
				if(b.destroyed) continue;
				bool should = b.isActiveAndEnabled;
				if(should && !b.enableReported) { b.enableReported = true; CallMessage(b, "OnEnable", null); }
				else if(!should && b.enableReported) { b.enableReported = false; CallMessage(b, "OnDisable", null); }
				if(!active) StopCoroutines(b, null);
			}
			if(only == null) foreach(Transform child in go.transform.children.ToArray()) Reconcile(child.gameObject);
		}

		internal static void QueueDestroy(Object o) { if(!destroyQueue.Contains(o)) destroyQueue.Add(o); }
		internal static void DestroyLater(Object o, float delay) { delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		internal static void DestroyNow(Object o)
		{
			GameObject go = o as GameObject;
			if(go != null)
			{
				foreach(Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach(Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				go.transform.SetParentKeepLocal(null);
				objects.Remove(go);
				assets.Remove(go);
			}
			else if(o is Component && !(o is Transform)) { DestroyComponent((Component)o); ((Component)o).gameObject.components.Remove((Component)o); }
			else o.destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if(c.destroyed || c is Transform) return;
			MonoBehaviour b = c as MonoBehaviour;
			if(b != null)
			{
				if(b.enableReported) { b.enableReported = false; CallMessage(b, "OnDisable", null); }
				if(b.awoken) CallMessage(b, "OnDestroy", null);
				StopCoroutines(b, null);
				CancelInvoke(b, null);
			}
			c.destroyed = true;
		}

		static readonly Dictionary<string, List<MethodInfo>> methodCache = new Dictionary<string, List<MethodInfo>>();

		// The message method of that name taking no argument or one, chosen by the value sent, as Unity chooses.
		internal static MethodInfo FindMethod(Type type, string name, object value = null)
		{
			string key = type.FullName + ":" + name;
			List<MethodInfo> found;
			if(!methodCache.TryGetValue(key, out found))
			{
				found = new List<MethodInfo>();
				for(Type t = type; t != null; t = t.BaseType)
					foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if(m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) found.Add(m);
				methodCache[key] = found;
			}
			if(found.Count == 0) return null;
			if(value != null)
			{
				foreach(MethodInfo m in found) if(m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
			}
			foreach(MethodInfo m in found) if(m.GetParameters().Length == 0) return m;
			return found[0];
		}

		// Calls a message method by name at any access level; a method returning IEnumerator runs as a coroutine.
		internal static bool CallMessage(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, value);
			if(m == null) return false;
			object[] args = null;
			if(m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new object[] { value != null || !p.IsValueType ? value : Activator.CreateInstance(p) };
			}
			try
			{
				object result = m.Invoke(c, args);
				if(result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, name);
			}
			catch(TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch(ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			if(go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach(Component c in go.components.ToArray())
				if(!c.destroyed && c is MonoBehaviour) received |= CallMessage(c, name, value);
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if(routine == null) return null;
			Coroutine co = new Coroutine(owner, routine, name);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.waitingOn = null;
			co.stepFrame = Time.frameCount;
			while(!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch(Exception e) { Debug.LogException(e); co.done = true; break; }
				if(!moved)
				{
					co.stack.Pop();
					if(co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if(y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if(y is Coroutine) { if(((Coroutine)y).done) continue; co.waitingOn = y; }
				else if(y is WaitForSeconds) { co.waitingOn = y; co.resumeTime = Time.time + ((WaitForSeconds)y).seconds; }
				else if(y is WaitForEndOfFrame) co.waitingOn = endOfFrame;
				break;
			}
		}
		static void StepCoroutines(bool atEndOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool due;
				if(atEndOfFrame) due = co.waitingOn == endOfFrame;
				else if(co.waitingOn == endOfFrame) due = false;
				else if(co.waitingOn is Coroutine) due = ((Coroutine)co.waitingOn).done;
				else if(co.waitingOn is WaitForSeconds) due = Time.time >= co.resumeTime;
				else due = co.stepFrame < Time.frameCount;
				if(due) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach(Coroutine co in coroutines) if(co.owner == (object)owner && (name == null || co.methodName == name)) co.done = true;
		}
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach(Coroutine co in coroutines) if(co.owner == (object)owner && co.stack.Contains(routine)) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method) { invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour target, string method) { return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method)); }
		static void RunInvokes()
		{
			foreach(InvokeEntry i in invokes.ToArray())
			{
				if(!invokes.Contains(i) || i.time > Time.time) continue;
				if(i.target.destroyed) { invokes.Remove(i); continue; }
				if(i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
				if(!CallMessage(i.target, i.method, null)) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			buildDepth++;
			try
			{
				copy = CloneTree(source, map);
				copy.name = source.name + "(Clone)";
				foreach(KeyValuePair<Object, Object> pair in map.ToArray())
					if(pair.Key is Component)
					{
						((Component)pair.Value).CopyFrom((Component)pair.Key, map);
						if(pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
					}
				if(position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
			}
			finally { buildDepth--; }
			if(buildDepth == 0) Reconcile(copy);
			return map[original];
		}
		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfFlag = source.activeSelfFlag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach(Component c in source.components)
				if(!(c is Transform) && !c.destroyed) map[c] = copy.AddComponent(c.GetType());
			foreach(Transform child in source.transform.children)
				CloneTree(child.gameObject, map).transform.SetParentKeepLocal(copy.transform);
			return copy;
		}

		// Copies what Unity serializes: public and [SerializeField] fields; references into the copied hierarchy point at the copies.
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for(Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					object value;
					if(TryCopyValue(f.GetValue(source), f.FieldType, map, out value)) f.SetValue(target, value);
				}
		}
		static bool TryCopyValue(object v, Type declared, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			if(v == null) return true;
			Object o = v as Object;
			if(o != null) { Object mapped; if(map.TryGetValue(o, out mapped)) result = mapped; return true; }
			Type type = v.GetType();
			if(type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return true;
			if(type.IsArray)
			{
				Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++) { object e; if(TryCopyValue(a.GetValue(i), type.GetElementType(), map, out e)) copy.SetValue(e, i); }
				result = copy;
				return true;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach(object item in (IList)v) { object e; if(TryCopyValue(item, type.GetGenericArguments()[0], map, out e)) list.Add(e); }
				result = list;
				return true;
			}
			if(type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy = NewSerialized(type);
				CopyFields(v, copy, map);
				result = copy;
				return true;
			}
			return false;
		}

		static object NewSerialized(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		// As Unity's serializer makes them, for a scene's components and for AddComponent: a serialized array, list or
		// [Serializable] object is never null.
		internal static void SerializedDefaults(object target, int depth)
		{
			if(depth > 5) return;
			for(Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					Type ft = f.FieldType;
					object value = f.GetValue(target);
					bool serializedClass = ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft);
					// A [Serializable] object the field already holds gets its own fields filled in too.
					if(value != null) { if(serializedClass) SerializedDefaults(value, depth + 1); continue; }
					if(ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
					else if(serializedClass)
					{
						value = NewSerialized(ft);
						SerializedDefaults(value, depth + 1);
						f.SetValue(target, value);
					}
				}
		}

		internal static Type FindType(string name)
		{
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if(t != null) return t;
			}
			return null;
		}

		internal static GameObject FindWithTag(string tag)
		{
			foreach(GameObject go in objects) if(!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		internal static GameObject[] FindAllWithTag(string tag) { return objects.FindAll(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray(); }
		internal static GameObject FindByName(string name) { return objects.Find(go => !go.destroyed && go.name == name && go.activeInHierarchy); }
		internal static Object[] FindAll(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in includeInactive ? objects.Concat(assets) : objects)
			{
				if(go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if(type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.GetComponents(type));
			}
			return found.ToArray();
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// smoothDeltaTime is just deltaTime in this stub; Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// fixedTime equals time in this stub, while in Unity it advances in fixedDeltaTime steps
		/// and can lag behind time within a frame.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		static float levelLoadTime;

		internal static void Advance(float realDeltaTime)
		{
			frameCount++;
			// realtimeSinceStartup adds up the deltas the host passes in, unlike Unity, which
			// reads the real clock, so a frame run with 1/60 counts as 1/60 second however long it
			// really took.
			realtimeSinceStartup += realDeltaTime;
			// deltaTime is not capped in this stub; Unity limits it to Time.maximumDeltaTime, so a
			// 2 second frame at timeScale 1 gives deltaTime 2 here where Unity would give about a
			// third of a second by default.
			deltaTime = realDeltaTime * timeScale;
			time += deltaTime;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = levelLoadTime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}
}
