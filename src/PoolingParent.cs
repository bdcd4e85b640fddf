/*
 * Holds pooled objects that are waiting to be returned and hands them back to PoolingManager a few
 * at a time in Update. The condition for returning an object is the player's z position compared
 * with a threshold fixed when the object was queued. A list keeps the entries, and a dictionary
 * maps each object to its index in that list, so lookup and removal take constant time. Removal
 * moves the last entry into the freed slot, and the map is updated to match.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolingParent : MonoBehaviour {
	private struct ObjectToReturn
	{
		public GameObject ToReturn;
		public float ZToReturn;
		
		public ObjectToReturn(GameObject inObject, float inTimeToReturn)
		{
			ToReturn = inObject;
			// The threshold is 26 units below the object's z at the time it was queued. For an
			// object at z=100 the threshold is 74, and Update returns it once the player's z is
			// below 74.
			ZToReturn = inObject.transform.position.z - 26.0f;
		}
	}
	
	public void RemoveObjectFromWaitingList(GameObject inToRemove)
	{
		int index;
		if (_ObjectToIndexMap.TryGetValue(inToRemove, out index))
		{
			// The last entry is moved into the removed slot, and its map index is rewritten, so
			// the list stays gap-free. For example, removing index 2 from 5 entries moves entry 4
			// to index 2.
			int swapIndex = _ObjectsWaitingToReturn.Count - 1;
			if (index != swapIndex)
			{
				ObjectToReturn toSwap = _ObjectsWaitingToReturn[swapIndex];
				_ObjectsWaitingToReturn[index] = toSwap;
				_ObjectToIndexMap[toSwap.ToReturn] = index;
			}
			
			_ObjectsWaitingToReturn.RemoveAt(swapIndex);
			_ObjectToIndexMap.Remove(inToRemove);
		}
	}
	
	public void AddObjectWaitingToReturn(GameObject inObject, float inReturnDelay)
	{
		float time = Time.timeSinceLevelLoad + inReturnDelay;
		if (inObject.transform.parent != null)
		{
			Debug.LogError("Uhoh, " + inObject + " waiting to be returned to pool doesn't have null parent- it might be destroyed by accident!");
		}
		
		int currentIndex;
		// Queuing an object that is already waiting replaces its entry in place, so the list never
		// holds it twice.
		if (_ObjectToIndexMap.TryGetValue(inObject, out currentIndex))
		{
			_ObjectsWaitingToReturn[currentIndex] = new ObjectToReturn(inObject, time);
		}
		else
		{
			_ObjectsWaitingToReturn.Add(new ObjectToReturn(inObject, time));
			_ObjectToIndexMap[inObject] = _ObjectsWaitingToReturn.Count - 1;
		}
	}
	
	/// <summary>
	/// Because of the Conditional attribute, calls to this method are compiled out unless
	/// UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void VerifyState()
	{
		if (_ObjectsWaitingToReturn.Count != _ObjectToIndexMap.Count)
		{
			Debug.LogError("Uhoh, objectWaitingToReturnCount: " + _ObjectsWaitingToReturn.Count + " and _ObjectToIndexMap.Count : " + _ObjectToIndexMap.Count);
		}
		
		for (int i = 0, c = _ObjectsWaitingToReturn.Count; i < c; i++)
		{
			GameObject toReturn = _ObjectsWaitingToReturn[i].ToReturn;
			int mapIndex = _ObjectToIndexMap[toReturn];
			
			if (mapIndex != i)
			{
				Debug.LogError("Map Out Of Sync!");
			}
			
			if (toReturn.transform.parent != null)
			{
				Debug.LogError("Uhoh, " + toReturn + " waiting to be returned to pool doesn't have null parent- it might be destroyed by accident!");
			}
		}
	}
	
	private int _LastIndexChecked = 0;
	
	void Update ()
	{
		float playerZPassed = 0.0f;
		MaxAxeGame game = MaxAxeGame.Instance;
		if (game != null)
		{
			Player player = game.Player;
			if (player != null)
			{
				playerZPassed = player.transform.position.z;
			}
		}
		
		int objectCount = _ObjectsWaitingToReturn.Count;
		// Update scans a window of 16 indices at a time, moving down from the top. With 40 entries
		// it scans 39 to 24, then 24 to 9, then 9 to 0, and then it wraps to the top again. With
		// an empty list the index becomes -1 and the loop does not run.
		if (_LastIndexChecked == 0 || _LastIndexChecked >= objectCount)
		{
			_LastIndexChecked = objectCount - 1;
		}
		
		int startIndex = _LastIndexChecked - 15;
		if (startIndex < 0)
		{
			startIndex = 0;
		}
		
		int returnedCount = 0;
		
		for (int i = _LastIndexChecked; i >= startIndex ; i--)
		{
			ObjectToReturn element = _ObjectsWaitingToReturn[i];
			if (playerZPassed < element.ZToReturn)
			{			
				PoolingManager.Instance.ReturnObjectToPool(element.ToReturn);
				returnedCount++;
				
				// _MaxObjectsToReturnCount is 1, so at most one object is returned per frame.
				if (returnedCount >= _MaxObjectsToReturnCount)
				{
					break;
				}
			}
		}
		
		_LastIndexChecked = startIndex;
	}
	
	public void ReturnAllImmediately()
	{
		// The loop runs backwards so that removal, which moves the last entry into the freed slot,
		// does not skip entries. Clear then drops anything that was not removed, such as
		// non-pooled objects that were destroyed instead.
		for (int i = _ObjectsWaitingToReturn.Count - 1; i >= 0; i--)
		{
			PoolingManager.Instance.ReturnObjectToPool(_ObjectsWaitingToReturn[i].ToReturn);
		}
		
		_ObjectsWaitingToReturn.Clear();
		_ObjectToIndexMap.Clear();
	}
		
	private List<ObjectToReturn> _ObjectsWaitingToReturn = new List<ObjectToReturn>();
	private Dictionary<GameObject, int> _ObjectToIndexMap = new Dictionary<GameObject, int>();
	
	private int _MaxObjectsToReturnCount = 1;
}
