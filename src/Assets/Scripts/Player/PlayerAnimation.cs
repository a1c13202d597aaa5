using UnityEngine;

// Plays the hero's animations by type from the set of his current state (PlayerMovement, Cover, KillPlayerOnContact set it).
// A looping animation (idle) is the base; a one-shot (shoot, jump, roll, new weapon...) plays over it and then the idle comes back.
// Death holds until the hero respawns. During hero time the hero animates at real-time speed while the world is slowed.
public class PlayerAnimation : MonoBehaviour
{
	public enum PlayerAnimationType
	{
		Idle,
		Shoot,
		CoverBored,
		Jump,
		Roll,
		NewWeapon,
		Death
	}

	public Animation animationNode;
	public PlayerAnimationSet defaultAnimations = new PlayerAnimationSet();

	private PlayerAnimationSet stateAnimations = null;
	private string loopName = string.Empty;
	private string oneShotName = string.Empty;
	private PlayerAnimationType oneShotType = PlayerAnimationType.Idle;
	private bool oneShotBlocking = false;
	private bool dead = false;
	private bool heroTime = false;
	private float animationSpeed = 1.0f;

	// True while an action animation (jump, roll, new weapon, death) plays and should not be cut
	public bool Blocking
	{
		get
		{
			return oneShotBlocking && animationNode.IsPlaying(oneShotName);
		}
	}

	void Awake()
	{
		if (animationNode == null)
		{
			animationNode = GetComponentInChildren<Animation>();
		}
	}

	void Start()
	{
		CrossFadeAnimation(PlayerAnimationType.Idle, true);
	}

	void Update()
	{
		float speed = 1.0f;
		if (heroTime && Time.timeScale > 0.0f)
		{
			speed = 1.0f / Time.timeScale;
		}
		if (speed != animationSpeed)
		{
			animationSpeed = speed;
			foreach (AnimationState state in animationNode)
			{
				state.speed = animationSpeed;
			}
		}

		// a finished one-shot hands back to the state's idle
		if (!dead && oneShotName != string.Empty && !animationNode.IsPlaying(oneShotName))
		{
			oneShotName = string.Empty;
			oneShotBlocking = false;
			if (loopName != string.Empty)
			{
				animationNode.CrossFade(loopName);
			}
		}
	}

	public void SetStateAnimations(PlayerAnimationSet animations)
	{
		stateAnimations = animations;
	}

	// Cross-fades to the animation and returns its length (0 when the sets have none of this type)
	public float CrossFadeAnimation(PlayerAnimationType type, bool loop)
	{
		string animationName = PrepareAnimation(type, loop);
		if (animationName == string.Empty)
		{
			return 0.0f;
		}
		animationNode.CrossFade(animationName);
		return animationNode[animationName].length;
	}

	public void PlayAnimation(PlayerAnimationType type, bool loop)
	{
		string animationName = PrepareAnimation(type, loop);
		if (animationName == string.Empty)
		{
			return;
		}
		animationNode.Play(animationName);
	}

	public float GetAnimationPlayTimeLeft(PlayerAnimationType type)
	{
		// the one-shot of this type that plays, not a fresh pick (cover bored picks at random)
		AnimationState state = animationNode[(oneShotName != string.Empty && type == oneShotType) ? oneShotName : GetAnimationName(type)];
		if (state == null || !state.enabled)
		{
			return 0.0f;
		}
		return Mathf.Max(0.0f, (state.length - state.time) / state.speed);
	}

	public void ActivateHeroTime()
	{
		heroTime = true;
	}

	public void DeactivateHeroTime()
	{
		heroTime = false;
	}

	private string GetAnimationName(PlayerAnimationType type)
	{
		string animationName = string.Empty;
		if (stateAnimations != null)
		{
			animationName = stateAnimations.GetAnimationName(type);
		}
		if (string.IsNullOrEmpty(animationName))
		{
			animationName = defaultAnimations.GetAnimationName(type);
		}
		if (string.IsNullOrEmpty(animationName))
		{
			return string.Empty;
		}
		return animationName;
	}

	private string PrepareAnimation(PlayerAnimationType type, bool loop)
	{
		string animationName = GetAnimationName(type);
		AnimationState state = animationNode[animationName];
		if (state == null)
		{
			return string.Empty;
		}

		state.time = 0.0f;
		state.speed = animationSpeed;
		dead = (type == PlayerAnimationType.Death);
		if (loop)
		{
			state.wrapMode = WrapMode.Loop;
			loopName = animationName;
			oneShotName = string.Empty;
			oneShotBlocking = false;
		}
		else
		{
			state.wrapMode = dead ? WrapMode.ClampForever : WrapMode.Once;
			oneShotName = animationName;
			oneShotType = type;
			oneShotBlocking = (type == PlayerAnimationType.Jump || type == PlayerAnimationType.Roll || 
			                   type == PlayerAnimationType.NewWeapon || type == PlayerAnimationType.Death);
		}
		return animationName;
	}

	void OnKill(bool gameOver)
	{
		CrossFadeAnimation(PlayerAnimationType.Death, false);
	}

	// After OnRespawn has put the hero back, he stands up from his death
	void OnRespawnLate(bool replenishHealth)
	{
		CrossFadeAnimation(PlayerAnimationType.Idle, true);
	}
}
