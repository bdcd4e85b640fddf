/*
 * Exposes obstacle data set in the inspector for the running-mount sequence: its obstacle type,
 * its base object, and the carcass object, which is returned through ImpactEffect.
 */
using UnityEngine;

public class RunningMountObstacle : MonoBehaviour
{
    [SerializeField]
    private RunningMountObstacleType _ObstacleType;
    public RunningMountObstacleType ObstacleType { get { return _ObstacleType; } }
    
    [SerializeField]
    private GameObject _BaseGameObject;
    public GameObject BaseGameObject { get { return _BaseGameObject; } }
    
    [SerializeField]
    private GameObject _Carcass;
    public GameObject ImpactEffect { get { return _Carcass; } }
}
