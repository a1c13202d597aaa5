/*
 * Runs one persistent day/night lighting controller. Its animation states get speed 0 in Start, so
 * instead each LateUpdate advances a progression value, writes the resulting normalized time to
 * every state, and then pushes fog, ambient colour and the colour/float fields into RenderSettings
 * and into per-property material arrays. Those arrays are rebuilt from assetMaterials on the first
 * LateUpdate after Start or a level load, keeping only materials that expose the matching shader
 * property. A newly awoken instance replaces the previous one, inheriting its materials and, on
 * levels where the cycle runs, its time of day.
 */
using UnityEngine;
using System.Collections.Generic;



public class DayNightCycle : MonoBehaviour
{
	/// <summary>
	/// Null until the first instance awakes, so GetInstance can return null.
	/// </summary>
	private static DayNightCycle dayNightCycleInstance;
	
	public AnimationClip defaultLightingAnimation;
#region Inspector Start

[HideInInspector]
public int startSelected = 0;
[HideInInspector]
public float normalisedStartTime = 0;
/// <summary>
/// Setting the length stores its reciprocal as the progression rate: a length of 120 gives a scale
/// of 1/120, so a full cycle takes 120 seconds of smoothed delta time.
/// </summary>
public float clycleLength 
{
	get
	{
		return internalCycleLength;
	}
	set
	{
		if(dayNightLengthScale > 0)
		{
			dayNightLengthScale = 1;
		}
		
		internalCycleLength = value;
		
		dayNightLengthScale = 1 / internalCycleLength;
	}
}
[SerializeField]
[HideInInspector]
private float internalCycleLength;
public Color fogColor = Color.white;
public float fogDistanceStart;
public float fogDistanceEnd = 300;
public LensFlare sunFlare;

/// <summary>
/// RefreshAllRenders rebuilds this to the asset materials that have ambientVariableName; each
/// per-property array below follows the same rule with its own variable name.
/// </summary>
public Material[] ambientMaterials;
[HideInInspector]
public string ambientName = "Ambient Light";
[HideInInspector]
public string ambientVariableName = "_AmbientColour";
[HideInInspector]
public Color ambientLightColor = Color.white;

public Material[] colour1Materials;
[HideInInspector]
public string colour1Name = "Colour 1";
[HideInInspector]
public string colour1VariableName = "_GradeColour";
[HideInInspector]
public Color colour1 = Color.white;

public Material[] float1Materials;
[HideInInspector]
public string float1Name = "Float 1";
[HideInInspector]
public string float1VariableName = "_LightTime";
[HideInInspector]
public float float1 = 0;

public Material[] colour2Materials;
[HideInInspector]
public string colour2Name = "Colour 2";
[HideInInspector]
public string colour2VariableName = string.Empty;
[HideInInspector]
public Color colour2 = Color.white;

public Material[] float2Materials;
[HideInInspector]
public string float2Name = "Float 2";
[HideInInspector]
public string float2VariableName = string.Empty;
[HideInInspector]
public float float2 = 0;

public Material[] colour3Materials;
[HideInInspector]
public string colour3Name = "Colour 3";
[HideInInspector]
public string colour3VariableName = string.Empty;
[HideInInspector]
public Color colour3 = Color.white;

public Material[] colour4Materials;
[HideInInspector]
public string colour4Name = "Colour 4";
[HideInInspector]
public string colour4VariableName = string.Empty;
[HideInInspector]
public Color colour4 = Color.white;

/// <summary>
/// Pool the per-property arrays are filtered from; the first instance loads it from Resources and
/// each replacement takes it over.
/// </summary>
public Material[] assetMaterials;
	#endregion
	
	/// <summary>
	/// Elapsed fraction of a cycle added to normalisedStartTime; it is not wrapped itself, only the
	/// sum is taken modulo 1.
	/// </summary>
	private float progression = 0;
	
	private bool firstUpdate = true;
	
	[SerializeField]
	[HideInInspector]
	private float dayNightLengthScale = 1.0f;
	
	private bool dayNightActivated = true;
	
	/// <summary>
	/// Reused by RefreshMatrials so each refresh allocates only the final array.
	/// </summary>
	private List<Material> newMaterials = new List<Material>(50);
	
	private List<AnimationState> animationStates = new List<AnimationState>(5);
	
	public string dayNightMaterialsFolder = "DayNightMaterials";
	public string dayNightDeluxeMaterialsFolder = "DayNightDeluxeMaterials";
	
