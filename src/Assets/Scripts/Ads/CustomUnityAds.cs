/*
 * Tracks only whether Init has run; Init sets IsInitialized once and does nothing else.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class CustomUnityAds
{
    public bool IsInitialized { get; private set; }

    public void Init()
    {
        if (IsInitialized) { return; }
        IsInitialized = true;
    }
}
