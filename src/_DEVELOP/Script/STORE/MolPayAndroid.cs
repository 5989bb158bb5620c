using System;
using System.Collections;

// Stand-in for the MolPay Android SDK bridge: this device has no MolPay wallet, so a payment (with or without amount) answers
// unpaid on the next frame, and a payment query finds no payment.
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
        resultAction.InvokeIfNotNull(Unpaid(data.ReferenceId));
    }

    public IEnumerator PayWithOutAmount(MolPay.PayWithOutAmountData data, Action<MolPay.PayResultData> resultAction)
    {
        yield return null;
        resultAction.InvokeIfNotNull(Unpaid(data.ReferenceId));
    }

    public IEnumerator PaymentQuery(MolPay.PaymentQueryData data, Action<MolPay.PayResultData> resultAction)
    {
        yield return null;
        resultAction.InvokeIfNotNull(new MolPay.PayResultData
        {
            IsSuccess = false,
            PaymentId = string.Empty,
            ResultInfo = "NOT FOUND: no payment " + data.ReferenceId
        });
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
