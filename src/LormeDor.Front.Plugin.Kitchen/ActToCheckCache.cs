/*
 * Wraps a file-backed SerializableCache of ActCodeCache entries kept as ActCache.json in the
 * plugin data directory, logging instead of throwing when it cannot be built or written; Instance
 * stays null after a failed construction.
 */
using System;
using System.IO;
using Resto.Front.Api;
using LormeDor.Common.Cache;
using LormeDor.Front.Plugin.Kitchen.Models;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class ActToCheckCache
    {
        private const string fileName = "ActCache.json";
        /// <summary>
        /// The field initializer runs before the constructor body and outside its try, so a failure
        /// resolving the directory escapes the constructor.
        /// </summary>
        private readonly string _cacheFilePath = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(),
            fileName);

        public SerializableCache<ActCodeCache> Instance { get; set; }


        public ActToCheckCache()
        {
            try
            {
                Instance = new SerializableCache<ActCodeCache>(_cacheFilePath);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }


        public void CheckAndAdd(ActCodeCache number, Guid guid)
        {
            try
            {
                Instance.AddOrUpdate(guid, number);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }


        public void DeleteAct()
        {
            Instance?.Clear();
        }
    }
}
