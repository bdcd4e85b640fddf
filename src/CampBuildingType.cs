/// <summary>
/// Nine camp building kinds, Blacksmith 0 through Multiplayer 8, with no count sentinel.
/// </summary>
public enum CampBuildingType
{
	Blacksmith,
	Shrine,
	Book,
	Vault,
	Portal,
	MammothStable,
	SlotMachine,
	CampFire,
	Multiplayer
}
