/*
 * Destroys its whole GameObject as soon as the component wakes.
 */
using UnityEngine;

public class DestroySelfOnAwake : MonoBehaviour
{
    private void Awake()
    {
        GameObject.Destroy(this.gameObject);
    }
}
