// Stand-in for UnityEngine's legacy Animation, audio, particles and rendering: Unity is not on these machines. Nothing is drawn or heard; each component keeps its state (clips, what plays and for how long, materials, text) and the engine's frames advance playback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	// A host makes clips with `new AnimationClip { name = "Run", length = 1f }` (length is read-only in Unity).
	public class AnimationClip : Object
	{
		List<AnimationEvent> clipEvents = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		// Kept in time order, as Unity keeps them.
		public AnimationEvent[] events { get { return clipEvents.ToArray(); } set { clipEvents = value.OrderBy(e => e.time).ToList(); } }
		public void AddEvent(AnimationEvent evt) { clipEvents.Insert(clipEvents.FindLastIndex(e => e.time <= evt.time) + 1, evt); }
	}

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time, floatParameter;
		public int intParameter;
		public string stringParameter = "";
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
	}

	public sealed class AnimationState
	{
		internal Animation owner;
		bool playing;
		public string name;
		public AnimationClip clip { get; internal set; }
		public bool enabled { get { return playing; } set { playing = value; if(owner != null) owner.controlled = true; } }
		public float weight;
		public int layer;
		public float time;
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
	}

	// No poses are computed: a state's time runs on game time (a timeScale of 0 freezes it, as in Unity); a Once clip stops
	// and rewinds at its end. The clip's events whose time the state passes in a frame are sent to the object (each loop
	// again for a looping clip). CrossFade and Blend switch at once. With playAutomatically the default clip plays each time
	// the component becomes active, unless the game already played or stopped something on it before the engine's frame.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly List<KeyValuePair<AnimationState, PlayMode>> queue = new List<KeyValuePair<AnimationState, PlayMode>>();
		AnimationClip defaultClip;
		int lastFrame = -2;
		internal bool controlled;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public Bounds localBounds;

		// Setting the default clip also adds it to the clip list, as the editor does.
		public AnimationClip clip
		{
			get { return defaultClip; }
			set { defaultClip = value; if(value != null && this[value.name] == null) AddClip(value, value.name); }
		}
		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public int GetClipCount() { return states.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if(clip == null) { Debug.LogError("AddClip: clip is null"); return; }
			AnimationState s = this[newName];
			if(s == null) { s = new AnimationState { owner = this, name = newName }; states.Add(s); }
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
		}
		// Host helper, not Unity API: makes a clip of this name and length and adds it.
		public AnimationState AddClip(string name, float length)
		{
			AddClip(new AnimationClip { name = name, length = length }, name);
			return this[name];
		}
		public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); queue.RemoveAll(q => q.Key.name == name); }
		public void RemoveClip(AnimationClip clip)
		{
			states.RemoveAll(s => s.clip == clip);
			queue.RemoveAll(q => q.Key.clip == clip);
			if(defaultClip == clip) defaultClip = null;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return defaultClip != null && Play(defaultClip.name, mode); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		// As in Unity, a state that already plays is not rewound (the game calls Stop first where it wants that).
		public bool Play(string name, PlayMode mode)
		{
			controlled = true;
			AnimationState s = this[name];
			if(s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach(AnimationState other in states)
				if(other != s && other.enabled && (mode == PlayMode.StopAll || other.layer == s.layer)) StopState(other);
			s.enabled = true;
			s.weight = 1f;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if(s == null) return;
			s.enabled = true;
			s.weight = targetWeight;
		}
		// Returns the queued state itself (Unity returns a copy of it); it starts when nothing else plays on its layer.
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string name, QueueMode queueMode) { return PlayQueued(name, queueMode, PlayMode.StopSameLayer); }
		public AnimationState PlayQueued(string name, QueueMode queueMode, PlayMode mode)
		{
			controlled = true;
			AnimationState s = this[name];
			if(s == null) return null;
			if(queueMode == QueueMode.PlayNow || !Busy(s, mode)) Play(name, mode);
			else queue.Add(new KeyValuePair<AnimationState, PlayMode>(s, mode));
			return s;
		}
		bool Busy(AnimationState s, PlayMode mode) { return states.Exists(o => o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)); }

		public void Stop() { controlled = true; queue.Clear(); foreach(AnimationState s in states) StopState(s); }
		public void Stop(string name) { controlled = true; AnimationState s = this[name]; if(s != null) StopState(s); }
		static void StopState(AnimationState s) { s.enabled = false; s.time = 0f; }
		// Nothing to pose here: the states already hold their times.
		public void Sample() { }

		WrapMode Wrap(AnimationState s)
		{
			WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
			return w == WrapMode.Default ? WrapMode.Once : w;
		}

		internal override void EngineFrame(float deltaTime, float realDeltaTime)
		{
			if(!enabled) return;
			if(lastFrame != Time.frameCount - 1 && playAutomatically && defaultClip != null && !controlled) Play();
			lastFrame = Time.frameCount;
			foreach(AnimationState s in states.ToArray())
			{
				if(!s.enabled) continue;
				float from = s.time;
				s.time += deltaTime * s.speed;
				WrapMode w = Wrap(s);
				bool ends = w == WrapMode.Once && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f);
				if(s.clip != null && from != s.time) FireEvents(s.clip, Math.Min(from, s.time), Math.Max(from, s.time), ends, w == WrapMode.Loop || w == WrapMode.PingPong);
				if(ends) StopState(s);
			}
			while(queue.Count > 0 && !Busy(queue[0].Key, queue[0].Value))
			{
				KeyValuePair<AnimationState, PlayMode> next = queue[0];
				queue.RemoveAt(0);
				Play(next.Key.name, next.Value);
			}
			controlled = false;
		}

		// Events in [from, to): every loop's turn for a looping clip; a clip that ends this frame also fires those at its end.
		void FireEvents(AnimationClip clip, float from, float to, bool ends, bool loop)
		{
			foreach(AnimationEvent e in clip.events)
			{
				if(loop && clip.length > 0f)
					for(float t = e.time + Mathf.Ceil((from - e.time) / clip.length) * clip.length; t < to; t += clip.length) Fire(e);
				else if(e.time >= from && (e.time < to || ends)) Fire(e);
			}
		}

		// As Unity does: to each script on the object with a method of that name, taking nothing, the parameter its type asks for, or the event.
		void Fire(AnimationEvent e)
		{
			bool received = false;
			foreach(Component c in gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				MethodInfo m = EngineHost.FindMethod(c.GetType(), e.functionName);
				if(m == null) continue;
				received = true;
				Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
				EngineHost.CallMessage(c, e.functionName, p == null ? null : p == typeof(float) ? e.floatParameter : p == typeof(int) ? e.intParameter
					: p == typeof(string) ? e.stringParameter : p == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter);
			}
			if(!received && e.messageOptions == SendMessageOptions.RequireReceiver) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
		}

		// Instantiate copies the clip list (as Unity serializes it), not what plays.
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			Animation a = (Animation)source;
			foreach(AnimationState s in a.states) AddClip(s.clip, s.name);
			defaultClip = a.defaultClip;
		}
	}

	// A host makes clips with `new AudioClip { name = "Shot", length = 0.5f }` (length is read-only in Unity).
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// Plays in real time, as Unity's audio ignores Time.timeScale; AudioListener.pause holds every source.
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip clipField;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		// Not Unity API: every clip given to PlayOneShot, in order, for a host or test to read.
		[NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
		// Not Unity API: the volume scale the last PlayOneShot was given.
		[NonSerialized] public float oneShotVolumeScale;
		float position, delay, oneShotLeft;
		bool playing, paused, controlled;
		int lastFrame = -2;

		// Changing the clip stops what plays, as in Unity.
		public AudioClip clip { get { return clipField; } set { if(value != clipField) { playing = paused = false; position = 0f; } clipField = value; } }
		public float time { get { return position; } set { position = value; } }
		public bool isPlaying { get { return (playing && !paused) || oneShotLeft > 0f; } }

		public void Play() { Play(0UL); }
		// The delay is in samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			controlled = true;
			if(clipField == null) return;
			if(paused) { paused = false; return; }
			if(playing) position = 0f;
			playing = true;
			this.delay = delay / 44100f;
		}
		public void Stop() { controlled = true; playing = paused = false; position = 0f; oneShotLeft = 0f; }
		public void Pause() { controlled = true; if(playing) paused = true; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if(clip == null) return;
			oneShots.Add(clip);
			oneShotVolumeScale = volumeScale;
			oneShotLeft = Math.Max(oneShotLeft, clip.length / (pitch > 0f ? pitch : 1f));
		}

		internal override void EngineFrame(float deltaTime, float realDeltaTime)
		{
			if(!enabled) return;
			if(lastFrame != Time.frameCount - 1 && playOnAwake && !controlled) Play();
			lastFrame = Time.frameCount;
			controlled = false;
			if(AudioListener.pause) return;
			if(oneShotLeft > 0f) oneShotLeft -= realDeltaTime;
			if(!playing || paused) return;
			if(clipField == null) { playing = false; return; }
			if(delay > 0f) { delay -= realDeltaTime; return; }
			position += realDeltaTime * pitch;
			if(position < clipField.length) return;
			if(!loop) { playing = false; position = 0f; }
			else position = clipField.length > 0f ? position % clipField.length : 0f;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	// Legacy particles: no particle is drawn, but each one lives its energy in game time so particleCount is meaningful.
	public class ParticleEmitter : Component
	{
		static readonly System.Random rng = new System.Random(1);
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		// Not Unity API: how many particles were emitted in all, for a host or test to read.
		[NonSerialized] public int emittedCount;
		readonly List<float> lives = new List<float>();
		float emitCarry;

		public int particleCount { get { return lives.Count; } }
		public void Emit() { Emit((int)Math.Round(Between(minEmission, maxEmission))); }
		public void Emit(int count) { for(int i = 0; i < count; i++) Add(Between(minEnergy, maxEnergy)); }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { Add(energy); }
		public void ClearParticles() { lives.Clear(); }
		void Add(float energy) { lives.Add(energy); emittedCount++; }
		// Its own random numbers, so the game's UnityEngine.Random sequence is not disturbed.
		static float Between(float a, float b) { return a + (b - a) * (float)rng.NextDouble(); }

		internal override void EngineFrame(float deltaTime, float realDeltaTime)
		{
			for(int i = lives.Count - 1; i >= 0; i--) if((lives[i] -= deltaTime) <= 0f) lives.RemoveAt(i);
			if(!emit) return;
			emitCarry += Between(minEmission, maxEmission) * deltaTime;
			int n = (int)emitCarry;
			emitCarry -= n;
			Emit(n);
		}
	}

	public class LensFlare : Behaviour
	{
		public Color color = Color.white;
		public float brightness = 1f;
	}

	// A host makes placeholder textures with `new Texture { name = "Icon" }`.
	public class Texture : Object
	{
		public int width = 1, height = 1;
	}

	// Every shader name is found: Find hands back one placeholder Shader per name.
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		Shader(string name) { this.name = name; }
		public static Shader Find(string name)
		{
			Shader s;
			if(!found.TryGetValue(name ?? "", out s)) found[name ?? ""] = s = new Shader(name ?? "");
			return s;
		}
		public static void WarmupAllShaders() { }
	}

	// Properties are kept by name. HasProperty is true for those set on the material and those a host declared.
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		// Not Unity API: the property names its shader would have, declared by a host (e.g. "_Color", "_Fog").
		public readonly HashSet<string> declaredProperties = new HashSet<string>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach(KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach(KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
			foreach(KeyValuePair<string, Texture> p in source.textures) textures[p.Key] = p.Value;
			foreach(KeyValuePair<string, Vector2> p in source.offsets) offsets[p.Key] = p.Value;
			declaredProperties.UnionWith(source.declaredProperties);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public bool HasProperty(string propertyName)
		{
			return declaredProperties.Contains(propertyName) || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName) || offsets.ContainsKey(propertyName);
		}
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
	}

	// A renderer with no material gets a blank placeholder. As in Unity, reading material replaces the renderer's
	// materials with copies of its own ("(Instance)"), which sharedMaterial then returns too. It is visible while its bounds
	// are in the main camera's view; the engine checks that after LateUpdate and sends OnBecameVisible/OnBecameInvisible.
	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material[] shared = new Material[0];
		bool instanced, visible;

		public bool isVisible { get { return visible; } }
		internal void Cull(Camera view)
		{
			bool now = enabled && !destroyed && gameObject.activeInHierarchy && view != null && InView(view, bounds);
			if(now == visible) return;
			visible = now;
			gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
		}
		// Some corner in front of the camera, and the corners' spread on the viewport overlapping 0..1.
		static bool InView(Camera view, Bounds b)
		{
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, 0f), hi = new Vector3(float.MinValue, float.MinValue, 0f);
			for(int i = 0; i < 8; i++)
			{
				Vector3 v = view.WorldToViewportPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z));
				if(v.z <= 0f) continue;
				lo = Vector3.Min(lo, v);
				hi = Vector3.Max(hi, v);
			}
			return hi.z > 0f && lo.x <= 1f && hi.x >= 0f && lo.y <= 1f && hi.y >= 0f;
		}
		void EnsureMaterial() { if(shared.Length == 0) shared = new Material[] { new Material((Shader)null) { name = "Default-Diffuse" } }; }
		public Material sharedMaterial
		{
			get { EnsureMaterial(); return shared[0]; }
			set { if(shared.Length == 0) shared = new Material[1]; shared[0] = value; instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; } }
		public Material material { get { EnsureMaterial(); return materials[0]; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get
			{
				if(!instanced)
				{
					shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}
		// No mesh here: a unit cube at the object, scaled by it.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			instanced = false;
		}
	}

	[RequireComponent(typeof(Renderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance = 0f, fogEndDistance = 300f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class StaticBatchingUtility
	{
		// Nothing is drawn here, so there is nothing to batch.
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
