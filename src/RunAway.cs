/*
 * Turns the object to face 180° about the y axis once at Start, with the walking animation on, and
 * then moves it forward in its own space each frame. The speed is _Velocity units per second, so 5
 * at 60 frames per second moves about 0.083 units per frame.
 */
using UnityEngine;

[AddComponentMenu("Behavior/Run Away")]
public class RunAway : MonoBehaviour 
{
	void Start()
	{
		_Animator = GetComponent<Animator>();
		transform.rotation = Quaternion.Euler(new Vector3(0,180,0));
		if (_Animator != null)
		{
			_Animator.SetBool("IsWalking", true);
		}
	}
	
	void Update () 
	{	
		Vector3 dist = Vector3.forward*(_Velocity*Time.deltaTime);		
		transform.Translate(dist);
	}
	
	[SerializeField]
	private float _Velocity = 5.0f;
	
	private Animator _Animator;
}
