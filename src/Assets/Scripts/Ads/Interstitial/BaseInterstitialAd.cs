using System;
using System.Collections;

public abstract class BaseInterstitialAd
{
    public bool IsInitialized { get; protected set; }

    public abstract void Init();
    public abstract bool IsAvailable();
    public abstract bool IsReady();
    public abstract bool IsPlaying();
    public abstract void Load(Action completeAction = null);
    public abstract IEnumerator ProcessLoad(Action completeAction = null);
    public abstract void Show(string place = "", Action<bool> completeAction = null);
    public abstract IEnumerator ProcessShow(string place = "", Action<bool> completeAction = null);
}
