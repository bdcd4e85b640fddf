/*
 * Extension methods that turn one rotation toward another by at most a given number of degrees.
 * They turn the step into a Slerp fraction.
 */
using UnityEngine;

public static class QuaternionExtensions {
	
	public static Quaternion RotateTowardsSafe(this Quaternion from, Quaternion to, float maxDegreesDelta)
	{
		float angleBetween = Quaternion.Angle(from, to);
		if (angleBetween > 0.001f)
		{
			// Unity's Slerp clamps t to 0..1. Turning from 90° away with a step of 30 gives t=1/3,
			// and any step of 90 or more lands exactly on the target. Angles at or below 0.001
			// return the target directly, which avoids dividing by zero.
			float t = maxDegreesDelta/angleBetween;
			return Quaternion.Slerp(from, to, t);
		}
		
		return to;
	}
	
	public static Quaternion RotateTowardsSafe(this Quaternion from, Quaternion to, float maxDegreesDelta, out float outAngleBetween)
	{
		float angleBetween = Quaternion.Angle(from, to);
		// This reports the angle before the step is taken.
		outAngleBetween = angleBetween;
		if (angleBetween > 0.001f)
		{
			float t = maxDegreesDelta/angleBetween;
			return Quaternion.Slerp(from, to, t);
		}
		
		return to;
	}
}
