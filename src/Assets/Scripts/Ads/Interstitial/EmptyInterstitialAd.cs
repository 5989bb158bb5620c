/*
 * Interstitial implementation that shows nothing: it reports itself available, ready and never
 * playing, Load, ProcessLoad and Show do nothing, and ProcessShow answers its callback with false
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmptyInterstitialAd : BaseInterstitialAd
{
    public override void Init()
    {
        IsInitialized = true;
    }

    public override bool IsAvailable()
    {
        return true;
    }

    public override bool IsReady()
    {
        return true;
    }

    public override bool IsPlaying()
    {
        return false;
    }

    public override void Load(System.Action completeAction = null)
    {

    }

    public override IEnumerator ProcessLoad(System.Action completeAction = null)
    {
        yield break;
    }

    public override void Show(string place = "", System.Action<bool> completeAction = null)
    {

    }

    public override IEnumerator ProcessShow(string place = "", System.Action<bool> completeAction = null)
    {
        // A false result lets callers carry on as if no ad was shown.
        if (completeAction != null)
        {
            completeAction.Invoke(false);
        }
        yield break;
    }
}
