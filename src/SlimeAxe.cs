/*
 * Runs a timed slime effect. It attaches itself to the camera and plays its drip animation, slides
 * off shortly before it is destroyed, and boosts each axe the player cocks while it is alive.
 * Update imbues each newly cocked axe once, and OnDestroy resets the path colour to white.
 */
using UnityEngine;

[AddComponentMenu("Combo/Slime Axe")]
public class SlimeAxe : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem			_AxeParticle;
    [SerializeField]
    private ParticleSystem			_MaxParticle;

    /// <summary>
    /// Set once the current cocked axe is imbued; cleared when no axe is cocked, so the next cocked
    /// axe is boosted too.
    /// </summary>
    private bool					_HasImbuedAxe = false;

    [SerializeField]
    private GameObject				_LeftBase;
    [SerializeField]
    private GameObject				_RightBase;

    [SerializeField]
    private float					_SpeedMultiplierToImbue = 2f;
    [SerializeField]
    private float					_DamageMultiplierToImbue = 2f;
    [SerializeField]
    private float					_DistanceMultiplierToImbue = 2f;

    [SerializeField]
    private float					_SlimeAxeDuration = 8f;
    [SerializeField]
    private float					_TimeOfSlideOffAnim = 0.2f;
    [SerializeField]
    private Vector3					_PrefabLocalLocation = new Vector3(0f, -9.282558f, 6.079697f);
    [SerializeField]
    private Vector3					_PrefabLocalRotation = new Vector3(48.94763f, 180f, 0f);

    [SerializeField]
    private Color					_PathColor = new Vector4(1f, 0f, 0f, 1f);

    private void Awake()
    {
        ComboUtils.AdjustForAspectRatio(_LeftBase, _RightBase, new Vector3(-1f, 0f, 0));
    }

    private void Start()
    {
        if (_MaxParticle)
        {
            ComboUtils.AttachPrefabToMax(_MaxParticle.gameObject, _SlimeAxeDuration);
        }
        ComboUtils.AttachToCamera(gameObject, _PrefabLocalLocation, _PrefabLocalRotation);

        // With the defaults SlideOff runs at 8 - 0.2 * 2 = 7.6 s, leaving 0.4 s before the object
        // is destroyed.
        Invoke("SlideOff", _SlimeAxeDuration - _TimeOfSlideOffAnim * 2f);
        Destroy(gameObject, _SlimeAxeDuration);
        animation.Play("Drip Down");
    }

    private void SlideOff()
    {
        animation.Play("Slide Off");
    }

    private void OnDestroy()
    {
        // Undoes the tint applied in Update.
        MaxAxeGame.Instance.Player.AxePath.AlterPathColor(Color.white);
    }

    private void Update()
    {
        Player player = MaxAxeGame.Instance.Player;
        Axe cockedAxe = player.CockedAxe;

        if (_HasImbuedAxe && cockedAxe == null)
        {
            _HasImbuedAxe = false;
        }

        // With the defaults this doubles speed, damage and path distance, tints the path and
        // attaches a particle instance spawned at the axe.
        if (!_HasImbuedAxe && cockedAxe != null)
        {
            cockedAxe.ImbueSpeed(_SpeedMultiplierToImbue);
            cockedAxe.ImbueDamage(_DamageMultiplierToImbue);
            AxePath path = player.AxePath;
            path.ImbueDistance(_DistanceMultiplierToImbue);
            path.AlterPathColor(_PathColor);
            if (_AxeParticle)
            {
                GameObject instance = (GameObject)Instantiate(_AxeParticle.gameObject,
                    MaxAxeGame.Instance.Player.CockedAxe.transform.position,
                    Quaternion.identity);
                cockedAxe.AttachParticleToAxe(instance);
            }
            _HasImbuedAxe = true;
        }
    }
}
