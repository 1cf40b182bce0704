/*
 * Entry point of the front plugin. Its constructor hooks process-wide exception logging, creates
 * the printer, the sticker database, the button handler and a cafe-session-closing subscription,
 * and pushes each onto a stack. It then logs product groups, storehouse accounts and conceptions,
 * checks the store settings and starts the act sending timer. A failed store check asks the host
 * to shut the plugin down, while any other startup exception is only logged and leaves the plugin
 * running with whatever was created. Dispose unhooks the handlers and disposes the stack in
 * reverse order of creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Exceptions;
using LormeDor.Plugins.Stickers4Kitchen.Helpers;
using LormeDor.Plugins.Stickers4Kitchen.Timers;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Orders;

namespace LormeDor.Plugins.Stickers4Kitchen
{
    [PluginLicenseModuleId(21016318)]
    public sealed class Stickers4KitchenPlugin : IFrontPlugin
    {
        /// <summary>
        /// Set internally and read by the documents window to choose between the offline warning
        /// and the no-connection warning.
        /// </summary>
        public static bool IsOfflineMode { get; internal set; }
        public static bool ConnectFailed { get; internal set; }

        /// <summary>
        /// Passed as the source with every notification and error message this plugin shows.
        /// </summary>
        public const string Sender = "Kitchen";
        /// <summary>
        /// A stack makes Dispose release items in reverse order of creation: the session
        /// subscription first, the Printer last.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public Stickers4KitchenPlugin()
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
                TaskScheduler.UnobservedTaskException += UnhandledTaskExceptionHandler;

                // Constructing Printer fills its static printer maps and starts the status timer,
                // and it must do so before any label can be printed.
                _subscriptions.Push(new Printer());
                _subscriptions.Push(new StickersDb());
                _subscriptions.Push(new Handlers.ButtonsHandler());
                _subscriptions.Push(
                    PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClose));

                LogProductGroups();
                LogAccountEntities();
                LogConceptions();

                // Throwing here skips the act timer and the success messages and goes to the
                // StoreNotFoundException handler below.
                if (!SettingsHelper.StoresDataCorrect())
                {
                    throw new StoreNotFoundException("One or more stores was not found.");
                }

                SendActsTimer.StartSendActsTimer();

                PluginContext.Log.Info("Configuration:");
                PluginContext.Log.Info("========================================");
                PluginContext.Log.Info($"DefaultPrinterPort: {Properties.Settings.Default.DefaultPrinterPort}");
                PluginContext.Log.Info($"KitchenPrinterIp {Properties.Settings.Default.KitchenPrinterIp}");
                PluginContext.Log.Info($"KitchenPrinterName {Properties.Settings.Default.KitchenUSBPrinterName}");
                PluginContext.Log.Info("========================================");

                PluginContext.Log.Info("Plugin has been successfully launched.");
                PluginContext.Operations.AddNotificationMessage("Плагин Stickers4KitchenPlugin успешно запущен!", Sender);
            }
            catch (StoreNotFoundException exc)
            {
                PluginContext.Log.Error(exc.Message, exc);
                PluginContext.Operations.AddErrorMessage(
                    "Плагин Stickers4KitchenPlugin не будет запущен. Не удалось получить доступные склады, либо они заданы некорректный.", Sender);
                // Items already pushed stay on the stack and are released when Dispose runs.
                PluginContext.Shutdown();
            }
            catch (Exception exc)
            {
                // Other startup failures are only logged: no shutdown is requested, and any steps
                // after the failing one do not run.
                PluginContext.Log.Error(exc.Message, exc);
            }
        }

        /// <summary>
        /// The printer and view manager in the argument are not used; closing the session only
        /// clears the locally stored acts and the cached store report.
        /// </summary>
        private void CafeSessionClose((IReceiptPrinter receiptPrinter, Resto.Front.Api.UI.IViewManager viewManager) obj)
        {
            PluginContext.Log.Info("Delete acts");
            ActsToSendColl.DeleteSendAct();
            ActsToCheckColl.Clear();
            StoreReportColl.Clear();
            StoreReportColl.Clear();
        }

        private void LogProductGroups()
        {
            // Each group after the first starts on a new line, so the log has one group per line
            // and no leading blank line.
            var userGroups = string.Empty;
            foreach (var productGroup in PluginContext.Operations.GetProductGroups())
            {
                userGroups += string.IsNullOrEmpty(userGroups)
                                  ? $"Id: {productGroup.Id}\tName: {productGroup.Name}"
                                  : $"\nId: {productGroup.Id}\tName: {productGroup.Name}";
            }

            PluginContext.Log.Info($"========================== Active product groups ==============================\n{userGroups}");
            PluginContext.Log.Info("===============================================================================");
        }

        private void LogAccountEntities()
        {
            try
            {
                var accounts = ApiClient.Instance.GetAccountEntities();
                var sb = new System.Text.StringBuilder();
                
                // Only accounts of type INVENTORY_ASSETS are listed, under the storehouse heading.
                foreach (var account in accounts.Where(x => x.Type == "INVENTORY_ASSETS"))
                {
                    sb.Append("Id: ").Append(account.Id).Append(", Name: ").Append(account.Name).AppendLine(".");
                }

                PluginContext.Log.Info(
                    $"============================= Storehouse accounts =============================\n{sb}");
                PluginContext.Log.Info("===============================================================================");
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        private void LogConceptions()
        {
            try
            {
                var conceptions = ApiClient.Instance.GetConceptions();
                var sb = new System.Text.StringBuilder();
                foreach (var conception in conceptions)
                {
                    sb.Append("Id: ").Append(conception.Id).Append(", Name: ").Append(conception.Name).AppendLine(".");
                }

                PluginContext.Log.Info($"============================= Conceptions ====================================\n{sb}");
                PluginContext.Log.Info("==============================================================================");
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        /// <summary>
        /// An AggregateException is logged one inner exception at a time; every other exception
        /// object is logged whole. The handler only logs.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            if (args.ExceptionObject is AggregateException aggregateException)
                aggregateException.Handle(AggregateExceptionHandler);
            else
                PluginContext.Log.Error($"{args.ExceptionObject}");
        }

        private static void UnhandledTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs args)
        {
            if (args.Exception == null)
                return;
            // Every inner exception is handled, so Handle does not rethrow; SetObserved then marks
            // the task exception as observed, so the runtime does not escalate it.
            args.Exception.Handle(AggregateExceptionHandler);
            args.SetObserved();
        }

        /// <summary>
        /// Returning true marks each inner exception as handled, which is what keeps Handle from
        /// throwing.
        /// </summary>
        private static bool AggregateExceptionHandler(Exception arg)
        {
            PluginContext.Log.Error(arg.Source);
            PluginContext.Log.Error(arg.Message);
            return true;
        }

        /// <summary>
        /// Handlers are removed before disposal so that failures during teardown are not routed
        /// back into this plugin.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionHandler;
            TaskScheduler.UnobservedTaskException -= UnhandledTaskExceptionHandler;

            while (_subscriptions.Any())
            {
                var subscription = _subscriptions.Pop();
                try
                {
                    // A RemotingException is ignored and disposal moves on to the next item; any
                    // other exception leaves Dispose, and the items still on the stack are not
                    // released.
                    subscription.Dispose();
                }
                catch (RemotingException)
                {
                    // ignored
                }
            }
        }
    }
}
