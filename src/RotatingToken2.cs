using UnityEngine;

public class RotatingToken2 : MonoBehaviour
{
	public Transform CoinMesh;
	public float _RotationSpeed = 180f;
	// Update is called once per frame
	void Update ()
	{
		// Spins CoinMesh about its local Z axis at _RotationSpeed degrees per second.
		CoinMesh.Rotate(0f,0f,_RotationSpeed * Time.deltaTime);
	}
}
