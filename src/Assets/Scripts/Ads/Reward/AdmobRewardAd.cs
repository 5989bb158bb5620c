using System;
using System.Collections;

// Admob reward video: no ad is loaded yet; a show reports failure.
public class AdmobRewardAd : BaseRewardAd
{
    //---------------------------------------------------------------------------------------------------
    public override void Init()
    {
        IsInitialized = true;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsAvailable()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsReady()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override bool IsPlaying()
    {
        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Load()
    {
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessLoad()
    {
        yield break;
    }

    //---------------------------------------------------------------------------------------------------
    public override void Show(Action<RewardAdResult> rewardedAction, string place = "")
    {
        rewardedAction.InvokeIfNotNull(new RewardAdResult(false, false));
    }

    //---------------------------------------------------------------------------------------------------
    public override IEnumerator ProcessShow(Action<RewardAdResult> rewardedAction, string place = "")
    {
        rewardedAction.InvokeIfNotNull(new RewardAdResult(false, false));
        yield break;
    }
}
