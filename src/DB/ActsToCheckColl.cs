/*
 * Keeps a static, persistent collection of ActCodeCache entries keyed by Guid, filled through
 * CheckAndAdd and searched by document code or by the guid string each entry carries.
 * CreateCollection must run first with an open DataBase. Until it does, the lookups return false
 * or null because of the null-conditional access, while CheckAndAdd throws and only logs the
 * error. Every member except Clear catches and logs its exceptions instead of passing them on.
 */
using System;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Get.Common.Cache;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class ActsToCheckColl
    {
        private const string _name = "ActsToCheck";
        /// <summary>
        /// Shared by all callers; stays null if CreateCollection was never called or failed.
        /// </summary>
        private static LiteDatabaseCollection<Guid, ActCodeCache> _actToCheck;

        public ActsToCheckColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _actToCheck = dataBase.CreateNewCollection<Guid, ActCodeCache>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public static void CheckAndAdd(ActCodeCache number, Guid guid)
        {
            try
            {
                _actToCheck.AddOrUpdate(guid, number);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        public static bool Contains(string docNum)
        {
            try
            {
                // Loads every entity and scans them in order; Find returns the first match or
                // null, so several entries with the same code still give a single true.
                return _actToCheck?.GetAllEntities()?.Find(x => x.Code == docNum) != null;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return false;
            }
        }

        public static bool Contains(Guid id)
        {
            try
            {
                // Matches the GuidCache string stored inside the entry, not the collection key, so
                // a hit needs that string to equal id.ToString(), which is lowercase with hyphens.
                return _actToCheck?.GetAllEntities()?.Find(x => x.GuidCache == id.ToString()) != null;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return false;
            }
        }

        public static ActCodeCache Get(string docNum)
        {
            try
            {
                var coll = _actToCheck?.GetAllEntities();
                // Returns the first entry whose Code equals docNum, or null when none matches.
                var result = coll?.Find(x => x.Code == docNum);
                return result;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return null;
            }
        }

        internal static void Clear()
        {
            // Has no try/catch, unlike the other members.
            _actToCheck?.RemoveAll();
        }
    }
}
