/*
 * Runs the plugin's server-facing jobs against the IikoServer stub: sending a production act and
 * finding it in the store report, checking stores with the server up and down, draining the queue
 * of unsent acts, building the priced menu, switching offline mode on and off, and logging in with
 * a wrong password. WithServerDown stops the stub for one action and restarts it in finally, so
 * later tests find it running. The tests share static state such as
 * PluginContext.Operations.Messages, the plugin settings and the server's store list, so each test
 * clears or restores what it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LormeDor.Plugins.Stickers4Kitchen;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Exceptions;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;
using LormeDor.Plugins.Stickers4Kitchen.Helpers;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Properties;
using LormeDor.Plugins.Stickers4Kitchen.Timers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Xunit;

namespace Stickers4Kitchen.Tests
{
    public class IikoServerJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test opens its own database
        /// handle through TestHost and closes it in Dispose.
        /// </summary>
        private readonly StickersDb _db = TestHost.OpenDb();

        public void Dispose() => _db.Dispose();

        [Fact]
        public void SentDocumentGetsNumberAndIsListedInStoreReport()
        {
            var guid = Guid.NewGuid();
            // The act uses the stores and conception from the settings; Valid being true means the
            // server accepted it and assigned DocumentNumber.
            var result = ApiClient.Instance.ProductionDocument(Document(TestHost.Soup));
            Assert.True(result.Valid);
            // Stores the act's number with its cache guid; the last assertion reads the guid back
            // using the number taken from the report row.
            ActsToCheckColl.CheckAndAdd(new ActCodeCache { Code = result.DocumentNumber, GuidCache = guid.ToString() }, guid);

            // Assert.Single with a filter requires exactly one report row with this number, so an
            // act listed twice fails the test.
            var row = Assert.Single(ApiClient.Instance.GetStoreReport().StoreReportItemDto, i => i.DocumentNum == result.DocumentNumber);
            Assert.True(row.Incoming);
            Assert.Equal(TestHost.Soup.Id.ToString(), row.Product);
            Assert.Equal(guid.ToString(), ActsToCheckColl.Get(row.DocumentNum).GuidCache);
        }

        [Fact]
        public void StoresAreCheckedOnServerAndInSavedStoresWhenServerIsDown()
        {
            // With the server running, the stores in the settings must first pass the check.
            Assert.True(SettingsHelper.StoresDataCorrect());

            // Removing the target store from the stub makes the server-side check fail; finally
            // adds it back so later tests still see it.
            TestHost.Server.Stores.Remove(Settings.Default.StoreTo);
            try
            {
                Assert.False(SettingsHelper.StoresDataCorrect());
            }
            finally
            {
                TestHost.Server.Stores.Add(Settings.Default.StoreTo);
            }

            // With the server stopped, the check must still pass from the saved stores, and
            // clearing StoresColl must then make it fail.
            WithServerDown(() =>
            {
                Assert.True(SettingsHelper.StoresDataCorrect());
                StoresColl.Clear();
                Assert.False(SettingsHelper.StoresDataCorrect());
            });
        }

        [Fact]
        public void QueuedDocumentsAreSentAndRefusedOneStaysQueued()
        {
            // Starts from an empty queue, so the final assertion sees only the two acts added
            // here.
            NotSendedActsColl.Clear();
            var sent = new NotSendedAct(Guid.NewGuid().ToString(), Document(TestHost.Soup), Document(TestHost.Soup).Items.Item);
            // The Compote act is expected to be refused by the server, so it must stay in the
            // queue after each run.
            var refused = new NotSendedAct(Guid.NewGuid().ToString(), Document(TestHost.Compote), Document(TestHost.Compote).Items.Item);
            NotSendedActsColl.AddOrUpdate(refused);
            // A failed ping with the server stopped puts the plugin into offline mode, so the
            // queue runs below have a switch back to online to announce.
            WithServerDown(() => ApiClient.Instance.Ping());
            PluginContext.Operations.Messages.Clear();

            // With only the act that the server refuses in the queue, the run must not announce a
            // return to online mode.
            SendActsTimer.TryUnloadQueueDocs();
            Assert.DoesNotContain(PluginContext.Operations.Messages, m => m.StartsWith("Плагин перешел в онлайн режим"));

            // After the accepted act is queued and the queue is run again, only the refused act
            // may remain. The accepted act must move to ActsToCheckColl, and the online message
            // must appear.
            NotSendedActsColl.AddOrUpdate(sent);
            SendActsTimer.TryUnloadQueueDocs();

            Assert.Equal(new[] { refused.CacheGuid }, NotSendedActsColl.GetAll().Select(a => a.CacheGuid));
            Assert.True(ActsToCheckColl.Contains(Guid.Parse(sent.CacheGuid)));
            Assert.False(ActsToCheckColl.Contains(Guid.Parse(refused.CacheGuid)));
            Assert.Contains(PluginContext.Operations.Messages, m => m.StartsWith("Плагин перешел в онлайн режим"));
        }

        [Fact]
        public void MenuHoldsProductsPricedForDepartmentInIncludedGroups()
        {
            // Only Soup is expected among the active products, and the hierarchical menu is
            // expected to list the Kitchen group before Soup.
            Assert.Equal(new[] { TestHost.Soup.Id }, MenuHandler.GetActiveByRestaurantSectionProducts().Select(p => p.Id));
            var menu = MenuHandler.GetHierarchicalMenu();
            Assert.Equal(new[] { TestHost.Kitchen.Id, TestHost.Soup.Id }, menu.Select(m => m.Id));

            // With the server stopped, the same product list must still come back, so the result
            // cannot depend on a price query made at that moment.
            WithServerDown(() =>
                Assert.Equal(new[] { TestHost.Soup.Id }, MenuHandler.GetActiveByRestaurantSectionProducts().Select(p => p.Id)));
        }

        [Fact]
        public void OfflineModeIsSetOnceWhenServerIsDownAndClearedWhenItAnswers()
        {
            // A first ping with the server up leaves the plugin online; the messages are cleared
            // so that the count below includes only what this test causes.
            Assert.True(ApiClient.Instance.Ping());
            PluginContext.Operations.Messages.Clear();

            WithServerDown(() =>
            {
                Assert.False(ApiClient.Instance.Ping());
                Assert.True(Stickers4KitchenPlugin.IsOfflineMode);
                // A second failed ping must not add a second message: Assert.Single shows the loss
                // of connection was announced once.
                Assert.False(ApiClient.Instance.Ping());
                Assert.Single(PluginContext.Operations.Messages, m => m.StartsWith("Нет связи с сервером"));
            });

            Assert.True(ApiClient.Instance.Ping());
            Assert.False(Stickers4KitchenPlugin.IsOfflineMode);
        }

        [Fact]
        public void WrongPasswordIsShownAndNothingIsLoaded()
        {
            // Settings.Default is shared by all tests, so the password written through the indexer
            // is put back in finally before other tests log in.
            var password = Settings.Default.IikoPassword;
            Settings.Default["IikoPassword"] = "wrong";
            try
            {
                PluginContext.Operations.Messages.Clear();
                // When the login is refused, GetStoreReport returns null and shows the server's
                // text as a message, while ProductionDocument throws IikoApiClientException.
                Assert.Null(ApiClient.Instance.GetStoreReport());
                Assert.Contains("Неверный логин или пароль", PluginContext.Operations.Messages);
                Assert.Throws<IikoApiClientException>(() => ApiClient.Instance.ProductionDocument(Document(TestHost.Soup)));
            }
            finally
            {
                Settings.Default["IikoPassword"] = password;
            }
        }

        private static void WithServerDown(Action action)
        {
            TestHost.Server.Stop();
            try
            {
                action();
            }
            finally
            {
                TestHost.Server.Start();
            }
        }

        /// <summary>
        /// Builds a one-line act for two units of the product, with the stores and conception from
        /// the settings, dated today at 10:00 and with the plugin class name as its comment.
        /// </summary>
        private static ProductionDocumentModel Document(IProduct product) => new ProductionDocumentModel
        {
            StoreFrom = Settings.Default.StoreFrom,
            StoreTo = Settings.Default.StoreTo,
            DateIncoming = DateTime.Today.AddHours(10),
            Status = "PROCESSED",
            Conception = Settings.Default.Conception,
            Items = new Items { Item = new List<Item> { new Item { Num = 0, Product = product.Id.ToString(), Amount = 2 } } },
            Comment = nameof(Stickers4KitchenPlugin)
        };
    }
}
