/*
 * Fires by spawning a copy of the projectile at the cannon's position with no rotation, destroyed
 * after the set lifetime.
 */
using UnityEngine;

[AddComponentMenu("Boss/Cannon")]
public class Cannon : MonoBehaviour
{
	[SerializeField]
	private Projectile _Projectile;
	
	[SerializeField]
	private float _ProjectileLifetime = 2.0f;
	
	public void FireProjectile()
	{
		GameObject go = (GameObject)Instantiate(_Projectile.gameObject, transform.position, Quaternion.identity);
		Destroy(go, _ProjectileLifetime);
	}
}
