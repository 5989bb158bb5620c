// An int kept in memory XOR-ed with a per-instance key, so the plain value can't be searched for.
public struct D_Int32
{
    private static readonly System.Random KeyRandom = new System.Random();

    private int _key;
    private int _encrypted;

    public D_Int32(int value)
    {
        lock (KeyRandom)
        {
            _key = KeyRandom.Next(int.MinValue, int.MaxValue);
        }
        _encrypted = value ^ _key;
    }

    public int Value
    {
        get { return _encrypted ^ _key; }
    }

    public static implicit operator int(D_Int32 value)
    {
        return value.Value;
    }

    public static implicit operator D_Int32(int value)
    {
        return new D_Int32(value);
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
