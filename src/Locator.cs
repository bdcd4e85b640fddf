/*
 * Draws an editor gizmo at the object's position in the chosen shape, colour and size, plus a
 * facing ray; None draws the ray alone.
 */
using UnityEngine;

public class Locator : MonoBehaviour {
	public enum LocatorType {
		None,
		Sphere,
		WireSphere,
    Cube,
    WireCube,
	}

  [SerializeField] private Color _LocatorColor = new Color( 0.0f, 0.0f, 1.0f, 0.4f );
  [SerializeField] private float _LocatorSize = 0.45f;

  [SerializeField] private LocatorType _LocatorType = LocatorType.Sphere;

	void OnDrawGizmos() {
    Gizmos.color = _LocatorColor;
    switch ( _LocatorType ) {
	    case LocatorType.Sphere:
	      Gizmos.DrawSphere( transform.position, _LocatorSize );
			  break;
		  case LocatorType.WireSphere:
			  Gizmos.DrawWireSphere( transform.position, _LocatorSize );
			  break;
	    case LocatorType.Cube:
	      // Cubes take the size as the full edge length, whereas spheres take it as the radius.
	      Gizmos.DrawCube( transform.position, new Vector3( _LocatorSize, _LocatorSize, _LocatorSize ) );
			  break;
		  case LocatorType.WireCube:
			  Gizmos.DrawWireCube( transform.position, new Vector3( _LocatorSize, _LocatorSize, _LocatorSize ) );
			  break;
			case LocatorType.None: break;
    }

		// Drawn for every type as a line five sizes long along the object's forward axis.
		Gizmos.DrawRay(transform.position, transform.forward * _LocatorSize * 5.0f);
  }
} //Locator
