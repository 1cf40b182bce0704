/*
 * Entry point of the front-office plugin. The constructor builds the Printer and adds three plugin
 * menu buttons, which open modal WPF windows for creating documents, browsing documents and print
 * settings. It also clears both act caches when the cafe session closes. At startup it logs
 * product groups and the server's storehouse accounts and conceptions, and hooks process-wide
 * handlers for unhandled exceptions and unobserved task exceptions. Each registration is pushed
 * onto a stack, so Dispose releases them in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.UI;
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.Plugin.Kitchen.Properties;
using LormeDor.Front.Plugin.Kitchen.WPF;
using LormeDor.Front.UI;

namespace LormeDor.Front.Plugin.Kitchen
{
    [PluginLicenseModuleId(21016318)]
    public sealed class Stickers4Kitchen : IFrontPlugin
    {
        private readonly Printer _printer;
        /// <summary>
        /// The window references are static and replaced on each button press.
        /// </summary>
        private static CreateDocWpf CreateDocWpf { get; set; }
        private static AllDocuments AllDocuments { get; set; }
        private static PrintSettings PrintSettings { get; set; }

        /// <summary>
        /// Entries are popped in Dispose, so the last registration is released first and the
        /// printer last.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        private List<Guid> printedDeliveryProduct = new List<Guid>();
        public Stickers4Kitchen()
        {
            // A failure at any step skips the remaining registrations and startup logging, but it
            // is only logged, so the plugin still loads.
            try
            {
                _printer = new Printer();
                _subscriptions.Push(_printer);
                _subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Создать документ", CreateDoc));
                _subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Открыть документ", OpenDoc));
                _subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Настройка печати документов", CheckPrintPriceInLabel));
                _subscriptions.Push(PluginContext.Notifications.CafeSessionClosing.Subscribe(CafeSessionClose));

                LogProductGroups();
                LogAccountEntities();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // These handlers are hooked outside the try, so they are attached even if the setup
            // above failed.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += UnhandledTaskExceptionHandler;

            PluginContext.Log.Info("Configuration:");

            PluginContext.Log.Info($"DefaultPrinterPort: {Configuration.Default.DefaultPrinterPort}");
            PluginContext.Log.Info("========================================");
            PluginContext.Log.Info("KitchenPrinterIp " + Configuration.Default.KitchenPrinterIp);
            PluginContext.Log.Info("KitchenPrinterName " + Configuration.Default.KitchenUSBPrinterName);
            PluginContext.Log.Info("========================================");

            PluginContext.Log.Info("Plugin has been successfully launched.");
        }

        /// <summary>
        /// New cache objects over the same files are enough to clear them, since each is built from
        /// the file path. The null-conditional calls skip a cache that failed to load.
        /// </summary>
        private void CafeSessionClose(ValueTuple<IReceiptPrinter, IViewManager> obj)
        {
            PluginContext.Log.Info("Delete acts");
            var cache = new ActToCheckCache();
            cache.Instance?.Clear();
            var send = new ActToSendCache();
            send.Instance?.Clear();
        }

        private void OpenDoc(ValueTuple<IViewManager, IReceiptPrinter> obj)
        {
            // Window creation and ShowDialog are handed to UiDispatcher.DispatcherCallback
            // together; Item1 is the view manager given to the window, and ShowDialog makes it
            // modal.
            UiDispatcher.DispatcherCallback(() =>
            {
                AllDocuments = new AllDocuments(obj.Item1);
                AllDocuments.Topmost = true;
                AllDocuments.ShowDialog();
            });
        }
        private void CreateDoc(ValueTuple<IViewManager, IReceiptPrinter> obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                // Opens the document window in the New state with an empty string argument.
                CreateDocWpf = new CreateDocWpf(obj.Item1, ActState.New, "");
                CreateDocWpf.Topmost = true;
                CreateDocWpf.ShowDialog();
            });
        }
        private void CheckPrintPriceInLabel(ValueTuple<IViewManager, IReceiptPrinter> obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                PrintSettings = new PrintSettings();
                PrintSettings.Topmost = true;
                PrintSettings.ShowDialog();
            });
        }


        private void LogProductGroups()
        {
            var productGroups = PluginContext.Operations.GetProductGroups();
            PluginContext.Log.Info("========================================================");
            PluginContext.Log.Info("Active product groups:");
            foreach (var productGroup in productGroups)
            {
                PluginContext.Log.Info($"Name: {productGroup.Name}        Id: {productGroup.Id}\n");
            }
            PluginContext.Log.Info("========================================================");
        }

        /// <summary>
        /// Makes two separate server calls, each with its own login and logout; the
        /// INVENTORY_ASSETS accounts are listed as storehouses. Any failure, including an
        /// unreachable server, is only logged.
        /// </summary>
        private void LogAccountEntities()
        {
            try
            {
                var accountEntities = IikoApiClient.Instance.GetAccountEntities();

                var log = new StringBuilder();
                var inventoryAssetsAccounts = accountEntities.Where(x => x.Type == "INVENTORY_ASSETS");

                log.AppendLine("\nStorehouse accounts:");
                foreach (var inventoryAssetsAccount in inventoryAssetsAccounts)
                {
                    log.Append("Id: ").Append(inventoryAssetsAccount.Id).Append(", Name: ").Append(inventoryAssetsAccount.Name).AppendLine(".");
                }

                var conception = IikoApiClient.Instance.GetConceptions();

                log.AppendLine("\nConception:");
                foreach (var item in conception)
                {
                    log.Append("Id: ").Append(item.Id).Append(", Name: ").Append(item.Name).AppendLine(".");
                }

                PluginContext.Log.Info(log.ToString());
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // AggregateException is unpacked so each inner exception's source and message are
            // logged. Because the handler returns true for every one, Handle does not rethrow.
            if (args.ExceptionObject is AggregateException)
            {
                (args.ExceptionObject as AggregateException).Handle(AggregateExceptionHandler);
                return;
            }
            PluginContext.Log.Error($"{args.ExceptionObject}");
        }

        private static void UnhandledTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs args)
        {
            if (args.Exception != null)
            {
                args.Exception.Handle(AggregateExceptionHandler);
                // SetObserved marks the exception as observed, so the unobserved-task policy does
                // not escalate it.
                args.SetObserved();
                return;
            }
        }

        private static bool AggregateExceptionHandler(Exception arg)
        {
            PluginContext.Log.Error(arg.Source);
            PluginContext.Log.Error(arg.Message);
            // Returning true tells AggregateException.Handle that this inner exception is handled.
            return true;
        }

        /// <summary>
        /// Detaches the global handlers first, then disposes every stacked registration; a
        /// RemotingException from one does not stop the rest.
        /// </summary>
        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionHandler;
            TaskScheduler.UnobservedTaskException -= UnhandledTaskExceptionHandler;
            while (_subscriptions.Any())
            {
                var s = _subscriptions.Pop();
                try
                {
                    s.Dispose();
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // Плагин отвалился по таймауту, ибо слишком долго завершался
                }
            }
        }
    }
}
