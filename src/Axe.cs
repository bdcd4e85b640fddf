using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A thrown axe. Pooled: the player spawns it in the hand, Init readies it for a throw, AxePath
/// installs the drawn waypoints and StartOnPath sends it along them. Whatever it meets on the way
/// is handed to PlayerOrAxeTarget.HandleHitByAxe. Going back to the pool (end of path, a target's
/// fate, a recall) ends the throw's combo in OnDisable.
/// </summary>
public class Axe : MonoBehaviour
{
	[SerializeField]
	private float _Speed = 20f;

	[SerializeField]
	private int _Damage = 1;

	[SerializeField]
	private float _SpinDegreesPerSecond = 1080f;

	/// <summary>
	/// Inspector values; CleaveCapabilities is reset from them at every throw.
	/// </summary>
	[SerializeField]
	private CleaveCapabilities _CleaveCapabilities;

	/// <summary>
	/// A field, not a property, because targets spend it through ref.
	/// </summary>
	[HideInInspector]
	public CleaveCapabilities CleaveCapabilities;

	private List<Vector3> _WayPoints = new List<Vector3>();
	private int _NextWayPointIndex;
	private bool _IsFlying;
	private float _SpeedMultiplier = 1f;
	private float _DamageMultiplier = 1f;
	private float _SpinAngle;
	private Vector3 _Direction;
	private Vector3 _LastPlayerPosition;
	private AxeTrail _AxeTrail;
	private List<GameObject> _AttachedParticles = new List<GameObject>();

	public Player Player { get; private set; }

	public Combo Combo { get; private set; }

	/// <summary>
	/// Added by the player on the first throw that needs one and kept with the pooled axe.
	/// </summary>
	public Magnet Magnet { get; set; }

	private void Awake()
	{
		_AxeTrail = GetComponentInChildren<AxeTrail>();
		Combo = new Combo();
	}

	/// <summary>
	/// Readies a freshly spawned axe for one throw. It is re-enabled here because a recalled axe
	/// was disabled before it went back to the pool.
	/// </summary>
	public void Init(Player inPlayer)
	{
		Player = inPlayer;
		enabled = true;
		_IsFlying = false;
		_SpeedMultiplier = 1f;
		_DamageMultiplier = 1f;
		_WayPoints.Clear();
		_NextWayPointIndex = 0;
		CleaveCapabilities = _CleaveCapabilities;
		Combo.Init(inPlayer);
		_LastPlayerPosition = inPlayer.transform.position;
		if (_AxeTrail != null)
		{
			_AxeTrail.ClearTime();
		}
	}

	/// <summary>
	/// Copies the points, since the path clears its own list when it is hidden.
	/// </summary>
	public void SetWayPoints(List<Vector3> inWayPoints)
	{
		_WayPoints.Clear();
		_WayPoints.AddRange(inWayPoints);
		_NextWayPointIndex = 0;
	}

	public void StartOnPath()
	{
		// Leaves the hand; from here on it moves in world space.
		transform.parent = null;
		_IsFlying = true;
		_NextWayPointIndex = 0;
		if (_AxeTrail != null)
		{
			_AxeTrail.StartRendering();
		}
	}

	public void ImbueSpeed(float inSpeedMultiplier)
	{
		_SpeedMultiplier *= inSpeedMultiplier;
	}

	public void ImbueDamage(float inDamageMultiplier)
	{
		_DamageMultiplier *= inDamageMultiplier;
	}

	/// <summary>
	/// The particle rides with the axe and is destroyed when the axe goes back to the pool.
	/// </summary>
	public void AttachParticleToAxe(GameObject inParticle)
	{
		inParticle.transform.parent = transform;
		inParticle.transform.localPosition = Vector3.zero;
		_AttachedParticles.Add(inParticle);
	}

