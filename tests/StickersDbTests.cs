/*
 * Exercises StickersDb persistence. Each test opens the database through TestHost.OpenDb and works
 * on it through the static ActsToSendColl, ActsToCheckColl and LabelSizeHandler. Some tests reopen
 * the database to show that data outlived the previous instance. All tests share one data
 * directory for the run, so rows stored by one test stay visible to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;
using LormeDor.Plugins.Stickers4Kitchen.Labels;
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

            // A second StickersDb over the same directory must find the act by its guid, with the
            // decimal count and the weight flag intact.
            using (TestHost.OpenDb())
            {
                var act = ActsToSendColl.CheckAct(guid);
                var product = Assert.Single(act.Products);
                Assert.Equal(TestHost.Soup.Id.ToString(), product.ProductId);
                Assert.Equal(1.5m, product.Count);
                Assert.True(product.IsWeightProduct);
            }
        }

        [Fact]
        public void ChosenLabelSizeIsKeptInDatabase()
        {
            using (TestHost.OpenDb())
            {
                // Built without a size, the handler is expected to expose 120 by 60 here. Built
                // with a size, it sets the static LabelSize.
                new LabelSizeHandler();
                Assert.Equal((120, 60), LabelSizeHandler.LabelSize);
                new LabelSizeHandler(new LabelSize(210, 80));
                Assert.Equal((210, 80), LabelSizeHandler.LabelSize);
            }

            // Resetting the static value means the next assertion can only pass if the size was
            // read back from the database.
            LabelSizeHandler.LabelSize = (0, 0);
            using (TestHost.OpenDb())
            {
                new LabelSizeHandler();
                Assert.Equal((210, 80), LabelSizeHandler.LabelSize);
            }
        }

        [Fact]
        public void SessionCloseDeletesOnlyActsThatGotDocumentNumber()
        {
            using (TestHost.OpenDb())
            {
                // Acts saved by other tests in the same data directory would otherwise still show
                // up in GetAll.
                ActsToSendColl.Clear();
                var sent = Guid.NewGuid();
                var unsent = Guid.NewGuid();
                foreach (var guid in new[] { sent, unsent })
                {
                    ActsToSendColl.CheckAndAdd(new NewActCache
                    {
                        GuidCache = guid.ToString(),
                        Products = new List<Product> { new Product { ProductId = TestHost.Soup.Id.ToString(), Count = 1 } }
                    }, guid);
                }
                // Only the sent act gets a document code, and that is what makes DeleteSendAct
                // remove it and keep the other.
                ActsToCheckColl.CheckAndAdd(new ActCodeCache { Code = "7", GuidCache = sent.ToString() }, sent);

                ActsToSendColl.DeleteSendAct();

                Assert.Equal(new[] { unsent.ToString() }, ActsToSendColl.GetAll().Select(a => a.GuidCache));
            }
        }
    }
}