	private void Awake()
	{
		InitLevel();
	}
	
	
	/// <summary>
	/// Holds a copy of assetMaterials during RefreshAllRenders and is emptied afterwards.
	/// </summary>
	private List<Material> scratchMaterials = new List<Material>(200);

	
	private void InitLevel()
	{
		// Decided first, because whether the previous instance's time is inherited depends on it.
		SetDayNightCycleActive();

		progression = 0;

		// Check if we already have a day/night cycle controller instance.
		if(DayNightCycle.dayNightCycleInstance != null)
		{
			// To keep the references alive.
			this.assetMaterials = DayNightCycle.dayNightCycleInstance.assetMaterials;
			
			// If day/night is active, however this on in the scene, then keep the exist (progression of time),
			if(this.dayNightActivated)
			{
				// Only when the cycle runs on this level; otherwise this instance keeps its own
				// start settings and progression stays 0.
				this.progression = DayNightCycle.dayNightCycleInstance.progression;
				this.normalisedStartTime = DayNightCycle.dayNightCycleInstance.normalisedStartTime;
				this.startSelected = DayNightCycle.dayNightCycleInstance.startSelected;
				// Assigning through the property also recomputes dayNightLengthScale.
				this.clycleLength = DayNightCycle.dayNightCycleInstance.clycleLength;
			}
			
			// The old object was marked DontDestroyOnLoad, so it has to be destroyed explicitly.
			Destroy(DayNightCycle.dayNightCycleInstance.gameObject);
		}
		else
		{
			Object[] materialObjects = null;

			// Only the first instance loads materials; the quality setting picks which Resources
			// folder is searched.
			if(Qualities.quality == Quality.Deluxe)
			{
				materialObjects = Resources.LoadAll(dayNightDeluxeMaterialsFolder, typeof(Material));
			}
			else
			{
				materialObjects = Resources.LoadAll(dayNightMaterialsFolder, typeof(Material));
			}

			if(materialObjects != null)
			{
				this.assetMaterials = new Material[materialObjects.Length];
				
				for(int i = 0; i < materialObjects.Length; i++)
				{
					this.assetMaterials[i] = materialObjects[i] as Material;
				}
			}
		}
		
		DayNightCycle.dayNightCycleInstance = this;
		
		// Make sure this script sticsk around when new levels are loaded.
		Object.DontDestroyOnLoad(this.gameObject);
		
		// Enumerating an Animation yields its AnimationStates; they are cached once, as InitLevel
		// runs only from Awake.
		foreach(AnimationState animationState in this.gameObject.animation)
		{
			this.animationStates.Add(animationState);
		}
	}
	
	public static DayNightCycle GetInstance()
	{
		return DayNightCycle.dayNightCycleInstance;
	}
	
	public static bool InstanceExists()
	{
		return DayNightCycle.dayNightCycleInstance != null;
	}
	
	/// <summary>
	/// Drops the per-property arrays and scratch lists but keeps assetMaterials; the setters skip
	/// null arrays until the next RefreshAllRenders, which the first LateUpdate after a level load
	/// triggers.
	/// </summary>
	public static void LoseAllMaterialReferences()
	{
		if(DayNightCycle.dayNightCycleInstance != null)
		{
			DayNightCycle.dayNightCycleInstance.ambientMaterials = null;
			DayNightCycle.dayNightCycleInstance.colour1Materials = null;
			DayNightCycle.dayNightCycleInstance.float1Materials = null;
			DayNightCycle.dayNightCycleInstance.colour2Materials = null;
			DayNightCycle.dayNightCycleInstance.float2Materials = null;
			DayNightCycle.dayNightCycleInstance.colour3Materials = null;
			DayNightCycle.dayNightCycleInstance.colour4Materials = null;
			
			DayNightCycle.dayNightCycleInstance.newMaterials.Clear();
			DayNightCycle.dayNightCycleInstance.scratchMaterials.Clear();
		}	
	}
	
	private void SetDayNightCycleActive()
	{
		// Level indices 0 to 2 keep the cycle off: progression is held at 0 and the sun flare is
		// disabled.
		this.dayNightActivated = Application.loadedLevel >= 3;
		
		if(this.sunFlare != null)
		{
			this.sunFlare.enabled = this.dayNightActivated;
		}
	}
	
	// When the level has been loaded, refresh the day/night material objects.
	private void OnLevelWasLoaded(int level)
	{
		// The object persists across loads, so Awake and Start do not run again; this is where
		// per-level state is reset and the material rebuild is flagged.
		animation.Play(defaultLightingAnimation.name);
		SetDayNightCycleActive();
		
		this.firstUpdate = true;
	}
	
	private void Start()
	{
		// Initilialise animation states.
		foreach(AnimationState animationState in this.animationStates)
		{
            animationState.normalizedTime = this.normalisedStartTime;
			// Speed 0 keeps the clips from advancing on their own; SetStateTime sets
			// normalizedTime directly each frame.
			animationState.speed = 0;
		}
		
		animation.Play(defaultLightingAnimation.name);
		
		// (fakes an update)
		this.SetStateTime();
		// Applies the pose for the start time now, rather than waiting for the animation update.
		this.animation.Sample();
		
		this.firstUpdate = true;
	}
	
