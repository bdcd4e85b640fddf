/// <summary>
/// Two mini-game kinds: MaxWalk (0, the default) and RunningMount (1).
/// </summary>
public enum MiniGameType
{
	MaxWalk,
	RunningMount
}
