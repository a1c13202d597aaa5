/*
 * Draws up to maxTracers bullet tracers as one shared discrete VectorLine, keeping each tracer's
 * state in parallel arrays indexed by a ring-buffer slot. SpawnTracer writes the newest slot's
 * points, UVs and colours and shows the line object. Update walks back from the newest slot and
 * advances three countdown timers per tracer, which drive a scrolling texture window and an alpha
 * fade along their curves. Expired tracers are parked far away, and the line object is hidden once
 * the newest tracer has expired.
 */
using UnityEngine;

public class SharedBulletTracer : MonoBehaviour
{
	
	public AnimationCurve scrollCurve = null;
	public AnimationCurve fadeCurve = null;
	public float lineWidth = 50.0f;
	public Material lineMaterial = null;
	public Material lineMaterialDeluxe = null;
	
	public float textureVisiblePercentage = 0.25f;
	public float tracerScrollTime = 0.1f;
	public float tracerFadeTime = 1.0f;
	public int maxTracers = 15;
	public int tracerSegments = 10;
	
	/// <summary>
	/// Per-slot countdowns that start at 1 and fall toward 0 over the lifetime, scroll time and
	/// fade time; a slot is live while tracerT is above zero.
	/// </summary>
	private float[] tracerT;
	private float[] tracerScrollT;
	private float[] tracerFadeT;
	private int[] tracerTextureIndex;
	private BulletTracerAnchor[] startAnchor;
	private Vector3[] end;
	private Vector3[] start;
	
	/// <summary>
	/// Spawns advance this before writing, so the first tracer lands in slot 1 and slot
	/// maxTracers-1 wraps to 0.
	/// </summary>
	private int lastTracerIndex = 0;
	
	private float updateSpeed = 1.0f;
	private float scrollSpeed = 1.0f;
	private float fadeSpeed = 1.0f;
	
	public Vector2 uvLeft = new Vector2(0, 0);
	public Vector2 uvRight = new Vector2(0, 1);
	
	private Vector3 farAway = new Vector3(-1000, -1000, -1000);
	
	private VectorLine vectorLine;
	
	private Color white = Color.white;
	private float tracerLifeTime = 0.0f;
	private float inverseSegments = 1.0f;
	
	/// <summary>
	/// Time of each curve's last key, used to stretch 0..1 progress over the whole curve; stays 1
	/// when the curve has no keys.
	/// </summary>
	private float scrollCurveTime = 1.0f;
	private float fadeCurveTime = 1.0f;

	/// <summary>
	/// Turns each duration into a 0..1 rate per second: scroll 0.1 s and fade 1 s give scrollSpeed
	/// 10, fadeSpeed 1 and a 1 s lifetime. A zero or negative duration gives float.MaxValue, so
	/// that timer drops below zero on the first nonzero time step.
	/// </summary>
	private void Initialise()
	{
		tracerLifeTime = Mathf.Max (tracerScrollTime, tracerFadeTime);
		
		if (tracerLifeTime <= 0.0f)
		{
			updateSpeed = float.MaxValue;
		}
		else
		{
			updateSpeed = 1.0f / tracerLifeTime;
		}

		if (tracerScrollTime <= 0.0f)
		{
			scrollSpeed = float.MaxValue;
		}
		else
		{
			scrollSpeed = 1.0f / tracerScrollTime;
		}

		if (tracerFadeTime <= 0.0f)
		{
			fadeSpeed = float.MaxValue;
		}
		else
		{
			fadeSpeed = 1.0f / tracerFadeTime;
		}
		
		if (tracerSegments <= 0)
		{
			inverseSegments = 1.0f;
		}
		else
		{
			inverseSegments = 1.0f / tracerSegments;
		}

		if (lineMaterial == null)
		{
			lineMaterial = new Material(Shader.Find("Particles/Additive"));
		}
		
		if (scrollCurve.keys != null && scrollCurve.keys.Length > 0)
		{
			scrollCurveTime = scrollCurve.keys[scrollCurve.keys.Length - 1].time;
		}
		if (fadeCurve.keys != null && fadeCurve.keys.Length > 0)
		{
			fadeCurveTime = fadeCurve.keys[fadeCurve.keys.Length - 1].time;
		}
	}

