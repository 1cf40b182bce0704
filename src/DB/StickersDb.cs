/*
 * Opens the plugin's database file in the plugin data storage directory and, on construction,
 * creates every collection holder against it. The DataBase lives in a static field, so a second
 * StickersDb replaces the reference that Dispose closes, while the collection classes keep the
 * collections they were given earlier.
 */
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.IO;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class StickersDb : IDisposable
    {
        /// <summary>
        /// Resolved once, when the type is first used, so the integration context must be available
        /// by then.
        /// </summary>
        private static readonly string _name = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "Stickers4Kitchen.db");

        private static DataBase _db;

        public StickersDb()
        {
            _db = new DataBase(_name, timeout: 1000);
            CreateCollections();
        }

        private static void CreateCollections()
        {
            try
            {
                // The holders in the DB folder catch their own errors, so a failure in one of them
                // does not stop the later calls.
                StoresColl.CreateCollection(_db);
                ActsToSendColl.CreateCollection(_db);
                ActsToCheckColl.CreateCollection(_db);
                StoreReportColl.CreateCollection(_db);
                NotSendedActsColl.CreateCollection(_db);
                ProductsByDepartmentsColl.CreateCollection(_db);
                LabelSizeHandler.CreateCollection(_db);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public void Dispose()
        {
            _db?.Dispose();
        }
    }
}
