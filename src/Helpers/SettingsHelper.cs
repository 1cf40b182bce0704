/*
 * Checks that the configured source and destination stores exist in the store list. It uses the
 * server list, or the cached copy when the server returns null. StoreFrom and StoreTo must each
 * match an Id, and only then is the cache overwritten with the list that was used. Any failure is
 * logged and reported as false rather than thrown.
 */
using System;
using System.Linq;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Properties;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.Helpers
{
    internal class SettingsHelper
    {
        internal static bool StoresDataCorrect()
        {
            try
            {
                var serverStores = ApiClient.Instance.GetStores()
                                   ?? StoresColl.Get()
                                   ?? throw new NullReferenceException("Failed to get list of available stores. Check your internet connection and try again.");
                // A missing StoreFrom stops the check before StoreTo is tested.
                if (!serverStores.CorporateItemDto.Any(s => s.Id.Equals(Settings.Default.StoreFrom)))
                {
                    throw new NullReferenceException("StoreFrom was not found in the list of stores from the server response.");
                }

                if (!serverStores.CorporateItemDto.Any(s => s.Id.Equals(Settings.Default.StoreTo)))
                {
                    throw new NullReferenceException("StoreTo was not found in the list of stores from the server response.");
                }

                StoresColl.Update(serverStores);
                return true;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
                return false;
            }
        }
    }
}
