using LormeDor.Plugins.Stickers4Kitchen.Models;
using System;
using System.Linq;
using Get.Common.Cache;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class StoreRepotColl
    {
        private const string _name = "StoreReport";
        private static LiteDatabaseCollection<StoreReportItemDtoes> _storeRepotColl;

        public StoreRepotColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _storeRepotColl = dataBase.CreateNewCollection<StoreReportItemDtoes>(_name);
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
                return _storeRepotColl?.GetAllEntities()?.FirstOrDefault();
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
                Clear();
                _storeRepotColl?.AddOrUpdate(storeReport);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Clear()
        {
            _storeRepotColl?.RemoveAll();
        }
    }
}
