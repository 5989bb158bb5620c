// Read from BuildSettings.json by name ("Default" = the generic build).
public enum PublisherType
{
    Default,
    Beltenex,
    Beltenexmolpay,
    Garronoonstore,
    Lanlarel,
    Linevungle,
}

public enum BuildType
{
    Test,
    Live,
}
