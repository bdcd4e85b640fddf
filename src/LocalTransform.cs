/*
 * Holds a scale, position and rotation as plain settable values, starting from the identity
 * transform: unit scale, origin and no rotation.
 */
using UnityEngine;

public class LocalTransform {
  public LocalTransform() {
    Scale = Vector3.one;
    Position = Vector3.zero;
    Rotation = Quaternion.identity;
  }

  public Vector3 Scale { get; set; }
  public Vector3 Position { get; set; }
  public Quaternion Rotation { get; set; }
}//LocalTransform
