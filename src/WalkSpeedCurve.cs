/*
 * Maps tiles walked to walk speed as a chain of linear segments. Each segment covers its own run
 * of tiles, starts from its own base speed and rises by a fixed amount per tile. Results are
 * capped at WalkSpeedMax, which is also returned once the tile count passes the last segment. The
 * constructor installs one default segment before any JSON fields overwrite it.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[System.Serializable]
public class WalkSpeedCurve {
  [System.Serializable]
  class Segment {
    [SerializeField]
    private float _BaseWalkSpeed = 1.5f;
    public float BaseWalkSpeed { get { return _BaseWalkSpeed; } set { _BaseWalkSpeed = value; } }

    [SerializeField]
    private float _WalkSpeedIncreasePerTile = 0.15f;
    public float WalkSpeedIncreasePerTile { get { return _WalkSpeedIncreasePerTile; } set { _WalkSpeedIncreasePerTile = value; } }

    [SerializeField]
    private int _NumberOfTilesInSegment = 5000;
    public int NumberOfTilesInSegment { get { return _NumberOfTilesInSegment; } set { _NumberOfTilesInSegment = value; } }
  }

  [SerializeField]
  private List<Segment> _Segments = new List<Segment>();
  private List<Segment> Segments { set { _Segments = value; } }

  [SerializeField]
  private float _WalkSpeedMax = 4f;
  public float WalkSpeedMax { get { return _WalkSpeedMax; } set { _WalkSpeedMax = value; } }

  /// <summary>
  /// Needs at least one segment, which SetToDefaults supplies.
  /// </summary>
  public float WalkSpeedInitial { get { return _Segments[0].BaseWalkSpeed; } }

  public WalkSpeedCurve(JSONClass inJSON) {
    SetToDefaults();

    if(inJSON != null) {
      JSONUtils.LoadFieldsAndPropertiesFromJSON<WalkSpeedCurve>(this, inJSON);
    }
  }

  private void SetToDefaults() {
    _Segments = new List<Segment>();
    _Segments.Add(new Segment());
  }

  public float GetWalkSpeedForTileCount(int inTileCount) {
    int theSegmentStartIndex = 0;
    for(int i = 0, icount = _Segments.Count; i < icount; i++) {
      Segment theSegment = _Segments[i];

      int theSegmentEndIndex = theSegmentStartIndex + theSegment.NumberOfTilesInSegment;

      // Each segment restarts from its own base speed; with the default segment, tile 10 gives 1.5
      // + 10 × 0.15 = 3, and tile 20 gives 4.5, which is capped to 4.
      if(inTileCount < theSegmentEndIndex) {
        int thePositionInSegment = inTileCount - theSegmentStartIndex;
        float theWalkSpeed = theSegment.BaseWalkSpeed + thePositionInSegment * theSegment.WalkSpeedIncreasePerTile;
        return Mathf.Min(theWalkSpeed, WalkSpeedMax);
      }

      theSegmentStartIndex = theSegmentEndIndex;
    }

    return WalkSpeedMax;
  }
}
