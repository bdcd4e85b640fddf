using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Area effects on the targets around the player, found through the physics overlap of their
/// colliders. Enemies are monsters and projectiles; pickups are coins, currency and food.
/// </summary>
public static class SpellHelper
{
    private const float kDefaultRadius = 30f;
    private const float kKnockBackMeters = 5f;

    /// <summary>
    /// Kills every enemy in range with no player credited, so no rewards or kill records are given.
    /// </summary>
    public static void DoKillAll(Player inPlayer)
    {
        DoKillAll(inPlayer, kDefaultRadius);
    }

    public static void DoKillAll(Player inPlayer, float inRadius)
    {
        foreach (PlayerOrAxeTarget target in GetTargetsAround(inPlayer, inRadius))
        {
            if (IsEnemy(target))
            {
                target.TakeDamage(99999, null, null);
            }
        }
    }

    /// <summary>
    /// One point of damage to every enemy in range, credited to the player.
    /// </summary>
    public static void DoHurtAll(Player inPlayer)
    {
        foreach (PlayerOrAxeTarget target in GetTargetsAround(inPlayer, kDefaultRadius))
        {
            if (IsEnemy(target))
            {
                target.TakeDamage(1, inPlayer, null);
            }
        }
    }

    public static void DoKnockBackAll(Player inPlayer)
    {
        foreach (PlayerOrAxeTarget target in GetTargetsAround(inPlayer, kDefaultRadius))
        {
            if (target.IsMonster())
            {
                target.KnockBack(kKnockBackMeters);
            }
        }
    }

    /// <summary>
    /// Pulls the pickups in range to the player; what the player touches on the way counts as one
    /// collision combo, which ends when nothing is left to pull.
    /// </summary>
    public static void DoMagnet(Player inPlayer)
    {
        bool isAttracting = false;
        foreach (PlayerOrAxeTarget target in GetTargetsAround(inPlayer, kDefaultRadius))
        {
            if (target is Coin || target is CurrencyPickup || target is Food)
            {
                inPlayer.AddPickupToAttract(target);
                isAttracting = true;
            }
        }
        if (isAttracting)
        {
            inPlayer.IsLocalCollisionComboActive = true;
        }
    }

    private static bool IsEnemy(PlayerOrAxeTarget inTarget)
    {
        return inTarget.IsMonster() || inTarget is Projectile;
    }

    /// <summary>
    /// Each live target once, even when it has several colliders in range.
    /// </summary>
    private static List<PlayerOrAxeTarget> GetTargetsAround(Player inPlayer, float inRadius)
    {
        List<PlayerOrAxeTarget> targets = new List<PlayerOrAxeTarget>();
        Collider[] colliders = Physics.OverlapSphere(inPlayer.transform.position, inRadius);
        for (int i = 0, count = colliders.Length; i < count; i++)
        {
            Collider collider = colliders[i];
            if (collider != null && collider.enabled)
            {
                PlayerOrAxeTarget target = collider.GetComponent<PlayerOrAxeTarget>();
                if (target != null && target.IsAlive && !targets.Contains(target))
                {
                    targets.Add(target);
                }
            }
        }
        return targets;
    }
}
