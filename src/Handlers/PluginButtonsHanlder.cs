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
    internal class PluginButtonsHanlder: IDisposable
    {
        private readonly CompositeDisposable _subs;
        public LabelSizeHanlder SizePositionHandler = new LabelSizeHanlder();
        private static CreateDocWpf CreateDocWpf { get; set; }
        private static AllDocuments AllDocuments { get; set; }
        private static PrintSettings PrintSettings { get; set; }

        internal PluginButtonsHanlder()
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
            var l1 = new LabelSize(120,60);
            var l2 = new LabelSize(180,60);
            var l3 = new LabelSize(210,60);
            var l4 = new LabelSize(300,60);
            
            var sizes = new List<string>() { l1.ToString(), l2.ToString(), l3.ToString(), l4.ToString() };
            var labelSizes = new List<LabelSize>() { l1, l2, l3, l4 };
            
            var selected = tuple.Item1.ShowChooserPopup("Выберите размер", sizes, -1, ButtonWidth.Long);

            if (selected == -1)
            {
                return;
            }
            
            var selectedSize = labelSizes[selected];
            SizePositionHandler = new LabelSizeHanlder(selectedSize);
        }

        private void OpenDoc((IViewManager, IReceiptPrinter) obj)
        {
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
            SendActsTimer.TryUnloadQueueDocs();
        }

        public void Dispose()
        {
            _subs?.Dispose();
        }
    }
}
