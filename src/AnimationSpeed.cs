/*
 * Freezes every legacy animation state at start and, after AnimationSpeedDelay seconds, sets them
 * all to Speed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour {
	public float Speed = 0.45f;
	public float AnimationSpeedDelay = 4.5f;
	
	// Use this for initialization
	void Start () {
		foreach(AnimationState state in animation) {
			state.speed = 0.0f;
		}
		
		Invoke("SetSpeed", AnimationSpeedDelay);
	}
	
	void SetSpeed() {
		foreach(AnimationState state in animation) {
			state.speed = Speed;
		}
	}
}
