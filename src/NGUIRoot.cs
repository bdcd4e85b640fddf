/*
 * Keeps one NGUIRoot alive, created lazily from the SharedUI prefab, and exposes its root
 * transform and camera.
 */
using UnityEngine;

// A simple singleton class that can be used to persist NGUI widgets through level loads.
public class NGUIRoot : MonoBehaviour
{
    [SerializeField]
    private Transform _RootTransform;
    [SerializeField]
    private Camera _Camera;
    
    private static NGUIRoot _Instance;
    public static NGUIRoot Instance
    {
        get
        {
            if (_Instance == null)
            {
                // Clones the prefab the first time Instance is read while no copy exists.
                _Instance = ((GameObject)Object.Instantiate(SharedUI.Instance.NGUIRoot.gameObject)).GetComponent<NGUIRoot>();
            }
            return _Instance;
        }
    }
    
    private void Awake()
    {
        // Only an active copy takes part; a second active copy destroys itself and the first one
        // stays.
        if (gameObject.activeInHierarchy)
        {
            if (_Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                _Instance = this;
            }
        }
    }
    
    public Transform RootTransform
    {
        get { return _RootTransform; }
    }
    
    public Camera Camera
    {
        get { return _Camera; }
    }
}
