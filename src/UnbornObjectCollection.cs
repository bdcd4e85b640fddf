/*
 * Stores spawn instructions for pooled objects as four parallel arrays, where index i of the
 * prefab, position, rotation and scale arrays describes one object. It can be built from lists or
 * from compact JSON, spawns one entry at a time through BirthNextObject and the PoolingManager,
 * and writes itself back to the same JSON form. The JSON uses the keys F, P, R and S. R and S are
 * left out when they match the prefab's own rotation and scale, and the JSON constructor fills
 * them back in from the prefab.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// A helper class used by UnbornLevelData to represent the arrays used to store states of the
/// poolable objects configured for a high altitude run.
/// 
/// I started with using a dictionary of lists, but this is substantially more memory efficient,
/// since the majority of levels have very few objects spawned in.
/// </summary>
[System.Serializable]
public class UnbornObjectCollection
{
    #region Construction & Serialization
    /// <summary>
    /// The lists are copied into arrays, so later changes to them do not reach this collection. The
    /// four lists should be the same length, since every lookup uses one index across all of them.
    /// </summary>
    public UnbornObjectCollection(List<GameObject> inPrefabs, List<Vector3> inLocalPositions, List<Quaternion> inLocalRotations, List<Vector3> inLocalScales)
    {
        _Prefabs = inPrefabs.ToArray();
        _LocalPositions = inLocalPositions.ToArray();
        _LocalRotations = inLocalRotations.ToArray();
        _LocalScales = inLocalScales.ToArray();
        InitRandomizerLayer();
    }

    public UnbornObjectCollection(JSONArray inJSON)
    {
        List<GameObject> tempPrefabs = new List<GameObject>();
        List<Vector3> tempLocalPositions = new List<Vector3>();
        List<Quaternion> tempLocalRotations = new List<Quaternion>();
        List<Vector3> tempLocalScales = new List<Vector3>();

        // Each entry's prefab is found by name in the pooling table; a name missing from it makes
        // the dictionary indexer throw, which aborts the whole load.
        Dictionary<string, GameObject> poolablesByName = PoolingManager.Instance.PoolingTable.GetPoolableObjectsByName();
        foreach (JSONNode node in inJSON)
        {
            JSONClass unbornObject = node.AsObject;

            string name = node["F"].Value; // Name was shortened to a single char.
            GameObject prefab = poolablesByName[name];
            tempPrefabs.Add(prefab);

            Vector3 position = node["P"].AsVector3; // Name was shortened to a single char.
            tempLocalPositions.Add(position);

            Quaternion rotation;
            // A missing R or S key falls back to the prefab's own transform rotation or local
            // scale, the same values GetAsJSON compares against before leaving them out.
            rotation = unbornObject.TryGetValue("R", out rotation) ? rotation : prefab.transform.rotation;
            tempLocalRotations.Add(rotation);

            Vector3 scale;
            scale = unbornObject.TryGetValue("S", out scale) ? scale : prefab.transform.localScale;
            tempLocalScales.Add(scale);
        }

        _Prefabs = tempPrefabs.ToArray();
        _LocalPositions = tempLocalPositions.ToArray();
        _LocalRotations = tempLocalRotations.ToArray();
        _LocalScales = tempLocalScales.ToArray();
        InitRandomizerLayer();
    }
    #endregion

    #region Fields and their accessors
    [SerializeField] private GameObject[] _Prefabs;
    public GameObject[] Prefabs { get { return _Prefabs; } }
    [SerializeField] private Vector3[] _LocalPositions;
    public Vector3[] LocalPositions { get { return _LocalPositions; } }
    [SerializeField] private Quaternion[] _LocalRotations;
    public Quaternion[] LocalRotations { get { return _LocalRotations; } }
    [SerializeField] private Vector3[] _LocalScales;
    public Vector3[] LocalScales { get { return _LocalScales; } }
    #endregion

    /// <summary>
    /// True once the collection holds at least one prefab; both this and Count treat a null array
    /// as empty.
    /// </summary>
    public bool IsPregnant { get { return _Prefabs != null && _Prefabs.Length > 0; } }
    public int Count { get { return _Prefabs != null ? _Prefabs.Length : 0; } }

    /// <summary>
    /// For situations where previously made collections are getting recycled. Kinda hacky. :(
    /// </summary>
    public void Empty()
    {
        // Uses zero-length arrays rather than null, so Count reads 0 and GetAsJSON writes an empty
        // array.
        _Prefabs = new GameObject[0];
        _LocalPositions = new Vector3[0];
        _LocalRotations = new Quaternion[0];
        _LocalScales = new Vector3[0];
    }

    /// <summary>
    /// Static, so every collection shares it; both constructors refresh it, and it holds -1 if no
    /// layer of that name exists.
    /// </summary>
    static int _UnbornRandomizerLayer;
    public static void InitRandomizerLayer()
    {
        _UnbornRandomizerLayer = LayerMask.NameToLayer("UnbornRandomizer");
    }
    /// <summary>
    /// Spawns the entry at the counter and advances the caller's counter by one, even when nothing
    /// spawns: with a counter of 3, entry 3 is used and the counter becomes 4. The base rotation
    /// turns the offset before it is added, so with the base at (0,0,10) turned 90 degrees about Y,
    /// a local offset of (1,0,0) lands at (0,0,9).
    /// </summary>
    public void BirthNextObject(ref Vector3 inBasePosition, ref Quaternion inBaseRotation, ref int ioIndexOfNextObjectToBirth)
    {
        // Grab the components we need to spawn.
        int indexOfObjectToBirth                    = ioIndexOfNextObjectToBirth++;
        Vector3 localPosition                       = _LocalPositions[indexOfObjectToBirth];
        Quaternion localRotation                    = _LocalRotations[indexOfObjectToBirth];
        // Scale falls back to Vector3.zero when no scale exists for this index; GetAsJSON also
        // treats zero as no scale override.
        Vector3 scale                               = _LocalScales != null && (indexOfObjectToBirth < _LocalScales.Length) ? _LocalScales[indexOfObjectToBirth] : Vector3.zero;
        
        // Birth the object's reincarnation.
        Vector3 spawnPosition                       = inBasePosition + inBaseRotation * localPosition;
        Quaternion spawnRotation                    = inBaseRotation * localRotation;
        GameObject prefab                           = _Prefabs[indexOfObjectToBirth];
        // A prefab on the randomizer layer is a placeholder whose UnbornRandomizer chooses the
        // real prefab; a null choice means nothing spawns for this entry.
        if (prefab.layer == _UnbornRandomizerLayer)
        {
            prefab = prefab.GetComponent<UnbornRandomizer>().PickPrefab();
            if (prefab == null)
            {
                return;
            }
        }

        GameObject poolableObject = PoolingManager.Instance.GetObjectFromPool(prefab, spawnPosition, spawnRotation, scale);
        PoolingManager.Instance.ReturnObjectToPool(poolableObject, 60.0f);  // If it hasn't been passed by the player in 60 seconds, something went terribly wrong!
    }

    #region JSON Serialization
    /// <summary>
    /// Expects all four arrays to be set and of equal length. Rotation is written only when it
    /// differs from the prefab's transform rotation, and scale only when it differs from the
    /// prefab's local scale and is not zero.
    /// </summary>
    public SimpleJSON.JSONArray GetAsJSON()
    {
        JSONArray unbornObjects = new JSONArray();
        for (int i = 0; i < _Prefabs.Length; i++)
        {
            SimpleJSON.JSONClass unbornObject       = new SimpleJSON.JSONClass();
            
            GameObject prefab                       = _Prefabs[i];
            Transform prefabTransform               = prefab.transform;
            unbornObject["F"]                       = prefab.name;
            unbornObject["P"]                       = new SimpleJSON.JSONData(_LocalPositions[i]);

            Quaternion localRotationForPrefab       = _LocalRotations[i];
            if (localRotationForPrefab != prefabTransform.rotation)
            {
                unbornObject["R"]                   = new SimpleJSON.JSONData(localRotationForPrefab);
            }

            Vector3 localScaleForPrefab             = _LocalScales[i];
            if (localScaleForPrefab != prefabTransform.localScale && localScaleForPrefab != Vector3.zero)
            {
                unbornObject["S"]                   = new SimpleJSON.JSONData(localScaleForPrefab);
            }

            unbornObjects.Add(unbornObject);
        }

        return unbornObjects;
    }
    #endregion
}
