/*
 * Lazily created singleton registry of event display data, kept both as a list in insertion order
 * and as a lookup by name.
 */
using System.Collections.Generic;

public class ProceduralEventDataManager
{
    private static ProceduralEventDataManager _Instance = null;

    public List<ProceduralEventData> AllEvents
    {
        get;
        private set;
    }
    
    private ProceduralEventDataManager()
    {
        AllEvents = new List<ProceduralEventData>();
    }
    
    public static ProceduralEventDataManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new ProceduralEventDataManager();
            }

            return _Instance;
        }
    }

    private Dictionary<string, ProceduralEventData> _NameToDataMap = new Dictionary<string, ProceduralEventData>();

    /// <summary>
    /// The first entry for a name wins; later ones with the same name are dropped, so AllEvents
    /// never repeats a name.
    /// </summary>
    public void Add(ProceduralEventData inData)
    {
        if (!_NameToDataMap.ContainsKey(inData.Name))
        {
            _NameToDataMap[inData.Name] = inData;
            AllEvents.Add(inData);
        }
    }

    public ProceduralEventData Get(string inEventName)
    {
        ProceduralEventData data = null;
        // Returns null for an unknown name.
        _NameToDataMap.TryGetValue(inEventName, out data);
        return data;
    }
}
