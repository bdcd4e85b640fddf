/*
 * Marks a camera placement with its own field of view. It draws a red cube gizmo, and when
 * selected it draws a frustum using the main camera's clip planes and aspect.
 */
using UnityEngine;

public class CameraPosition : MonoBehaviour
{
	[SerializeField]
	private float _FOV = 50.0f;
	
	public float FOV
	{
		get { return _FOV; }
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		Gizmos.DrawCube(transform.position, new Vector3(0.5f, 0.5f, 0.5f));
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1,0,0,0.5f);
		
		Camera camera = Camera.main;
		if (camera != null)
		{
			Matrix4x4 camMatrix = new Matrix4x4();
			camMatrix.SetTRS(transform.position, transform.rotation, transform.localScale);
			// With Gizmos.matrix set to this transform, the frustum is drawn at local origin,
			// oriented and scaled like the marker.
			Gizmos.matrix = camMatrix;
			
			Gizmos.DrawFrustum(Vector3.zero, 
								_FOV, 
								camera.nearClipPlane, 
								camera.farClipPlane, 
								camera.aspect);
			
		}
		else
		{
			Gizmos.DrawCube(transform.position, new Vector3(0.5f, 0.5f, 0.5f));	
		}
	}
}
