/*
 * Warms up all shaders once, on the first LateUpdate, then disables itself.
 */
using UnityEngine;

public class WarmShaders : MonoBehaviour {
	
	public static void WarmAllShaders() {
		Shader.WarmupAllShaders();
	}
	
	void LateUpdate() {
		WarmAllShaders ();
		enabled = false;
	}
}
