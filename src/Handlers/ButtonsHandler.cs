/*
 * Adds one entry to the POS plugins menu that opens a chooser of six label and document actions,
 * each run with the calling view manager and printer. The constructor registers the button and
 * keeps the subscription in a CompositeDisposable that Dispose releases. Window actions open modal
 * WPF dialogs through UiDispatcher and keep the last window of each kind in static properties. The
 * size chooser replaces the shared SizePositionHandler, and test printing and queue unloading call
 * static Printer and SendActsTimer members. Exceptions from the chosen action are logged and shown
 * as an error popup.
 */
using LormeDor.Front.UI;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.Extensions;
using LormeDor.Plugins.Stickers4Kitchen.Labels;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using LormeDor.Plugins.Stickers4Kitchen.Timers;
using LormeDor.Plugins.Stickers4Kitchen.WPF;
using Resto.Front.Api;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

namespace LormeDor.Plugins.Stickers4Kitchen.Handlers
{
    class ButtonsHandler : IDisposable
    {
        /// <summary>
        /// Built with the parameterless constructor, so it starts from the saved size or the
        /// fallback; ShowLabelSizeChooser swaps it for one that also saves the new choice.
        /// </summary>
        public LabelSizeHandler SizePositionHandler = new LabelSizeHandler();

        private static CreateDocWpf CreateDocWpf { get; set; }
        private static AllDocuments AllDocuments { get; set; }
        private static PrintSettings PrintSettings { get; set; }

        #region ctor

        /// <summary>
        /// Holds the menu button registration; disposing it removes the button.
        /// </summary>
        readonly CompositeDisposable _subs;

        internal ButtonsHandler()
        {
            _subs = new CompositeDisposable
            {
                PluginContext.Operations.AddButtonToPluginsMenu("Stickers4KitchenPlugin: Документы и печать",
                    BasePluginOperations),
            };

        }

        private void BasePluginOperations((IViewManager, IReceiptPrinter) tuple)
        {
            try
            {
                // Each entry pairs the caption shown in the popup with the handler it runs; the
                // first entry is preselected.
                var buttons = new List<(string Name, Action<(IViewManager _viewManager, IReceiptPrinter printer)> func)>
                {
                    ("Создать документ", CreateDoc),
                    ("Открыть документ", OpenDoc),
                    ("Настройка печати документов", CheckPrintPriceInLabel),                    
                    ("Выгрузить очередь документов", UnloadDocumentQueue),
                    ("Выбор размера этикетки", ShowLabelSizeChooser),
                    ("Тестовая печать этикетки", TestLabelPrint),
                };

                var action = tuple.Item1.ShowChooserPopup("Stickers4KitchenPlugin",
                    buttons, func => func.Name, 
                    buttons.First()).func;              
                // func is null-checked, so a chooser result carrying no handler does nothing.
                action?.Invoke(tuple);
            }
            catch (Exception ex)
            {
                // Reached by failures from the chooser and from the chosen action, including the
                // rethrow in TestLabelPrint.
                PluginContext.Log.Error(ex.Message);
                tuple.Item1.ShowErrorPopup(ex.Message);
            }
        }
        
        private void TestLabelPrint((IViewManager, IReceiptPrinter) tuple)
        {
            try
            {
                // Three-way answer: null cancels, true asks for a typed ZPL command, false prints
                // without one.
                var isManualInput = tuple.Item1.ShowYesNoCancelPopup("Stickers4KitchenPlugin",
                    "Ввести команду вручную?");
                if (!isManualInput.HasValue)
                {
                    return;
                }

                if (isManualInput.Value)
                {
                    var command = tuple.Item1.ShowKeyboard("Ввод-ZPL команды", "", true);
                    if (string.IsNullOrEmpty(command))
                    {
                        return;
                    }

                    // The frame check runs on the raw text before line breaks are stripped, so
                    // input must begin with ^XA and end with ^XZ exactly as typed.
                    if (!command.StartsWith("^XA") || !command.EndsWith("^XZ"))
                    {
                        tuple.Item1.ShowErrorPopup(
                            "Введенный текст не является ZPL-командой. Попробуйте еще раз.");
                        return;
                    }

                    // Removes CR and LF so the command is sent as one line: text typed as ^XA,
                    // ^FDHi^FS and ^XZ on three lines becomes ^XA^FDHi^FS^XZ.
                    command = command.Replace("\n", string.Empty).Replace("\r", string.Empty);
                    Printer.TestPrintSticker(command);
                }
                else
                {
                    Printer.TestPrintSticker("");
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
                // Rethrows after logging so BasePluginOperations also shows the error in a popup.
                throw;
            }

        }

        private void ShowLabelSizeChooser((IViewManager, IReceiptPrinter) tuple)
        {
            var label120x60 = new LabelSize(120, 60);
            var label180x60 = new LabelSize(180, 60);
            var label210x60 = new LabelSize(210, 60);
            var label300x60 = new LabelSize(300, 60);

            // sizes and sizesList share one order, so the index returned by the popup picks the
            // matching LabelSize; index 2 gives 210 by 60.
            var sizes = new List<string> { label120x60.ToString(), label180x60.ToString(), label210x60.ToString(), label300x60.ToString() };

            var sizesList = new List<LabelSize> { label120x60, label180x60, label210x60, label300x60 };

            var buttonIndex = tuple.Item1.ShowChooserPopup("Выберите размер", sizes);
            // -1 means the popup closed without a choice, and the current size is kept.
            if (buttonIndex == -1)
            {
                return;
            }

            var selectedLabelSize = sizesList[buttonIndex];
            // This constructor updates the shared static size, saves it and notifies the user.
            SizePositionHandler = new LabelSizeHandler(selectedLabelSize);
        }

        private void OpenDoc((IViewManager, IReceiptPrinter) obj)
        {
            // WPF windows are created and shown on the UI dispatcher; ShowDialog keeps the window
            // modal until it closes.
            UiDispatcher.DispatcherCallback(() =>
            {
                AllDocuments = new AllDocuments(obj.Item1)
                {
                    Topmost = true,
                };

                AllDocuments.ShowDialog();
            });
        }
        private void CreateDoc((IViewManager, IReceiptPrinter) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                CreateDocWpf = new CreateDocWpf(obj.Item1, ActState.New, "")
                {
                    Topmost = true
                };
                CreateDocWpf.ShowDialog();
            });
        }
        private void CheckPrintPriceInLabel((IViewManager, IReceiptPrinter) obj)
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                PrintSettings = new PrintSettings()
                {
                    Topmost = true
                };
                PrintSettings.ShowDialog();
            });
        }
        private void UnloadDocumentQueue((IViewManager, IReceiptPrinter) tuple)
        {
            // Starts the queue upload on demand; the view manager and printer are not used.
            SendActsTimer.TryUnloadQueueDocs();
        }
        #endregion

        #region Dispose unsubscribe

        public void Dispose() => _subs?.Dispose();

        #endregion
    }
}
