// Stand-in for the Curvy spline package: CurvySpline, a path through ordered control points.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in: the path is the polyline through the control points' world positions (straight lines
/// between them, not Curvy's smooth curves). TF runs from 0 at the first point to 1 at the last,
/// proportional to the distance along the path.
/// </summary>
public class CurvySpline : MonoBehaviour
{
	/// <summary>The control points in path order.</summary>
	public List<Transform> ControlPoints = new List<Transform>();

	public int ControlPointCount { get { return ControlPoints.Count; } }

	public Transform this[int inIndex] { get { return ControlPoints[inIndex]; } }

	/// <summary>
	/// Moves ioTF by inDistance along the path in ioDirection (1 forward, -1 back) and returns the new
	/// position. Clamp stops at the ends, Loop wraps to the other end, PingPong bounces back and flips
	/// ioDirection.
	/// </summary>
	public Vector3 MoveByFast(ref float ioTF, ref int ioDirection, float inDistance, CurvyClamping inClamping)
	{
		float length = GetLength();
		if (length <= 0f)
		{
			ioTF = Mathf.Clamp01(ioTF);
			return GetPosition(ioTF);
		}
		float distance = ioTF * length + ioDirection * inDistance;
		switch (inClamping)
		{
			case CurvyClamping.Loop:
				distance -= Mathf.Floor(distance / length) * length;
				break;
			case CurvyClamping.PingPong:
				int endsPassed = Mathf.FloorToInt(distance / length);
				distance -= endsPassed * length;
				if (endsPassed % 2 != 0)
				{
					distance = length - distance;
					ioDirection = -ioDirection;
				}
				break;
			default:
				distance = Mathf.Clamp(distance, 0f, length);
				break;
		}
		ioTF = distance / length;
		return GetPosition(ioTF);
	}

	/// <summary>The rotation looking along the path (world up) at inTF.</summary>
	public Quaternion GetOrientationFast(float inTF)
	{
		float fraction;
		int segment = FindSegment(inTF, out fraction);
		return segment < 0 ? Quaternion.identity : Quaternion.LookRotation(Point(segment + 1) - Point(segment));
	}

	private Vector3 GetPosition(float inTF)
	{
		float fraction;
		int segment = FindSegment(inTF, out fraction);
		if (segment < 0) return ControlPoints.Count > 0 ? Point(0) : Vector3.zero;
		return Point(segment) + (Point(segment + 1) - Point(segment)) * fraction;
	}

	/// <summary>
	/// The first point of the (non-zero-length) segment holding inTF, and how far along it inTF lies
	/// (0..1); -1 when the path has no length.
	/// </summary>
	private int FindSegment(float inTF, out float outFraction)
	{
		float distance = Mathf.Clamp01(inTF) * GetLength();
		int segment = -1;
		outFraction = 0f;
		for (int i = 0; i + 1 < ControlPoints.Count; i++)
		{
			float segmentLength = (Point(i + 1) - Point(i)).magnitude;
			if (segmentLength <= 0f) continue;
			segment = i;
			outFraction = Mathf.Min(distance / segmentLength, 1f);
			if (distance <= segmentLength) break;
			distance -= segmentLength;
		}
		return segment;
	}

	private float GetLength()
	{
		float length = 0f;
		for (int i = 0; i + 1 < ControlPoints.Count; i++)
		{
			length += (Point(i + 1) - Point(i)).magnitude;
		}
		return length;
	}

	private Vector3 Point(int inIndex)
	{
		return ControlPoints[inIndex].position;
	}
}
