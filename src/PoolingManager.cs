/*
 * Keeps reusable copies of prefabs so that gameplay can take and give back objects instead of
 * creating and destroying them. A lazily built singleton loads the PoolingTable asset and fills
 * one pool per listed prefab, and its constructor also creates a persistent PoolingParent. Callers
 * take objects with GetObjectFromPool and give them back either at once with ReturnObjectToPool or
 * through PoolingParent's waiting list, which hands each object back later in its Update.
 * _ObjectToPrefabMapping records which prefab each pooled instance came from, and that is how a
 * returned object finds its pool. PrepareForNewGame clears the waiting list and swaps the pool for
 * the player's current axe prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolingManager
{
	private static PoolingManager _Instance = null;
 	public static PoolingManager Instance {
		get {
			// The first access to Instance runs the constructor, and that needs the PoolingTable
			// asset to be loadable from Resources.
			if (_Instance == null)
			{
				_Instance = new PoolingManager();
			}
			return _Instance;	
		}
 	}
 	
 	private PoolingManager()
 	{
 		// The parent object is kept across scene loads so that pending timed returns survive a
 		// level change.
 		GameObject poolingParentGO = new GameObject("PoolingParent");
		_PoolingParent = poolingParentGO.AddComponent<PoolingParent>();
		GameObject.DontDestroyOnLoad(poolingParentGO);
			
		_PoolingTable = Resources.Load("PoolingTable") as PoolingTable;
		
		// Each table entry gets one pool. Two entries with the same prefab would make the
		// Dictionary.Add in CreatePoolOfObjects throw.
		for (int i = 0, c = _PoolingTable.PooledObjectInfos.Count; i < c; i++)
		{
			PoolingTable.PooledObjectInfo info = _PoolingTable.PooledObjectInfos[i];
			CreatePoolOfObjects(info.ObjectPrefab, info.DefaultPoolSize);
		}
	}
 	
 	/// <summary>
 	/// This has an empty body. Calling it only touches Instance, so the pools get built at a moment
 	/// the caller picks.
 	/// </summary>
 	public void EnsuredLoaded() {}
	
	private PoolingTable _PoolingTable;
	public PoolingTable PoolingTable {
		get { return _PoolingTable; }
	} 	
	
	private PoolingParent _PoolingParent;
		
	/// <summary>
	/// Maps each pooled instance to its source prefab. Entries are added and never removed, so this
	/// map decides whether ReturnObjectToPool recycles an object or destroys it.
	/// </summary>
	private Dictionary<GameObject, GameObject> _ObjectToPrefabMapping = new Dictionary<GameObject, GameObject>();
	
	/// <summary>
	/// Holds the idle instances for each prefab. Objects handed out are not in these lists until
	/// they are returned.
	/// </summary>
	private Dictionary<GameObject, List<GameObject>> _ObjectPools = new Dictionary<GameObject, List<GameObject>>();
	private GameObject _CurrentPlayerAxePrefab;
	
	private void CreatePoolOfObjects(GameObject inObjectPrefab, int inCount)
	{		
		// The prefab is made inactive while it is cloned, because Unity copies the active state.
		// The clones start inactive, and their OnEnable does not run until they are taken. The
		// prefab is switched back on afterwards.
		inObjectPrefab.SetActive(false);
		List<GameObject> pool = new List<GameObject>();
		
		for (int i = 0; i < inCount; i++)
		{
			pool.Add(CreateAndInitializeObjectForPooling(inObjectPrefab));
		}
		
		inObjectPrefab.SetActive(true);
		
		_ObjectPools.Add(inObjectPrefab, pool);
	}
	
	/// <summary>
	/// Only the pool list is dropped. Its instances stay in _ObjectToPrefabMapping, so a later
	/// return of one of them finds no pool and logs an error.
	/// </summary>
	private void RemovePoolOfObjects(GameObject inObjectPrefab)
	{
		_ObjectPools.Remove(inObjectPrefab);
	}

	private GameObject CreateAndInitializeObjectForPooling(GameObject inPrefab)
	{
		GameObject newPooledObject = (GameObject) Object.Instantiate(inPrefab);
		// DontDestroyOnLoad keeps the clone only while it is a root object, which is why the
		// return path clears any parent.
		GameObject.DontDestroyOnLoad(newPooledObject);
		_ObjectToPrefabMapping.Add(newPooledObject, inPrefab);
		return newPooledObject;	
	}

	private bool GetUnusedItemFromPool(GameObject inPrefab, out GameObject pooledObject)
	{		
		List<GameObject> pool = null;
		
		pooledObject = null;
		//check if the pool is out of stock for the prefab!
		if (_ObjectPools.TryGetValue(inPrefab, out pool))
		{
			if (pool.Count > 0)
			{
				// Takes from the end of the list, so the pool works as a stack and the removal
				// does not shift other elements.
				pooledObject = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);					
				return true;
			}
			else
			{
				Debug.Log("Had to create a new object since pool was out for " + inPrefab.name + " !");
				// When the pool is empty, one extra instance is built and handed out. It joins the
				// list only when it is returned, so the pool grows by one for each shortage.
				inPrefab.SetActive(false);
				pooledObject = CreateAndInitializeObjectForPooling(inPrefab);
				inPrefab.SetActive(true);
				return true;
			}
		}
		
		// False only when the prefab has no pool. An empty pool still succeeds because it grows.
		return false;
	}
	
	public GameObject GetObjectFromPool(GameObject inPrefabToGet)
	{
		return GetObjectFromPool(inPrefabToGet, Vector3.zero, Quaternion.identity);
	}
	
	public GameObject GetObjectFromPool(GameObject inPrefabToGet, Vector3 inPosition)
	{
		return GetObjectFromPool(inPrefabToGet, inPosition, Quaternion.identity);
	}
	
	public GameObject GetObjectFromPool(GameObject inPrefabToGet, Vector3 inPosition, Quaternion inRotation)
	{
		GameObject pooledObject = null;
		if (GetUnusedItemFromPool(inPrefabToGet, out pooledObject))
		{
			if (pooledObject == null)
			{
				Debug.LogError("Trying to get a null game object from the pool for prefab: " + inPrefabToGet);
			}
			
			// The transform is set before SetActive, so OnEnable handlers already see the final
			// position and rotation.
			Transform go_transform = pooledObject.transform;
			go_transform.position = inPosition;
			go_transform.rotation = inRotation;
			
			pooledObject.SetActive(true);
			
			return pooledObject;
		}
		
		Debug.LogError("Trying to get object " + inPrefabToGet + " from a pool that doesn't exist!!!");
		return null;
	}

	public GameObject GetObjectFromPool(GameObject inPrefabToGet, Vector3 inPosition, Quaternion inRotation, Vector3 inLocalScale)
	{
		GameObject pooledObject = null;
		if (GetUnusedItemFromPool(inPrefabToGet, out pooledObject))
		{
			if (pooledObject == null)
			{
				Debug.LogError("Trying to get a null game object from the pool for prefab: " + inPrefabToGet);
			}
			
			Transform go_transform = pooledObject.transform;
			go_transform.position = inPosition;
			go_transform.rotation = inRotation;
			// Vector3.zero means "keep the current scale". Any other value replaces localScale.
			if (inLocalScale != Vector3.zero)
			{
				go_transform.localScale = inLocalScale;
			}
			
			pooledObject.SetActive(true);
			
			return pooledObject;
		}
		
		Debug.LogError("Trying to get object " + inPrefabToGet + " from a pool that doesn't exist!!!");
		return null;		
	}
	
	/// <summary>
	/// True only for instances made by this manager. It does not tell whether the object is idle or
	/// in use.
	/// </summary>
	public bool IsObjectBeingPooled(GameObject inObject)
	{
		GameObject prefab = null;
		return _ObjectToPrefabMapping.TryGetValue(inObject, out prefab);
	}
	
	public bool IsPrefabInPoolingTable(GameObject inPrefab)
	{
		List<GameObject> pool = null;
		return _ObjectPools.TryGetValue(inPrefab, out pool);
	}
	
	public void FlushPoolingParent()
	{
		_PoolingParent.ReturnAllImmediately();
	}
	
	public void ReturnObjectToPool(GameObject inToReturn, float inDelay)
	{
		// The object is queued on PoolingParent. The actual return happens later, in
		// PoolingParent.Update.
		_PoolingParent.AddObjectWaitingToReturn(inToReturn, inDelay);
	}
	
	public void ReturnObjectToPool(GameObject inToReturn)
	{
		List<GameObject> pool = null;
		GameObject prefab = null;
		
		// An inactive object is treated as already in its pool. This makes a second return a no-op
		// and keeps duplicates out of the list.
		if (inToReturn.activeSelf == false)
		{			
			return;
		}
		
		if (_ObjectToPrefabMapping.TryGetValue(inToReturn, out prefab))
		{
			if (_ObjectPools.TryGetValue(prefab, out pool))
			{
				// A parented object is detached before it goes idle. A destroyed parent takes its
				// children with it, and only roots are kept across loads.
				if (inToReturn.transform.parent != null)
				{
					Debug.LogError("Uhoh, " + inToReturn + " waiting to be returned to pool doesn't have null parent- it might be destroyed by accident!");
					inToReturn.transform.parent = null;
				}
				
				// The object is taken off the waiting list, so a pending timed return cannot hand
				// it back a second time.
				_PoolingParent.RemoveObjectFromWaitingList(inToReturn);
				inToReturn.SetActive(false);
				
				pool.Add(inToReturn);
			}
			else
			{
				Debug.LogError("Trying to return an object to a pool when there is no pool");
			}
		}
		else
		{
			// Objects not made by the pool are simply destroyed. This lets callers return
			// anything.
			Object.Destroy(inToReturn);
		}
	}
		
	public void PrepareForNewGame()
	{
		// Pending returns are flushed before the axe pool is replaced, so queued axes go back into
		// their pool first.
		_PoolingParent.ReturnAllImmediately();
		ValidatePools();
		
		GameObject playerAxePrefab = MaxAxeGame.Instance.Player.AxePreFab;
		if (playerAxePrefab != _CurrentPlayerAxePrefab)
		{
			if (_CurrentPlayerAxePrefab != null)
			{
				RemovePoolOfObjects(_CurrentPlayerAxePrefab);
			}
			
			// A new axe prefab gets a pool of 7. A pool created this way cannot also be listed in
			// the table, or Add would throw.
			CreatePoolOfObjects(playerAxePrefab, 7);
			_CurrentPlayerAxePrefab = playerAxePrefab;
		}
	}
	
	public void ValidatePools()
	{
		foreach(KeyValuePair<GameObject, List<GameObject>> kvp in _ObjectPools)
		{
			List<GameObject> currentPool = kvp.Value;
			foreach(GameObject obj in currentPool)
			{
				if (obj == null)
				{
					Debug.LogError("Woah, super error, found null object in pool for " + kvp.Key + " when validating!");
				}
			}
		}
	}
	
	public GameObject SpawnTemporaryObject(GameObject inPrefab, Vector3 inPosition, float inLifetime = 3.0f)
	{
		return SpawnTemporaryObject(inPrefab, inPosition, Quaternion.identity, inLifetime);
	}
	
	public GameObject SpawnTemporaryObject(GameObject inPrefab, Vector3 inPosition, Quaternion inRotation, float inLifetime = 3.0f)
	{
		GameObject spawned = null; 
		if (IsPrefabInPoolingTable(inPrefab))
		{
			spawned = GetObjectFromPool(inPrefab, inPosition, inRotation);
			// Pooled prefabs are queued for return. Other prefabs fall through to Instantiate,
			// with Unity's timed Destroy after inLifetime seconds (3 by default).
			Instance.ReturnObjectToPool(spawned, inLifetime);
		}
		else
		{
			spawned = (GameObject) Object.Instantiate(inPrefab, inPosition, inRotation);
			Object.Destroy(spawned.gameObject, inLifetime);
		}
		
		return spawned;
	}
	
	
}
