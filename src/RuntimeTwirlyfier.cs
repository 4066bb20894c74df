using UnityEngine;

public class RuntimeTwirlyfier : MonoBehaviour
{
	
	public Material material;
	
	void Start()
	{
		Object[] world = FindObjectsOfType( typeof( Renderer ) );
		foreach ( Renderer r in world)
		{
			// preserve the texture assigned in the inspector.
			Texture saved = r.material.mainTexture;
			
			// assign the material used together with Twirly.cs
			r.material = material;
			
			// reassign the original texture
			r.material.mainTexture = saved;
			
			// add the twirly script to the gameObject with the renderer
			r.gameObject.AddComponent( "Twirly" );
		}
	}
}
