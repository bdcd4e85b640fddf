/// <summary>
/// Monster kinds; MAX is 22, which counts every entry before it, including the two named as unused
/// projectiles.
/// </summary>
public enum MonsterType
{
	Slime,
	LilDragon,
	Splitter,
	Worm,
	RockTroll,
	Ogre,
	Raven,
	GoldThief,
	Turret,
	MaxGhost,
	StrawDummy,
	Yeti,
	Penguin,
	IceTroll,
	IceWheel_NotUsed_ItsAProjectile,
	Scorpion,
	Cobra,
	Mummy,
	SandTroll,
	SphynxWheel_NotUsed_ItsAProjectile,
	Scarab,
	Monster,
	MAX
}
