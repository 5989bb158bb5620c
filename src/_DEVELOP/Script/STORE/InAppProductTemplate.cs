public enum ProductBuyType
{
    Consumable,
    NonConsumable,
}

// OneStore purchase history status codes (compared by name)
public enum PurchaseHistoryStatus
{
    PH00,
}

public class InAppProductTemplate
{
    public string Key;
    public string PlatformSku;
    public ProductBuyType Type;
    public int PriceUsd;    // cent
    public int PriceKrw;

    public string GetMolpayDescription(string referenceId)
    {
        return string.Format("{0} ({1})", Key, referenceId);
    }
}
