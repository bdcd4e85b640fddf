/// <summary>
/// Projectile kinds; MAX is 8, which counts the kinds before it.
/// </summary>
public enum ProjectileType 
{
	WormProjectile,
	GauntletProjectile,
	DragonProjectile,
	CobraProjectile,
	ScorpionProjectile,
	GauntletProjectile_Forest,
	GauntletProjectile_Winter,
	GauntletProjectile_Egypt,
	MAX
}
