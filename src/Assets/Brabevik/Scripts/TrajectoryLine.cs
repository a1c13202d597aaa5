using UnityEngine;

// The arc a shell will fly (BallisticShellParameters spawns it with the shell). It follows the shell's launch velocity
// while the shell is held; once the shell is fired (StartFade) it fades out and goes back to the pool.
public class TrajectoryLine : MonoBehaviour
{
	public Material lineMaterial;
	public float lineWidth = 10.0f;
	public Color color = Color.white;
	public int segments = 20;
	public float fadeTime = 0.5f;

	private BallisticShellParameters shellParameters;
	private VectorLine vectorLine;
	private bool drawing = false;
	private bool fading = false;
	private float fadeTimer = 0.0f;

	void Awake()
	{
		vectorLine = new VectorLine(gameObject.name + "VectorLine", new Vector3[segments * 2], color, lineMaterial, lineWidth, LineType.Discrete, Joins.None);
		vectorLine.vectorObject.transform.parent = transform;
		vectorLine.vectorObject.layer = gameObject.layer;
		vectorLine.vectorObject.active = false;
	}

	public void SetShellParameters(BallisticShellParameters parameters)
	{
		shellParameters = parameters;
		drawing = true;
		fading = false;
		SetAlpha(1.0f);
		vectorLine.vectorObject.active = true;
	}

	void StartFade()
	{
		fading = true;
		fadeTimer = 0.0f;
	}

	public void StopFade()
	{
		drawing = false;
		fading = false;
		vectorLine.vectorObject.active = false;
	}

	void LateUpdate()
	{
		if (!drawing)
		{
			return;
		}

		if (fading)
		{
			fadeTimer += Time.deltaTime;
			if (fadeTimer >= fadeTime)
			{
				StopFade();
				ObjectPoolManager.DestroyPooled(gameObject);
				return;
			}
			SetAlpha(1.0f - fadeTimer / fadeTime);
		}
		else if (shellParameters.ShellInstance != null)
		{
			SetPoints(shellParameters.ShellInstance.transform.position, shellParameters.launchVelocity, shellParameters.flightTime);
		}

		Vector.DrawLine3DViewportWidth(vectorLine);
	}

	// The shell's path under gravity from its launch point over its flight time
	private void SetPoints(Vector3 start, Vector3 velocity, float flightTime)
	{
		float step = flightTime / segments;
		Vector3 a = start;
		for (int i = 0; i < segments; i++)
		{
			float t = step * (i + 1);
			Vector3 b = start + velocity * t + Physics.gravity * (0.5f * t * t);
			vectorLine.points3[i * 2] = a;
			vectorLine.points3[i * 2 + 1] = b;
			a = b;
		}
	}

	private void SetAlpha(float alpha)
	{
		Color fadedColor = color;
		fadedColor.a *= alpha;
		for (int i = 0; i < vectorLine.lineColors.Length; i++)
		{
			vectorLine.lineColors[i] = fadedColor;
		}
		Vector.UpdateColors(vectorLine);
	}
}
