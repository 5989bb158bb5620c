using System;
using System.Collections;

// Bridge to the MolPay Android SDK. Members only for now: no payment is made, nothing calls back.
public class MolPayAndroid
{
    private static MolPayAndroid _instance;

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
    }

    public IEnumerator Pay(MolPay.PayData data, Action<MolPay.PayResultData> resultAction)
    {
        yield break;
    }

    public IEnumerator PayWithOutAmount(MolPay.PayWithOutAmountData data, Action<MolPay.PayResultData> resultAction)
    {
        yield break;
    }

    public IEnumerator PaymentQuery(MolPay.PaymentQueryData data, Action<MolPay.PayResultData> resultAction)
    {
        yield break;
    }
}
