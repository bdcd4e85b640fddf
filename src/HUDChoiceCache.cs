using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores and recalls user choices
/// </summary>
public class HUDChoiceCache
{
    /// <summary>
    /// Caches a choice under the given name.
    /// </summary>
    public void CacheChoice(string inName, HUDChoiceController.ChoiceData inChoiceData)
    {
        // Overwrites any earlier choice under the same name without raising an error.
        _Choices[inName] = inChoiceData;
    }

    /// <summary>
    /// Clears the cached choice under the given name.
    /// </summary>
    public void ClearChoice(string inName)
    {
        // Removing a name that is not cached does nothing.
        _Choices.Remove(inName);
    }

    /// <summary>
    /// Attempts to retrieve a choice with the given name
    /// </summary>
    public bool TryGetChoice(string inName, out HUDChoiceController.ChoiceData outChoiceData)
    {
        // On a miss, outChoiceData comes back as the default value for ChoiceData.
        return _Choices.TryGetValue(inName, out outChoiceData);
    }

    private Dictionary<string, HUDChoiceController.ChoiceData>		_Choices = new Dictionary<string, HUDChoiceController.ChoiceData>();
}
