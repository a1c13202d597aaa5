using UnityEngine;

[ExecuteInEditMode]
public class InGameAchievementEditTimeViewer : MonoBehaviour {

	public InGameAchievementMenuItem menuItem;
	public InGameAchievement achievement;
	public bool updateWithSelected = true;

	// Update is called once per frame
	public void Update () {
	
	}
}
