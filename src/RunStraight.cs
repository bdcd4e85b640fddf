/*
 * Holds an entity still until the player comes within its vision radius, then moves it forward
 * every frame without pathfinding. Once it is far enough ahead of the player on the z axis, it
 * disables itself and enables a second script. That second script takes over from this point.
 */
using UnityEngine;

// This AI behavior is for entities that ignore pathfinding and run through or past
// the player.
[AddComponentMenu("Behavior/Run Straight")]
public class RunStraight : MonoBehaviour
{
    [SerializeField] float _Velocity = 5.0f;
    [SerializeField] MonoBehaviour _DistancePastPlayerScript;
    [SerializeField] float _DistancePastPlayerToEnableScript = 3.5f;
	[SerializeField] Animation _Animation;
    [SerializeField] string _WalkAnimationName = string.Empty;
    [SerializeField] string _HurtAnimationName = string.Empty;
    [SerializeField] float _VisionRadius = 10.0f;
    
    bool _HasSeenPlayer;
    
    public float Velocity { get { return _Velocity; } }
    public float DistancePastPlayerToEnableScript { get { return _DistancePastPlayerToEnableScript; } }

    void Start()
    {
    }
    
    public void HandleDamaged()
    {
        if(!string.IsNullOrEmpty(_HurtAnimationName))
        {
            _Animation.CrossFade(_HurtAnimationName, 0.05f);
            // CrossFadeQueued plays the walk clip after the hurt clip finishes, so the entity goes
            // back to walking.
            _Animation.CrossFadeQueued(_WalkAnimationName);
        }

    }

    void SeePlayer()
    {
		_HasSeenPlayer = true; 

        if (_Animation != null)
        {
            _Animation.CrossFade(_WalkAnimationName);
        }
    }

    public void UpdateFromVariationSpawner(VariationSpawner inSpawner)
    {
        // Only a positive spawner radius replaces the serialized value. Zero or a negative radius
        // keeps the current one.
        if(inSpawner.VisionRadius > 0.0f)
        {
            _VisionRadius = inSpawner.VisionRadius;
        }
    }

    void Update()
    {
        if(!_HasSeenPlayer)
        {
            Vector3 delta = transform.position - MaxAxeGame.Instance.Player.transform.position;
            float sqrDist = delta.sqrMagnitude;
            // Comparing squared values avoids a square root. For example, a radius of 10 triggers
            // when the squared distance is below 100.
            if(sqrDist < _VisionRadius * _VisionRadius)
            {
                SeePlayer();
            }
        }
        else if (_HasSeenPlayer)
        {

            // Translate works in local space by default, so the entity moves along its own forward
            // axis.
            Vector3 translation = Vector3.forward * _Velocity * Time.deltaTime;
            transform.Translate(translation);

            if(_DistancePastPlayerScript)
            {
                float selfZ = transform.position.z;
                float playerZ = MaxAxeGame.Instance.Player.transform.position.z;
                // For example, with the entity at z 13.5 and the player at z 10, the gap of 3.5
                // meets the default threshold and the handoff happens.
                if(selfZ - playerZ >= _DistancePastPlayerToEnableScript)
                {
                    // Disabling this component stops its Update, so only the enabled script keeps
                    // driving the entity.
                    enabled = false;
                    _DistancePastPlayerScript.enabled = true;
                }

            }
        }
    }
}
