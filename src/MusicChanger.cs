/*
 * When a Player first enters this trigger, switches the music once, using _HasSwitched as a
 * one-shot guard. It plays the clip at the configured volume scaled by the stored music level,
 * fading over _FadeDuration. With no clip assigned, it fades the current music out instead.
 */
using UnityEngine;

public class MusicChanger : MonoBehaviour {

    [SerializeField]
    private float _FadeDuration = 1.0f;
    [SerializeField]
    private float _Volume = 1.0f;
    [SerializeField]
    private AudioClip _Music;

    private bool _HasSwitched;

    private void OnTriggerEnter(Collider inOtherCollider)
    {
        if (!_HasSwitched)
        {
            var go = inOtherCollider.gameObject;
            var player = go.GetComponent<Player>();
            if (player != null)
            {
                if (_Music != null)
                {
                    // For example, a volume of 0.5 with a music level of 0.8 plays at 0.4.
                    UIAudioManager.Instance.PlayMusic(_Music, _Volume * PersistentPlayerData.Instance.MusicLevel, _FadeDuration);
                }
                else
                {
                    UIAudioManager.Instance.FadeOutMusic(_FadeDuration);
                }
                _HasSwitched = true;
            }
        }
    }
}
