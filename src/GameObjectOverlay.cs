/*
 * Keeps an NGUI overlay pinned over a world object by projecting the target position plus offset
 * through the main camera into viewport space, then back out through the NGUI camera, every frame.
 */
using UnityEngine;

public class GameObjectOverlay : MonoBehaviour
{
	[SerializeField]
	private UITexture _Texture;
	[SerializeField]
	private UILabel _Label;
	[SerializeField]
	private Vector3 _WorldSpaceOffset;
	
	private Transform _TargetTransform;
	private Camera _TargetCamera;
	private Camera _MyCamera;
	private Transform _Transform;

	public string Text
	{
		set
		{
			_Label.text = value;
		}
	}

	public Texture Texture
	{		
		set
		{
			if(value != null)
			{
				_TargetTransform.gameObject.SetActive(true);
				_Texture.mainTexture = value;
			}
			else
			{
				_TargetTransform.gameObject.SetActive(false);
			}
		}
	}
	
	public Vector3 WorldSpaceOffset
	{
		set
		{
			_WorldSpaceOffset = value;
		}
	}
	
	/// <summary>
	/// Set this before the first Update, which destroys the overlay when no live target exists, and
	/// before Texture, which toggles the target's own GameObject.
	/// </summary>
	public Transform TargetTransform
	{
		set
		{
			_TargetTransform = value;
			_TargetCamera = Camera.main;
			_MyCamera = NGUIRoot.Instance.Camera;
			_Transform = transform;
		}
	}
	
	public void Update()
	{
		if(_TargetTransform)
		{
			Vector3 viewportLocation = _TargetCamera.WorldToViewportPoint(_TargetTransform.position + _WorldSpaceOffset);
			Vector3 guiwWorldPosition = _MyCamera.ViewportToWorldPoint(viewportLocation);
			guiwWorldPosition.z = 0;
			_Transform.position = guiwWorldPosition;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
