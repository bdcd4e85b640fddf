using UnityEngine;

/// <summary>
/// A pickup that heals by the amount the "Food" data gives its FoodType. Taken by touch or by an
/// axe; damage with no living player behind it leaves it alone.
/// </summary>
[AddComponentMenu("Target/Food")]
public class Food : PlayerOrAxeTarget
{
	[SerializeField]
	private FoodType _FoodType;

	public FoodType FoodType { get { return _FoodType; } }

	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		if (inFromPlayer != null && !inFromPlayer.IsDead)
		{
			HandleHitByPlayer(inFromPlayer);
		}
	}

	public override void HandleHitByPlayer(Player inPlayer)
	{
		// Once per life, even if an axe and the player reach it in the same moment.
		if (IsAlive)
		{
			inPlayer.Heal(FoodHealManager.Instance.GetHealAmount(_FoodType));
			inPlayer.PermaRecord.IncrementValue(TypeHasher.GetHash(_FoodType, MiniGameType.MaxWalk));
			MissionEventHandler.Instance.HandleFoodHit(this);
			PersistentPlayerData.Instance.RecordFood(this);
			Die(inPlayer);
		}
	}
}
