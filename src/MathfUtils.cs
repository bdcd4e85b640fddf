/*
 * Small math helpers for interpolation, clamping, soft limits, direction-aware rounding, picking a
 * point on a plane from the screen, and leading a moving target. The vector versions apply the
 * float versions to each axis separately.
 */
using UnityEngine;

public static class MathfUtils {
  public static Vector3 LerpUnclamped( Vector3 inStart, Vector3 inEnd, float inParam ) {
    // Not clamped: start 0, end 10 and parameter 1.5 give 15, and -0.5 gives -5.
    return inStart + ( inEnd - inStart ) * inParam;
  }

  public static float LerpUnclamped( float inStart, float inEnd, float inParam ) {
    return inStart + ( inEnd - inStart ) * inParam;
  }

  public static float Square( float inToSquare ) {
    return inToSquare * inToSquare;
  }

  public static Vector2 GetClamped( Vector2 inVector, Vector2 inMin, Vector2 inMax ) {
    return new Vector2( Mathf.Clamp( inVector.x, inMin.x, inMax.x ), Mathf.Clamp( inVector.y, inMin.y, inMax.y ) );
  }
  
  /// <summary>
  /// Values beyond a bound move only by inRubberFactor of their overshoot: with range 0 to 10 and
  /// factor 0.5, 14 gives 12 and -4 gives -2. A factor of 0 clamps hard and 1 leaves the value
  /// alone.
  /// </summary>
  public static float GetRubberBanded( float inF, float inMin, float inMax, float inRubberFactor ) {
    if ( inF < inMin ) {
      return inMin + ( inF - inMin ) * inRubberFactor;
    }
    
    if ( inF > inMax ) {
      return inMax + ( inF - inMax ) * inRubberFactor;
    }

    return inF;
  }

  public static Vector2 GetRubberBanded( Vector2 inVector, Vector2 inMin, Vector2 inMax, float inRubberFactor ) {
    return new Vector2( 
      GetRubberBanded( inVector.x, inMin.x, inMax.x, inRubberFactor ),
      GetRubberBanded( inVector.y, inMin.y, inMax.y, inRubberFactor )
    );
  }

  /// <summary>
  /// Rounds in the direction of travel: a velocity above the threshold rounds up, one below its
  /// negative rounds down, and anything between rounds to nearest. With threshold 1, 2.2 gives 3 at
  /// velocity 5, 2 at -5 and 2 at 0.3.
  /// </summary>
  public static float RoundWithVelocityThreshold( float inF, float inV, float inThreshold ) {
    if ( inV > inThreshold ) { return Mathf.Ceil( inF ); }
    if ( inV < -inThreshold ) { return Mathf.Floor( inF ); }

    return Mathf.Round( inF );
  }

  public static float RoundWithVelocityThreshold( float inF, float inV, float inAV, float inThreshold ) {
    // Either velocity can set the direction; the upward test runs first, so one above the
    // threshold and the other below its negative rounds up.
    if ( inV > inThreshold || inAV > inThreshold ) { return Mathf.Ceil( inF ); }
    if ( inV < -inThreshold || inAV < -inThreshold ) { return Mathf.Floor( inF ); }

    return Mathf.Round( inF );
  }

  
  public static Vector2 RoundWithVelocityThreshold( Vector2 inF, Vector2 inV, Vector2 inThreshold ) {
    return new Vector2(
      RoundWithVelocityThreshold( inF.x, inV.x, inThreshold.x ), 
      RoundWithVelocityThreshold( inF.y, inV.y, inThreshold.y ) 
    );
  }

   public static Vector2 RoundWithVelocityThreshold( Vector2 inF, Vector2 inV, Vector2 inAV, Vector2 inThreshold ) {
    return new Vector2(
      RoundWithVelocityThreshold( inF.x, inV.x, inAV.x, inThreshold.x ), 
      RoundWithVelocityThreshold( inF.y, inV.y, inAV.y, inThreshold.y ) 
    );
  }

  public static Vector3 GetPlaneRayIntersection( Plane inPlane, Ray inRay ) {
    float intestectionFactor;
    // The result of Raycast is ignored: a parallel ray leaves the distance at 0 and the ray origin
    // comes back, and a plane behind the ray gives a negative distance and a point behind the
    // origin.
    inPlane.Raycast( inRay, out intestectionFactor );
    return inRay.GetPoint( intestectionFactor );
  }
  
  public static Vector3 ScreenPointToWorldPointOnPlane(Vector3 inScreenPoint, Camera inCamera, Plane inPlane) {
    Ray ray = inCamera.ScreenPointToRay( inScreenPoint );
    return GetPlaneRayIntersection( inPlane, ray );
  }

  /// <summary>
  /// Time for a chaser at the origin moving at inSpeed to meet a target at inTargetDelta moving at
  /// inTargetVelocity, from |delta + velocity * t| = speed * t. outAim is the chaser's velocity
  /// (unit direction times inSpeed), so outAim * time is the meeting point. A target that cannot
  /// be caught is aimed at where it is now.
  /// </summary>
  public static float GetAimToLeadMovingTarget( Vector3 inTargetDelta, Vector3 inTargetVelocity, float inSpeed, out Vector3 outAim ) {
    // Squaring the meeting condition gives a*t^2 + b*t + c = 0 with these coefficients. Example: a
    // still target at (10,0,0) with speed 5 gives a = -25, b = 0 and c = 100, roots 2 and -2, so
    // time is 2 and the aim is (5,0,0).
    float a = Vector3.Dot( inTargetVelocity, inTargetVelocity ) - inSpeed * inSpeed;
    float b = 2.0f * Vector3.Dot( inTargetDelta, inTargetVelocity );
    float c = Vector3.Dot( inTargetDelta, inTargetDelta );
    float time = -1.0f;
    if ( Mathf.Abs( a ) < 0.0001f ) {
      // Equal speeds: the quadratic drops to b * t + c = 0.
      if ( b < 0.0f ) { time = -c / b; }
    }
    else {
      float discriminant = b * b - 4.0f * a * c;
      // A negative discriminant leaves time at -1 because no meeting is possible.
      if ( discriminant >= 0.0f ) {
        float root = Mathf.Sqrt( discriminant );
        float t0 = ( -b - root ) / ( 2.0f * a );
        float t1 = ( -b + root ) / ( 2.0f * a );
        // The earliest meeting that is not in the past.
        if ( t0 > t1 ) { float swap = t0; t0 = t1; t1 = swap; }
        time = t0 >= 0.0f ? t0 : t1;
      }
    }
    // With a zero or negative speed the time is 0 and the aim is a zero vector.
    if ( time < 0.0f || inSpeed <= 0.0f ) {
      time = inSpeed > 0.0f ? inTargetDelta.magnitude / inSpeed : 0.0f;
      outAim = inTargetDelta.normalized * inSpeed;
      return time;
    }
    Vector3 meetingPoint = inTargetDelta + inTargetVelocity * time;
    outAim = meetingPoint.normalized * inSpeed;
    return time;
  }
} //MathfUtils // MathfUtils
