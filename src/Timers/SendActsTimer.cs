/*
 * Retries delivery of stored unsent acts. A timer fires immediately and then every
 * Settings.Default.SendTime, and TryUnloadQueueDocs runs the same pass on demand. Each pass reads
 * all entries from NotSendedActsColl and posts each production document through ApiClient. On a
 * valid reply it records the returned document number with the act's guid in ActsToCheckColl and
 * removes the act from the unsent store. An int flag swapped with Interlocked keeps passes from
 * overlapping. If at least one act is sent while the plugin is online but marked as disconnected,
 * the pass clears that mark and notifies the user.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Properties;
using Resto.Front.Api;

namespace LormeDor.Plugins.Stickers4Kitchen.Timers
{
    internal class SendActsTimer: IDisposable
    {
        #region Fields
        /// <summary>
        /// 1 means no pass is running; 0 means a pass holds the slot.
        /// </summary>
        private static int _processIsFree = 1;
        private static TimeSpan _timeOut = Settings.Default.SendTime;
        private static Timer _sendActsTimer;
        #endregion

        #region Public methods
        public static void StartSendActsTimer()
        {
            _sendActsTimer = new Timer(OnTimedEvent, null, TimeSpan.FromMinutes(0), _timeOut);
        }

        public static void TryUnloadQueueDocs()
        {
            // Runs on the caller's thread and shares the overlap guard with the timer, so it
            // returns at once if a timed pass is in progress.
            OnTimedEvent(null);
        }
        #endregion
        #region Private methods
        private static void OnTimedEvent(object sender)
        {
            try
            {
                // Exchange writes 0 and returns the old value; an old 0 means another pass owns
                // the slot, so this one leaves without resetting the flag.
                if (Interlocked.Exchange(ref _processIsFree, 0) == 0) return;
                var acts = NotSendedActsColl.GetAll();
                var sendedCount = 0;
                foreach (var act in acts)
                {
                    // An act that is rejected or fails to send stays in the store and is tried
                    // again on the next pass.
                    if (TrySend(act))
                    {
                        NotSendedActsColl.Remove(act);
                        sendedCount++;
                        PluginContext.Log.Info($"Act '{act.CacheGuid}' sended to server.");
                    }
                }
                // ConnectFailed is cleared only by a pass that actually sent something while not
                // in offline mode, so a pass with no sends leaves the plugin marked as
                // disconnected.
                if (sendedCount > 0 && !Stickers4KitchenPlugin.IsOfflineMode && Stickers4KitchenPlugin.ConnectFailed)
                {
                    Stickers4KitchenPlugin.ConnectFailed = false;
                    PluginContext.Operations.AddNotificationMessage("Плагин перешел в онлайн режим. Связь восстановлена. Документы отправлены на сервер.", "Kitchen");
                }
                _processIsFree = 1;
            }
            catch (Exception e)
            {
                // The flag is released here as well as on the normal path, so an exception cannot
                // block all later passes.
                _processIsFree = 1;
                PluginContext.Operations.AddErrorMessage("Ошибка, при попытке отправить не отправленные документы.", "Kitchen");
                PluginContext.Log.Error($"{e}");
            }
        }

        /// <summary>
        /// Returns true only when the server replied and marked the document valid. A null reply is
        /// turned into an exception so that it is logged and reported like any other failure, and
        /// false is returned.
        /// </summary>
        private static bool TrySend(NotSendedAct notSendedAct)
        {
            try
            {
                var validationResult = ApiClient.Instance.ProductionDocument(notSendedAct.ProductionDocument);
                if(validationResult == null) throw new Exception("Error send production document.");
                if (!validationResult.Valid)
                {
                    return false;
                }
                var cacheItem = new ActCodeCache();
                cacheItem.Code = validationResult.DocumentNumber;
                cacheItem.GuidCache = notSendedAct.CacheGuid;
                // Guid.Parse throws on a malformed CacheGuid, and the catch turns that into false,
                // so the act remains queued.
                var guid = Guid.Parse(notSendedAct.CacheGuid);
                ActsToCheckColl.CheckAndAdd(cacheItem, guid); //Add to cache
                return true;
            }
            catch (Exception e)
            {
                PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen");
                PluginContext.Log.Error($"{e}");
                return false;
            }
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        public void Dispose()
        {
            // Disposes the static timer shared by all instances.
            _sendActsTimer?.Dispose();
        }
        #endregion
    }
}
