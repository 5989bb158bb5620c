// Stand-in for the Tapjoy Unity SDK (namespace Tapjoy): connect with the SDK key, placements whose content is the offerwall, and
// the user's virtual currency kept by Tapjoy. The offerwall shows on the phone's ad view (AdScreen) until closed; completing its
// offer (a click on the ad) earns the offer's currency.
using System;

namespace Tapjoy
{
    public static class TapjoyPlugin
    {
        internal const int OfferAmount = 10;
        internal const string CurrencyName = "Jewel";

        public static event Action<string, int> OnGetCurrencyBalanceResponse; // currencyName, balance
        public static event Action<string, int> OnSpendCurrencyResponse;      // currencyName, balance left
        public static event Action<string> OnSpendCurrencyResponseFailure;

        static int balance;

        public static bool IsConnected { get; private set; }

        // Connects on the next frame when a key is given.
        public static void Connect(string sdkKey)
        {
            PluginLoop.Post(() => IsConnected = !string.IsNullOrEmpty(sdkKey));
        }

        public static void GetCurrencyBalance()
        {
            PluginLoop.Post(() => OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, balance));
        }

        public static void SpendCurrency(int amount)
        {
            PluginLoop.Post(() =>
            {
                if (!IsConnected || amount <= 0 || amount > balance) { OnSpendCurrencyResponseFailure?.Invoke("Balance too low"); return; }
                balance -= amount;
                OnSpendCurrencyResponse?.Invoke(CurrencyName, balance);
            });
        }

        internal static void Earn(int amount) { balance += amount; }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentDismiss;

        readonly string name;
        bool ready;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }

        public string GetName() { return name; }

        public void RequestContent()
        {
            PluginLoop.Post(() =>
            {
                if (!TapjoyPlugin.IsConnected || string.IsNullOrEmpty(name)) { OnRequestFailure?.Invoke(this, "Not connected or no placement name"); return; }
                ready = true;
                OnRequestSuccess?.Invoke(this);
            });
        }

        public bool IsContentReady() { return ready; }

        public void ShowContent()
        {
            if (!ready) return;
            ready = false;
            bool earned = false;
            AdScreen.Open("Tapjoy offerwall: complete the offer for " + TapjoyPlugin.OfferAmount + " " + TapjoyPlugin.CurrencyName, float.PositiveInfinity, null,
                () => { if (!earned) { earned = true; TapjoyPlugin.Earn(TapjoyPlugin.OfferAmount); } },
                completed => OnContentDismiss?.Invoke(this));
        }
    }
}
