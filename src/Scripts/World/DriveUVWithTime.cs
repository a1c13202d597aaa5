/*
 * Scrolls a material's texture offset over game or real time, looping each axis from its min to
 * its max. Because it writes to sharedMaterial, every renderer sharing that material moves too.
 */
using UnityEngine;

public class DriveUVWithTime : MonoBehaviour
{
	public bool realTime = false;
	
	public Renderer targetRenderer;
	public string propertyName = "_MainTex";
	
	public float xMin = 0;
	public float xTimeScale = 1;
	public float xWrapTime = 1;
	public float xMax = 1;
	
	public float yMin = 0;
	public float yTimeScale = 1;
	public float yWrapTime = 1;
	public float yMax = 1;
	
	private void Awake()
	{
		if(this.targetRenderer == null)
		{
			this.targetRenderer = this.renderer;
		}
	}
	
	private Vector2 uvs = Vector2.zero;
	private void Update()
	{
		if(this.targetRenderer == null || propertyName == string.Empty)
		{
			// Turns itself off for good when there is no renderer or property name.
			this.enabled = false;
			return;
		}

		float time = Time.time;
		
		if(this.realTime)
		{
			time = Time.realtimeSinceStartup;
		}
		
		float xWrappedTime = time * this.xTimeScale % this.xWrapTime;
		float yWrappedTime = time * this.yTimeScale % this.yWrapTime;
		
		// For example, with time 2.5, scale 1 and wrap 1, the wrapped time is 0.5, so x sits
		// halfway between xMin and xMax.
		this.uvs.x = Mathf.Lerp(this.xMin, this.xMax, xWrappedTime / this.xWrapTime);
		this.uvs.y = Mathf.Lerp(this.yMin, this.yMax, yWrappedTime / this.yWrapTime);
		
		this.targetRenderer.sharedMaterial.SetTextureOffset(propertyName, this.uvs);
	}
}
