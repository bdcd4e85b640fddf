/*
 * Plays or stops every assigned particle system together. Awake stops them all, so the trail stays
 * off until StartSpawning is called.
 */
using UnityEngine;

internal class RunningMountTrailParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] _Systems;

    public void Awake()
    {
        StopSpawning();
    }

    public void StartSpawning()
    {
        for (var i = _Systems.Length-1; i >= 0; --i)
        {
            _Systems[i].Play();
        }
    }

    public void StopSpawning()
    {
        for (var i = _Systems.Length-1; i >= 0; --i)
        {
            _Systems[i].Stop();
        }
    }
}
