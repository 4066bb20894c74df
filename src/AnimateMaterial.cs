/*
 * Pushes xOffset and yOffset into the material's main texture offset every LateUpdate.
 */
using UnityEngine;

public class AnimateMaterial : MonoBehaviour {
    public float xOffset;
    public float yOffset;
    public Material targetMaterial;
	
	void LateUpdate() {
        targetMaterial.mainTextureOffset = new Vector2(xOffset, yOffset);
	}
}
