/// <summary>
/// Per-product outcome of a restore or history check: success, message and product key.
/// </summary>
public class RestoreProductParam
{
    public bool IsSuccess;
    public string Message;
    public string InAppProductKey;
}
