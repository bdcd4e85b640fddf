/*
 * Gives an object a random starting orientation and, when _Continuous is set, keeps it spinning.
 * Awake draws one rate per axis between the min and max vectors and applies it once as an
 * immediate rotation in degrees. Update then reuses the same vector as degrees per second.
 */
using UnityEngine;
using System;

public class RandomRotation : MonoBehaviour 
{
    void Awake()
    {
        _RotationRate = new Vector3( UnityEngine.Random.Range( _MinRotationRate.x, _MaxRotationRate.x ),
                                 UnityEngine.Random.Range( _MinRotationRate.y, _MaxRotationRate.y ),
                                 UnityEngine.Random.Range( _MinRotationRate.z, _MaxRotationRate.z ) );
        transform.Rotate( _RotationRate.x, _RotationRate.y, _RotationRate.z );
    }

	void Update () 
    {
        if(_Continuous)
        {
            transform.Rotate(_RotationRate.x  * Time.deltaTime, _RotationRate.y  * Time.deltaTime, _RotationRate.z * Time.deltaTime);
        }	
	}
    private Vector3 _RotationRate;
    [SerializeField]
    private bool _Continuous;
    [SerializeField]
    private Vector3 _MinRotationRate = new Vector3(-360.0f, -360.0f, -360.0f);
    [SerializeField]
    private Vector3 _MaxRotationRate = new Vector3(360.0f, 360.0f, 360.0f);
}
