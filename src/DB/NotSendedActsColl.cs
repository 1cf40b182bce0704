/*
 * Persists NotSendedAct records keyed by the Guid parsed from each record's CacheGuid string, in a
 * static collection opened by CreateCollection. Contains and TryGet look records up by that Guid,
 * GetAll returns every record, and writes and removals take the record itself and work out the key
 * from it. Every member except Clear logs exceptions, giving false or an empty list in place of a
 * result.
 */
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class NotSendedActsColl
    {
        private const string _name = "NotSendedActs";
        private static LiteDatabaseCollection<Guid, NotSendedAct> _notSendedActs;

        public NotSendedActsColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _notSendedActs = dataBase.CreateNewCollection<Guid, NotSendedAct>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static bool Contains(Guid idDoc)
        {
            try
            {
                return _notSendedActs?.Contains(idDoc) ?? false;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return false;
            }
        }

        internal static bool TryGet(Guid idDoc, out NotSendedAct act)
        {
            // Set before the try so the out parameter has a value on every path, including the
            // catch.
            act = null;
            try
            {
                // When the collection is null, ?? yields false and act stays null.
                return _notSendedActs?.TryGetById(idDoc, out act) ?? false;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return false;
            }
        }

        internal static List<NotSendedAct> GetAll()
        {
            try
            {
                return _notSendedActs?.GetAllEntities() ?? new List<NotSendedAct>();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return new List<NotSendedAct>();
            }
        }

        internal static void AddOrUpdate(NotSendedAct act)
        {
            try
            {
                // A null or malformed CacheGuid throws here; the catch logs it and nothing is
                // stored.
                var guid = Guid.Parse(act.CacheGuid);
                // This line reads the collection without ?., so an uncreated collection throws
                // here and is logged before the guarded write below is reached.
                if (_notSendedActs.Contains(guid))
                {
                    _notSendedActs.Remove(guid);
                }
                _notSendedActs?.AddOrUpdate(guid, act);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Remove(NotSendedAct act)
        {
            try
            {
                // The key is rebuilt from the record, so it must still carry the CacheGuid it was
                // stored with.
                var guid = Guid.Parse(act.CacheGuid);
                _notSendedActs?.Remove(guid);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Clear()
        {
            _notSendedActs?.RemoveAll();
        }
    }
}
