/*
 * Squared distance without a square root, for cheap comparisons.
 */
using UnityEngine;

public static class Vector3Utils {
    public static float DistanceSquared(Vector3 a, Vector3 b) {
        return (a - b).sqrMagnitude;
    }
}
