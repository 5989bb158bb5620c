using System.Collections;
using UnityEngine;

// Tapjoy offerwall; a currency spend is sent as OnSpendTapjoyCurrency. Members only for now.
public class TapjoyManager : MonoBehaviour
{
    public void ShowPlacement()
    {
    }

    public IEnumerator ProcessShowPlacement(Transform parent)
    {
        yield break;
    }

    public void Check()
    {
    }
}

public class OnSpendTapjoyCurrency
{
    public string PlacementName;
    public int Balance;
}
