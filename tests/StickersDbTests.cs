using System;
using System.Collections.Generic;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Xunit;

namespace Stickers4Kitchen.Tests
{
    public class StickersDbTests
    {
        [Fact]
        public void SavedActIsReadBackAfterTheDatabaseIsOpenedAgain()
        {
            var guid = Guid.NewGuid();
            using (TestHost.OpenDb())
            {
                ActsToSendColl.CheckAndAdd(new NewActCache
                {
                    GuidCache = guid.ToString(),
                    SendDateTime = DateTime.Now,
                    Products = new List<Product> { new Product { ProductId = TestHost.Soup.Id.ToString(), Count = 1.5m, IsWeightProduct = true } }
                }, guid);
            }

            using (TestHost.OpenDb())
            {
                var act = ActsToSendColl.CheckAct(guid);
                var product = Assert.Single(act.Products);
                Assert.Equal(TestHost.Soup.Id.ToString(), product.ProductId);
                Assert.Equal(1.5m, product.Count);
                Assert.True(product.IsWeightProduct);
            }
        }
    }
}
