using System.Collections.Generic;
using Newtonsoft.Json;

public class GameSettings
{
    public string MolPaySecretKey;
    public string MolPayApplicationCode;

    public List<InAppProductTemplate> InAppProducts = new List<InAppProductTemplate>();

    private Dictionary<string, InAppProductTemplate> _inAppProductTable;

    [JsonIgnore] // built from InAppProducts
    public Dictionary<string, InAppProductTemplate> InAppProductTable
    {
        get
        {
            if (_inAppProductTable == null)
            {
                _inAppProductTable = new Dictionary<string, InAppProductTemplate>();
                foreach (var product in InAppProducts)
                {
                    _inAppProductTable[product.Key] = product;
                }
            }
            return _inAppProductTable;
        }
    }
}
