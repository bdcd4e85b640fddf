using UnityEngine;

/// <summary>
/// Drives the player's jump off a dying mount: created by Player.Dismount while the mount is still
/// set, ticked by Player.Update, and hands back through FinishDismounting on landing. The player
/// rolls forward at walking speed in an arc from the mount point down to the ground (y = 0) and is
/// invulnerable for the mount's dismount time.
/// </summary>
public class Dismounter
{
    private const float kArcHeight = 2f;
    private const float kCameraTransitionDuration = 0.5f;

    private Player _Player;
    private float _Duration;
    private float _Elapsed;
    private float _StartHeight;
    private GameObject _LandEffectPrefab;
    private Vector3 _ShadowLocalPosition;

    public Dismounter(Player inPlayer)
    {
        _Player = inPlayer;
        RunningMount mount = inPlayer.Mount;
        _Duration = mount.DismountDuration;
        _LandEffectPrefab = mount.DismountLandEffectPrefab;

        Transform playerTransform = inPlayer.transform;
        // Off the mount point; Unity keeps the world pose when the parent changes.
        playerTransform.parent = null;
        playerTransform.rotation = Quaternion.Euler(0f, playerTransform.eulerAngles.y, 0f);
        _StartHeight = playerTransform.position.y;
        if (inPlayer.ShadowTransform != null)
        {
            _ShadowLocalPosition = inPlayer.ShadowTransform.localPosition;
        }

        inPlayer.Invulnerability.AddTime(mount.DismountInvulnerabilityDuration);
        MaxAxeGame.Instance.CameraDolly.StartTransition(CameraTrackingMode.TrackMaxDismounting, kCameraTransitionDuration);
        SpawnEffect(mount.DismountBounceEffectPrefab);
        if (mount.DismountAudioClip != null && UIAudioManager.Instance != null)
        {
            UIAudioManager.Instance.PlayUIAudio(mount.DismountAudioClip);
        }
    }

    public void Update()
    {
        float deltaTime = Time.deltaTime;
        _Elapsed += deltaTime;
        float ratio = _Duration > 0f ? Mathf.Clamp01(_Elapsed / _Duration) : 1f;

        Transform playerTransform = _Player.transform;
        Vector3 position = playerTransform.position + playerTransform.forward * (_Player.WalkSpeed * deltaTime);
        // Falls linearly from the mount height while a half sine lifts it, peaking mid-roll.
        position.y = Mathf.Lerp(_StartHeight, 0f, ratio) + Mathf.Sin(ratio * Mathf.PI) * kArcHeight;
        playerTransform.position = position;

        Transform shadow = _Player.ShadowTransform;
        if (shadow != null)
        {
            shadow.position = new Vector3(position.x, 0f, position.z);
        }

        if (ratio >= 1f)
        {
            Land();
        }
    }

    private void Land()
    {
        if (_Player.ShadowTransform != null)
        {
            _Player.ShadowTransform.localPosition = _ShadowLocalPosition;
        }
        SpawnEffect(_LandEffectPrefab);
        MaxAxeGame.Instance.CameraDolly.StartTransition(CameraTrackingMode.TrackMaxBase, kCameraTransitionDuration);
        _Player.FinishDismounting();
    }

    private void SpawnEffect(GameObject inEffectPrefab)
    {
        if (inEffectPrefab != null)
        {
            Vector3 groundPosition = _Player.transform.position;
            groundPosition.y = 0f;
            PoolingManager.Instance.SpawnTemporaryObject(inEffectPrefab, groundPosition, 3f);
        }
    }
}
