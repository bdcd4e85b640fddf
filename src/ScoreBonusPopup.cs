/*
 * A HUD score popup: the constructor centres a rect sized by the texture coordinates times the
 * scale and sets an end time, then DoGUI, called each GUI pass, raises, fades and draws it until
 * HasExpired turns true.
 */
using UnityEngine;

public class ScoreBonusPopup {
  private Color _Color;
  private Rect _Rect;
  private float _Alpha;
  private float _EndTime;
  private float _FadeFudge;  //This controls how quickly the alpha changes over time, independent of duration.
  private float _FloatSpeed; // How quickly it floats up the screen.

  // In UV's
  private Rect _TexCoords;

  public ScoreBonusPopup(Vector2 inScale, Vector2 inCenter, Color inColor, float inDuration,
      float inFadeFudge, float inFloatSpeed, Rect inTexCoords, int inTextureIndex) {
    _Color = inColor;
    // Alpha starts at duration times the fade rate and loses the fade rate each second, so it
    // reaches zero as the duration ends; with duration 2 and rate 1 it starts at 2, and Clamp01
    // keeps the popup opaque for the first second.
    _Alpha = inDuration * inFadeFudge;
    _FadeFudge = inFadeFudge;
    _FloatSpeed = inFloatSpeed;

    float theWidth = inTexCoords.width * inScale.x;
    float theHeight = inTexCoords.height * inScale.y;

    _Rect.x = inCenter.x - theWidth * 0.5f;
    _Rect.y = inCenter.y - theHeight * 0.5f;
    _Rect.width = theWidth;
    _Rect.height = theHeight;

    _TexCoords = inTexCoords;

    _EndTime = Time.timeSinceLevelLoad + inDuration;
  }

  public void DoGUI(Texture2D inBonusesTexture) {
    _Rect.y -= Time.deltaTime * _FloatSpeed;
    _Alpha -= Time.deltaTime * _FadeFudge;

    _Color.a = Mathf.Clamp01(_Alpha);
    HUDBatcher.Instance.DrawTexture(inBonusesTexture, _Rect, _Color, _TexCoords);
  }

  public bool HasExpired {
    get { return Time.timeSinceLevelLoad > _EndTime; }
  }
}
