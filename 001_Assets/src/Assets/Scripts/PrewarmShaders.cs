/*
 * On Start, warms up all shaders and then releases unused assets.
 */
using UnityEngine;

public class PrewarmShaders : MonoBehaviour
{
	void Start ()
	{
		Shader.WarmupAllShaders();
		Resources.UnloadUnusedAssets();
	}
}