	void Awake()
	{
		Initialise();

		tracerScrollT = new float[maxTracers];
		tracerFadeT = new float[maxTracers];
		tracerT = new float[maxTracers];
		startAnchor = new BulletTracerAnchor[maxTracers];
		end = new Vector3[maxTracers];
		start = new Vector3[maxTracers];
		
		// Two points per segment per slot, all parked far away so empty slots draw nothing
		// visible; 15 tracers of 10 segments need 300 points.
		Vector3[] tmpPoints = new Vector3[maxTracers * tracerSegments * 2];
		
		for(int i = 0; i < tmpPoints.Length; i++)
		{
			tmpPoints[i] = farAway;
		}
		
		Material materialToUse = lineMaterial;
		if (Qualities.quality == Quality.Deluxe && lineMaterialDeluxe != null)
		{
			materialToUse = lineMaterialDeluxe;
		}

        // Discrete with no joins makes each pair of points an independent segment, which the index
        // arithmetic below relies on.
        vectorLine = new VectorLine(gameObject.name + "VectorLine", tmpPoints, Color.white, materialToUse, lineWidth, LineType.Discrete, Joins.None);
		if (vectorLine != null && vectorLine.vectorObject != null)
		{
            vectorLine.vectorObject.transform.parent = this.transform;
			vectorLine.vectorObject.layer = gameObject.layer;
			vectorLine.vectorObject.active = false;
		}
	}

	private void SpawnTracer(int lineIndex, Vector3 start, Vector3 end, float timeSinceShot)
	{
		// Timers start below 1 by the time already elapsed since the shot, so a late-reported shot
		// appears partway through its scroll and fade.
		tracerT[lineIndex] = 1.0f - updateSpeed * timeSinceShot;
		
		tracerScrollT[lineIndex] = 1.0f - scrollSpeed * timeSinceShot;
		
		tracerFadeT[lineIndex] = 1.0f - fadeSpeed * timeSinceShot;
		
		SetPointsOnLine(start, end, lineIndex);
		
		SetUVsOnLine(lineIndex);
		
		SetColoursOnLine(lineIndex);
		
		if (vectorLine.vectorObject != null)
		{
			vectorLine.vectorObject.active = true;
			vectorLine.vectorObject.layer = gameObject.layer;
		}
	}
	/// <summary>
	/// Overwrites the oldest slot once all are in use; clearing the anchor stops a previous
	/// anchored occupant from moving this tracer.
	/// </summary>
	public void SpawnTracer(Vector3 _start, Vector3 _end, float timeSinceShot)
	{
		lastTracerIndex++;
		lastTracerIndex %= maxTracers;
		
		startAnchor[lastTracerIndex] = null;
			
		SpawnTracer(lastTracerIndex, _start, _end, timeSinceShot);
	}
	public void SpawnTracer(BulletTracerAnchor _startAnchor, Vector3 end, float timeSinceShot)
	{
		lastTracerIndex++;
		lastTracerIndex %= maxTracers;

		startAnchor[lastTracerIndex] = _startAnchor;
		
		SpawnTracer(lastTracerIndex, _startAnchor.transform.position, end, timeSinceShot);
	}
	
	private void SetPointsOnLine(Vector3 _start, Vector3 _end, int lineIndex)
	{
		start[lineIndex] = _start;
		end[lineIndex] = _end;
		
		// With 10 segments from (0,0,0) to (10,0,0), delta is (1,0,0) and segment i spans x = i to
		// i+1.
		Vector3 delta = (_end - _start) * inverseSegments;
		
		Vector3 a = _start;
		Vector3 b = _start + delta;
		
		for(int i = 0; i < tracerSegments; i++)
		{
			SetPointsOnSegment(lineIndex, i, a, b);
			
			a += delta;
			b += delta;
		}
	}
	
	private void SetPointsOnSegment(int lineIndex, int segmentIndex, Vector3 segmentStart, Vector3 segmentEnd)
	{
		int index = lineIndex * tracerSegments * 2 + segmentIndex * 2;

		vectorLine.points3[index] = segmentStart;
		vectorLine.points3[index + 1] = segmentEnd;
	}
	
	private void SetUVsOnLine(int lineIndex)
	{
		// A window of width textureVisiblePercentage slides along the curve: with curve time 1 and
		// 0.25 visible, the ends sample 0.25 and 0 at spawn, and 1.0 and 0.75 once scrolling ends.
		float t = (1.0f - Mathf.Max(0.0f, tracerScrollT[lineIndex])) * scrollCurveTime;
		
		float x = (1.0f - textureVisiblePercentage) * scrollCurveTime;
		
		float startX = scrollCurve.Evaluate(textureVisiblePercentage + t * x);
		
		float endX = scrollCurve.Evaluate(t * x);
		
		for(int i = 0; i < tracerSegments; i++)
		{
			SetUVsOnSegment(lineIndex, i, startX, endX);
		}
	}
	
