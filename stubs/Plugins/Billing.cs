// Stand-in for the phone's billing as VoxelBusters Native Plugins offer it (NPBinding.Billing): this machine has no store
// account, so a purchase answers FAILED (unpaid) on the next frame, and only what was paid here is owned and restored; the
// owned non-consumables are kept in persistentDataPath/PluginStandIns/billing_owned, as the store account keeps them.
// Test hook (also read by the OneStore adapter in AndroidJava.cs and the MolPay SDK stand-in): a test pays for one purchase by
// writing a line "<product id> [price]" into the file persistentDataPath/PluginStandIns/billing_paid before buying; each line
// pays once and is used up. Without that file nothing is paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }

    public class BillingProduct
    {
        public string ProductIdentifier;
        public bool IsConsumable;
    }

    public class BillingTransaction
    {
        public string ProductIdentifier;
        public string TransactionIdentifier;
        public string TransactionReceipt;
        public eBillingTransactionState TransactionState;
        public string Error;
    }

    public class Billing
    {
        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;
        public static event Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        // Non-consumables paid here (the store account's purchases).
        readonly List<BillingTransaction> owned = PluginLoop.ReadKept<List<BillingTransaction>>("billing_owned");

        public bool IsAvailable() { return true; }

        public bool IsProductPurchased(BillingProduct product)
        {
            return owned.Any(t => t.ProductIdentifier == product.ProductIdentifier);
        }

        public void BuyProduct(BillingProduct product)
        {
            var t = new BillingTransaction { ProductIdentifier = product.ProductIdentifier };
            if (TestPayments.Take(product.ProductIdentifier, out _))
            {
                t.TransactionState = eBillingTransactionState.PURCHASED;
                t.TransactionIdentifier = "GPA." + Guid.NewGuid().ToString("N");
                t.TransactionReceipt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(t.ProductIdentifier + ":" + t.TransactionIdentifier));
                if (!product.IsConsumable) { owned.Add(t); PluginLoop.WriteKept("billing_owned", owned); }
            }
            else
            {
                t.TransactionState = eBillingTransactionState.FAILED;
                t.Error = "UNPAID: the payment was not completed (" + product.ProductIdentifier + ")";
            }
            Console.Out.WriteLine("[Billing] " + t.ProductIdentifier + ": " + (t.Error ?? "paid"));   // what the store's sheet tells the player
            Console.Out.Flush();
            PluginLoop.Post(() => DidFinishProductPurchaseEvent?.Invoke(t));
        }

        public void RestorePurchases()
        {
            var restored = owned.Select(t => new BillingTransaction
            {
                ProductIdentifier = t.ProductIdentifier, TransactionIdentifier = t.TransactionIdentifier,
                TransactionReceipt = t.TransactionReceipt, TransactionState = eBillingTransactionState.RESTORED,
            }).ToArray();
            PluginLoop.Post(() => DidFinishRestoringPurchasesEvent?.Invoke(restored, null));
        }
    }
}

// The test hook above: payments a test made for the stores' stand-ins.
internal static class TestPayments
{
    static string FilePath { get { return PluginLoop.PhoneFile("billing_paid"); } }

    // Uses up the first line paying for this product; its price (0 when not given).
    public static bool Take(string productId, out int price)
    {
        price = 0;
        if (!File.Exists(FilePath)) return false;
        var lines = File.ReadAllLines(FilePath).ToList();
        int i = lines.FindIndex(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() == productId);
        if (i < 0) return false;
        var parts = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 1) int.TryParse(parts[1], out price);
        lines.RemoveAt(i);
        File.WriteAllLines(FilePath, lines);
        return true;
    }
}
