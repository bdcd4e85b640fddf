/*
 * Listener that is notified when it is damaged or killed.
 */
using UnityEngine;

public interface IDamageListener
{	
	void HandleDamaged ();
	void HandleKilled ();
}
