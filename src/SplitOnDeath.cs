/*
 * Spawns replacement objects when this object dies. Each configured Split is instantiated at its
 * locator's position and rotation and placed under this object's parent. Its FirstTimeAxeable time
 * is pushed into the future. If it can follow waypoints, it is given its own post-split path.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Split
{
	public GameObject _ToSpawn = null;
	public Transform _Locator = null;
	public List<Transform> _PostSplitWaypoints;
}


[AddComponentMenu("Behavior/Split On Death")]
public class SplitOnDeath : MonoBehaviour
{
	/// <summary>
	/// Seconds added to Time.time for a spawned piece's FirstTimeAxeable.
	/// </summary>
	private const float kForceLetHitPlayerDelay = 0.5f;

	[SerializeField] private List<Split> _Splits;

	public void HandleDying(bool inWasKilledByPlayer)
	{
		int i = 0;
		int max = _Splits.Count;
		Split split;
		GameObject newSplit;
		PlayerOrAxeTarget target;
		MovesTowardsWaypoint moveWaypoints;
		Transform transform;

		for (i = 0; i < max; ++i)
		{
			split = _Splits[i];
			newSplit = (GameObject)Instantiate (split._ToSpawn, split._Locator.position, split._Locator.rotation);
			// The pieces share this object's parent instead of becoming its children.
			newSplit.transform.parent = this.gameObject.transform.parent;

			target = newSplit.GetComponent<PlayerOrAxeTarget>();
			if (target)
			{
				target.FirstTimeAxeable = Time.time + kForceLetHitPlayerDelay;
			}

			moveWaypoints = newSplit.GetComponent<MovesTowardsWaypoint>();
			if (moveWaypoints)
			{
				int j = 0;
				// Waypoints are added in list order, and an empty list adds none.
				int subMax = split._PostSplitWaypoints.Count;

				for (j = 0; j < subMax; ++j)
				{
					transform = split._PostSplitWaypoints[j];
					moveWaypoints.AddWayPoint(transform.position);
				}
			}
		}
	}
}
