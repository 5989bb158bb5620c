// AdColony SDK wrapper (Beltenex publishers). Members only for now.
public class CustomAdColonyAd
{
    public bool IsInitialized { get; private set; }

    public void Init()
    {
        if (IsInitialized) { return; }
        IsInitialized = true;
    }
}
