/*
 * Holds one CorporateItemDtoes record, the stored stores data, as a snapshot that is replaced on
 * every write. Update clears the collection and then adds the new record, and Get returns the
 * first entity, or null when there is none or an error was logged.
 */
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.Linq;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class StoresColl
    {
        private const string _name = "StoresData";
        private static LiteDatabaseCollection<CorporateItemDtoes> _storesColl;

        public StoresColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _storesColl = dataBase.CreateNewCollection<CorporateItemDtoes>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static CorporateItemDtoes Get()
        {
            try
            {
                return _storesColl?.GetAllEntities()?.FirstOrDefault();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return null;
            }
        }

        internal static void Update(CorporateItemDtoes corporateItemDtoes)
        {
            try
            {
                // Removing everything first keeps at most one record stored; a failing write after
                // this leaves no record and Get returns null.
                Clear();
                _storesColl?.AddOrUpdate(corporateItemDtoes);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Clear()
        {
            _storesColl?.RemoveAll();
        }
    }
}
