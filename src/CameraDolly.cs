/*
 * Positions and orients the camera rig each frame from a pose computed for the current tracking
 * mode. LateUpdate gets that pose from GetPoseForTrackingMode and blends it toward the next mode's
 * pose while a transition runs. UpdateFromCalculatedPose then applies the result and stores it.
 * Every tracking method funnels into TrackPosition, which adds a yaw-rotated offset and the
 * current shake jitter to a target point. Player must be assigned before CameraTrackingMode is set
 * or StartTransition is called, since both read Player.Mount.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraDolly : MonoBehaviour
{
    private struct CameraPose
    {
        public Vector3		Position;
        public float		Yaw;
        public Quaternion	Rotation;

        private CameraPose(Vector3 inPosition, float inYaw, Quaternion inRotation)
        {
            Position = inPosition;
            Yaw = inYaw;
            Rotation = inRotation;
        }

        /// <summary>
        /// Blends this pose toward the other in place: a ratio of 0 keeps this pose, 1 copies the
        /// other and 0.5 lands halfway; Yaw is interpolated as a plain number, Rotation
        /// spherically.
        /// </summary>
        public void Combine(ref CameraPose inOtherCameraPose, float inRatio)
        {
            Position = Vector3.Lerp(Position, inOtherCameraPose.Position, inRatio);
            Yaw = Mathf.Lerp(Yaw, inOtherCameraPose.Yaw, inRatio);
            Rotation = Quaternion.Slerp(Rotation, inOtherCameraPose.Rotation, inRatio);
        }
    }

    /// <summary>
    /// The mount whose PathBase TrackMaxMountBase follows; it is refreshed from Player.Mount only
    /// when the mode is set or a transition starts.
    /// </summary>
    private RunningMount					_Mount;
    public Player							Player
    {
        get;
        set;
    }
    /// <summary>
    /// Pitch for the on-foot modes, copied in Start from the rig's own starting euler angles.
    /// </summary>
    private Vector3							_MaxEulerRot;
    [SerializeField]
    private Vector3							_MaxCameraOffset = new Vector3(0f, 12.5f, -6f);
    [SerializeField]
    private Vector3							_MountEulerRot = new Vector3(40f, 0f, 0f);
    [SerializeField]
    private Vector3							_MountCameraOffset = new Vector3(0f, 18.5f, -9f);
    [SerializeField]
    public Vector3							_ParallaxScale = new Vector2(0.3f, 0.3f);
    [SerializeField]
    public Camera							_Camera;
    private Vector3							_ShakeOffset;
    /// <summary>
    /// Pure yaw of the last applied pose; InvCameraYaw is its inverse, and the two conversion
    /// methods rotate offsets by them.
    /// </summary>
    public Quaternion						CameraYaw
    {
        get; private set;
    }
    public Quaternion						InvCameraYaw
    {
        get; private set;
    }
    private CameraTrackingMode				_TrackingMode;
    public CameraTrackingMode				CameraTrackingMode
    {
        get
        {
            return _TrackingMode;
        }
        set
        {
            _TrackingMode = value;
            _Mount = Player.Mount;
        }
    }
    private CameraTrackingMode				_NextTrackingMode;
    private float							_TransitionRatio;
    private float							_TransitionDuration;

    /// <summary>
    /// Pose applied on the previous frame; Stationary and unlisted modes return it, which freezes
    /// the camera in place.
    /// </summary>
    private CameraPose						_LastCameraPose;

    public Vector3 ConvertWorldOffsetToCameraYawSpace(Vector3 inOffset)
    {
        return InvCameraYaw * inOffset;
    }

    public Vector3 ConvertCameraYawOffsetToWorldSpace(Vector3 inOffset)
    {
        return CameraYaw * inOffset;
    }

    public void Shake(float inDuration, float inMagnitude)
    {
        StartCoroutine(ShakeHelper(inDuration, inMagnitude));
    }

    /// <summary>
    /// Queues a blend toward inNextTrackingMode over inDuration seconds; with a duration of zero or
    /// less LateUpdate never blends, so the mode never switches. The ratio is not reset here, so a
    /// call made mid-transition continues from the current ratio.
    /// </summary>
    public void StartTransition(CameraTrackingMode inNextTrackingMode, float inDuration)
    {
        _NextTrackingMode = inNextTrackingMode;
        _TransitionDuration = inDuration;
        _Mount = Player.Mount;
    }

    /// <summary>
    /// Offsets are widened for narrow screens before anything is tracked, and the child camera is
    /// centred on the rig.
    /// </summary>
    void Start()
    {
        AdjustCameraOffsetForResolution();
        _Camera.transform.localPosition = Vector3.zero;
        _MaxEulerRot = transform.eulerAngles;
    }

    private void GetPoseForTrackingMode(CameraTrackingMode inTrackingMode, out CameraPose outCameraPose)
    {
        switch (inTrackingMode)
        {
            case CameraTrackingMode.TrackMaxBase:
                TrackMaxBase(out outCameraPose);
                break;
            case CameraTrackingMode.Stationary:
                outCameraPose = _LastCameraPose;
                break;
            case CameraTrackingMode.TrackMaxMountBase:
                TrackMaxMountBase(out outCameraPose);
                break;
            case CameraTrackingMode.TrackMaxDismounting:
                TrackMaxDismounting(out outCameraPose);
                break;
            default:
                outCameraPose = _LastCameraPose;
                break;
        }
    }

    private void LateUpdate()
    {
        CameraPose finalCameraPose;
        GetPoseForTrackingMode(CameraTrackingMode, out finalCameraPose);
        if (_TransitionDuration > 0f)
        {
            UpdateTransition(ref finalCameraPose);
        }
        UpdateFromCalculatedPose(ref finalCameraPose);
    }

    private void UpdateTransition(ref CameraPose ioCameraPose)
    {
        // Advances by the frame's share of the duration and clamps at exactly 1, which keeps the
        // equality test below reliable; a 0.5 s transition at 0.1 s frames finishes after five
        // frames.
        _TransitionRatio = Mathf.Min(_TransitionRatio + Time.deltaTime / _TransitionDuration, 1f);
        CameraPose nextCameraPose;
        GetPoseForTrackingMode(_NextTrackingMode, out nextCameraPose);
        ioCameraPose.Combine(ref nextCameraPose, _TransitionRatio);
        // The next mode is assigned through the field rather than the property, so _Mount is not
        // refreshed on completion.
        if (_TransitionRatio == 1f)
        {
            _TransitionRatio = 0f;
            _TransitionDuration = 0f;
            _TrackingMode = _NextTrackingMode;
        }
    }

    /// <summary>
    /// Yaw is fixed at 180 degrees whatever the player faces, so an offset of (0, 12.5, -6) becomes
    /// (0, 12.5, 6) in world space. inEulerRot is a copy, so overwriting its y leaves the caller's
    /// field untouched.
    /// </summary>
    private void TrackPosition(Vector3 inPosition, Vector3 inOffset, Vector3 inEulerRot, out CameraPose outCameraPose)
    {
        Vector3 yawRotationVector = Player.transform.eulerAngles;
        yawRotationVector.y = 180f;
        yawRotationVector.x = 0f;
        yawRotationVector.z = 0f;
        Quaternion yawRotation = Quaternion.Euler(yawRotationVector);
        outCameraPose.Position = inPosition + (yawRotation * inOffset) + _ShakeOffset;
        inEulerRot.y = yawRotationVector.y;
        outCameraPose.Rotation = Quaternion.Euler(inEulerRot);
        outCameraPose.Yaw = yawRotationVector.y;
    }

    private void UpdateFromCalculatedPose(ref CameraPose inCameraPose)
    {
        CameraYaw = Quaternion.Euler(new Vector3(0f, inCameraPose.Yaw, 0f));
        InvCameraYaw = Quaternion.Euler(new Vector3(0f, -inCameraPose.Yaw, 0f));
        transform.position = inCameraPose.Position;
        transform.rotation = inCameraPose.Rotation;
        _LastCameraPose = inCameraPose;
    }

    private void TrackMaxMountBase(out CameraPose outCameraPose)
    {
        TrackPosition(_Mount.PathBase, _MountCameraOffset, _MountEulerRot, out outCameraPose);
    }

    private void TrackMax(out CameraPose outCameraPose)
    {
        TrackPosition(Player.transform.position, _MaxCameraOffset, _MaxEulerRot, out outCameraPose);
    }

    /// <summary>
    /// Follows the player at ground height with the on-foot offset but the mount's pitch.
    /// </summary>
    private void TrackMaxDismounting(out CameraPose outCameraPose)
    {
        Vector3 position = Player.transform.position;
        position.y = 0f;
        TrackPosition(position, _MaxCameraOffset, _MountEulerRot, out outCameraPose);
    }

    /// <summary>
    /// Zeroing y keeps the player's vertical motion from moving the camera.
    /// </summary>
    private void TrackMaxBase(out CameraPose outCameraPose)
    {
        Vector3 position = Player.transform.position;
        position.y = 0f;
        TrackPosition(position, _MaxCameraOffset, _MaxEulerRot, out outCameraPose);
    }

    /// <summary>
    /// damper stays 1 for the first 75% of the duration, then falls linearly to 0; at 87.5% it is 1
    /// - (4*0.875 - 3) = 0.5. On the final frame elapsed reaches inDuration, so the offset ends at
    /// zero.
    /// </summary>
    private IEnumerator ShakeHelper(float inDuration, float inMagnitude)
    {
        float elapsed = 0f;
        while (elapsed < inDuration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / inDuration;
            float damper = 1f - Mathf.Clamp(4f * percentComplete - 3f, 0f, 1f);
            _ShakeOffset = new Vector3(UnityEngine.Random.value * 2f - 1f, UnityEngine.Random.value * 2f - 1f, UnityEngine.Random.value * 2f - 1f);
            _ShakeOffset *= inMagnitude * damper;
            yield return null;
        }
    }

    /// <summary>
    /// Only screens narrower than 2:3 (width over height) pull both offsets back along the main
    /// camera's pitch. For 9:16, ratioScale = 0.6667/0.5625 - 1 ≈ 0.185 and deltaHeight ≈ 18.89 *
    /// 0.185 ≈ 3.5; a ratio of 2:3 or wider leaves the offsets unchanged.
    /// </summary>
    private void AdjustCameraOffsetForResolution()
    {
        float standardAspectRatio = 2.0f / 3.0f;
        float currentAspectRatio = 1.0f * Screen.width / Screen.height;

        float ratioScale = standardAspectRatio / currentAspectRatio - 1.0f;
        if (ratioScale > 0.0f)
        {
            float deltaHeight = 170.0f / 9.0f * ratioScale;
            float angRad = Camera.main.transform.rotation.eulerAngles.x * Mathf.PI / 180.0f;
            _MaxCameraOffset.y += deltaHeight * Mathf.Sin(angRad);
            _MaxCameraOffset.z -= deltaHeight * Mathf.Cos(angRad);

            _MountCameraOffset.y += deltaHeight * Mathf.Sin(angRad);
            _MountCameraOffset.z -= deltaHeight * Mathf.Cos(angRad);
        }
    }
}