	// Calculate the normal time and drive the generic animation with this value.
	void SetStateTime() 
	{
		// No progress if day/night is not active.
		if(this.dayNightActivated)
		{
			// Multiplication binds before the modulo, so the step is (smoothDeltaTime × scale) mod
			// 1; e.g. 0.02 s at a scale of 1/120 adds about 0.000167.
			this.progression += Time.smoothDeltaTime * this.dayNightLengthScale % 1.0f;
		}
		else
		{
			this.progression = 0;
		}

		// Example: a start of 0.75 with progression 0.5 gives 1.25 % 1 = 0.25.
		float time = (this.normalisedStartTime + this.progression) % 1.0f;
		
		// Set the normal time and to all day/night animations, generic.
		foreach(AnimationState animationState in this.animationStates)
		{
            animationState.normalizedTime = time;
		}
	}
	
	void SetMaterialVariables()
	{
		RenderSettings.fogColor = fogColor;
		RenderSettings.ambientLight = ambientLightColor;
		RenderSettings.fogStartDistance = fogDistanceStart;
		RenderSettings.fogEndDistance = fogDistanceEnd;
		
		SetColourOnMaterials(ambientLightColor, ambientMaterials, ambientVariableName);
		
		SetColourOnMaterials(colour1, colour1Materials, colour1VariableName);
		SetFloatOnMaterials(float1, float1Materials, float1VariableName);
		
		SetColourOnMaterials(colour2, colour2Materials, colour2VariableName);
		SetFloatOnMaterials(float2, float2Materials, float2VariableName);
		
		SetColourOnMaterials(colour3, colour3Materials, colour3VariableName);
		
		SetColourOnMaterials(colour4, colour4Materials, colour4VariableName);
	}
	
	public void LateUpdate()
	{
		// No work while the animation component is missing or disabled, which also postpones the
		// rebuild flagged by firstUpdate.
		if(this.animation == null)
		{
			return;
		}
		
		if(this.animation.enabled == false)
		{
			return;
		}
		
		if(this.firstUpdate)
		{
			this.firstUpdate = false;
			RefreshAllRenders();
		}

		// Time only advances in play mode; materials are written either way.
		if(Application.isPlaying)
		{
			this.SetStateTime();
		}
		
		this.SetMaterialVariables();
	}
	
	void SetColourOnMaterials(Color colour, Material[] materials, string variableName)
	{
		// A null array or null entry is skipped, and materials without the property are left
		// unchanged.
		if(materials != null)
		{
			for(int i = 0; i < materials.Length; i++)
			{
				Material material = materials[i];
				
				if(material == null)
				{
					continue;
				}
				
				if(material.HasProperty(variableName))
				{
					material.SetColor(variableName, colour);
				}
			}
		}
	}
	
	void SetFloatOnMaterials(float value, Material[] materials, string variableName)
	{
		if(materials != null)
		{
			for(int i = 0; i < materials.Length; i++)
			{
				Material material = materials[i];
				
				if(material == null)
				{
					continue;
				}
				
				if(material.HasProperty(variableName))
				{
					material.SetFloat(variableName, value);
				}
			}
		}
	}

	/// <summary>
	/// Writes into materials a new array of each distinct material from allMaterials that has
	/// variableName, in first-seen order; allMaterials itself is not changed.
	/// </summary>
	public void RefreshMatrials(ref List<Material> allMaterials, ref Material[] materials, string variableName) 
	{	
		this.newMaterials.Clear();
		
		for (int i = 0; i < allMaterials.Count; i++) 
		{
			Material material = allMaterials[i];

			if(material == null)
			{
				continue;
			}
	
			if (material.HasProperty(variableName)) 
			{
				if (!newMaterials.Contains(material)) 
				{
					newMaterials.Add(material);
				}
			}
		}
			
		// ToArray copies, so clearing newMaterials on the next call leaves this array intact.
		materials = newMaterials.ToArray();
	}

	public void RefreshAllRenders() 
	{
		this.scratchMaterials.Clear();
		
		if(assetMaterials != null)
		{
			this.scratchMaterials.AddRange(this.assetMaterials);
		}
		
		// With no asset materials, the per-property arrays keep whatever they already held.
		if(this.scratchMaterials.Count > 0)
		{
			RefreshMatrials(ref this.scratchMaterials, ref ambientMaterials, ambientVariableName);
			RefreshMatrials(ref this.scratchMaterials, ref colour1Materials, colour1VariableName);
			RefreshMatrials(ref this.scratchMaterials, ref float1Materials, float1VariableName);
			RefreshMatrials(ref this.scratchMaterials, ref colour2Materials, colour2VariableName);
			RefreshMatrials(ref this.scratchMaterials, ref float2Materials, float2VariableName);
			RefreshMatrials(ref this.scratchMaterials, ref colour3Materials, colour3VariableName);
			RefreshMatrials(ref this.scratchMaterials, ref colour4Materials, colour4VariableName);
		}
		
		this.scratchMaterials.Clear();
	}
}
