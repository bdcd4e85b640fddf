/*
 * Listener told which PlayerOrAxeTarget was killed.
 */
using UnityEngine;

public interface ITargetKilledListener
{
	void HandleTargetKilled (PlayerOrAxeTarget inTarget);
}
