/*
 * Warms up all shaders, then loads the next scene in build order asynchronously.
 */
using UnityEngine;

public class Splash : MonoBehaviour {

	void Start ()
	{
		Shader.WarmupAllShaders();
		Application.LoadLevelAsync(Application.loadedLevel + 1);
	}
}
