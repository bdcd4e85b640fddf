/*
 * A ScriptableObject asset that lists which prefabs get pooled and how many copies each starts
 * with. PoolingManager reads this list at startup.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolingTable : ScriptableObject {
	
	[System.Serializable]
	public class PooledObjectInfo
	{
		public GameObject ObjectPrefab;
		public int DefaultPoolSize;
		public float CachedBoundingRadius;
	}
	
	public List<PooledObjectInfo> PooledObjectInfos = new List<PooledObjectInfo>();
	
	public Dictionary<string,GameObject> GetPoolableObjectsByName()
	{
		Dictionary<string,GameObject> pooledObjects = new Dictionary<string,GameObject>();
		foreach(PooledObjectInfo info in PooledObjectInfos)
		{
			// If two prefabs share a name, the later entry overwrites the earlier one in the
			// result.
			pooledObjects[info.ObjectPrefab.name] = info.ObjectPrefab;
		}
		
		return pooledObjects;
	}
}
