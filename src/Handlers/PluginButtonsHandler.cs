/*
 * Adds five buttons to the front's plugins menu and routes each button to a handler. Three of the
 * handlers open a modal WPF window on the UI dispatcher: create document, open documents, and
 * print settings. One lets the user pick a label size, and one unloads the document queue through
 * SendActsTimer. The menu registrations are collected in a CompositeDisposable, and Dispose
 * releases all of them together.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using LormeDor.Front.UI;
using LormeDor.Plugins.Stickers4Kitchen.Timers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Labels;
using LormeDor.Plugins.Stickers4Kitchen.WPF;


namespace LormeDor.Plugins.Stickers4Kitchen.Handlers
{
    internal class PluginButtonsHandler: IDisposable
    {
        /// <summary>
        /// Holds every menu registration so that one Dispose removes all five buttons.
        /// </summary>
        private readonly CompositeDisposable _subs;
        /// <summary>
        /// Public, and replaced after each label-size choice, so readers should fetch it again
        /// rather than cache it.
        /// </summary>
        public LabelSizeHandler SizePositionHandler = new LabelSizeHandler();
        /// <summary>
        /// The last window opened is stored statically, so each new click replaces the reference
        /// instead of reusing the window.
        /// </summary>
        private static CreateDocWpf CreateDocWpf { get; set; }
        private static AllDocuments AllDocuments { get; set; }
        private static PrintSettings PrintSettings { get; set; }

        internal PluginButtonsHandler()
        {
            var subs = new CompositeDisposable();

            subs.Add(PluginContext.Operations.AddButtonToPluginsMenu("Kitchen: Создать документ", CreateDoc));
            subs.Add(PluginContext.Operations.AddButtonToPluginsMenu("Kitchen: Открыть документ", OpenDoc));
            subs.Add(PluginContext.Operations.AddButtonToPluginsMenu("Kitchen: Настройка печати документов", CheckPrintPriceInLabel));
            subs.Add(PluginContext.Operations.AddButtonToPluginsMenu("Kitchen: Выгрузить очередь документов", UnloadDocumentQueue));
            subs.Add(PluginContext.Operations.AddButtonToPluginsMenu("Kitchen: Выбор размера этикетки", ShowLabelSizeChooser));

            _subs = subs;
        }

        private void ShowLabelSizeChooser((IViewManager, IReceiptPrinter) tuple)
        {
            var label120x60 = new LabelSize(120,60);
            var label180x60 = new LabelSize(180,60);
            var label210x60 = new LabelSize(210,60);
            var label300x60 = new LabelSize(300,60);
            
            // The display strings and the LabelSize list are built in the same order, so a chosen
            // index maps straight to its size.
            var sizes = new List<string>() { label120x60.ToString(), label180x60.ToString(), label210x60.ToString(), label300x60.ToString() };
            var labelSizes = new List<LabelSize>() { label120x60, label180x60, label210x60, label300x60 };
            
            var selected = tuple.Item1.ShowChooserPopup("Выберите размер", sizes, -1, ButtonWidth.Long);

            // -1 means the popup closed without a choice, and the current handler is kept.
            if (selected == -1)
            {
                return;
            }
            
            // For example, choosing index 2 takes label210x60 and builds a new LabelSizeHandler
            // from it.
            var selectedSize = labelSizes[selected];
            SizePositionHandler = new LabelSizeHandler(selectedSize);
        }

        private void OpenDoc((IViewManager, IReceiptPrinter) obj)
        {
            // The window is created on the UI dispatcher, because WPF windows must run on the UI
            // thread.
            UiDispatcher.DispatcherCallback(() =>
            {
                AllDocuments = new AllDocuments(obj.Item1)
                {
                    Topmost = true
                };
                AllDocuments.ShowDialog();
            });
        }

        private void CreateDoc((IViewManager, IReceiptPrinter) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                CreateDocWpf = new CreateDocWpf(obj.Item1, ActState.New, "");
                CreateDocWpf.Topmost = true;
                CreateDocWpf.ShowDialog();
            });
        }

        private void CheckPrintPriceInLabel((IViewManager,IReceiptPrinter) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                PrintSettings = new PrintSettings();
                PrintSettings.Topmost = true;
                PrintSettings.ShowDialog();
            });
        }
        
        private void UnloadDocumentQueue((IViewManager, IReceiptPrinter) tuple)
        {
            // Unlike the other buttons, this one runs on the calling thread with no dispatcher.
            SendActsTimer.TryUnloadQueueDocs();
        }

        public void Dispose()
        {
            // The null-conditional call makes a second Dispose, or a Dispose after a failed
            // constructor, do nothing.
            _subs?.Dispose();
        }
    }
}
