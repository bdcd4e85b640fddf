using UnityEngine;

[System.Serializable]
public class DieMaterialIndicies
{
    public int	Die0MaterialIndex;
    public int	Die1MaterialIndex;
}

/// <summary>
/// Dice is a die that rolls a random result and displays it.
/// </summary>
public class Dice : MonoBehaviour
{
    /// <summary>
    /// The animator for the die.
    /// </summary>
    [SerializeField]
    private Animator _Animator;
    /// <summary>
    /// The skinned mesh renderer for the die.
    /// </summary>
    [SerializeField]
    private SkinnedMeshRenderer _SkinnedMeshRenderer;

    [SerializeField]
    private DieMaterialIndicies[] WinningMaterialIndicies = new DieMaterialIndicies[7];

    private int				_LastRollIndex;

    /// <summary>
    /// Rolls the die, showing faces from the DiceTable.
    /// </summary>
    /// <param name="inTable">The DiceTable that this die pulls from.</param>
    /// <param name="inEntry">If not null, the winning faces show this entry.</param>
    public void Roll(DiceTable inTable, DiceTable.DiceTableEntry inEntry)
    {
        // Decide which face the die will end in.
        int rollResultIndex = UnityEngine.Random.Range(0, 6);
        // Stepping to the next face avoids landing on the same face twice in a row, so each roll
        // plays a different animation.
        if (rollResultIndex == _LastRollIndex)
        {
            rollResultIndex = (rollResultIndex + 1) % 6;
        }
        _LastRollIndex = rollResultIndex;
        // Each of the six end faces has two material slots, one per die model, that must show the
        // winning reward.
        DieMaterialIndicies currentWinningMaterialIndices = WinningMaterialIndicies[rollResultIndex];
        Material[] materialArray = _SkinnedMeshRenderer.sharedMaterials;

        //Set each face of the die to a random reward.
        int tableSize = inTable.Count;
        // A null entry means no win; two neighbouring table entries are shown instead, which
        // differ whenever the table has more than one entry.
        if (inEntry != null)
        {
            materialArray[currentWinningMaterialIndices.Die0MaterialIndex] = inEntry.Material;
            materialArray[currentWinningMaterialIndices.Die1MaterialIndex] = inEntry.Material;
        }
        else
        {
            int die0Index = UnityEngine.Random.Range(0, tableSize);
            int die1Index = (die0Index + 1) % tableSize;
            materialArray[currentWinningMaterialIndices.Die0MaterialIndex] =
                inTable.GetEntryByIndex(die0Index).Material;
            materialArray[currentWinningMaterialIndices.Die1MaterialIndex] =
                inTable.GetEntryByIndex(die1Index).Material;
        }

        AssignRandomFaces(inTable,
            materialArray,
            currentWinningMaterialIndices.Die0MaterialIndex,
            currentWinningMaterialIndices.Die1MaterialIndex);
        _SkinnedMeshRenderer.sharedMaterials = materialArray;
        // The animator takes 1 to 6; Update puts it back to -1 during the transition so the roll
        // does not retrigger.
        _Animator.SetInteger("RollIndex", rollResultIndex + 1);
    }

    /// <summary>
    /// Initializes the die with random faces.
    /// </summary>
    public void Init(DiceTable inTable)
    {
        Material[] materialArray = _SkinnedMeshRenderer.sharedMaterials;
        AssignRandomFaces(inTable, materialArray, -1, -1);
        _SkinnedMeshRenderer.sharedMaterials = materialArray;
    }

    private void AssignRandomFaces(DiceTable inTable, Material[] inMaterialArray, int indexToSkip0, int indexToSkip1)
    {
        int tableSize = inTable.Count;
        int randomIndex = UnityEngine.Random.Range(0, tableSize);
        // Slot 0 is skipped, so it keeps its material; the other slots cycle through the table in
        // order from a random start.
        for (int sharedMaterialIndex = 1; sharedMaterialIndex < inMaterialArray.Length;
            ++sharedMaterialIndex)
        {
            if (sharedMaterialIndex != indexToSkip0 && sharedMaterialIndex != indexToSkip1)
            {
                inMaterialArray[sharedMaterialIndex] = inTable.GetEntryByIndex(randomIndex).Material;
                randomIndex = (randomIndex + 1) % tableSize;
            }
        }
    }

    /// <summary>
    /// Called once per frame.
    /// </summary>
    private void Update()
    {
        if (_Animator.IsInTransition(0))
        {
            _Animator.SetInteger("RollIndex", -1);
        }
    }
}
