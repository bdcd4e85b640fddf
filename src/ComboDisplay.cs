/*
 * Animates a combo name banner and spawns floating score-multiplier popups. Init renders the name
 * text through one instantiated text camera into a render texture that a copied material samples.
 * It also renders every multiplier string side by side through a second camera, whose one-shot
 * callback copies that strip into a readable texture handed to HUDBatcher. SetString restarts an
 * animation whose frame index, derived from elapsed time, picks scale, main offset and eight
 * shadow offsets and alphas from parallel tables pushed into the material. Update advances that
 * animation, hides the banner when it ends, and draws and expires popups, each showing one
 * sub-rectangle of the strip.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[Serializable]
public class ComboDisplay
{
    [SerializeField]
    private ComboTextCamera _NameCameraPrefab;

    private ComboTextCamera _NameCamera;

    [SerializeField]
    private ComboTextCamera _BonusCameraPrefab;

    private ComboTextCamera _BonusCamera;

    [SerializeField]
    private Material _Material;
    
    /// <summary>
    /// Render target of the name camera and the material's main texture; its pixel size is used to
    /// convert the offset tables to texture units.
    /// </summary>
    private RenderTexture _NameTexture;
    
    private RenderTexture _BonusesRenderTexture;

    /// <summary>
    /// Readable copy of the bonus strip, created in SetupNameCamera after the bonus camera has
    /// rendered; null until then.
    /// </summary>
    private Texture2D _BonusesTexture;
    
    /// <summary>
    /// Pixel size of the bonus strip; AddScoreBonusPopup scales it by the entry's font size to size
    /// each popup.
    /// </summary>
    private Vector2 _BonusesTextureDimensions;
    
    /// <summary>
    /// Multiplies every shadow offset but not the main offset; set per combo by SetString and zero
    /// before the first call.
    /// </summary>
    private float _ShakeScale;

    public float DisplayDuration = 1.5f;
    
    public float FadeFudge = 4.0f;
    
    public float MoveSpeed = 2.5f;
    
    /// <summary>
    /// Seconds since the last SetString; the animation advances only while this is below
    /// _AnimDuration.
    /// </summary>
    private float _AnimTime;
    
    [SerializeField]
    private float _AnimDuration = 1.5f;

    /// <summary>
    /// Per-frame banner scale. Its length sets the frame count through _MaxAnimFrameIndex, so every
    /// other per-frame table must be at least this long.
    /// </summary>
    private float[] _Scales = new float[] { 0.903f, 1.085f, 1.194f, 1.23f, 1.23f, 1.204f, 1.128f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.99f, 0.961f, 0.912f, 0.844f };

    /// <summary>
    /// Per-frame main text offset, in pixels until AdjustTransformsForTextureSize divides it by the
    /// name texture size in place.
    /// </summary>
    private float[] _MainXPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 3.0f, -5.0f, 2.0f, -2.0f, 2.0f, -2.0f, 0.0f, 1.0f, 1.0f, -1.0f, 0.0f, 0.0f, -1.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _MainYPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -4.0f, 4.0f, 0.0f, 0.0f, -4.0f, 3.0f, -1.0f, 0.0f, 2.0f, -2.0f, 1.0f, -2.0f, 2.0f, -2.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.05f, 0.25f, 0.55f, 1.0f };

    /// <summary>
    /// Shadow colors are serialized defaults that SetString overwrites on every call.
    /// </summary>
    [SerializeField]
    private Color _Shadow1Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    /// <summary>
    /// Each shadow has an X, Y and alpha table. Positions are pixel offsets converted like the main
    /// ones and also scaled by _ShakeScale; alphas replace the color's alpha for that frame.
    /// </summary>
    private float[] _Shadow1XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.5f, 5.6f, 7.399f, 2.8f, 11.3f, 5.0f, 10.5f, 7.949f, 2.399f, 5.3f, 4.699f, 7.55f, 5.899f, 7.199f, 5.5f, 5.25f, 5.0f, 4.25f, 4.399f, 4.1f, 3.75f, 3.35f, 2.949f, 2.5f, 2.05f, 1.6f, 1.1f, 0.55f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow1YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -0.15f, 5.35f, -0.5f, 9.35f, 5.85f, 0.0f, 11.0f, -0.051f, 8.899f, 8.3f, 3.699f, 6.1f, 3.949f, 5.25f, 5.35f, 3.85f, 5.149f, 4.35f, 4.1f, 3.8f, 3.449f, 3.1f, 2.699f, 2.35f, 1.899f, 1.449f, 1.0f, 0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow1Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow2Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow2XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -3.5f, -1.601f, -2.351f, -8.801f, -1.301f, -8.0f, -2.5f, -4.95f, -10.4f, -7.301f, -7.7f, -4.551f, -5.9f, -4.2f, -5.5f, -5.25f, -5.0f, -5.25f, -4.4f, -4.101f, -3.75f, -3.351f, -2.95f, -2.5f, -2.051f, -1.601f, -1.101f, -0.551f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow2YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 5.6f, -0.101f, 9.8f, 6.3f, 0.5f, 11.5f, 0.449f, 9.399f, 8.8f, 4.199f, 6.55f, 4.399f, 5.699f, 5.75f, 4.25f, 5.5f, 4.75f, 4.399f, 4.1f, 3.75f, 3.35f, 2.949f, 2.5f, 2.05f, 1.6f, 1.1f, 0.55f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow2Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow3Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow3XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.35f, 5.35f, 7.0f, 2.35f, 10.85f, 4.5f, 10.0f, 7.449f, 1.899f, 4.8f, 4.199f, 7.1f, 5.449f, 6.75f, 5.1f, 4.85f, 4.649f, 3.85f, 4.1f, 3.8f, 3.449f, 3.1f, 2.699f, 2.35f, 1.899f, 1.449f, 1.0f, 0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow3YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -3.851f, -1.351f, -9.5f, -1.351f, -5.851f, -12.0f, -1.0f, -11.95f, -2.9f, -3.301f, -7.7f, -5.101f, -6.95f, -5.25f, -4.851f, -5.851f, -4.15f, -4.351f, -4.101f, -3.801f, -3.45f, -3.101f, -2.7f, -2.351f, -1.9f, -1.45f, -1.0f, -0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow3Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow4Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow4XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -3.2f, -1.051f, -1.601f, -7.9f, -0.351f, -7.0f, -1.5f, -3.95f, -9.4f, -6.351f, -6.75f, -3.65f, -5.0f, -3.351f, -4.65f, -4.45f, -4.25f, -4.5f, -3.75f, -3.45f, -3.15f, -2.851f, -2.5f, -2.15f, -1.75f, -1.351f, -0.9f, -0.45f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow4YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -4.0f, -1.601f, -9.851f, -1.801f, -6.301f, -12.5f, -1.5f, -12.45f, -3.4f, -3.801f, -8.2f, -5.551f, -7.4f, -5.7f, -5.25f, -6.25f, -4.5f, -4.75f, -4.4f, -4.101f, -3.75f, -3.351f, -2.95f, -2.5f, -2.051f, -1.601f, -1.101f, -0.551f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow4Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow5Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow5XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 1.699f, 7.85f, 10.399f, 6.35f, 15.199f, 9.0f, 14.5f, 11.899f, 6.3f, 9.199f, 8.5f, 11.3f, 9.55f, 10.75f, 8.899f, 8.5f, 8.1f, 7.149f, 7.149f, 6.6f, 6.05f, 5.399f, 4.75f, 4.05f, 3.35f, 2.55f, 1.75f, 0.899f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow5YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -2.0f, 2.0f, -5.0f, 4.0f, 0.0f, -6.0f, 5.0f, -6.0f, 3.0f, 2.5f, -2.0f, 0.5f, -1.5f, 0.0f, 0.25f, -1.0f, 0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow5Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow6Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow6XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -4.551f, -3.551f, -5.0f, -11.9f, -4.7f, -11.5f, -6.0f, -8.4f, -13.851f, -10.7f, -11.051f, -7.801f, -9.051f, -7.301f, -8.45f, -8.101f, -7.7f, -7.801f, -6.801f, -6.301f, -5.75f, -5.15f, -4.551f, -3.9f, -3.2f, -2.45f, -1.65f, -0.851f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow6YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -2.0f, 2.0f, -5.0f, 4.0f, 0.0f, -6.0f, 5.0f, -6.0f, 3.0f, 2.5f, -2.0f, 0.5f, -1.5f, 0.0f, 0.25f, -1.0f, 0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow6Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow7Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow7XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -1.5f, 2.0f, 2.5f, -3.0f, 5.0f, -1.5f, 4.0f, 1.5f, -4.0f, -1.0f, -1.5f, 1.5f, 0.0f, 1.5f, 0.0f, 0.0f, 0.0f, -0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow7YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 1.199f, 7.85f, 2.899f, 13.35f, 10.199f, 4.5f, 15.5f, 4.399f, 13.3f, 12.699f, 8.0f, 10.3f, 8.05f, 9.25f, 9.149f, 7.5f, 8.6f, 7.649f, 7.149f, 6.6f, 6.05f, 5.399f, 4.75f, 4.05f, 3.35f, 2.55f, 1.75f, 0.899f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow7Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    [SerializeField]
    private Color _Shadow8Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    
    private float[] _Shadow8XPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -1.5f, 2.0f, 2.5f, -3.0f, 5.0f, -1.5f, 4.0f, 1.5f, -4.0f, -1.0f, -1.5f, 1.5f, 0.0f, 1.5f, 0.0f, 0.0f, 0.0f, -0.5f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow8YPos = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, -5.351f, -4.101f, -13.25f, -5.801f, -10.7f, -17.0f, -6.0f, -16.9f, -7.801f, -8.15f, -12.5f, -9.75f, -11.5f, -9.65f, -9.051f, -9.9f, -8.0f, -8.0f, -7.5f, -6.9f, -6.301f, -5.7f, -5.0f, -4.25f, -3.5f, -2.7f, -1.851f, -0.95f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    private float[] _Shadow8Alpha = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.132f, 0.226f, 0.281f, 0.3f, 0.3f, 0.296f, 0.292f, 0.285f, 0.273f, 0.261f, 0.25f, 0.234f, 0.214f, 0.195f, 0.175f, 0.152f, 0.125f, 0.097f, 0.066f, 0.035f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

    /// <summary>
    /// Normalized horizontal ranges of each multiplier inside the bonus strip, one per combo table
    /// entry in table order.
    /// </summary>
    private List<Rect> _BonusTexCoords = new List<Rect>();
    
    /// <summary>
    /// Live popups in the order they were added.
    /// </summary>
    private List<ScoreBonusPopup> _ScoreBonusPopups = new List<ScoreBonusPopup>();
    
    public Material Material
    {
        get { return _Material; }
    }
    
    /// <summary>
    /// Formats the RGB bytes as six uppercase hex digits and ignores alpha; (255, 128, 0) gives
    /// FF8000.
    /// </summary>
    private string GetHexFromColor(Color32 inColor)
    {
        return inColor.r.ToString("X2") + inColor.g.ToString("X2") + inColor.b.ToString("X2");
    }
    
    /// <summary>
    /// Instantiates both text cameras and their render textures. The name texture must exist before
    /// AdjustTransformsForTextureSize reads its size. ShouldShadow must be set before Text so the
    /// shadow copy also receives the strip. The strip is only drawn when the camera next renders,
    /// so its pixels are copied later by the callback.
    /// </summary>
    private void SetupCameraForPrerender()
    {
        _NameCamera = (ComboTextCamera)((GameObject)UnityEngine.Object.Instantiate(_NameCameraPrefab.gameObject)).GetComponent<ComboTextCamera>();

        if (LocalizationManager.Instance.IsAsian)
        {
            _NameCamera.AdjustForAsian();
        }

        _NameCamera.CreateRenderTexture();
        // Setting Text also enables the camera for a render.
        _NameCamera.Text = string.Empty;
        _NameTexture = _NameCamera.RenderTexture;

        AdjustTransformsForTextureSize();

        _BonusCamera = (ComboTextCamera)((GameObject)UnityEngine.Object.Instantiate(_BonusCameraPrefab.gameObject)).GetComponent<ComboTextCamera>();

        if (LocalizationManager.Instance.IsAsian)
        {
            _BonusCamera.AdjustForAsian();
        }

        _BonusCamera.CreateRenderTexture();
        _BonusesRenderTexture = _BonusCamera.RenderTexture;
        _BonusesTextureDimensions = new Vector2(_BonusesRenderTexture.width, _BonusesRenderTexture.height);
        // Cached because the bonus camera is destroyed once its strip is copied, and PrecacheFonts
        // still needs this style.
        _CachedBonusStyle = _BonusCamera.GetStyle();

        StringBuilder bonusBuilder = new StringBuilder();
        // With y 0 and height 1 each rect spans the strip vertically. x advances by the previous
        // width on each pass, so the rects sit edge to edge.
        Rect bonusTexCoord = new Rect(0.0f, 0.0f, 0.0f, 1.0f);
        GUIContent bonusContent = new GUIContent();
        for (int i = 0, count = _ComboTable.Count; i < count; i++)
        {
            ComboTable.ComboEntry entry = _ComboTable.GetEntry(i);
            // Each multiplier is followed by a four-per-em space so adjacent numbers stay apart;
            // the measured size includes that space.
            bonusContent.text = string.Format("x{0:n0}\u2005", entry.ScoreMultiplier);
            bonusBuilder.Append(bonusContent.text);
            Vector2 bonusSize = _CachedBonusStyle.CalcSize(bonusContent);
            bonusTexCoord.x += bonusTexCoord.width;
            // Converts pixel width to a fraction of the texture. Widths of 40 and 52 px on a 640
            // px texture give rects at x 0, w 0.0625 and x 0.0625, w 0.08125.
            bonusTexCoord.width = bonusSize.x / _BonusesRenderTexture.width;
            _BonusTexCoords.Add(bonusTexCoord);
        }

        _BonusCamera.ShouldShadow = true;
        _BonusCamera.Text = bonusBuilder.ToString();
        // SetupNameCamera runs once, after this camera finishes the render triggered above.
        _BonusCamera.OnFinishedRenderingTexture = SetupNameCamera;
    }
    
    /// <summary>
    /// Asks the fonts to rasterize every glyph the banner and popups can show, so those glyphs are
    /// already in the font textures. Must follow Init, which creates _NameCamera and
    /// _CachedBonusStyle.
    /// </summary>
    public void PrecacheFonts()
    {
        GUIStyle nameStyle = _NameCamera.GetStyle();
        for (int i = 0, count = _ComboTable.Count; i < count; i++)
        {
            ComboTable.ComboEntry entry = _ComboTable.GetEntry(i);
            nameStyle.font.RequestCharactersInTexture(LM.Localize(entry.Description), nameStyle.fontSize, nameStyle.fontStyle);
            // Uses the same format as SetupCameraForPrerender so the same characters are covered.
            string bonusString = string.Format("x{0:n0}\u2005", entry.ScoreMultiplier);
            _CachedBonusStyle.font.RequestCharactersInTexture(bonusString, _CachedBonusStyle.fontSize, _CachedBonusStyle.fontStyle);
        }

        nameStyle.font.RequestCharactersInTexture(LM.Localize("REZ TOKEN!!!"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("You Choose!"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("Suckage"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("Boot-y-licious"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("MetalSlug"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("FlamingSnowball"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(LM.Localize("Anubust"), _CachedBonusStyle.fontSize, nameStyle.fontStyle);
        nameStyle.font.RequestCharactersInTexture(_ComboTable.AllSpecialDescriptions, _CachedBonusStyle.fontSize, nameStyle.fontStyle);
    }
    
    /// <summary>
    /// Must run once before the other methods: it builds the cameras, rescales the offset tables in
    /// place and copies the material. The inverse scale matrix is later applied to popup screen
    /// positions.
    /// </summary>
    public void Init(Matrix4x4 inInvScaleMatrix)
    {
        _InvScaleMatrix = inInvScaleMatrix;
        // Read before SetupCameraForPrerender, which iterates this table.
        _ComboTable = MaxAxeGame.Instance.ComboTable;

        SetupCameraForPrerender();

        // Last valid frame index, reached exactly when _AnimTime equals _AnimDuration.
        _MaxAnimFrameIndex = _Scales.Length - 1;
        // Starts past the default duration so nothing animates until SetString resets it.
        _AnimTime = 10.0f;
        // Copying the material keeps the per-frame SetVector and SetColor calls off the shared
        // asset.
        _Material = UnityEngine.Object.Instantiate(_Material) as Material;
        _Material.mainTexture = _NameTexture;
    }
    
    /// <summary>
    /// Callback for the bonus camera's finished render. It destroys that camera and copies the
    /// strip from its render texture into _BonusesTexture. It then hands the texture to HUDBatcher
    /// and packs it.
    /// </summary>
    private void SetupNameCamera()
    {
        UnityEngine.Object.Destroy(_BonusCamera.gameObject);
        _BonusCamera = null;

        // ReadPixels copies from the active render texture, so the strip is made active here and
        // cleared afterwards.
        RenderTexture.active = _BonusesRenderTexture;
        _BonusesTexture = new Texture2D(_BonusesRenderTexture.width, _BonusesRenderTexture.height, TextureFormat.ARGB32, false);
        _BonusesTexture.ReadPixels(new Rect(0.0f, 0.0f, _BonusesRenderTexture.width, _BonusesRenderTexture.height), 0, 0, false);
        // Apply uploads the read pixels so the texture can be drawn.
        _BonusesTexture.Apply();
        HUDBatcher.Instance.AddTexture(_BonusesTexture);

        RenderTexture.active = null;

        HUDBatcher.Instance.Pack();
    }
    
    private Matrix4x4 _InvScaleMatrix;
    
    private ComboTable _ComboTable;
    
    /// <summary>
    /// Divides every position table by the name texture size in place, turning pixel offsets into
    /// texture fractions; 3 px on a 640 px wide texture becomes about 0.0047. Because it changes
    /// the tables themselves, a second call would shrink them again.
    /// </summary>
    private void AdjustTransformsForTextureSize()
    {
        float inverseWidth = 1.0f / _NameTexture.width;
        float inverseHeight = 1.0f / _NameTexture.height;
        for (int i = 0, length = _MainXPos.Length; i < length; ++i)
        {
            _MainXPos[i] *= inverseWidth;
            _MainYPos[i] *= inverseHeight;
            _Shadow1XPos[i] *= inverseWidth;
            _Shadow1YPos[i] *= inverseHeight;
            _Shadow2XPos[i] *= inverseWidth;
            _Shadow2YPos[i] *= inverseHeight;
            _Shadow3XPos[i] *= inverseWidth;
            _Shadow3YPos[i] *= inverseHeight;
            _Shadow4XPos[i] *= inverseWidth;
            _Shadow4YPos[i] *= inverseHeight;
            _Shadow5XPos[i] *= inverseWidth;
            _Shadow5YPos[i] *= inverseHeight;
            _Shadow6XPos[i] *= inverseWidth;
            _Shadow6YPos[i] *= inverseHeight;
            _Shadow7XPos[i] *= inverseWidth;
            _Shadow7YPos[i] *= inverseHeight;
            _Shadow8XPos[i] *= inverseWidth;
            _Shadow8YPos[i] *= inverseHeight;
        }
    }
    
    /// <summary>
    /// Per-frame tick: popups are drawn first, then the banner animation advances, and the banner
    /// is hidden when the animation ends.
    /// </summary>
    public void Update()
    {
        DrawBonusPopups();

        if (_AnimTime < _AnimDuration)
        {
            // Clamping makes the final step land exactly on _AnimDuration, so UpdateAnimation
            // shows the last table entry and the hide below fires once.
            _AnimTime = Mathf.Min(_AnimDuration, _AnimTime + Time.deltaTime);
            UpdateAnimation();
            if (_AnimTime >= _AnimDuration && NGUIGameHUD.Instance != null)
            {
                NGUIGameHUD.Instance.HideComboDisplay();
            }
        }
    }
    
    /// <summary>
    /// Kept as a float so the frame computation is not truncated until its final cast.
    /// </summary>
    float _MaxAnimFrameIndex;

    private GUIStyle _CachedBonusStyle;
    
    /// <summary>
    /// Pushes one frame for a pair of shadows. Both offsets are scaled by _ShakeScale and packed as
    /// xy and zw of one vector. Each shadow's color is sent with its table alpha in place of its
    /// own.
    /// </summary>
    private void UpdateShadow(string inTransformName, string inColorName0, string inColorName1, int inFrameIndex, float[] inX0, float[] inY0, float[] inA0, Color inC0, float[] inX1, float[] inY1, float[] inA1, Color inC1)
    {
        Vector4 transform = new Vector4(inX0[inFrameIndex] * _ShakeScale, inY0[inFrameIndex] * _ShakeScale,
                                        inX1[inFrameIndex] * _ShakeScale, inY1[inFrameIndex] * _ShakeScale);
        _Material.SetVector(inTransformName, transform);

        Color color = inC0;
        color.a = inA0[inFrameIndex];
        _Material.SetColor(inColorName0, color);
        color = inC1;
        color.a = inA1[inFrameIndex];
        _Material.SetColor(inColorName1, color);
    }
    
    private void UpdateAnimation()
    {
        // Maps elapsed time onto a table index by truncation. With _AnimDuration 1.5 and a last
        // index of 39, 0.75 s gives 19.5, so frame 19. Callers keep _AnimTime between 0 and
        // _AnimDuration.
        int index = (int)(_AnimTime * _MaxAnimFrameIndex / _AnimDuration);

        float scale = _Scales[index];

        if (NGUIGameHUD.Instance != null)
        {
            // Tells the HUD the banner's scaled pixel size for this frame.
            NGUIGameHUD.Instance.UpdateComboDisplay(_NameTexture.width * scale, _NameTexture.height * scale);
        }

        Vector4 mainTransform = Vector4.zero;
        mainTransform.x = _MainXPos[index];
        mainTransform.y = _MainYPos[index];
        _Material.SetVector("_MainTransform", mainTransform);

        UpdateShadow("_Shadow12Transform", "_Shadow1Color", "_Shadow2Color", index, _Shadow1XPos, _Shadow1YPos, _Shadow1Alpha, _Shadow1Color,
                                                                                     _Shadow2XPos, _Shadow2YPos, _Shadow2Alpha, _Shadow2Color);
        UpdateShadow("_Shadow34Transform", "_Shadow3Color", "_Shadow4Color", index, _Shadow3XPos, _Shadow3YPos, _Shadow3Alpha, _Shadow3Color,
                                                                                     _Shadow4XPos, _Shadow4YPos, _Shadow4Alpha, _Shadow4Color);
        UpdateShadow("_Shadow56Transform", "_Shadow5Color", "_Shadow6Color", index, _Shadow5XPos, _Shadow5YPos, _Shadow5Alpha, _Shadow5Color,
                                                                                     _Shadow6XPos, _Shadow6YPos, _Shadow6Alpha, _Shadow6Color);
        UpdateShadow("_Shadow78Transform", "_Shadow7Color", "_Shadow8Color", index, _Shadow7XPos, _Shadow7YPos, _Shadow7Alpha, _Shadow7Color,
                                                                                     _Shadow8XPos, _Shadow8YPos, _Shadow8Alpha, _Shadow8Color);
    }
    
    /// <summary>
    /// Draws every popup with the bonus strip, then removes expired ones from the front only. An
    /// expired popup behind an unexpired one stays in the list until those ahead of it expire.
    /// </summary>
    public void DrawBonusPopups()
    {
        for (int i = 0, count = _ScoreBonusPopups.Count; i < count; i++)
        {
            ScoreBonusPopup popup = _ScoreBonusPopups[i];
            popup.DoGUI(_BonusesTexture);
        }

        while (_ScoreBonusPopups.Count > 0 && _ScoreBonusPopups[0].HasExpired)
        {
            _ScoreBonusPopups.RemoveAt(0);
        }
    }
    
    /// <summary>
    /// Restarts the banner with new text. Frame 0 is pushed before the new shake scale and colors
    /// are stored, so those values take effect from the next Update.
    /// </summary>
    public void SetString(string inText, float inShakeScale, Color inShadowColor)
    {
        _AnimTime = 0.0f;
        UpdateAnimation();

        _NameCamera.Text = inText;

        _Shadow1Color = inShadowColor;
        _Shadow1Color.a = 1.0f;
        _ShakeScale = inShakeScale;

        // The delta is negative, so subtracting it makes each shadow 4/255 brighter per channel
        // than the one before. A black input ends at 28/255 for shadow 8; alpha stays 1.
        Color deltaColor = new Color(-4.0f / 255.0f, -4.0f / 255.0f, -4.0f / 255.0f, 0.0f);
        _Shadow2Color = _Shadow1Color - deltaColor;
        _Shadow3Color = _Shadow2Color - deltaColor;
        _Shadow4Color = _Shadow3Color - deltaColor;
        _Shadow5Color = _Shadow4Color - deltaColor;
        _Shadow6Color = _Shadow5Color - deltaColor;
        _Shadow7Color = _Shadow6Color - deltaColor;
        _Shadow8Color = _Shadow7Color - deltaColor;

        if (NGUIGameHUD.Instance)
        {
            NGUIGameHUD.Instance.ShowComboDisplay(_Material);
        }
    }
    
    /// <summary>
    /// Overload that takes the localized description, shake scale and color from a table entry.
    /// </summary>
    public void SetString(ComboTable.ComboEntry inComboEntry)
    {
        SetString(LM.Localize(inComboEntry.Description), inComboEntry.ShakeScale, inComboEntry.Color);
    }

    /// <summary>
    /// Queues a popup at a world position that shows the multiplier rect for inEntryIndex.
    /// </summary>
    public void AddScoreBonusPopup(ComboTable.ComboEntry inComboEntry, int inEntryIndex, Vector3 inWorldSpace)
    {
        Vector3 gameSpacePosition = Camera.main.WorldToScreenPoint(inWorldSpace);
        Vector3 transform = _InvScaleMatrix.MultiplyPoint(gameSpacePosition);
        // Screen points have a bottom-left origin; subtracting from 960 flips y to a top-down
        // origin.
        transform.y = 960.0f - transform.y;

        // Indices past the end reuse the last rect; with 10 rects, entry 12 shows rect 9.
        int texCoordIndex = Mathf.Min(inEntryIndex, _BonusTexCoords.Count - 1); 
        int numberIndex = 0;
        // Popup size is the full strip size scaled by FontSize / 72, so a FontSize of 36 gives
        // half the strip's dimensions.
        _ScoreBonusPopups.Add(new ScoreBonusPopup(_BonusesTextureDimensions * inComboEntry.FontSize / 72.0f, transform, inComboEntry.Color, DisplayDuration, FadeFudge,
                                                  MoveSpeed, _BonusTexCoords[texCoordIndex], numberIndex));
    }
}
