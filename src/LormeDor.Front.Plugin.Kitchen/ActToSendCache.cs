/*
 * Follows the same pattern as the check cache but holds NewActCache entries in
 * ActToSendCache.json, and adds single-entry deletion and lookup by Guid. Each member tolerates a
 * null Instance: deletes are skipped, and add or lookup failures are logged.
 */
using System;
using Resto.Front.Api;
using LormeDor.Common.Cache;
using LormeDor.Front.Plugin.Kitchen.Models;
using System.Windows;
using System.IO;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class ActToSendCache
    {
        private const string fileName = "ActToSendCache.json";
        private readonly string _cacheFilePath = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(),
            fileName);

        public SerializableCache<NewActCache> Instance { get; set; }

        public ActToSendCache()
        {
            try
            {
                Instance = new SerializableCache<NewActCache>(_cacheFilePath);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }


        public void CheckAndAdd(NewActCache newActCache, Guid guid)
        {
            try
            {
                // Any exception here is logged and swallowed, including the one from a null
                // Instance, so callers get no sign that the add failed.
                Instance.AddOrUpdate(guid, newActCache);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }


        public void DeleteAct(Guid cacheGuid)
        {
            Instance?.Delete(cacheGuid);
        }

        public void DeleteAllAct()
        {
            Instance?.Clear();
        }

        /// <summary>
        /// Returns the entry for num or null. A miss, a null Instance or a thrown lookup all reach
        /// the error log below, so callers must check for null.
        /// </summary>
        public NewActCache CheckAct(Guid num)
        {
            try
            {
                if (Instance.TryGetById(num, out var actCode))
                {
                    return actCode;
                }
            }
            catch (Exception e)
            {
                PluginContext.Log.Error("CheckAct   ", e);
            }

            PluginContext.Log.Error("Cannot finde act in cache");
            return null;
        }
    }
}
