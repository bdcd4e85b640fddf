/*
 * When a collider whose GameObject has a Player component enters this trigger, the game's camera
 * dolly is switched to the mode set in the inspector, and this component is then disabled.
 */
using UnityEngine;

public class CameraModeChanger : MonoBehaviour
{
    [SerializeField]
    private CameraTrackingMode _DesiredMode = CameraTrackingMode.Stationary;

    public void OnTriggerEnter(Collider inOtherCollider)
    {
        var player = inOtherCollider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            MaxAxeGame.Instance.CameraDolly.CameraTrackingMode = _DesiredMode;
            enabled = false;
        }
    }
}
