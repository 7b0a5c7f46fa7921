// A store product as IapUtil hands it to Lua: the SKU, its price text and currency (from the store's SKU list).
public class ProductInfo
{
    public string productIdentifier;
    public string formattedPrice;
    public string currencyCode;
}
