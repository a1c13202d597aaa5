/*
 * Fires one burst of particles from a legacy ParticleEmitter at this object's position and
 * rotation. It can fire on enable, on start, on a repeating timer in Update, or when Emit is
 * called directly. Initialise runs from Awake through a zero-delay Invoke, or on demand from Emit.
 * It finds the emitter and switches off its continuous emission. Emit either uses the emitter's
 * own sizes or, when worldSpaceSize is off, scales size and speed by the distance to the camera.
 * Any size it overrides is put back afterwards, so later bursts start from the emitter's own
 * settings.
 */
using UnityEngine;
using System;

public class EmitOnce : MonoBehaviour {
	
	#region Public Fields
	
	public bool emitOnStart = true;
	public bool emitOnEnable = true;
	public bool emitOnUpdate = false;
	public ParticleEmitter emitter;
	public float emissionInterval = 1.0f;
	public bool worldSpaceSize = true;
	public float minSpawnVelocity;
	public float maxSpawnVelocity;
	public bool overrideEmitterVelocity;
	public bool uniformRotationDistribution;
	public bool useUICamera;
	public bool overrideWorldSize;
	public float overrideWorldMinSize;
	public float overrideWorldMaxSize;
	public string emitterTag = string.Empty;
	#endregion Public Fields
	#region Private Fields
	
	private float nextEmission = 0.0f;
	private bool intialised = false;
	
	#endregion Private Fields
	
	#region Private Methods:

	void Awake()
	{
		//Start slightly deferred
		Invoke("Initialise", 0.0f);
	}
	
	void Initialise()
	{
		if(intialised)
		{
			return;
		}
		intialised = true;
		
		// The emitter is looked up in this order: the assigned field, a shared effect found by
		// tag, this object's own particleEmitter, then the first child emitter. Each step runs
		// only if the steps before it left the emitter null.
		if(emitter == null && emitterTag != string.Empty)
		{
			emitter = SharedParticles.GetSharedEffect(emitterTag).GetComponent<ParticleEmitter>();
		}
		
		if(emitter == null)
		{
			emitter = particleEmitter;
		}
		if(emitter == null)
		{
			emitter = GetComponentInChildren<ParticleEmitter>();
		}
		if(emitter != null)
		{
			// With continuous emission off, particles come only from the explicit Emit calls in
			// this class.
			emitter.emit = false;
		}
	}

	
	void Start () 
	{
		// OnEnable runs before Start, so Start emits only when OnEnable does not. Otherwise the
		// first activation would fire two bursts.
		if(emitOnStart && !emitOnEnable)
		{
			Emit();
		}
	}
	
	void OnEnable () 
	{
		if(emitOnEnable)
		{
			Emit();
		}
	}
	
	
	#endregion Private Methods

	#region Public Methods:

