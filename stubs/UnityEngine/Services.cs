// Stand-in for UnityEngine's Resources, PlayerPrefs, Screen, Input, physics queries and Camera: Unity is not on these machines. Resources hands out what a host registered, PlayerPrefs is a real file store, Input is host-set state, physics tests rays against collider bounds without simulating, Camera projects plainly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// Host API, not Unity's: makes an asset loadable at a path like "StoreIcons/Grenade" (no extension, as in Unity).
		public static void Register(string path, Object asset) { registry[Clean(path)] = asset; }
		public static void Clear() { registry.Clear(); }
		static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object asset;
			return registry.TryGetValue(Clean(path), out asset) && asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
		// The assets registered under the folder (and its subfolders) that fit the type; the array has that element type, as in Unity.
		public static Object[] LoadAll(string path, Type type)
		{
			string folder = Clean(path);
			List<string> keys = new List<string>();
			foreach(KeyValuePair<string, Object> p in registry)
				if((folder.Length == 0 || p.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase)) && p.Value != null && type.IsInstanceOfType(p.Value)) keys.Add(p.Key);
			keys.Sort(StringComparer.OrdinalIgnoreCase);
			return Typed(keys.ConvertAll(k => registry[k]), type);
		}
		// Scene objects active or not, prefabs, and registered assets; the array has the asked element type, so `as Health[]` works.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>(EngineHost.FindAll(type, true));
			foreach(Object asset in registry.Values) if(asset != null && type.IsInstanceOfType(asset) && !found.Contains(asset)) found.Add(asset);
			return Typed(found, type);
		}
		static Object[] Typed(List<Object> items, Type type)
		{
			Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), items.Count);
			for(int i = 0; i < items.Count; i++) result[i] = items[i];
			return result;
		}
	}

	// One line per key in PlayerPrefs.txt: key, type (i, f or s) and value, tab-separated, with \\ \t \n \r escaped.
	// Each change rewrites the file; the file is read at the first access after a start or Reload.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, object> Values { get { if(values == null) Load(); return values; } }

		// Forgets what was read, so the next access reads the file again (from a new data folder, perhaps).
		public static void Reload() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if(Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach(KeyValuePair<string, object> p in Values)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string value = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				text.Append(Escape(p.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
			}
			string path = FilePath, temp = path + ".tmp";
			File.WriteAllText(temp, text.ToString());
			File.Move(temp, path, true);
		}

		static void Load()
		{
			values = new Dictionary<string, object>();
			string path = FilePath;
			if(!File.Exists(path)) return;
			foreach(string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if(parts.Length != 3) continue;
				string key = Unescape(parts[0]), value = Unescape(parts[2]);
				int i; float f;
				if(parts[1] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
				else if(parts[1] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
				else if(parts[1] == "s") values[key] = value;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for(int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if(c != '\\' || i + 1 == s.Length) { b.Append(c); continue; }
				char n = s[++i];
				b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return b.ToString();
		}
	}

	// A host may set width and height (Unity's are read-only).
	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen;
		public static bool showCursor = true;
		public static int sleepTimeout = -2;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// Fields rather than Unity's read-only properties, so a host can make touches.
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	// What the game reads is what a host set through SetTouches, SetMouse, SetKey and SetAxis (the stand-in's own API).
	// Touches stay as set until the host sets others. Mouse buttons are the keys Mouse0..Mouse2. GetKeyDown/GetMouseButtonDown
	// (and ...Up) are true in the frame during which the host pressed (released) and in the frame after it, so a press made
	// between two frames is seen "down" by the next frame's Update only.
	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly Dictionary<KeyCode, int> pressedAt = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> releasedAt = new Dictionary<KeyCode, int>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;
		public static bool multiTouchEnabled = true;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool anyKey { get { return pressedAt.Count > 0; } }
		public static bool GetKey(KeyCode key) { return pressedAt.ContainsKey(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return pressedAt.TryGetValue(key, out f) && Recent(f); }
		public static bool GetKeyUp(KeyCode key) { int f; return releasedAt.TryGetValue(key, out f) && Recent(f); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		// An axis no host has set reads 0 (Unity throws for an axis missing from its input settings).
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		static bool Recent(int frame) { return Time.frameCount == frame || Time.frameCount == frame + 1; }

		public static void SetTouches(params Touch[] touches) { current = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }
		public static void SetMouse(Vector3 position, bool button0Down) { mouse = position; SetKey(KeyCode.Mouse0, button0Down); }
		public static void SetKey(KeyCode key, bool down)
		{
			if(down) { if(!pressedAt.ContainsKey(key)) { pressedAt[key] = Time.frameCount; releasedAt.Remove(key); } }
			else if(pressedAt.Remove(key)) releasedAt[key] = Time.frameCount;
		}
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void Reset() { current = new Touch[0]; pressedAt.Clear(); releasedAt.Clear(); axes.Clear(); mouse = Vector3.zero; multiTouchEnabled = true; }
	}

	// Bounds are the world box of center and size (a host sets both; Unity has them on BoxCollider), turned and scaled with the object.
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for(Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if(r != null) return r; }
				return null;
			}
		}
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds()
		{
			Transform t = transform;
			Vector3 e = Vector3.Scale(t.lossyScale, size * 0.5f);
			Vector3 r = t.right, u = t.up, f = t.forward;
			Vector3 extents = new Vector3(
				Math.Abs(r.x * e.x) + Math.Abs(u.x * e.y) + Math.Abs(f.x * e.z),
				Math.Abs(r.y * e.x) + Math.Abs(u.y * e.y) + Math.Abs(f.y * e.z),
				Math.Abs(r.z * e.x) + Math.Abs(u.z * e.y) + Math.Abs(f.z * e.z));
			return new Bounds(t.TransformPoint(center), extents * 2f);
		}
	}

	public class BoxCollider : Collider { }

	// Its size field is not used: the bounds are the sphere's, the radius scaled by the object's largest scale.
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * scale));
		}
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// Data only: nothing moves it. A force changes velocity at once, as one physics step would (Force and Acceleration
	// over Time.fixedDeltaTime, Impulse and VelocityChange whole; mass divides Force and Impulse). Torque likewise, with mass
	// standing in for the inertia tensor. A kinematic body ignores forces.
	public class Rigidbody : Component
	{
		[NonSerialized] public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, sleepVelocity = 0.14f, sleepAngularVelocity = 0.14f;
		public bool isKinematic, useGravity = true;
		bool sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { if(!isKinematic) { velocity += Change(force, mode); sleeping = false; } }
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force), ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) { if(!isKinematic) { angularVelocity += Change(torque, mode); sleeping = false; } }
		public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque), ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		// Falls off linearly to nothing at the radius (no falloff with a radius of 0); upwardsModifier lowers the centre the push comes from.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			float distance = Vector3.Distance(position, explosionPosition);
			if(explosionRadius > 0f && distance > explosionRadius) return;
			Vector3 direction = (position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(direction * (explosionForce * (explosionRadius > 0f ? 1f - distance / explosionRadius : 1f)), mode);
		}
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch(mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m;
				default: return f;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point; this.normal = normal; this.thisCollider = thisCollider; this.otherCollider = otherCollider;
		}
	}

	// A host makes one to send OnCollisionEnter/Stay/Exit. Without contacts it gets one at the centre of the other collider.
	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public Vector3 impactForceSum;
		public ContactPoint[] contacts;

		public Collision(Collider collider) : this(collider, Vector3.zero) { }
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts != null && contacts.Length > 0 ? contacts
				: new ContactPoint[] { new ContactPoint(collider != null ? collider.bounds.center : Vector3.zero, Vector3.up, null, collider) };
		}
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { Rigidbody r = rigidbody; return r != null ? r.gameObject : collider != null ? collider.gameObject : null; } }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	// Tests enabled colliders (triggers too, as Unity 4 does) on active objects whose layer is in the mask, against their
	// world bounds; hits come nearest first. As in Unity, a ray that starts inside a collider does not hit it.
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly List<KeyValuePair<Collider, Collider>> ignored = new List<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(new Ray(origin, direction), 0f, distance, layerMask).Count > 0; }
		public static bool Raycast(Ray ray) { return Raycast(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return Cast(ray, 0f, distance, layerMask).Count > 0; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return First(Cast(ray, 0f, distance, layerMask), out hitInfo); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return Cast(ray, 0f, distance, layerMask).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(new Ray(origin, direction), 0f, distance, layerMask).ToArray(); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { return First(Cast(ray, radius, distance, layerMask), out hitInfo); }

		// Colliders whose bounds come within the radius of the position.
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach(Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				Vector3 closest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
				if((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		// Recorded only, since nothing collides here; GetIgnoreCollision (later Unity API) reads it back.
		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			ignored.RemoveAll(p => Same(p, collider1, collider2));
			if(ignore) ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
		}
		public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return ignored.Exists(p => Same(p, collider1, collider2)); }
		static bool Same(KeyValuePair<Collider, Collider> p, Collider a, Collider b)
		{
			return (ReferenceEquals(p.Key, a) && ReferenceEquals(p.Value, b)) || (ReferenceEquals(p.Key, b) && ReferenceEquals(p.Value, a));
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach(Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if(c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
			}
		}
		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				if(radius > 0f) b = new Bounds(b.center, b.size + Vector3.one * (2f * radius));
				float distance;
				if(b.Contains(ray.origin) || !b.IntersectRay(ray, out distance) || distance > maxDistance) continue;
				Vector3 point = ray.GetPoint(distance), normal = FaceNormal(b, point);
				hits.Add(new RaycastHit { collider = c, distance = distance, normal = normal, point = point - normal * radius });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
		static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}
		// The outward normal of the box face the point lies on.
		static Vector3 FaceNormal(Bounds b, Vector3 point)
		{
			Vector3 d = point - b.center, e = b.extents;
			float x = e.x > 0f ? Math.Abs(d.x) / e.x : 0f, y = e.y > 0f ? Math.Abs(d.y) / e.y : 0f, z = e.z > 0f ? Math.Abs(d.z) / e.z : 0f;
			if(x >= y && x >= z) return new Vector3(Math.Sign(d.x), 0f, 0f);
			if(y >= z) return new Vector3(0f, Math.Sign(d.y), 0f);
			return new Vector3(0f, 0f, Math.Sign(d.z));
		}
	}

	// The view is the whole screen (Screen.width x height); the camera looks along its transform's forward. Scale is ignored.
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 1f);
		float aspectSet = -1f;

		public static Camera main
		{
			get
			{
				foreach(Object o in FindObjectsOfType(typeof(Camera))) { Camera c = (Camera)o; if(c.enabled && c.gameObject.tag == "MainCamera") return c; }
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach(Object o in FindObjectsOfType(typeof(Camera))) if(((Camera)o).enabled) found.Add((Camera)o);
				return found.ToArray();
			}
		}

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		// Screen.width / Screen.height until something sets it.
		public float aspect { get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; } set { aspectSet = value; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// The offset from the camera's axis at one unit along forward (perspective) or in world units (orthographic).
		Vector3 Offset(float viewportX, float viewportY)
		{
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Transform t = transform;
			return t.right * ((viewportX * 2f - 1f) * halfHeight * aspect) + t.up * ((viewportY * 2f - 1f) * halfHeight);
		}

		// As in Unity, the ray starts on the near plane.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = Offset(position.x / pixelWidth, position.y / pixelHeight);
			if(orthographic) return new Ray(t.position + offset + t.forward * nearClipPlane, t.forward);
			Vector3 direction = t.forward + offset;
			return new Ray(t.position + direction * nearClipPlane, direction);
		}
		// position.z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = Offset(position.x / pixelWidth, position.y / pixelHeight);
			return orthographic ? t.position + offset + t.forward * position.z : t.position + (t.forward + offset) * position.z;
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z)); }
		// x and y from 0 to 1 across the view, z the distance along forward.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 d = position - t.position;
			float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector3((x / (halfHeight * aspect) + 1f) * 0.5f, (y / halfHeight + 1f) * 0.5f, z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}
}
