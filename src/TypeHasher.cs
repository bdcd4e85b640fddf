/// <summary>
/// Packs an object category into one uint key: the mini-game goes in the top byte, a TypeList
/// category in bits 16-23 and a sub-type value in the low 16 bits. Typed overloads fix the category
/// bits for each enum. The string overload finds the category with EnumUtils and parses the
/// sub-type from the same string. UnHash splits a key back into its three parts.
/// </summary>
public static class TypeHasher
{
	/// <summary>
	/// Returned by the string overload when no case matches.
	/// </summary>
	const uint kUnknown = uint.MaxValue;
		
	public static uint GetHash(MiniGameType inMiniGameType, TypeList inTypeType, int inSubType)
	{
		// For example, mini-game 2, category 5 and sub-type 3 give 0x02050003. Parts are combined
		// with OR and not masked, so the sub-type must fit in 16 bits and the category in 8 to
		// keep the fields apart.
		return (((uint)inMiniGameType) << 24) | (((uint)inTypeType << 16)) | ((uint)inSubType);
	}
	
	/// <summary>
	/// Each typed overload hard-codes its category byte: Monster 0, Projectile 1, Coin 2, Food 3,
	/// Rock 4, Bush 5, Crate 6, Currency 7 and Misc 9. The mini-game defaults to MaxWalk.
	/// </summary>
	public static uint GetHash(MonsterType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00000000 | ((uint)inType);
	}
	
	public static uint GetHash(BushType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00050000 | ((uint)inType);
	}
	
	public static uint GetHash(RockType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00040000 | ((uint)inType);
	}
	
	public static uint GetHash(CoinType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00020000 | ((uint)inType);
	}
	
	public static uint GetHash(CrateType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00060000 | ((uint)inType);
	}
	
	public static uint GetHash(ProjectileType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00010000 | ((uint)inType);
	}
		
	public static uint GetHash(FoodType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00030000 | ((uint)inType);
	}
	
	public static uint GetHash(CurrencyType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00070000 | ((uint)inType);
	}
	
	public static uint GetHash(MiscType inType, MiniGameType inMiniGameType = MiniGameType.MaxWalk)
	{
		return (((uint)inMiniGameType) << 24) | 0x00090000 | ((uint)inType);
	}
	
	public static int UnHash(uint inHash, out MiniGameType outMiniGameType, out TypeList outType)
	{
		// The category is masked to one byte, the mini-game is the top byte and the return value
		// is the low 16 bits. For example, 0x02050003 gives mini-game 2, category 5 and sub-type
		// 3.
		outType = (TypeList)(int)((inHash >> 16) & 0xFF);
		outMiniGameType = (MiniGameType)(int)(inHash >> 24);
		return (int)((inHash & 0x0000FFFF));
	}
	
	public static uint GetHash(MiniGameType inMiniGame, string inString)
	{
		// The category is inferred from the string itself before the string is parsed as that
		// category's enum.
		TypeList typeList = EnumUtils.GetAppropriateEnumForValue(inString);

		// An invalid string logs an error and pauses the editor, then reaches kUnknown because
		// Invalid has no case below.
		if (typeList == TypeList.Invalid)
		{
			UnityEngine.Debug.LogError("Invalid Target Type " + inString);
			UnityEngine.Debug.Break();
		}

		// Each case parses the string as its category's enum and packs it with the same TypeList
		// value as the category byte.
		switch(typeList)
		{
			case TypeList.Monster:
				return TypeHasher.GetHash(inMiniGame,
				                          TypeList.Monster, 
				                          (int)EnumUtils.EnumParseStringTemplate<MonsterType>(inString, true));
			case TypeList.Bush:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Bush, 
				                          (int)EnumUtils.EnumParseStringTemplate<BushType>(inString, true));
			case TypeList.Projectile:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Projectile, 
				                          (int)EnumUtils.EnumParseStringTemplate<ProjectileType>(inString, true));
			case TypeList.Food:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Food, 
				                          (int)EnumUtils.EnumParseStringTemplate<FoodType>(inString, true));
			case TypeList.Coin:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Coin,
				                          (int)EnumUtils.EnumParseStringTemplate<CoinType>(inString, true));
			case TypeList.Rock:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Rock, 
				                          (int)EnumUtils.EnumParseStringTemplate<RockType>(inString, true));
			case TypeList.Crate:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Crate, 
				                          (int)EnumUtils.EnumParseStringTemplate<CrateType>(inString, true));
			case TypeList.Misc:
				return TypeHasher.GetHash(inMiniGame, 
				                          TypeList.Misc, 
				                          (int)EnumUtils.EnumParseStringTemplate<MiscType>(inString, true));
		}
		
		return kUnknown;
	}
}
