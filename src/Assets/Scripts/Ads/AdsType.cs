public enum AdsType
{
    Banner,
    Native,
    AdChoices,
    Reward,
    Video,
    AdmobRewardVideo,
    VungleRewardVideo,
    AdColonyRewardVideo,
    AdmobInterstitial,
    VungleInterstitial,
    OguryInterstitial,
    AdColonyInterstitial,
}

public enum BannerAdPositionType
{
    Default,
    Top,
    Bottom,
}
