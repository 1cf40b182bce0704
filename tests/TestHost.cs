/*
 * Stands in for the host before the plugin loads, all in a static constructor that runs on first
 * use. It copies App.config settings into Settings.Default, builds a small product tree, points
 * plugin storage at a fresh temporary folder and starts a stub iiko server with stores and prices.
 * The other test classes reach the database and the printer through it. Because this state is
 * static and shared, test parallelization is turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using LormeDor.Plugins.Stickers4Kitchen;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Properties;
using Resto.Front.Api;
using Resto.Front.Api.Host;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Stickers4Kitchen.Tests
{
    /// <summary>
    /// То, что делает iikoFront до загрузки плагина: настройки из App.config, папка данных, номенклатура, подразделение;
    /// и сервер iiko.
    /// </summary>
    internal static class TestHost
    {
        internal static readonly ProductGroup Kitchen;
        internal static readonly ProductGroup Soups;
        internal static readonly ProductGroup Bar;
        internal static readonly Product Soup;
        internal static readonly Product Compote;
        internal static readonly Product Lemonade;
        internal static readonly IikoServer Server;

        static TestHost()
        {
            // Mono ищет applicationSettings не в файле конфигурации домена, а рядом со своей System.dll:
            // значения из App.config передаются в Settings так, как это делает .NET Framework.
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/" + typeof(Settings).FullName);
            foreach (SettingElement setting in section.Settings)
            {
                // SerializedValue takes the inner XML for Xml-serialized settings such as
                // collections, and the inner text for plain values. PropertyValue then turns it
                // into the typed value that is stored.
                Settings.Default[setting.Name] = new SettingsPropertyValue(Settings.Default.Properties[setting.Name])
                {
                    SerializedValue = setting.SerializeAs == SettingsSerializeAs.Xml ? setting.Value.ValueXml.InnerXml : setting.Value.ValueXml.InnerText
                }.PropertyValue;
            }

            // Kitchen's id comes from the first configured IncludedInMenuProductGroupIds entry.
            // Soup and Compote sit under Kitchen, while Lemonade sits under the separate Bar
            // group.
            Kitchen = new ProductGroup { Id = Guid.Parse(Settings.Default.IncludedInMenuProductGroupIds[0]), Name = "Кухня" };
            Soups = new ProductGroup { Name = "Супы", Parent = Kitchen };
            Bar = new ProductGroup { Name = "Бар" };
            Soup = new Product { Name = "Борщ", Parent = Soups };
            Compote = new Product { Name = "Компот", Parent = Kitchen };
            Lemonade = new Product { Name = "Лимонад", Parent = Bar };

            // A new guid folder per run gives an empty data directory, which every StickersDb
            // opened during the run shares.
            PluginContext.Integration.DataStorageDirectoryPath = Directory.CreateDirectory(
                Path.Combine(Path.GetTempPath(), "Stickers4Kitchen.Tests", Guid.NewGuid().ToString())).FullName;
            PluginContext.Operations.ProductGroups.AddRange(new[] { Kitchen, Soups, Bar });
            PluginContext.Operations.Products.AddRange(new[] { Soup, Compote, Lemonade });
            PluginContext.Operations.HostRestaurant.DepartmentId = Guid.NewGuid();

            Server = new IikoServer(Settings.Default.IikoAddresServer, Settings.Default.IikoLogin, Settings.Default.IikoPassword);
            Server.Stores.AddRange(new[] { Settings.Default.StoreFrom, Settings.Default.StoreTo });
            // Prices are keyed by the department id set above. Soup and Lemonade are priced, and
            // Compote is not.
            Server.Prices[PluginContext.Operations.HostRestaurant.DepartmentId.ToString()] =
                new List<string> { Soup.Id.ToString(), Lemonade.Id.ToString() };
            Server.Start();
        }

        private static readonly Lazy<Printer> KitchenPrinter = new Lazy<Printer>(() => new Printer());

        internal static StickersDb OpenDb() => new StickersDb();

        // Плагин подключает принтеры один раз, при запуске.
        internal static void ConnectPrinters() => _ = KitchenPrinter.Value;
    }
}
