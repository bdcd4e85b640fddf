/*
 * Spins FoodMesh about its local Y axis at _RotationRate degrees per second.
 */
using UnityEngine;

public class RotatingFood : MonoBehaviour
{
    public Transform FoodMesh;
	
	[SerializeField]
    private float _RotationRate = 45.0f;

	void Update ()
    {
        FoodMesh.Rotate(0.0f, _RotationRate * Time.deltaTime, 0.0f);
	}
}
