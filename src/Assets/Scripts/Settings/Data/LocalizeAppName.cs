// App name per language (build-time only)
public class LocalizeAppName
{
    public string Language;
    public string Name;
}
