/*
 * Sets a bone sprite's look: white or dim color, with the shadow offset one way or the other, plus
 * an optional tilt with scale, a -60° rotation and raised depth. The IsBright setter keeps the
 * tilt state.
 */
using UnityEngine;

class NGUIPlayerLevelBone : MonoBehaviour
{
	[SerializeField] private UISprite _BoneSprite;
	[SerializeField] private UISprite _BoneSpriteShadow;
	[SerializeField] private Color _DimColor = new Color(0.5f, 0.5f, 0.5f);
	[SerializeField] private Vector4 _ShadowOffset = new Vector3(2f, 2f, 0f);
	[SerializeField] private float _TiltScale = 1.2f;
	
	private bool _IsTilted = false;
	
	public bool IsBright 
	{ 
		set
		{
			SetStatus(value, _IsTilted);
		} 
	}

	public void SetStatus(bool inIsBright, bool inIsTilted)
	{
		_IsTilted = inIsTilted;
		_BoneSpriteShadow.width = _BoneSprite.width;
		_BoneSpriteShadow.height = _BoneSprite.height;
		
		float lScale = 1f;
		if (inIsTilted)
		{
			transform.localScale = Vector3.one * _TiltScale;
			// Divides the shadow offset by the tilt scale so it looks the same once scaled; 2
			// becomes about 1.67 at scale 1.2.
			lScale = 1f / _TiltScale;
			transform.localEulerAngles = new Vector3(0f, 0f, -60f);
			// Depth rises by 3 on every tilted call, so repeated calls stack.
			_BoneSprite.depth += 3;
			_BoneSpriteShadow.depth += 3;
		}
		if (inIsBright)
		{
			_BoneSprite.color = Color.white;
			_BoneSpriteShadow.transform.localPosition = _ShadowOffset * lScale;
		}
		else
		{
			_BoneSprite.color = _DimColor;
			_BoneSpriteShadow.transform.localPosition = -_ShadowOffset * lScale;
		}
	}
}
