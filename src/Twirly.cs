using UnityEngine;

/// <summary>
/// Sends the model view matrix and its inverse to the shader of the
/// material on this game object's renderer before it is drawn.
/// </summary>
public class Twirly : MonoBehaviour
{	
    /// <summary>
    /// This method is called automatically by unity when it wants to render an object to the screen
    /// </summary>
	void OnWillRenderObject() 
	{		
		//get a reference to the camera that is about to draw the object
		Camera cam = Camera.current;
		
		Matrix4x4 m = Matrix4x4.identity;
        
        // update only the z axis orientation of the matrix.
        m[2,2] = m[2,2] * -1f;
						
		//build the model view matrix of the object
		Matrix4x4 t = cam.worldToCameraMatrix * gameObject.renderer.localToWorldMatrix;
		
		//send the model view matrix and its inverse to the shader
		gameObject.renderer.material.SetMatrix( "_MV", t );
		gameObject.renderer.material.SetMatrix( "_IMV", t.inverse );
	}
}
