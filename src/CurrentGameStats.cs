/*
 * Tallies a game's combos into three histograms, by combo size, coin count and monster count, and
 * adds up the damage taken. RegisterCombo adds one to a bucket in each histogram.
 * GetComboCountAboveSizeByType reads one histogram, picked through the ComboType-indexed table
 * that the constructor fills, and sums its tail.
 */
using System;

public class CurrentGameStats
{
    public CurrentGameStats()
    {
        Array.Clear( _CombosByCount, 0, _CombosByCount.Length );
        Array.Clear( _CombosByCoinCount, 0, _CombosByCount.Length );
        Array.Clear( _CombosByMonsterCount, 0, _CombosByCount.Length );

		_CombosCountsByType[ (int)ComboType.Count ] = _CombosByCount;
		_CombosCountsByType[ (int)ComboType.CoinCount ] = _CombosByCoinCount;
		_CombosCountsByType[ (int)ComboType.MonsterCount ] = _CombosByMonsterCount;
     }
    
    /// <summary>
    /// Every value at or above this lands in the last bucket, so each histogram has 25 slots,
    /// indexes 0 to 24.
    /// </summary>
    public static readonly int MaxComboCount = 24;

    public int[] _CombosByCount = new int[ MaxComboCount + 1 ];
    public int[] _CombosByCoinCount = new int[ MaxComboCount + 1 ];
    public int[] _CombosByMonsterCount = new int[ MaxComboCount + 1 ];

    public int[][] _CombosCountsByType = new int[3][];


    public void RegisterCombo( Combo inCombo )
    {
        // Clamping keeps large values in range, so a Count of 30 increments index 24.
        _CombosByCount[ UnityEngine.Mathf.Min( inCombo.Count, MaxComboCount ) ]++;
        _CombosByCoinCount[ UnityEngine.Mathf.Min( inCombo.CoinCount, MaxComboCount ) ]++;
        _CombosByMonsterCount[ UnityEngine.Mathf.Min( inCombo.MonsterCount, MaxComboCount ) ]++;
    }
    
    public int GetComboCountAboveSizeByType( int inComboSize, ComboType inComboType )
    {
        int count = 0;
        int[] comboCounts = _CombosCountsByType[ (int)inComboType ];
        // Sums from inComboSize inclusive to the end. A size above 24 gives 0, and a negative size
        // throws.
        for( int i = inComboSize, count2 = comboCounts.Length; i < count2; i++ )
        {
            count += comboCounts[ i ];
        }
        return( count );
    }

	public void RegisterDamaged( float inDamageAmount )
	{
		ReceivedDamage += inDamageAmount;
	}

	public float ReceivedDamage
	{
		get;
		private set;
	}
}
