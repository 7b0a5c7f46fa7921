/*
 * Table-driven checks of IapUtil's rules: gems per product id, which ids are subscriptions, the
 * price for a gem count, and which listed store product sells a gem count.
 */
using System.Collections.Generic;
using Prime31;
using Xunit;

// Product, gem and price rules of IapUtil
public class IapRulesTests
{
    [Theory]
    [InlineData("10gems2", 100)]
    [InlineData("50gems2", 500)]
    [InlineData("100gems2", 1100)]
    [InlineData("240gems2", 2500)]
    [InlineData("375gems2", 3750)]
    [InlineData("665gems2", 7500)]
    [InlineData("1600gems2", 18000)]
    [InlineData("30days", 0)]
    public void GemsOfAProduct(string product_id, int gems)
    {
        // A product without a gem amount, such as 30days, gives 0.
        Assert.Equal(gems, IapUtil.GetGemByProductId(product_id));
    }

    [Theory]
    [InlineData("30days", true)]
    [InlineData("2037days", true)]
    [InlineData("50gems2", false)]
    public void SubscriptionsAreTheDaysProducts(string product_id, bool subscription)
    {
        Assert.Equal(subscription, IapUtil.IsSubScriptProduct(product_id));
    }

    [Theory]
    [InlineData(100, 0.99f)]
    [InlineData(2500, 19.99f)]
    [InlineData(3750, 29.99f)]
    [InlineData(18000, 99.99f)]
    [InlineData(42, 0.99f)]
    public void PriceOfTheGems(int gems, float price)
    {
        // A gem count not in the other rows, 42, gives the lowest price, 0.99.
        Assert.Equal(price, IapUtil.RealGemsToPrice(gems));
    }

    [Fact]
    public void ProductOfTheGems()
    {
        IapUtil.m_product_list = null;      // before the store's inventory arrives
        Assert.Null(IapUtil.GetProductByGems(100));
        Assert.False(IapUtil.HasProduct("10gems2"));
        IapUtil.m_product_list = new List<GoogleSkuInfo>
        {
            new GoogleSkuInfo("10gems2", "US$0.99"), new GoogleSkuInfo("100gems2", "US$9.99"), new GoogleSkuInfo("1600gems2", "US$99.99")
        };
        try
        {
            Assert.Equal("10gems2", IapUtil.GetProductByGems(100).productIdentifier);
            Assert.Equal("100gems2", IapUtil.GetProductByGems(1100).productIdentifier);
            Assert.Equal("US$99.99", IapUtil.GetProductByGems(18000).formattedPrice);
            // 500 gems belong to 50gems2, which the list lacks, so no product is found.
            Assert.Null(IapUtil.GetProductByGems(500));
        }
        finally
        {
            // The list is static, so it is cleared even when an assertion fails.
            IapUtil.m_product_list = null;
        }
    }
}
