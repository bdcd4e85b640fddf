/*
 * Saves the trail's configured time on Awake, so ClearTime can set it to zero and StartRendering
 * can restore the saved value.
 */
using UnityEngine;

public class AxeTrail : MonoBehaviour {
  [SerializeField]
  private TrailRenderer _TrailRenderer;

  private float _OriginalTime;

  private void Awake () {
    _OriginalTime = _TrailRenderer.time;
  }

  public void ClearTime() {
    _TrailRenderer.time = 0;
  }
  
  public void StartRendering() {
    _TrailRenderer.time = _OriginalTime;
  }
}
