/// <summary>
/// Callback given a Combo and its ComboTable.ComboEntry, which returns a bool result.
/// </summary>
public delegate bool ComboEndedDelegate(Combo inCombo, ComboTable.ComboEntry inComboEntry);
