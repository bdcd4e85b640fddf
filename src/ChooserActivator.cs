/*
 * When a collider carrying a Player component enters this trigger, the assigned PathSwitcher
 * activates its choosers; other colliders are ignored.
 */
using UnityEngine;

public class ChooserActivator : MonoBehaviour
{
   [SerializeField]
    private PathSwitcher _PathSwitcher;

	public void OnTriggerEnter(Collider inOtherCollider) 
  {      
      Player playerHit = inOtherCollider.gameObject.GetComponent<Player>();
      if( playerHit != null )
      {
          _PathSwitcher.ActivateChoosers();
      }
  }
}
