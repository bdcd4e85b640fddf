/*
 * Keeps a running average velocity for each walk speed ratio in a static map, and Dump logs the
 * map as a table.
 */
using System.Collections.Generic;
using UnityEngine;

internal static class WalkSpeedTracker
{
    private class VelocityEntry
    {
        public float Velocity { get; private set; }

        private float _Count;

        /// <summary>
        /// Incremental mean: with velocities 4 then 6, the first call gives 4 and the second gives
        /// (4*1 + 6) / 2 = 5.
        /// </summary>
        public void AverageInVelocity(float inVelocity)
        {
            float count = _Count + 1;
            Velocity = ((Velocity * _Count) + inVelocity) / count;
            _Count = count;
        }
    }

    // Keep the walk speed ratio and velocity of all walk speeds
    private static Dictionary<float, VelocityEntry> _WalkSpeedRatioToVelocityMap = new Dictionary<float, VelocityEntry>();

    /// <summary>
    /// Keys are exact float ratios, so values that differ slightly get separate entries.
    /// </summary>
    public static void AverageInVelocity(float inWalkSpeedRatio, float inVelocity)
    {
        VelocityEntry velocityEntry;
        if (!_WalkSpeedRatioToVelocityMap.TryGetValue(inWalkSpeedRatio, out velocityEntry))
        {
            velocityEntry = new VelocityEntry();
            _WalkSpeedRatioToVelocityMap[inWalkSpeedRatio] = velocityEntry;
        }

        velocityEntry.AverageInVelocity(inVelocity);
    }

    public static void Dump()
    {
        string speedMapContent = string.Empty;
        foreach (KeyValuePair<float, VelocityEntry> keyValuePair in _WalkSpeedRatioToVelocityMap)
        {
            // Each line shows the ratio and its average velocity, both to two decimals.
            speedMapContent += string.Format("{0}, {1}\n", keyValuePair.Key.ToString("f2"), keyValuePair.Value.Velocity.ToString("f2"));
        }

        Debug.Log("Speed map\n" + speedMapContent);
    }
}
