/*
 * Destroys its own GameObject two frames after Start begins, by yielding null twice before the
 * destroy call.
 */
using UnityEngine;

class Suicider : MonoBehaviour
{
	public System.Collections.IEnumerator Start()
	{
		yield return null;
		yield return null;

		Object.Destroy(this.gameObject);
	}
}
