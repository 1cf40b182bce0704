/*
 * Window that lists acts as buttons in one of two modes. In the sent mode it reads the store
 * report, taken from the server or else from the local cache, and matches its incoming items to
 * locally checked acts. In the unsent mode it lists locally stored acts that are not among the
 * checked ones. A click closes this window and opens a modal ShowDocs with the mode flag, the
 * act's cache GUID and its label. _isSendedDocs records which list is shown and is passed on to
 * ShowDocs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LormeDor.Front.UI;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Stickers4Kitchen.WPF
{
    /// <summary>
    /// Логика взаимодействия для AllDocuments.xaml
    /// </summary>
    public partial class AllDocuments : Window
    {
        private readonly IViewManager _viewManager;
        /// <summary>
        /// Static, so it keeps the most recently opened ShowDocs referenced, whichever AllDocuments
        /// instance opened it.
        /// </summary>
        private static ShowDocs _showDocs { get; set; }
        private bool _isSendedDocs = true;

        public AllDocuments(IViewManager vm)
        {
            try
            {
                _viewManager = vm;
                InitializeComponent();
                
                // The single-argument constructor always opens on the sent list.
                SendedDocButtonClick(null, null);
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        public AllDocuments(IViewManager vm, object sender, RoutedEventArgs e, bool showSendedDocs = true)
        {
            try
            {
                _viewManager = vm;
                InitializeComponent();

                if (showSendedDocs)
                {
                    SendedDocButtonClick(sender, e);
                }
                else
                {
                    NotSendedDocButtonClick(sender, e);
                }
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        private void BtnOpenDocClick(object sender, RoutedEventArgs e)
        {
            // This window closes first; the clicked button stays captured in the callback, which
            // shows the dialog through the UI dispatcher.
            Close();
            var button = (Button)e.OriginalSource;
            UiDispatcher.DispatcherCallback(() =>
            {
                // Uid holds the act's cache GUID. Tag holds the document label for sent documents
                // and is empty for unsent ones.
                _showDocs = new ShowDocs(_viewManager, _isSendedDocs, button.Uid, button.Tag as string ?? string.Empty)
                {
                    Topmost = true
                };
                _showDocs.ShowDialog();
            });
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SendedDocButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                stack.Children.Clear();
                _isSendedDocs = true;
                
                var report = CheckAndGetStoreReport();

                // With neither a server report nor a cached one, the list stays empty.
                if (report == null)
                {
                    return;
                }
                
                var guids = new List<Guid>();

                // Only incoming report items are shown, in descending order of document number.
                foreach (var storeReportItemDto in from i in report.StoreReportItemDto 
                                                   where i.Incoming orderby i.DocumentNum descending 
                                                   select i)
                {
                    try
                    {
                        var act = ActsToCheckColl.Get(storeReportItemDto.DocumentNum);

                        // Report items that resolve to the same act are shown once, using the
                        // product of the first one in sort order. For example, if items numbered
                        // 12 and 11 both give the same GuidCache, only 12 gets a button.
                        if (act != null && !guids.Contains(Guid.Parse(act.GuidCache)))
                        {
                            guids.Add(Guid.Parse(act.GuidCache));
                            var docInfo = storeReportItemDto.Date + " Номер документа : " +
                                                      storeReportItemDto.DocumentNum + " " + PluginContext.Operations
                                                          .GetProductById(new Guid(storeReportItemDto.Product)).Name;
                            var label = "Документ №" + storeReportItemDto.DocumentNum;
                            AddButton(docInfo, act.GuidCache, label);
                        }
                    }
                    catch (Exception exc)
                    {
                        PluginContext.Log.Error($"{exc}");
                    }
                }
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        private void NotSendedDocButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                stack.Children.Clear();
                _isSendedDocs = false;
                foreach (var a in from a in ActsToSendColl.GetAll() orderby a.SendDateTime descending select a)
                {
                    try
                    {
                        // Acts already in the checked collection count as sent and are left out of
                        // this list.
                        if (!ActsToCheckColl.Contains(Guid.Parse(a.GuidCache)))
                        {
                            // The button names only the first product, so an act with no products
                            // throws and is skipped by the catch.
                            var docInfo = a.SendDateTime.ToString("dd.MM.yyyy") + " " + "Акт не отправлен на сервер, " +
                                          PluginContext.Operations
                                              .GetProductById(Guid.Parse(a.Products[0].ProductId)).Name;
                            AddButton(docInfo, a.GuidCache);
                        }
                    }
                    catch (Exception exc)
                    {
                        PluginContext.Log.Error($"{exc}");
                    }
                }
            }
            catch (Exception exc)
            {
                PluginContext.Log.Error($"{exc}");
            }
        }

        private void AddButton(string content, string idDoc, string tag = "")
        {
            var button = new Button
            {
                Background = Brushes.White,
                Content = content,
                Uid = idDoc,
                Tag = tag,
                FontSize = 15,
                Height = 50
            };
            button.Click += BtnOpenDocClick;
            stack.Children.Add(button);
        }

        /// <summary>
        /// Asks the server first. On null it warns the user, with wording that depends on offline
        /// mode, and falls back to the cached report. When not in offline mode, the cache is then
        /// overwritten with whichever report was obtained, including one that itself came from the
        /// cache.
        /// </summary>
        private StoreReportItemDtoes CheckAndGetStoreReport()
        {
            var report = ApiClient.Instance.GetStoreReport();

            if (report == null)
            {
                var errorMsg = Stickers4KitchenPlugin.IsOfflineMode 
                    ? "Плагин работает в оффлайн режиме. Отображаемая информация может быть не актуальной."
                    : "Нет связи с сервером. Отображаемая информация может быть не актуальной.";

                PluginContext.Operations.AddErrorMessage(errorMsg, Stickers4KitchenPlugin.Sender);
            
                report = StoreReportColl.Get();
            }
        
            if (report == null)
            {
                return null;
            }
        
            if (!Stickers4KitchenPlugin.IsOfflineMode)
            {
                StoreReportColl.Update(report);
            }

            return report;
        }
    }
}
