/*
 * Scrolls the texture offset of one material on this object's renderer at a fixed rate per second,
 * after a start delay.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public int materialIndex;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	public float SetTextureDelay = 4.5f;

	private Material _MaterialToScroll;

	Vector2 uvOffset = Vector2.zero;
	
	void Start() {
		_MaterialToScroll = renderer.materials[materialIndex];
	}

	void LateUpdate() {
		// SetTextureDelay is compared with Time.time, the seconds since the game started, so an
		// object created after 4.5 s scrolls at once.
		if (renderer.enabled && SetTextureDelay < Time.time) {
			uvOffset += ( uvAnimationRate * Time.deltaTime );
			// Wrap01 folds each axis back into 0..1, so the summed offset stays bounded however
			// long it runs.
			uvOffset = new Vector2(NGUIMath.Wrap01(uvOffset.x), NGUIMath.Wrap01(uvOffset.y));
			_MaterialToScroll.SetTextureOffset( textureName, uvOffset );
		}
	}

}
