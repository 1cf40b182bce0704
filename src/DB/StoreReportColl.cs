/*
 * Keeps a single StoreReportItemDtoes snapshot in a static collection. Update clears the
 * collection before writing the new report, and Get returns the first stored entity. Errors are
 * logged, and Get returns null on failure or when nothing is stored.
 */
using LormeDor.Plugins.Stickers4Kitchen.Models;
using System;
using System.Linq;
using Get.Common.Cache;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class StoreReportColl
    {
        private const string _name = "StoreReport";
        private static LiteDatabaseCollection<StoreReportItemDtoes> _storeReportColl;

        public StoreReportColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _storeReportColl = dataBase.CreateNewCollection<StoreReportItemDtoes>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static StoreReportItemDtoes Get()
        {
            try
            {
                // Null when the collection is empty or was never created.
                return _storeReportColl?.GetAllEntities()?.FirstOrDefault();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return null;
            }
        }

        internal static void Update(StoreReportItemDtoes storeReport)
        {
            try
            {
                // Clearing before adding keeps at most one report, so FirstOrDefault in Get sees
                // the latest one; if the write then fails, the collection is left empty.
                Clear();
                _storeReportColl?.AddOrUpdate(storeReport);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Clear()
        {
            _storeReportColl?.RemoveAll();
        }
    }
}
