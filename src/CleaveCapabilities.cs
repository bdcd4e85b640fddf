using System;

/// <summary>
/// How many dead targets of each kind one throw may cut through and keep flying. A struct, so the
/// axe's copy is reset from the inspector values at every throw and spent through ref by the target
/// that is cleaved.
/// </summary>
[Serializable]
public struct CleaveCapabilities
{
	public int BushCount;
	public int MonsterCount;
	public int ProjectileCount;

	public bool TryToCleaveBush()
	{
		return TryToSpend(ref BushCount);
	}

	public bool TryToCleaveMonster()
	{
		return TryToSpend(ref MonsterCount);
	}

	public bool TryToCleaveProjectile()
	{
		return TryToSpend(ref ProjectileCount);
	}

	private static bool TryToSpend(ref int ioCount)
	{
		if (ioCount > 0)
		{
			ioCount--;
			return true;
		}
		return false;
	}
}
