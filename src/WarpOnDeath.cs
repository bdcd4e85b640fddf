/*
 * On death, optionally raises procedural difficulty, then shifts the player along z by _Distance,
 * 40 units back by default.
 */
using UnityEngine;

public class WarpOnDeath : MonoBehaviour {
	[SerializeField] private int _DifficultyIncreaseOnDeath;
	[SerializeField] private float _Distance = -40;
	
	public void HandleDying(bool inWasKilledByPlayer) {
		if (_DifficultyIncreaseOnDeath > 0) {
			ProceduralStreamingManager.Instance.IncreaseDifficulty(_DifficultyIncreaseOnDeath);
		}

		Player player = MaxAxeGame.Instance.Player;
		Vector3 pos = player.transform.position;
		pos.z += _Distance;

		player.transform.position = pos;
	}
}
