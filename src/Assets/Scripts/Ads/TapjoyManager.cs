using System.Collections;
using Tapjoy;
using UnityEngine;

// Tapjoy offerwall: shows the placement; the currency earned there is spent at once and sent as OnSpendTapjoyCurrency.
public class TapjoyManager : MonoBehaviour
{
    private TJPlacement _placement;
    private bool _isRequesting;
    private bool _isShowing;
    private int _spendAmount;

    void Awake()
    {
        TJPlacement.OnRequestSuccess += OnRequestSuccess;
        TJPlacement.OnRequestFailure += OnRequestFailure;
        TJPlacement.OnContentDismiss += OnContentDismiss;
        TapjoyPlugin.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponse;
        TapjoyPlugin.OnSpendCurrencyResponse += OnSpendCurrencyResponse;
        TapjoyPlugin.OnSpendCurrencyResponseFailure += OnSpendCurrencyResponseFailure;

        TapjoyPlugin.Connect(G.AdsSettings.AndroidTapjoySdkKey);
    }

    void OnDestroy()
    {
        TJPlacement.OnRequestSuccess -= OnRequestSuccess;
        TJPlacement.OnRequestFailure -= OnRequestFailure;
        TJPlacement.OnContentDismiss -= OnContentDismiss;
        TapjoyPlugin.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponse;
        TapjoyPlugin.OnSpendCurrencyResponse -= OnSpendCurrencyResponse;
        TapjoyPlugin.OnSpendCurrencyResponseFailure -= OnSpendCurrencyResponseFailure;
    }

    public void ShowPlacement()
    {
        StartCoroutine(ProcessShowPlacement(null));
    }

    // Shows the offerwall (a loading popup under parent while it is requested); when it is closed, spends what was earned.
    public IEnumerator ProcessShowPlacement(Transform parent)
    {
        if (_isRequesting || _isShowing)
        {
            yield break;
        }

        GameObject loadingPopup = parent != null ? STM.I.PopupLoading(parent) : null;

        _isRequesting = true;
        _placement = TJPlacement.CreatePlacement(G.AdsSettings.AndroidTapjoyPlacementName);
        _placement.RequestContent();

        var timeout = Time.time + 10.0f;
        while (_isRequesting && Time.time < timeout)
        {
            yield return null;
        }
        _isRequesting = false;

        if (loadingPopup != null)
        {
            Destroy(loadingPopup);
        }

        if (_placement.IsContentReady() == false)
        {
            Debug.Log("Tapjoy placement not ready: " + _placement.GetName());
            yield break;
        }

        _isShowing = true;
        _placement.ShowContent();

        while (_isShowing)
        {
            yield return null;
        }

        Check();
    }

    // Spends the whole balance earned on Tapjoy.
    public void Check()
    {
        if (TapjoyPlugin.IsConnected)
        {
            TapjoyPlugin.GetCurrencyBalance();
        }
    }

    private void OnRequestSuccess(TJPlacement placement)
    {
        _isRequesting = false;
    }

    private void OnRequestFailure(TJPlacement placement, string error)
    {
        Debug.Log("Tapjoy request failed: " + error);
        _isRequesting = false;
    }

    private void OnContentDismiss(TJPlacement placement)
    {
        _isShowing = false;
    }

    private void OnGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        if (balance > 0 && _spendAmount == 0)
        {
            _spendAmount = balance;
            TapjoyPlugin.SpendCurrency(balance);
        }
    }

    private void OnSpendCurrencyResponse(string currencyName, int balance)
    {
        int amount = _spendAmount;
        _spendAmount = 0;
        G.EventSystem.Trigger(new OnSpendTapjoyCurrency { PlacementName = G.AdsSettings.AndroidTapjoyPlacementName, Balance = amount });
    }

    private void OnSpendCurrencyResponseFailure(string error)
    {
        Debug.Log("Tapjoy spend failed: " + error);
        _spendAmount = 0;
    }
}

public class OnSpendTapjoyCurrency
{
    public string PlacementName;
    public int Balance;
}
