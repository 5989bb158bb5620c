// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject / AndroidJavaClass) with the few Java classes the game names:
// the Unity activity (its package manager and launching other apps), the install-referrer receiver and the OneStore billing adapter.
// They answer through UnitySendMessage, as on a phone. What the phone holds is in files under
// persistentDataPath/PluginStandIns: packages.list (the other apps installed, one package a line) and install_referrer (what the
// store's install broadcast left; none for a build installed outside a store).
// OneStore: no payment is made, except one a test pays for through the test hook described in Billing.cs; the purchases paid
// are kept in PluginStandIns/onestore_purchases and answered in the purchase history, as the OneStore account keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly object[] ctorArgs;
        bool disposed;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; ctorArgs = args ?? new object[0]; JavaSide.Construct(this); }

        public void Call(string methodName, params object[] args) { JavaSide.Invoke(this, methodName, args ?? new object[0], false); }
        public T Call<T>(string methodName, params object[] args) { return Cast<T>(JavaSide.Invoke(this, methodName, args ?? new object[0], false)); }
        public void CallStatic(string methodName, params object[] args) { JavaSide.Invoke(this, methodName, args ?? new object[0], true); }
        public T GetStatic<T>(string fieldName) { return Cast<T>(JavaSide.GetStatic(this, fieldName)); }

        public void Dispose() { disposed = true; }

        static T Cast<T>(object o) { return o is T t ? t : default(T); }

        public override string ToString() { return className + (disposed ? " (disposed)" : ""); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The Java side: a few classes, each answering as its Android code would.
    internal static class JavaSide
    {
        const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        const string Referrer = "com.pelnono.skeleton.androidnativelibrary.InstallReferrerReceiver";
        const string OneStore = "com.onestore.iap.unity.RequestAdapter";
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string PackageManager = "android.content.pm.PackageManager";
        const string Intent = "android.content.Intent";

        static AndroidJavaObject activity;

        public static void Construct(AndroidJavaObject o)
        {
            if (o.className == OneStore) Debug.Log("[Java] OneStore adapter for '" + Arg(o.ctorArgs, 0) + "'");
        }

        public static object GetStatic(AndroidJavaObject o, string field)
        {
            if (o.className == UnityPlayer && field == "currentActivity")
                return activity ?? (activity = new AndroidJavaObject(Activity));
            return Unknown(o, field);
        }

        public static object Invoke(AndroidJavaObject o, string method, object[] args, bool isStatic)
        {
            switch (o.className + "." + method)
            {
                case UnityPlayer + ".UnitySendMessage": SendMessage(Arg(args, 0), Arg(args, 1), Arg(args, 2)); return null;
                case Referrer + ".setContext": return null;
                case Referrer + ".getReferrerString":
                    {
                        string saved = PluginLoop.PhoneFile("install_referrer");
                        SendMessage(Arg(args, 0), Arg(args, 1), File.Exists(saved) ? File.ReadAllText(saved).Trim() : "");
                        return null;
                    }
                case Activity + ".getPackageManager": return new AndroidJavaObject(PackageManager);
                case PackageManager + ".getLaunchIntentForPackage":
                    {
                        string list = PluginLoop.PhoneFile("packages.list");
                        bool installed = File.Exists(list) && File.ReadAllLines(list).Any(l => l.Trim() == Arg(args, 0));
                        return installed ? new AndroidJavaObject(Intent, Arg(args, 0)) : null;
                    }
                case Activity + ".startActivity":
                    Console.Out.WriteLine("[Launch] " + Arg((args.Length > 0 ? args[0] as AndroidJavaObject : null)?.ctorArgs, 0));
                    Console.Out.Flush();
                    return null;
                case OneStore + ".requestProductInfo": return OneStoreCommand(o, "request_product_info", new JArray());
                case OneStore + ".requestPurchaseHistory":
                    {
                        // The purchases paid here among the ids asked, each of its kind in the app's catalog (its product table).
                        var ids = (string[])args[2];
                        var catalog = JObject.Parse(Resources.Load<TextAsset>("Settings/GameSettings").text)["InAppProducts"];
                        var paid = PluginLoop.ReadKept<List<string>>("onestore_purchases").Where(ids.Contains).Distinct();
                        return OneStoreCommand(o, "request_purchase_history", new JArray(paid.Select(id => new JObject
                        {
                            ["id"] = id, ["status"] = new JObject { ["code"] = "PH00" },
                            ["kind"] = catalog.Any(p => (string)p["PlatformSku"] == id && (string)p["Type"] == "NonConsumable") ? "non-consumable" : "consumable",
                        })));
                    }
                case OneStore + ".requestPayment":
                    if (TestPayments.Take(Arg(args, 1), out int price)) return OneStorePaid(o, Arg(args, 1), price);
                    Console.Out.WriteLine("[OneStore] " + Arg(args, 1) + ": not paid");   // what OneStore's payment screen tells the player
                    Console.Out.Flush();
                    // There is no OneStore client on this device: the payment is never made.
                    SendMessage(Arg(o.ctorArgs, 0), "PaymentError", new JObject
                    {
                        ["method"] = "request_payment",
                        ["result"] = new JObject { ["code"] = "9100", ["message"] = "UNPAID: the payment was not completed (" + Arg(args, 1) + ")" },
                    }.ToString(Newtonsoft.Json.Formatting.None));
                    return null;
                case OneStore + ".exit": return null;
            }
            return Unknown(o, method);
        }

        // Product info (none: the store lists no products of this app) and purchase history.
        static object OneStoreCommand(AndroidJavaObject o, string method, JArray products)
        {
            SendMessage(Arg(o.ctorArgs, 0), "CommandResponse", new JObject
            {
                ["method"] = method,
                ["result"] = new JObject { ["code"] = "0000", ["message"] = "", ["count"] = products.Count, ["product"] = products },
            }.ToString(Newtonsoft.Json.Formatting.None));
            return null;
        }

        // A payment a test made (Billing.cs test hook): the receipt of that one product at that price.
        static object OneStorePaid(AndroidJavaObject o, string productId, int price)
        {
            string txid = "TX" + Guid.NewGuid().ToString("N");
            Console.Out.WriteLine("[OneStore] " + productId + ": paid");
            Console.Out.Flush();
            var paid = PluginLoop.ReadKept<List<string>>("onestore_purchases");
            paid.Add(productId);
            PluginLoop.WriteKept("onestore_purchases", paid);
            SendMessage(Arg(o.ctorArgs, 0), "PaymentResponse", new JObject
            {
                ["method"] = "request_payment",
                ["result"] = new JObject
                {
                    ["code"] = "0000", ["message"] = "", ["txid"] = txid,
                    ["receipt"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(productId + ":" + price + ":" + txid)),
                    ["count"] = 1, ["product"] = new JArray(new JObject { ["id"] = productId, ["price"] = price.ToString() }),
                },
            }.ToString(Newtonsoft.Json.Formatting.None));
            return null;
        }

        static object Unknown(AndroidJavaObject o, string member)
        {
            Debug.LogWarning("[Java] no such member here: " + o.className + "." + member);
            return null;
        }

        static string Arg(object[] args, int i) { return args != null && i < args.Length && args[i] != null ? args[i].ToString() : ""; }

        // UnitySendMessage: delivered on the main thread, on the next frame.
        static void SendMessage(string goName, string method, string text)
        {
            PluginLoop.Post(() =>
            {
                GameObject go = GameObject.Find(goName);
                if (go == null) { Debug.LogError("UnitySendMessage: object " + goName + " not found"); return; }
                go.SendMessage(method, text);
            });
        }
    }
}
