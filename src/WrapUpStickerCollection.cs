/*
 * Draws animated stickers with Unity's immediate-mode GUI. Each Sticker keeps its spawn time, and
 * on every DoGUI call it works out its look from the elapsed time and the curves and durations
 * held by the collection. A sticker first stamps in with the spin and scale curves over
 * StampDuration. After that, a fading ghost copy keeps animating over FadeDuration while the
 * sticker settles at full size and its text bumps in over TextBumpDuration. GUI.matrix and
 * GUI.color are restored after each sticker is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WrapUpStickerCollection
{
    [System.Serializable]
    public class Sticker
    {
        public Sticker(StickerData inStickerData, float inBaseSize, Vector2 inCenter)
        {
            _StickerData = inStickerData;
            // The rect is centred on the origin, so the matrix built from _Center rotates and
            // scales the sticker about its own centre.
            _Rect = new Rect(-inBaseSize * 0.5f, -inBaseSize * 0.5f, inBaseSize, inBaseSize);
            _TextRotation = -15.0f;
            _Center = inCenter;
            _TimeSpawned = Time.timeSinceLevelLoad;
        }

        public void DoGUI(WrapUpStickerCollection inCollection)
        {
            float time = Time.timeSinceLevelLoad - _TimeSpawned;
            float scale = 0;
            float rotation = 0;
            float textScale = 0;

            Matrix4x4 cachedMatrix = GUI.matrix;
            Color cachedColor = GUI.color;

            // The curves are read over 0 to 1 for the stamp and over 1 to 2 for the fade that
            // follows, so they need to be authored across 0 to 2.
            float fractionTimeElapsed = time / inCollection.StampDuration;

            // Stamp effect.
            rotation = inCollection.SpinCurve.Evaluate(fractionTimeElapsed) * 360.0f;
            scale = inCollection.ScaleCurve.Evaluate(fractionTimeElapsed);

            // After stamp.
            if (fractionTimeElapsed >= 1)
            {
                // Fade effect.

                float timeElapsedAfterStamp = time - inCollection.StampDuration;
                float fadeTime = timeElapsedAfterStamp;
                // At 0.6 seconds with stamp and fade durations of 0.5, the fade is 0.2 done and
                // the ghost's alpha is 0.75 - 0.15 = 0.6; the alpha reaches 0 as the fade ends,
                // and after that the ghost is no longer drawn.
                if (fadeTime < inCollection.FadeDuration)
                {
                    float fractionFadeElapsed = fadeTime / inCollection.FadeDuration;
                    rotation = inCollection.SpinCurve.Evaluate(1 + fractionFadeElapsed) * 360.0f;
                    scale = inCollection.ScaleCurve.Evaluate(1 + fractionFadeElapsed);

                    Color spriteColor = _StickerData.StickerColor;
                    spriteColor.a = 0.75f - (0.75f * fractionFadeElapsed);
                    GUI.color = spriteColor;

                    GUI.matrix = cachedMatrix * Matrix4x4.TRS(_Center, Quaternion.Euler(0, 0, rotation), new Vector3(scale, scale, scale));
                    GUI.DrawTexture(_Rect, _StickerData.Texture);
                }

                // Settle back in.

                scale = 1;
                rotation = 0;

                // The text stays hidden during the stamp because textScale is still 0, then
                // follows TextScaleCurve until the bump time is over and rests at scale 1.
                if (timeElapsedAfterStamp < inCollection.TextBumpDuration)
                {
                    float fractionTextBumpElapsed = timeElapsedAfterStamp / inCollection.TextBumpDuration;
                    textScale = inCollection.TextScaleCurve.Evaluate(fractionTextBumpElapsed);
                }
                else
                {
                    textScale = 1;
                }
            }

            GUI.matrix = cachedMatrix * Matrix4x4.TRS(_Center, Quaternion.Euler(0, 0, rotation), new Vector3(scale, scale, scale));
            GUI.color = _StickerData.StickerColor;
            GUI.DrawTexture(_Rect, _StickerData.Texture);

            if (textScale > 0)
            {
                GUI.color = _StickerData.TextColor;
                // The text keeps its own fixed -15 degree tilt instead of following the sticker's
                // rotation.
                GUI.matrix = cachedMatrix * Matrix4x4.TRS(_Center, Quaternion.Euler(0, 0, _TextRotation), new Vector3(textScale, textScale, textScale));
                UIUtils.LabelWithDropShadow(_Rect, LM.Localize(_StickerData.Text), inCollection.TextStyle, inCollection.TextShadowOffset);
            }

            // Restoring the saved matrix and color keeps later GUI drawing free of this sticker's
            // settings.
            GUI.matrix = cachedMatrix;
            GUI.color = cachedColor;
        }
        
        private Rect     _Rect;
        private Vector2  _Center;
        private float    _TextRotation;
        private float    _TimeSpawned;
        private StickerData _StickerData;
    }

    public GUIStyle      TextStyle;
    public AnimationCurve    ScaleCurve;
    public AnimationCurve    SpinCurve;
    public AnimationCurve    TextScaleCurve;

    private List<Sticker>    _Stickers = new List<Sticker>();

    [SerializeField]
    private Vector2  _Center = new Vector2(50, 50);

    [SerializeField]
    private float    _BaseSize = 128;


    [SerializeField]
    private float    _MaxRandomOffset = 20;

    public float     StampDuration = 0.5f;
    public float     FadeDuration = 0.5f;
    public float     TextBumpDuration = 0.25f;

    public Vector2  TextShadowOffset            = new Vector2(2, 2);

    public void AdjustForAsian()
    {
        SharedUI.Instance.AdjustGUIStyleForAsian(TextStyle);
    }

    public void AddSticker(StickerData inStickerData, int missionOffset)
    {
        
        // Each mission offset moves the sticker one base size to the left, plus a random jitter of
        // up to _MaxRandomOffset on each axis: with centre (50,50), base size 128 and offset 1, it
        // lands within 20 units of (-78,50).
        Vector2 pos = _Center - new Vector2(missionOffset * _BaseSize, 0);
        Vector2 randomizedPos = pos + new Vector2(Random.Range(-_MaxRandomOffset, _MaxRandomOffset), Random.Range(-_MaxRandomOffset, _MaxRandomOffset));

        _Stickers.Add(new Sticker(inStickerData, _BaseSize, randomizedPos));
    }

    public void DoGUI()
    {
        // Stickers are drawn in the order added, so later ones appear on top.
        foreach (Sticker sticker in _Stickers)
        {
            sticker.DoGUI(this);
        }
    }
}
