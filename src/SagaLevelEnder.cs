/*
 * Ends a saga level when a Player enters the trigger. It kills everything through SpellHelper,
 * idles the player and swaps the game's audio for this object's sound. A coroutine then plays the
 * axe animation, turns on three funfetti objects half a second apart, and after one more second
 * calls HandleSagaLevelEnded(true).
 */
using System.Collections;

using UnityEngine;

public class SagaLevelEnder : MonoBehaviour
{
    [SerializeField]
    GameObject[] _Funfettis;
    [SerializeField]
    Animation _AxeAnimation;

    public void OnTriggerEnter(Collider inOtherCollider)
    {
        var player = inOtherCollider.gameObject.GetComponent<Player>();
        if (player != null)
        {
            SpellHelper.DoKillAll(player, 10000f);
            player.GoIdle();
            MaxAxeGame.Instance.audio.Stop();
            audio.Play();
            StartCoroutine(DoEndLevelSequence());
        }
    }

    IEnumerator DoEndLevelSequence()
    {
        _AxeAnimation.Play();
        // _Funfettis needs at least three entries; indexes 0 to 2 are switched on in order.
        _Funfettis[0].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        _Funfettis[1].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        _Funfettis[2].SetActive(true);
        yield return new WaitForSeconds(1);
        MaxAxeGame.Instance.HandleSagaLevelEnded(true);
    }
}
