/// <summary>
/// Outcome of one purchase: success, already-owned flag, product key and message.
/// </summary>
public class PaymentResult
{
    public bool IsSuccess;
    public bool IsAlreadyPurchased;
    public string InAppProductKey;
    public string Message;
}
