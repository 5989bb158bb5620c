public enum AdsType
{
    Banner,
    Native,
    AdChoices,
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
