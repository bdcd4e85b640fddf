/*
 * Builds an achievement from a JSON record. The JSONUtils loader fills the properties first, then
 * the target hash is computed from MiniGameType and Target, and the optional "Ids" object is
 * copied into a string dictionary. IsOneShot is set to false after loading, so any loaded value
 * for it is replaced.
 */
using System.Collections.Generic;

using SimpleJSON;

public class Achievement
{
    public Achievement(JSONClass inJSON)
    {
        JSONUtils.LoadFieldsAndPropertiesFromJSON<Achievement>(this, inJSON);
        // Must run after the loader, because the hash reads MiniGameType and Target that it has
        // just filled in.
        TargetHashType = TypeHasher.GetHash(MiniGameType, Target);
        IsOneShot = false;
        Ids = new Dictionary<string, string>();

        JSONClass idsJim;
        if (inJSON.TryGetValue("Ids", out idsJim))
        {
            foreach (var pair in idsJim)
            {
                Ids[pair.Key] = pair.Value;
            }
        }
        // "Ids" must contain a "Default" entry; otherwise, or when "Ids" is absent, the dictionary
        // indexer throws KeyNotFoundException.
        DefaultId = Ids["Default"];
    }

    public Dictionary<string, string> Ids
    {
        get;
        private set;
    }

    public MiniGameType MiniGameType
    {
        get;
        private set;
    }

    public string Target
    {
        get;
        private set;
    }

    public int TargetValue
    {
        get;
        private set;
    }

    public AchievementType AchievementType
    {
        get;
        private set;
    }

    public bool IsOneShot
    {
        get;
        private set;
    }

    public uint TargetHashType
    {
        get;
        private set;
    }

    public string DefaultId
    {
        get;
        private set;
    }
}
