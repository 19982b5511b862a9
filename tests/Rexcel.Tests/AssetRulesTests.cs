/*
 * Checks the rules AssetResource applies to typed text: bare ISINs get "isin/", FIGIs "figi/" and
 * currency codes "cash/", with spaces trimmed, codes upper-cased and the prefix lower-cased. Input
 * it cannot use throws ExplainedException with a non-empty explanation. Other tests cover equality
 * ignoring the key, metal detection, and a proxy file that swaps one asset for another. That file
 * is emptied in finally because AssetProxyConfig is shared by every test.
 */
using System.Collections.Generic;
using Ixdaria.Rexcel.Common.Asset;
using Ixdaria.Rexcel.Common.Config.AssetProxy;
using Ixdaria.Rexcel.Common.Error;
using Xunit;

namespace Rexcel.Tests
{
    /// <summary>The rules the clients rest on: what a user types becomes the id the API takes.</summary>
    [Collection("api")]
    public class AssetRulesTests
    {
        [Theory]
        [InlineData("ch0012032048", "isin/CH0012032048")]
        [InlineData("BBG000BLNNH6", "figi/BBG000BLNNH6")]
        [InlineData(" chf ", "cash/CHF")]
        [InlineData("Cash/eur", "cash/EUR")]
        public void UserInputBecomesApiId(string typed, string id)
        {
            Assert.Equal(id, new AssetResource(typed).Resource);
        }

        [Theory]
        [InlineData("ROG")]
        [InlineData("ticker/ROG")]
        [InlineData("isin/")]
        public void InvalidInputIsExplained(string typed)
        {
            var error = Assert.Throws<ExplainedException>(() => new AssetResource(typed));
            Assert.NotEmpty(error.Explanation);
        }

        [Fact]
        public void EqualityIgnoresTheKeyWhichFallsBackToTheResource()
        {
            // The second argument is the key; with none given, Key equals the resource.
            var keyed = new AssetResource("CH0012032048", "3");
            var plain = new AssetResource("isin/CH0012032048");

            Assert.Equal(plain, keyed);
            Assert.Equal("3", keyed.Key);
            Assert.Equal("isin/CH0012032048", plain.Key);
        }

        [Fact]
        public void MetalsAreCurrenciesThatAreMetals()
        {
            Assert.True(new AssetResource("XAU").IsMetal());
            Assert.False(new AssetResource("CHF").IsMetal());
            Assert.Contains("JPY", Currency.IsoCurrencies);
            Assert.DoesNotContain("XXX", Currency.IsoCurrencies);
        }

        [Fact]
        public void ProxyFromTheProxyFileReplacesTheAsset()
        {
            AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy> { new AssetProxy("DE0007164600", "CH0012032048") });
            // Reloads from the saved file, so the next AssetResource sees the new proxy.
            AssetProxyConfig.Instance.LoadAssets();
            try
            {
                var proxied = new AssetResource("isin/DE0007164600");
                Assert.True(proxied.IsProxyAsset());
                Assert.Equal("isin/CH0012032048", proxied.Resource);
                Assert.False(new AssetResource("CH0012032048").IsProxyAsset());
            }
            finally
            {
                AssetProxyConfig.Instance.SaveAssets(new List<AssetProxy>());
            }
        }
    }
}
