/*
 * In debug builds shows the TextMesh's starting text followed by the upper-cased loaded level
 * name, refreshed on each level load; other builds clear and hide it.
 */
using UnityEngine;

public class ShowLevelName : MonoBehaviour 
{
	public TextMesh textMesh = null;
	
	private string originalText = string.Empty;

	void Start()
	{
		originalText = textMesh.text;
		
		if (Debug.isDebugBuild)
		{
			textMesh.renderer.enabled = Debug.isDebugBuild;
			textMesh.text = originalText + Application.loadedLevelName.ToUpper();
		}
		else
		{
			textMesh.text = string.Empty;
			textMesh.renderer.enabled = false;
		}
	}
	
	void OnLevelWasLoaded(int levelIndex)
	{
		if (Debug.isDebugBuild)
		{
			textMesh.renderer.enabled = Debug.isDebugBuild;
			textMesh.text = originalText + Application.loadedLevelName.ToUpper();
		}
	}
}
