/*
 * Lets other code move the camera to a named CameraPosition. The camera's parent transform is
 * tweened to the marker while the camera's field of view is tweened to the marker's FOV, both with
 * ease-in-out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CameraTransitionManager : MonoBehaviour
{
	[SerializeField]
	private Camera _CameraRef;
	
	public List<CameraPosition> CameraPositions;
	
	[SerializeField]
	private float _MaxDegreeTransitionPerSecond = 90.0f;
	
	[SerializeField]
	private float _MaxDistanceTransitionPerSecond = 5.0f;
	
	private Dictionary<string, CameraPosition> _CameraPositionMap = new Dictionary<string, CameraPosition>();
	
	void Awake()
	{
		foreach(CameraPosition cameraPosition in CameraPositions)
		{
			// Keys are GameObject names; if two positions share a name, the later one in the list
			// wins.
			_CameraPositionMap[cameraPosition.name] = cameraPosition;
		}
	}
	
	/// <summary>
	/// Duration is set by whichever limit is slower. For example, 45° at 90°/s takes 0.5 s and 10
	/// units at 5 units/s takes 2 s, so the transition lasts 2 s.
	/// </summary>
	public bool TransitionToPosition(string inName)
	{
		CameraPosition camPosition;
		if (_CameraPositionMap.TryGetValue(inName, out camPosition))
		{
			float angle = Quaternion.Angle(_CameraRef.transform.parent.rotation, camPosition.transform.rotation);
			float transitionTimeBasedOnRotation = angle / _MaxDegreeTransitionPerSecond;
			
			float distance = Vector3.Distance(_CameraRef.transform.parent.position, camPosition.transform.position);
			float transitionTimeBasedOnDistance = distance / _MaxDistanceTransitionPerSecond;
			
			float transitionTime = Mathf.Max(transitionTimeBasedOnRotation, transitionTimeBasedOnDistance);
			
			return TransitionToPosition(inName, transitionTime);
		}
		
		return false;
	}
	
	public bool TransitionToPosition(string inName, float inTransitionTime)
	{
		CameraPosition camPosition;
		// Returns false for unknown names or for a position object that has since been destroyed.
		if (_CameraPositionMap.TryGetValue(inName, out camPosition) && camPosition != null)
		{
			
			// The parent is moved rather than the camera itself, so the camera keeps its local
			// offset under the parent.
			TweenTransform tweenTransform = TweenTransform.Begin(_CameraRef.transform.parent.gameObject, inTransitionTime, camPosition.transform);
			tweenTransform.method = UITweener.Method.EaseInOut;
			
			TweenFOV tweenFOV = TweenFOV.Begin(_CameraRef.gameObject, inTransitionTime, camPosition.FOV);
			tweenFOV.method = UITweener.Method.EaseInOut;
			
			return true;
		}
		else
		{
			return false;
		}
	}
}
