/*
 * Builds a tile event from a JSON object, reading Name and the Tiles array directly and
 * SwitchToTileSet, ShouldPushNewContext and Texture only when present. Having SwitchToTileSet is
 * what marks an event as a theme event.
 */
using System;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class ProceduralEvent
{
    public string Name
    {
        get;
        private set;
    }

    public string SwitchToTileSet
    {
        get;
        private set;
    }

    /// <summary>
    /// Truncates the tile list's minimum difficulty, so 2.7 becomes 2.
    /// </summary>
    public int MinimumDifficulty
    {
        get
        {
            return (int) TileList.MinDifficulty;
        }
    }

    public Texture Texture
    {
        get;
        private set;
    }

    public bool IsAllowedOnSlowPlatform
    {
        get;
        private set;
    }

    public bool ShouldPushNewContext
    {
        get;
        private set;
    }

    public TileList TileList
    {
        get;
        private set;
    }

    public bool IsThemeEvent
    {
        get;
        private set;
    }

    public ProceduralEvent(JSONNode inEventNode)
    {
        JSONClass eventJsonClass = inEventNode.AsObject;

        // Always true after construction; no JSON key changes it.
        IsAllowedOnSlowPlatform = true;

        Name = (string)eventJsonClass["Name"];
        string switchToTileSetName;
        if (eventJsonClass.TryGetValue("SwitchToTileSet", out switchToTileSetName))
        {
            SwitchToTileSet = switchToTileSetName;
            IsThemeEvent = true;
        }
        else
        {
            IsThemeEvent = false;
        }

        bool shouldPushNewContext;
        // Left false when the key is absent.
        if (eventJsonClass.TryGetValue("ShouldPushNewContext", out shouldPushNewContext))
        {
            ShouldPushNewContext = shouldPushNewContext;
        }

        string textureName;
        if (eventJsonClass.TryGetValue("Texture", out textureName))
        {
            // Loads from a Resources folder by the given name.
            Texture = Resources.Load<Texture>(textureName);
        }

        

        JSONArray tileListNode = eventJsonClass["Tiles"].AsArray;

        // A missing or non-array Tiles value is only logged; the TileList is still built from the
        // null node.
        if (tileListNode == null)
        {
            Debug.LogError("Event " + Name + " has no Tiles array- check for syntax errors");
        }
        TileList = new TileList(tileListNode);
    }
}
