// Stand-in for the MolPay Android SDK bridge, compiled into the game's assembly (it uses the game's MolPay.* data types). This
// device has no MolPay wallet, so a payment (with or without amount) answers unpaid on the next frame, except one a test pays for
// through the test hook of Billing.cs: the product is the payment's description before its reference ("arm_item_1100", or
// "Star" for a PIN top-up whose price in cents buys price / 100 * rate of it). The payments made are kept in
// PluginStandIns/molpay_payments, where a payment query finds them, as MolPay's server does.
using System;
using System.Collections;
using System.Collections.Generic;

public class MolPayAndroid
{
    private static MolPayAndroid _instance;
    private string _applicationCode;

    public static MolPayAndroid Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MolPayAndroid();
            }
            return _instance;
        }
    }

    public void Init(string secretKey, string applicationCode)
    {
        _applicationCode = applicationCode;
    }

    public IEnumerator Pay(MolPay.PayData data, Action<MolPay.PayResultData> resultAction)
    {
        yield return null;
        resultAction.InvokeIfNotNull(Result(data.ReferenceId, data.Description, 0f));
    }

    public IEnumerator PayWithOutAmount(MolPay.PayWithOutAmountData data, Action<MolPay.PayResultData> resultAction)
    {
        yield return null;
        resultAction.InvokeIfNotNull(Result(data.ReferenceId, data.Description, data.VirtualCurrencyRate));
    }

    public IEnumerator PaymentQuery(MolPay.PaymentQueryData data, Action<MolPay.PayResultData> resultAction)
    {
        yield return null;
        string paymentId;
        bool found = PluginLoop.ReadKept<Dictionary<string, string>>("molpay_payments").TryGetValue(data.ReferenceId, out paymentId);
        resultAction.InvokeIfNotNull(new MolPay.PayResultData
        {
            IsSuccess = found,
            PaymentId = found ? paymentId : string.Empty,
            ResultInfo = found ? "PAID" : "NOT FOUND: no payment " + data.ReferenceId
        });
    }

    // A payment paid by the test hook, else unpaid.
    private MolPay.PayResultData Result(string referenceId, string description, float virtualCurrencyRate)
    {
        int price;
        if (_applicationCode == null || !TestPayments.Take(description.Split(new[] { " (" }, StringSplitOptions.None)[0], out price))
        {
            return Unpaid(referenceId);
        }
        string paymentId = "MOL" + Guid.NewGuid().ToString("N");
        var payments = PluginLoop.ReadKept<Dictionary<string, string>>("molpay_payments");   // reference id -> payment id
        payments[referenceId] = paymentId;
        PluginLoop.WriteKept("molpay_payments", payments);
        Console.Out.WriteLine("[MolPay] " + referenceId + ": paid");
        Console.Out.Flush();
        return new MolPay.PayResultData
        {
            IsSuccess = true,
            PaymentId = paymentId,
            ResultInfo = "PAID",
            VirtualCurrencyAmount = (int)(price / 100f * virtualCurrencyRate)
        };
    }

    private MolPay.PayResultData Unpaid(string referenceId)
    {
        Console.Out.WriteLine("[MolPay] " + referenceId + ": not paid");   // what MolPay's payment page tells the player
        Console.Out.Flush();
        return new MolPay.PayResultData
        {
            IsSuccess = false,
            PaymentId = string.Empty,
            ResultInfo = _applicationCode == null ? "NOT INITIALIZED" : "UNPAID: the payment was not completed (" + referenceId + ")",
            VirtualCurrencyAmount = 0
        };
    }
}
