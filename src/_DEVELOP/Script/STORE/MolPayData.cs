using System;

// MolPay payment data (MolPayStoreManager, MolPayAndroid)
public class MolPay
{
    public class PayData
    {
        public string ReferenceId;
        public string CustomerId;
        public int Amount;      // cent
        public string CurrencyCode;
        public string Description;
    }

    public class PayWithOutAmountData
    {
        public string ReferenceId;
        public string CustomerId;
        public string VirtualCurrencyName;
        public float VirtualCurrencyRate;
        public string Description;
    }

    public class PaymentQueryData
    {
        public string ReferenceId;
    }

    public class PayResultData
    {
        public bool IsSuccess;
        public string PaymentId;
        public string ResultInfo;
        public int VirtualCurrencyAmount;
    }

    public class MolPinPayResult
    {
        public bool IsSuccess;
        public int VirtualCurrencyAmount;
        public string Message;
    }

    // A new id for each payment
    public static string GenerateReferenceId()
    {
        return Guid.NewGuid().ToString("N");
    }

    public static string GetCustomerId()
    {
        return Net_ST.I.m_LoginId;
    }
}
