/*
 * Animates one choice button through show, select and hide. Show either snaps the position tween
 * to its end or plays it forward, enabling the collider only once the tween finishes; a press
 * notifies the controller, runs the choice callback, then plays the scale tween and schedules
 * Hide, whose reversed tween deactivates the object.
 */
using UnityEngine;
using System;

public class HUDChoiceButton : MonoBehaviour
{
	[SerializeField]
	private Collider _Collider;
	[SerializeField]
	private UIDancer _Dancer;
	[SerializeField]
	private UITweener _PositionTween;
	[SerializeField]
	private UITweener _ScaleTween;
	[SerializeField]
	private HUDChoiceController _HUDChoiceController;
	[SerializeField]
	private UITexture _Texture;
	private Action _InOnPresed;
	
	[SerializeField]
	private AudioClip _ShowSound;
	[SerializeField]
	private AudioClip _SelectedSound;
	
	[SerializeField]
	private float _DurationBetweenPressAndHide = 1.5f;

	public void Show( HUDChoiceController.ChoiceData inChoiceData, bool inIsImmediate )
	{
		// Cancels a Hide still pending from an earlier selection so it cannot close the newly
		// shown choice.
		CancelInvoke("Hide");
		_Texture.mainTexture = inChoiceData.Texture;
		
		gameObject.SetActive(true);						
		
		_Collider.enabled = false;
		
		_ScaleTween.ResetToBeginning();
		_ScaleTween.enabled = false;

		_InOnPresed = inChoiceData.OnPressed;

		//Force tweens to their beginning positions
        _PositionTween.onFinished.Clear();
        
		// Hide leaves SetActiveFalse on onFinished, which was cleared just above so the show tween
		// does not deactivate the button.
		if(inIsImmediate)
		{
			_PositionTween.tweenFactor = 1;
			_PositionTween.Sample(1, true);
			
			EnableCollision();
		}
		else
		{
            _PositionTween.ResetToBeginning();
            EventDelegate.Add(_PositionTween.onFinished, EnableCollision);
            
            //Play show animation
            _PositionTween.PlayForward();
            
            if(UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.PlayUIAudio(_ShowSound);
            }
		}
	}
	
	private void EnableCollision()
	{
		_Collider.enabled = true;
		_Dancer.Enable();
	}
	
	public void Hide()
	{
		_Collider.enabled = false;
		
		//Play hide animation
		_PositionTween.PlayReverse();	
        _PositionTween.onFinished.Clear();
		EventDelegate.Add(_PositionTween.onFinished, SetActiveFalse);
	}
	
	public void ActSelected()
	{
		_Collider.enabled = false;
		_Dancer.DisableSoon();
		
		_ScaleTween.PlayForward();
		
		Invoke("Hide", _DurationBetweenPressAndHide);
        
        if(UIAudioManager.Instance != null)
        {
            UIAudioManager.Instance.PlayUIAudio(_SelectedSound);
        }
	}
	
	public void OnPress( bool inIsPressed )
	{
		// Only the press-down call acts; the controller hides the other buttons before the
		// callback runs.
		if(inIsPressed)
		{
			_HUDChoiceController.HandleChoice(this);
            if(_InOnPresed != null)
            {
				_InOnPresed();
            }
			ActSelected();            
		}
	}
	
	private void SetActiveFalse()
	{
		gameObject.SetActive(false);
	}
}
