/*
 * Holds the persistent queue of NewActCache entries, keyed by Guid, that wait to be sent, backed
 * by a static collection opened in CreateCollection. Entries are added or replaced by guid, read
 * one at a time through CheckAct or all together through GetAll, and removed by guid.
 * DeleteSendAct links this queue to ActsToCheckColl: any queued act whose GuidCache already
 * appears there is dropped.
 */
using System;
using System.Collections.Generic;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Get.Common.Cache;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class ActsToSendColl
    {
        private const string _name = "ActsToSend";
        private static LiteDatabaseCollection<Guid, NewActCache> _actToSend;

        public ActsToSendColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _actToSend = dataBase.CreateNewCollection<Guid, NewActCache>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public static void CheckAndAdd(NewActCache newActCache, Guid guid)
        {
            try
            {
                _actToSend.AddOrUpdate(guid, newActCache);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public static void DeleteAct(Guid cacheGuid)
        {
            // Unlike Remove below, has no null check or catch, so it throws if the collection was
            // never created.
            _actToSend.Remove(cacheGuid);
        }

        public static NewActCache CheckAct(Guid num)
        {
            try
            {
                var success = _actToSend.TryGetById(num, out NewActCache act);
                // A missing id is logged and yields null, the same result as an exception, so
                // callers cannot tell the two apart.
                if (!success)
                {
                    PluginContext.Log.Error("Cannot finde act in cache");
                    return null;
                }

                return act;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error("Got error in CheckAct", e);
                return null;
            }
        }

        internal static List<NewActCache> GetAll()
        {
            // Gives an empty list rather than null when the collection was not created.
            return _actToSend?.GetAllEntities() ?? new List<NewActCache>();
        }

        internal static void DeleteSendAct()
        {
            foreach (var act in _actToSend.GetAllEntities())
            {
                // Guid.Parse throws on a malformed GuidCache, and the exception leaves this method
                // because it has no catch.
                if (ActsToCheckColl.Contains(Guid.Parse(act.GuidCache)))
                {
                    // Removes by entity rather than by key, while looping over the list
                    // GetAllEntities returned.
                    _actToSend.Remove(act);
                }
            }
        }

        internal static void Remove(Guid guid)
        {
            _actToSend?.Remove(guid);
        }

        internal static void Clear()
        {
            _actToSend?.RemoveAll();
        }
    }
}
