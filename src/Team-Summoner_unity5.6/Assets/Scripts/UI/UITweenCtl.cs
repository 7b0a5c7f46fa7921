/*
 * Collects the child UITweeners in Awake and disables them so none play on their own. Each
 * PlayForward call re-enables all of them and replays each one from its start.
 */
using UnityEngine;

public class UITweenCtl : MonoBehaviour
{
    UITweener[] tweeners;

    void Awake()
    {
        // Without the true argument, only components active at Awake are collected.
        tweeners = GetComponentsInChildren<UITweener>();
        for ( int i = 0 , count = tweeners.Length; i < count; ++i )
        {
            tweeners[i].enabled = false;
        }
    }

    public void PlayForward()
    {
        for ( int i = 0 , count = tweeners.Length; i < count; ++i )
        {
            UITweener tweener = tweeners[i];
            tweener.enabled = true;
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }
}