	/// <summary>
	/// Base damage plus the player's item bonus, plus the element bonus when the target is
	/// vulnerable to the player's element, times any imbued multiplier; targets that are not
	/// monsters also take the player's environment multiplier. For example 1 + 1 imbued x2 is 4.
	/// </summary>
	public int GetDamage(PlayerOrAxeTarget inTarget, List<ElementType> inVulnerableToElementTypes)
	{
		int damage = _Damage + Player.DamageAddition;
		ElementType element = Player.DamageElementType;
		if (element != ElementType.None && inVulnerableToElementTypes != null && inVulnerableToElementTypes.Contains(element))
		{
			damage += Player.DamageElementAddition;
		}
		float scaledDamage = damage * _DamageMultiplier;
		if (!inTarget.IsMonster())
		{
			scaledDamage *= Player.DamageMultiplierForJustEnvironment;
		}
		return Mathf.RoundToInt(scaledDamage);
	}

	private void Update()
	{
		if (Player == null)
		{
			return;
		}

		Vector3 playerPosition = Player.transform.position;
		Vector3 playerDelta = playerPosition - _LastPlayerPosition;
		_LastPlayerPosition = playerPosition;
		// With MoveEntirePath the drawn path travels with the player: the path being drawn while
		// this axe is cocked, then the axe's own remaining waypoints.
		if (playerDelta != Vector3.zero && PersistentPlayerData.Instance.MovementCompensationStyle == MovementCompensationStyle.MoveEntirePath)
		{
			if (_WayPoints.Count == 0 && Player.CockedAxe == this)
			{
				Player.AxePath.OffsetPath(playerDelta);
			}
			for (int i = _NextWayPointIndex, count = _WayPoints.Count; i < count; i++)
			{
				_WayPoints[i] += playerDelta;
			}
		}

		if (_IsFlying)
		{
			MoveAlongPath(_Speed * _SpeedMultiplier * Player.AxeSpeedMultiplier * Time.deltaTime);
		}
	}

	/// <summary>
	/// Spends the frame's distance over as many waypoints as it reaches; at the last one the axe
	/// goes back to the pool.
	/// </summary>
	private void MoveAlongPath(float inDistance)
	{
		Vector3 position = transform.position;
		while (inDistance > 0f && _NextWayPointIndex < _WayPoints.Count)
		{
			Vector3 toWayPoint = _WayPoints[_NextWayPointIndex] - position;
			float distanceToWayPoint = toWayPoint.magnitude;
			if (distanceToWayPoint > 0f)
			{
				_Direction = toWayPoint / distanceToWayPoint;
			}
			if (distanceToWayPoint <= inDistance)
			{
				position = _WayPoints[_NextWayPointIndex];
				inDistance -= distanceToWayPoint;
				_NextWayPointIndex++;
			}
			else
			{
				position += _Direction * inDistance;
				inDistance = 0f;
			}
		}
		transform.position = position;

		_SpinAngle = (_SpinAngle + _SpinDegreesPerSecond * Time.deltaTime) % 360f;
		if (_Direction != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(_Direction) * Quaternion.Euler(_SpinAngle, 0f, 0f);
		}

		if (_NextWayPointIndex >= _WayPoints.Count)
		{
			PoolingManager.Instance.ReturnObjectToPool(gameObject);
		}
	}

	public void OnTriggerEnter(Collider inOtherCollider)
	{
		if (_IsFlying)
		{
			PlayerOrAxeTarget target = inOtherCollider.gameObject.GetComponent<PlayerOrAxeTarget>();
			if (target != null)
			{
				target.HandleHitByAxe(this);
			}
		}
	}

	/// <summary>
	/// The magnet first hands its gathered coins to this axe, so they join the combo before it ends.
	/// Only a thrown axe ends a combo; a cocked axe that is dropped does not.
	/// </summary>
	private void OnDisable()
	{
		if (Player == null)
		{
			// A shop mannequin's axe, which is never thrown.
			return;
		}
		bool wasFlying = _IsFlying;
		_IsFlying = false;
		if (Magnet != null && Magnet.enabled)
		{
			Magnet.HandleAxeDisabled(this);
			Magnet.enabled = false;
		}
		if (wasFlying)
		{
			Combo.End();
		}
		Player.HandleAxeDisabled(this);
		for (int i = 0, count = _AttachedParticles.Count; i < count; i++)
		{
			if (_AttachedParticles[i] != null)
			{
				Destroy(_AttachedParticles[i]);
			}
		}
		_AttachedParticles.Clear();
		if (_AxeTrail != null)
		{
			_AxeTrail.ClearTime();
		}
	}
}
