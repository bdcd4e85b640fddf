/*
 * Each level root registers itself on Awake as the newest level for a one-shot static handoff. It
 * then spawns the objects of its collection a few at a time from Update, using its own position
 * and rotation as the anchor. The next-tile offset, yaw and streaming distance are exposed
 * read-only for placing the following tile. Reset swaps in values and a collection from an
 * UnbornLevelData and rewinds the spawn index, so Update starts spawning the new collection from
 * its first object.
 */
#define ALLOW_LOGGING

using UnityEngine;

public class LevelBase : MonoBehaviour {
	[SerializeField]
	private Vector3 _NextTileOffset = new Vector3(0f, 0f, -32f);
	
	[SerializeField]
	private float _NextTileYaw;
	
	[SerializeField]
	private float _DistanceThresholdToStreamNextLevel = 32f;
	
	[SerializeField]
	private UnbornObjectCollection _UnbornObjectCollection;
	
	/// <summary>
	/// Caps spawns per Update call; at 1, a collection of 20 objects takes 20 frames to finish.
	/// </summary>
	private int _MaxObjectsToBirthCount = 1;
	
	/// <summary>
	/// Position in the collection of the next object to spawn, counting from 0 up to the
	/// collection's Count.
	/// </summary>
	private int _IndexOfNextObjectToBirth;
	
	private Transform _Transform;
	
#region Static Refs
	
	private static LevelBase _StaticNewestLevelBase;

	/// <summary>
	/// This will hold onto the newest LevelBase in anticipation of it being grabbed by
	/// CurrentLevel. It's cleared after being read.
	/// </summary>
	public static LevelBase StaticNewestLevelBase
	{
		// Reading clears the field, so a second read before another Awake returns null.
		get
		{
			LevelBase level = _StaticNewestLevelBase;
			_StaticNewestLevelBase = null;
			return level;
		}
	}
	
#endregion
	
#region Accessors
	
	public Vector3 NextTileOffset
	{
		get
		{
			return _NextTileOffset;
		}
	}
	
	public float NextTileYaw
	{
		get
		{
			return _NextTileYaw;
		}
	}
	
	public float DistanceThresholdToStreamNextLevel
	{
		get
		{
			return _DistanceThresholdToStreamNextLevel;
		}
	}
	
	public UnbornObjectCollection UnbornObjectCollection
	{
		get 
		{
			return _UnbornObjectCollection;
		}
		set 
		{
			_UnbornObjectCollection = value;
		}
	}
	
#endregion
	
#region Init
	
	private void Awake() {
		_StaticNewestLevelBase = this;
		
		// cached ref for performance
		_Transform = transform;
		
		UnbornObjectCollection.InitRandomizerLayer();
	}
	
#endregion
	
#region Updating

	public void Update() {
		int objectCount = _UnbornObjectCollection != null ? _UnbornObjectCollection.Count : 0;
		if (_UnbornObjectCollection != null && _IndexOfNextObjectToBirth < objectCount) {
			
			int objectsBirthedThisFrame = 0;
			
			// cached for performance
			Vector3 position = _Transform.position;
			Quaternion rotation = _Transform.rotation;
			// The index is passed by reference so BirthNextObject can advance it; the loop itself
			// only counts this frame's spawns.
			for (; _IndexOfNextObjectToBirth < objectCount && objectsBirthedThisFrame < _MaxObjectsToBirthCount; objectsBirthedThisFrame++) {
				_UnbornObjectCollection.BirthNextObject(ref position, ref rotation, ref _IndexOfNextObjectToBirth);
			}
		}
	}
	
	public void BirthAllObjects() {
		int objectCount = _UnbornObjectCollection != null ? _UnbornObjectCollection.Count : 0;
		if (_UnbornObjectCollection != null && _IndexOfNextObjectToBirth < objectCount) {
			
			
			// cached for performance
			Vector3 position = _Transform.position;
			Quaternion rotation = _Transform.rotation;
			for (int i = 0; i < objectCount; i++) {
				_UnbornObjectCollection.BirthNextObject(ref position, ref rotation, ref _IndexOfNextObjectToBirth);
			}
			
			// Pins the index at the end so later Update calls spawn nothing more from this
			// collection.
			_IndexOfNextObjectToBirth = objectCount;
		}
	}
	
#endregion
	
#region Resetting
	public void Reset(UnbornLevelData inUnbornLevelData) {
		_IndexOfNextObjectToBirth = 0;
		_NextTileOffset = inUnbornLevelData.NextTileOffset;
		_NextTileYaw = inUnbornLevelData.NextTileYaw;
		_DistanceThresholdToStreamNextLevel = inUnbornLevelData.DistanceThresholdToStreamNextLevel;
		_UnbornObjectCollection = inUnbornLevelData.UnbornObjectCollection;
	}
#endregion
}
