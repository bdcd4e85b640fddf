using UnityEngine;

/// <summary>
/// Placement helpers for the full-screen combo reward effects (golden shower, slime axe).
/// </summary>
public static class ComboUtils
{
    /// <summary>
    /// The effects are laid out for the 2:3 (640x960) canvas.
    /// </summary>
    private const float kReferenceAspectRatio = 640f / 960f;

    /// <summary>
    /// Moves the two side pieces along inScreenAxis (in their parent's space) so that they keep to
    /// the screen edges: their offset along the axis is scaled by the screen's aspect over 2:3. On
    /// a 9:16 screen an offset of 3 becomes 3 * 0.5625 / 0.6667, about 2.53.
    /// </summary>
    public static void AdjustForAspectRatio(GameObject inLeftBase, GameObject inRightBase, Vector3 inScreenAxis)
    {
        float scale = ((float)Screen.width / Screen.height) / kReferenceAspectRatio;
        Vector3 axis = inScreenAxis.normalized;
        ScaleAlongAxis(inLeftBase, axis, scale);
        ScaleAlongAxis(inRightBase, axis, scale);
    }

    private static void ScaleAlongAxis(GameObject inBase, Vector3 inAxis, float inScale)
    {
        if (inBase != null)
        {
            Transform baseTransform = inBase.transform;
            Vector3 alongAxis = inAxis * Vector3.Dot(baseTransform.localPosition, inAxis);
            baseTransform.localPosition += alongAxis * (inScale - 1f);
        }
    }

    /// <summary>
    /// Parents the effect to the main camera at the given local pose, so it stays on screen.
    /// </summary>
    public static void AttachToCamera(GameObject inObject, Vector3 inLocalPosition, Vector3 inLocalEulerAngles)
    {
        Transform objectTransform = inObject.transform;
        objectTransform.parent = Camera.main.transform;
        objectTransform.localPosition = inLocalPosition;
        objectTransform.localRotation = Quaternion.Euler(inLocalEulerAngles);
    }

    /// <summary>
    /// Puts a copy of the prefab on the player for inDuration seconds.
    /// </summary>
    public static void AttachPrefabToMax(GameObject inPrefab, float inDuration)
    {
        Transform playerTransform = MaxAxeGame.Instance.Player.transform;
        GameObject instance = (GameObject)Object.Instantiate(inPrefab, playerTransform.position, playerTransform.rotation);
        instance.transform.parent = playerTransform;
        Object.Destroy(instance, inDuration);
    }
}
