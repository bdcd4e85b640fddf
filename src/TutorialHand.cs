/*
 * Keeps the HUD pointing finger on this object by projecting its world position to viewport
 * coordinates each frame, and exposes methods that make the tutorial start a primary or secondary
 * path, hide paths, or hide the hand.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour
{
	[SerializeField]
	Tutorial _Tutorial;

	[SerializeField]
	private GameObject _TapFXPrefab;
	
	private Transform _Transform;
	
	void Start()
	{
		_Transform = transform;
	}

	void Update()
	{
		if (NGUIGameHUD.Instance != null)
		{
			Vector3 viewSpacePos = Camera.main.WorldToViewportPoint(_Transform.position);
			NGUIGameHUD.Instance.SetPointingFingerViewSpacePosition(viewSpacePos);
		}
	}
	
	public void HideHand()
	{
		_Tutorial.StateOfHand = Tutorial.HandState.Invisible;
	}
	
	public void HandleHandTouchMax()
	{
		// The path starts at the hand's current position, and the tutorial's Update adds a point
		// there each frame while drawing.
		_Tutorial.StartDrawingPath();
		
		GameObject tapFX = (GameObject)GameObject.Instantiate(_TapFXPrefab);
		tapFX.transform.parent = MaxAxeGame.Instance.Player.transform;
		tapFX.transform.localPosition = Vector3.zero;
		
		GameObject.Destroy(tapFX, 5.0f);

		audio.Play();
	}
	
	public void HandleAnimLoopEnded()
	{
		_Tutorial.HidePath();
	}
	
	public void StartSecondaryPath()
	{
		_Tutorial.StartDrawingSecondaryPath();
	}
}
