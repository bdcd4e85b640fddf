using UnityEngine;

/// <summary>
/// Base class is the helper used by UnbornObjectCollection to conditionally spawn a component
/// after a Mammoth level.
/// </summary>
public abstract class UnbornRandomizer : MonoBehaviour
{
    public abstract GameObject PickPrefab();

    /// <summary>
    /// A placed instance acts once: on its first Update it spawns its pick at its own transform,
    /// then destroys itself.
    /// </summary>
    public void Update()
    {
        GameObject prefab = PickPrefab();

        if (prefab != null)
        {
            Transform trans = transform;
            PoolingManager.Instance.GetObjectFromPool(prefab, trans.position, trans.rotation);
        }

        Destroy(gameObject);
    } 
}
