/*
 * Damages everything inside a sphere when enabled, and optionally the player. Targets are
 * processed by a coroutine, a few colliders per frame. Exploding crates found in the sphere are
 * set off afterwards, each on a delay that grows with its distance. The player's non-axe combo
 * collects the hits and is ended last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageArea : MonoBehaviour
{
	[SerializeField]
	private bool _ShouldHurtPlayer = false;
	
	[SerializeField]
	private	float _DamageRadius = 10.0f;
	[SerializeField]
	private int _DamageToCause = 1;
	[SerializeField]
	private Color _GizmoColor = new Color(1.0f, 0.0f, 0.0f, 0.4f);
	
	public bool ShouldHurtPlayer { get { return _ShouldHurtPlayer; } }

	private Collider[] _Colliders;
	private float _CrateDelay = 0.1f;
	
	private void OnEnable()
	{
		// StartCoroutine runs the body up to its first yield right away, so the overlap query and
		// up to five colliders are handled before the player check below.
		StartCoroutine( "DamageColliders" );
		
		// Check to see if player would be hurt, too late
		if(  _ShouldHurtPlayer == true )
		{
			Player player = MaxAxeGame.Instance.Player;
			Vector3 playerPos = ((Component)player).transform.position;
			
			// Compares squared values to avoid a square root: with radius 10, the player is hit
			// when squared distance is under 100.
			if( Vector3Utils.DistanceSquared( playerPos, transform.position ) < MathfUtils.Square( _DamageRadius ) )
			{
				player.TakeDamage( _DamageToCause, null );
			}
			
			// Reported whenever the player is alive afterwards, even if out of range.
			if(player.IsDead == false)
			{
				MissionEventHandler.Instance.HandleSurvivedDeathCrate();
			}
		}
	}
	
	int _CollidersToDamagePerFrame = 5;
	
	private IEnumerator DamageColliders()
	{
		List<ExplodingCrate> _ExplodingCratesHit = new List<ExplodingCrate>();
		
		Player player = MaxAxeGame.Instance.Player;
		Combo combo = MaxAxeGame.Instance.Player.NonAxeCombo;
		
		_Colliders = Physics.OverlapSphere(transform.position, _DamageRadius);

		int colliderCounter = 0;
		for(int i=0, count=_Colliders.Length; i<count; ++i)
		{
			Collider c = _Colliders[i];
			// Only non-null, enabled colliders count toward the per-frame batch.
			if(c != null && c.enabled == true)
			{
				PlayerOrAxeTarget target = c.GetComponent<PlayerOrAxeTarget>();
				
				if(target)
				{
					System.Type targetType = target.GetType();
					
					ExplodingCrate splodeCrate = target as ExplodingCrate;
					
					if(splodeCrate != null)
					{
						_ExplodingCratesHit.Add(splodeCrate);
					}
					else if(targetType != typeof(Coin) && targetType != typeof(Food) && targetType != typeof(CurrencyPickup))
					{
						if(target.IsComboTarget())
						{
							combo.AddTarget( target );
						}
						
						// Damage is base plus the player's boom-shroom increase minus one: base 1
						// with increase 3 gives 3, and increase 1 leaves it at 1.
						target.TakeDamage( _DamageToCause + (player.BoomShroomDamageIncrease - 1), player, combo );
					}
				}

				colliderCounter++;
				// Non-lame way to spread out the computations per frame
				if( colliderCounter >= _CollidersToDamagePerFrame )
				{
					colliderCounter = 0;
					yield return null; // Not sure we really need this ATM - seems we only get hurt on spawning :(
				}
			}
		}

		yield return null;
		Vector3 pos = transform.position;

		for(int i=0; i < _ExplodingCratesHit.Count; i++)
		{
			ExplodingCrate splodeCrate = _ExplodingCratesHit[i];

			if(splodeCrate != null)
			{
				float distance = Vector3.Distance(pos, splodeCrate.transform.position);
				// Delay is 0.1 seconds per unit of distance: a crate 20 units away goes off after
				// 2 seconds.
				splodeCrate.Invoke("TakeDamageFromExplodingCrate", _CrateDelay * distance);
			}
		}
		// Ends the combo once the crates are only scheduled, before they explode.
		combo.End();
	}
	
	private void OnDisable()
	{
		// Drops collider references when disabled; the array keeps its length.
		System.Array.Clear(_Colliders, 0, _Colliders.Length);
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = _GizmoColor;
    	Gizmos.DrawWireSphere (transform.position, _DamageRadius);
	}
}