	private void SetUVsOnSegment(int lineIndex, int segmentIndex, float startX, float endX)
	{
		// Four UV entries per segment, one per quad corner, against two points.
		int index = lineIndex * tracerSegments * 4 + segmentIndex * 4;
		
		// Spreads U linearly from startX to endX: 0.25 to 0 over 10 segments gives steps of
		// -0.025, so segment 0 spans 0.25 to 0.225.
		float u = (endX - startX) * inverseSegments;
		
		float left = startX + u * segmentIndex;
		float right = startX + u * (segmentIndex + 1);
		
		// Only x changes on the reused uvLeft and uvRight, so their y values set the V range
		// across the line width.
		uvLeft.x = left;
		uvRight.x = left;
		vectorLine.lineUVs[index] = uvLeft;
		vectorLine.lineUVs[index + 1] = uvRight;

		uvLeft.x = right;
		uvRight.x = right;
		vectorLine.lineUVs[index + 2] = uvLeft;
		vectorLine.lineUVs[index + 3] = uvRight;
	}
	
	private void SetColoursOnLine(int lineIndex)
	{
		// All segments share one white colour whose alpha comes from fadeCurve at the fade
		// progress.
		float t = (1.0f - Mathf.Max(0.0f, tracerFadeT[lineIndex])) * fadeCurveTime;
		
		for(int i = 0; i < tracerSegments; i++)
		{
			SetColoursOnSegment(lineIndex, i, t);
		}
	}
	
	private void SetColoursOnSegment(int lineIndex, int segmentIndex, float t)
	{
		int index = lineIndex * tracerSegments * 4 + segmentIndex * 4;
		
		Color currentColour = white;
		currentColour.a = fadeCurve.Evaluate(t);
		
		vectorLine.lineColors[index] = currentColour;
		vectorLine.lineColors[index + 1] = currentColour;
		vectorLine.lineColors[index + 2] = currentColour;
		vectorLine.lineColors[index + 3] = currentColour;	
	}
	
	/// <summary>
	/// Only points are parked; UVs and colours keep their last values.
	/// </summary>
	private void DiscardTracer(int index)
	{
		for(int i = 0; i < tracerSegments; i++)
		{
			SetPointsOnSegment(index, i, farAway, farAway);
		}
	}

	
	private void UpdateTracer(int lineIndex)
	{
		tracerT[lineIndex] -= updateSpeed * Time.deltaTime;
		
		tracerScrollT[lineIndex] -= scrollSpeed * Time.deltaTime;
		
		tracerFadeT[lineIndex] -= fadeSpeed * Time.deltaTime;
		
		if (tracerT[lineIndex] < 0.0f)
		{
			DiscardTracer(lineIndex);
			return;
		}
		
		if (startAnchor[lineIndex] != null) 
		{
			// An inactive anchor is released, leaving the line where it was last laid.
			if (!startAnchor[lineIndex].AnchorActive) 
			{
				startAnchor[lineIndex] = null;
			}
			else 
			{
				SetPointsOnLine(startAnchor[lineIndex].transform.position, end[lineIndex], lineIndex);
			}
		}
		
		SetUVsOnLine(lineIndex);
		
		SetColoursOnLine(lineIndex);
	}
	
	void Update ()
	{
		// Re-derives rates every frame in the editor so duration edits apply at once; array sizes
		// from Awake stay fixed.
		if (Application.isEditor)
		{
			Initialise();
		}

        if (!vectorLine.vectorObject.active)
		{
			return;
		}
		
		bool draw = true;
		
		// Walks backwards with wrapping and stops at the first slot whose tracerT is not positive,
		// so older slots past it are skipped this frame; if the newest slot has expired, the line
		// is hidden and nothing is drawn.
		int i = lastTracerIndex;
		
		do
		{
			if (tracerT[i] > 0.0f)
			{
				UpdateTracer(i);
			}
			else
			{
				if (i == lastTracerIndex)
				{
					draw = false;
                    vectorLine.vectorObject.active = false;
                    break;
				}
				else
				{
					break;
				}
			}

			i--;
			if (i < 0)
			{
				i = maxTracers - 1;
			}
		}
		while (i != lastTracerIndex);
		
		if (draw)
		{
			Vector.DrawLine3DViewportWidth(vectorLine);
			Vector.UpdateColors(vectorLine);
			Vector.UpdateUVs(vectorLine);
		}
	}
}
