/*
 * Shows one achievement as a menu entry. Initialise copies the achievement's title and up to three
 * description lines into text meshes, re-centres the lines when fewer than three are used, and
 * caches the grey, completed and background visuals. It then calls UpdateAchievement, which swaps
 * in the completed medal once the achievement is complete and shows a whole-number percentage only
 * while progress is partial. Initialise must run before UpdateAchievement or SetIconComplete,
 * because both read the state it sets.
 */
using UnityEngine;

public class InGameAchievementMenuItem : MonoBehaviour {
	
	public TextMesh heading;
	public TextMesh description1;
	public TextMesh description2;
	public TextMesh description3;
	public TextMesh percentage;
	public Renderer medal;
		public Renderer background;
		public Transform positionNode;

		private Material completeIconMaterial;
		private Texture completedBackgroundTexture;
	private bool iconComplete = false;
	private InGameAchievement achievement;	
	
	public InGameAchievement Achievement
	{
		get { return achievement; }
	}
		
		public void Initialise (InGameAchievement _achievement, Vector3 localPosition) 
	{
		
		achievement = _achievement;
			this.positionNode.localPosition = localPosition;
		heading.text = achievement.displayTitle;
		description1.text = achievement.description1;
		description2.text = achievement.description2;
		description3.text = achievement.description3;
		// With a single description line, that line drops to the second line's height.
		if (description2.text == string.Empty) 
		{
			Vector3 p = description1.transform.localPosition;
			p.y = description2.transform.localPosition.y;
			description1.transform.localPosition = p;
		} 
		else if (description3.text == string.Empty) 
		{
			// With two lines, line one takes the average of both original heights and line two
			// takes its negation, along with line one's x and z; heights 0.2 and -0.1 give 0.05
			// and -0.05.
			Vector3 p = description1.transform.localPosition;
			p.y += description2.transform.localPosition.y;
			p.y = p.y/2.0f;
			description1.transform.localPosition = p;
			p.y = -p.y;
			description2.transform.localPosition = p;
		}

		completedBackgroundTexture = achievement.BackgroundTexture;
		medal.sharedMaterial = achievement.GreyIconMaterial;
		completeIconMaterial = achievement.IconMaterial;
		
		UpdateAchievement ();
	}

	public void UpdateAchievement() {
		if (achievement.IsComplete ()) 
		{
			SetIconComplete ();
		}
		
		// The percentage is truncated, so 67.9 shows as "67%", and it is hidden at zero and once
		// complete.
		if (achievement.GetCompletionPercentage () > 0.0f && !achievement.IsComplete ())
		{
				percentage.renderer.enabled = true;
				percentage.text = (((int)achievement.GetCompletionPercentage()).ToString () + "%");
		}
		else
		{
				percentage.text = string.Empty;
				percentage.renderer.enabled = false;
		}
	}
		
	public void SetIconComplete () 
			{
				// The flag makes the material swap happen only once, even if UpdateAchievement is
				// called repeatedly.
				if(!iconComplete)
				{
						iconComplete = true;
						medal.sharedMaterial = completeIconMaterial;
						if(completedBackgroundTexture != null)
						{
								// Using material rather than sharedMaterial changes only this
								// renderer's own material instance.
								background.material.SetTexture("_MainTex", completedBackgroundTexture);			
						}
				}
	}
}
