/*
 * Spins its transform around the local z axis every frame at _SpinSpeed degrees per second,
 * independent of frame rate.
 */
using UnityEngine;

public class SpinnyLoadingAxe : MonoBehaviour
{
	[SerializeField]
	private float	_SpinSpeed	= 720.0f;
	
	[SerializeField]
	private float	_MinX		= -1.3f;
	
	[SerializeField]
	private float	_MaxX		= 1.3f;
	
	[SerializeField]
	private float	_MoveSpeed	= 0.5f;

	private void Update()
	{
		Rotate();
	}
	
	private void Rotate()
	{
		Vector3 angles = transform.localEulerAngles;
		// Example: at 720 and a 1/60 s frame, the angle grows by 12 degrees, which is two full
		// turns per second.
		angles.z += _SpinSpeed * Time.deltaTime;
		transform.localEulerAngles = angles;
	}
	
	private void Translate()
	{
		Vector3 pos = transform.localPosition;
		pos.x += _MoveSpeed * Time.deltaTime;
		
		if( pos.x > _MaxX )
		{
			pos.x = _MinX;
		}
		
		transform.localPosition = pos;
	}
}
