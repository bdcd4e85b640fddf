using UnityEngine;

/// <summary>
/// A burrowing monster (the worm in the bush). It starts each life hidden; the first blow from a
/// player forces it up instead of hurting it, and from then on it is an ordinary monster.
/// </summary>
[AddComponentMenu("Target/Gopher")]
public class Gopher : Monster
{
	[SerializeField]
	private string _ForceUpAnimation = "ForceUp";

	private bool _IsHidden;

	public override void OnEnable()
	{
		base.OnEnable();
		_IsHidden = true;
	}

	/// <summary>
	/// Damage with no player behind it (explosions, kill-all) still hurts a hidden gopher.
	/// </summary>
	public override void TakeDamage(int inDamage, Player inFromPlayer, Combo inCombo)
	{
		if (_IsHidden && inFromPlayer != null)
		{
			ForceUp();
			return;
		}
		base.TakeDamage(inDamage, inFromPlayer, inCombo);
	}

	private void ForceUp()
	{
		_IsHidden = false;
		Animation gopherAnimation = animation;
		if (gopherAnimation != null)
		{
			gopherAnimation.Play(_ForceUpAnimation);
		}
		MissionEventHandler.Instance.HandleGopherForceUp(this);
	}
}
