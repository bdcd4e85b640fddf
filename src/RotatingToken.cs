using UnityEngine;

public class RotatingToken : MonoBehaviour
{
	public Transform CoinMesh;
	public float _RotationSpeed = 180f;
	// Update is called once per frame
	void Update ()
	{
		// Spins CoinMesh about its local X axis at _RotationSpeed degrees per second.
		CoinMesh.Rotate(_RotationSpeed * Time.deltaTime,0.0f,0.0f);
	}
}
