/// <summary>
/// Immutable pair of an event name and its texture, stored by name in ProceduralEventDataManager.
/// </summary>
public class ProceduralEventData
{
    public string Name
    {
        get;
        private set;
    }

    public UnityEngine.Texture Texture
    {
        get;
        private set;
    }

    public ProceduralEventData( string inName, UnityEngine.Texture inTexture)
    {
        Name = inName;
        Texture = inTexture;
    }
}
