// Events sent through G.EventSystem by the ad classes
public class OnShowAd
{
    public AdsType Type;
    public string Place;
    public bool IsFilled;
}

public class OnRewardAd
{
    public AdsType Type;
    public string Place;
}

public class OnClickAd
{
    public AdsType Type;
    public string Place;
}

public class OnBannerAdStateChanged
{
}

public class OnInterstitialAdStateChanged
{
}
