/*
 * Holds sticker settings, defaulting to white text on a red sticker, plus a texture and a funfetti
 * flag.
 */
using UnityEngine;

[System.Serializable]
public class StickerData
{
    public string Text = "Maximal\nDerp\nBonus!";
    public Color StickerColor = new Color(1f, 0f, 0f, 1f);
    public Color TextColor = new Color(1f, 1f, 1f, 1f);
    public Texture2D Texture;
    public bool ShouldFunfetti;
}