	public void Emit()
	{
		if(!intialised)
		{
			Initialise();
		}

		if(emitter != null)
		{
			// The emitter is moved onto this object before each burst. This matters when it is a
			// separate object found by tag or among the children.
			emitter.transform.position = transform.position;
			emitter.transform.rotation = transform.rotation;
			
			if(worldSpaceSize)
			{
				float currentSizeMin = 0.0f;
				float currentStizeMax = 0.0f;
				// The emitter's min and max size are saved, replaced for this one Emit call, then
				// restored straight after it.
				if(overrideWorldSize)
				{
					currentSizeMin = emitter.minSize;
					currentStizeMax = emitter.maxSize;
					emitter.minSize = overrideWorldMinSize;
					emitter.maxSize = overrideWorldMaxSize;
				}
				// Random.Range returns a float here, and the cast truncates it. For example,
				// minEmission 3 and maxEmission 6 give 3, 4 or 5, and 6 only on an exact hit.
				emitter.Emit((int)UnityEngine.Random.Range(emitter.minEmission, emitter.maxEmission));
				if(overrideWorldSize)
				{
					emitter.minSize = currentSizeMin;
					emitter.maxSize = currentStizeMax;
				}
			}
			else
			{
				Camera currentCamera = null;
				if(useUICamera)
				{
					currentCamera = CachedUniqueTagObjectMap.GetObject("UICamera").camera;
				}
				else
				{
					currentCamera = Camera.mainCamera;
				}
				float currentSizeMin = emitter.minSize;
				float currentSizeMax = emitter.maxSize;
				float sizeRatio = 1.0f;
				
				if(currentCamera != null)
				{
					// sizeRatio is the camera distance itself, so an object 10 units from the
					// camera gets 10 times the emitter's sizes. With no camera, the ratio stays 1.
					sizeRatio = Vector3.Distance(currentCamera.transform.position, transform.position);
					emitter.minSize = currentSizeMin * sizeRatio;
					emitter.maxSize = currentSizeMax * sizeRatio;
				}
				// The integer overload of Random.Range excludes the maximum, so min 3 and max 6
				// yields 3, 4 or 5.
				int emissions = UnityEngine.Random.Range((int)emitter.minEmission, (int)emitter.maxEmission);
				if(emissions > 0 && uniformRotationDistribution && overrideEmitterVelocity)
				{
					// Particles are spread evenly around the Z axis starting from up. With 4
					// emissions the angles are 0, 90, 180 and 270 degrees.
					float eachRotation = 1.0f / emissions;
					for(int i = 0; i < emissions; ++i)
					{
						Vector3 direction = Quaternion.Euler(0.0f, 0.0f, 360.0f * eachRotation * i) * Vector3.up;
						Vector3 velocity = direction * UnityEngine.Random.Range(minSpawnVelocity, maxSpawnVelocity) * sizeRatio;
						
						emitter.Emit(emitter.transform.position, 
						             velocity, 
						             UnityEngine.Random.Range(emitter.minSize, emitter.maxSize),
						             UnityEngine.Random.Range(emitter.minEnergy, emitter.maxEnergy),
						             Color.white);
					}
				}
				else if(emissions > 0 && overrideEmitterVelocity)
				{
					for(int i = 0; i < emissions; ++i)
					{
						Vector3 velocity = emitter.localVelocity;
						velocity.x += UnityEngine.Random.Range(-emitter.rndVelocity.x, emitter.rndVelocity.x);
						velocity.y += UnityEngine.Random.Range(-emitter.rndVelocity.y, emitter.rndVelocity.y);
						velocity.z += UnityEngine.Random.Range(-emitter.rndVelocity.z, emitter.rndVelocity.z);
						// If the random offset cancels to zero, the velocity falls back to local
						// plus random velocity, so the clamp below has a direction to keep.
						if(velocity.sqrMagnitude == 0.0f)
						{
							velocity = emitter.localVelocity + emitter.rndVelocity;
						}
						// The speed is clamped into the range minSpawnVelocity to maxSpawnVelocity
						// with its direction kept. For example, speed 0.5 with a minimum of 2
						// becomes 2.
						if(velocity.sqrMagnitude > 0.0f)
						{
							if(velocity.magnitude < minSpawnVelocity)
							{
								velocity = velocity.normalized * minSpawnVelocity;
							}
							else
							{
								if(velocity.magnitude > maxSpawnVelocity)
								{
									velocity = velocity.normalized * maxSpawnVelocity;
								}
							}
						}
						// Velocity scales with camera distance in the same way as size, so the
						// burst looks the same at any range.
						velocity *= sizeRatio;
						emitter.Emit(emitter.transform.position, 
						             velocity, 
						             UnityEngine.Random.Range(emitter.minSize, emitter.maxSize),
						             UnityEngine.Random.Range(emitter.minEnergy, emitter.maxEnergy),
						             Color.white);
					}
				}
				else if(emissions > 0)
				{
					emitter.Emit(emissions);
				}
				emitter.minSize = currentSizeMin;
				emitter.maxSize = currentSizeMax;
				
			}
		}
	}
	
	#endregion Public Methods:

	#region MonoBehaviour Functions:
	
	void Update()
	{
		// nextEmission starts at 0, so the first enabled Update emits at once, and after that once
		// every emissionInterval seconds.
		if(emitOnUpdate && nextEmission < Time.time)
		{
			Emit();
			nextEmission = Time.time + emissionInterval;
		}
	}

	#endregion MonoBehaviour Functions
}
