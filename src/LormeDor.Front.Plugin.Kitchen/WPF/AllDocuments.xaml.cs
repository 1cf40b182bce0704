/*
 * Shows a window with one button for each locally cached act that cannot be matched to an incoming
 * document in the server store report. The constructor gets the report and collects the distinct
 * document numbers of its incoming items. It turns those numbers into cache guids by matching the
 * Code of entries in ActToCheckCache. It then adds a button for every ActToSendCache entry whose
 * guid is not in that set. Clicking a button closes this window and opens CreateDocWpf for that
 * act's guid through the UI dispatcher. When the report is null, an error message is shown and no
 * buttons are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.UI;


namespace LormeDor.Front.Plugin.Kitchen.WPF
{
    /// <summary>
    /// Interaction logic for AllDocuments.xaml
    /// </summary>
    public partial class AllDocuments : Window
    {
        /// <summary>
        /// Kept only so it can be passed on to the CreateDocWpf editor.
        /// </summary>
        private readonly IViewManager viewManager;

        private List<string> documentNum = new List<string>();
        /// <summary>
        /// Holds the cache guids of acts whose document number appears in the report; acts with
        /// these guids get no button.
        /// </summary>
        private List<Guid> documentIds = new List<Guid>();

        public AllDocuments(IViewManager vm)
        {
            try
            {
                viewManager = vm;

                this.InitializeComponent();
                ActToCheckCache act = new ActToCheckCache();
                var report = IikoApiClient.Instance.GetStoreReport();
                ActToSendCache actToSend = new ActToSendCache();
                if (report != null)
                {
                    // Only incoming items count, and each number is handled once. For example,
                    // items numbered A, A and B, where only A has a cached act, give documentNum
                    // [A, B] and documentIds [guid of A].
                    foreach (var result in report.StoreReportItemDto.Where(i => i.Incoming == true))
                    {
                        if (!documentNum.Any(d => d == result.DocumentNum))
                        {
                            documentNum.Add(result.DocumentNum);
                            var curAct = act.Instance.Items.FirstOrDefault(x => x.Code == result.DocumentNum);
                            if (curAct != null)
                            {
                                documentIds.Add(curAct.GuidCache);
                            }
                        }
                    }
                    // Each act has its own try block, so an act whose button cannot be built is
                    // logged and skipped while the rest still appear. For example, an empty
                    // Products list makes Products[0] throw.
                    foreach (var actCache in actToSend.Instance.Items)
                    {
                        try
                        {
                            if (!documentIds.Contains(actCache.GuidCache))
                            {
                                // The cache guid is stored as text in Uid, and the click handler
                                // reads it back to open the right act.
                                Button btnSavedAct = new Button
                                {
                                    Background = Brushes.White,
                                    Content = actCache.SendDateTime + " Акт не отправлен на сервер, " + PluginContext.Operations.GetProductById(actCache.Products[0].ProductId).Name,
                                    Uid = actCache.GuidCache.ToString(),
                                    FontSize = 15,
                                    Height = 50
                                };
                                btnSavedAct.Click += BtnOpenSavedClick;
                                stack.Children.Add(btnSavedAct);
                            }
                        }
                        catch (Exception ex)
                        {
                            PluginContext.Log.Error($"{ex}");
                        }
                    }
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage("Нет связи с сервером", "Kitchen");
                }

            }
            catch(Exception ex)
            {
                // Errors here are only logged, so the window still opens, possibly with some
                // buttons missing.
                PluginContext.Log.Error($"{ex}");
            }

        }

        private void BtnOpenSendedClick(object sender, RoutedEventArgs e)
        {

            Close();
            var tb = (Button)e.OriginalSource;
            UiDispatcher.DispatcherCallback(
            () =>
            {

                createDocWpf = new CreateDocWpf(viewManager, ActState.Sended, tb.Uid);
                createDocWpf.Topmost = true;
                createDocWpf.ShowDialog();
            });
        }
        private void BtnOpenSavedClick(object sender, RoutedEventArgs e)
        {
            Close();
            var tb = (Button)e.OriginalSource;
            UiDispatcher.DispatcherCallback(
            () =>
            {

                // The Saved state together with the guid string tells the editor to load this
                // cached act.
                createDocWpf = new CreateDocWpf(viewManager, ActState.Saved, tb.Uid);
                createDocWpf.Topmost = true;
                createDocWpf.ShowDialog();
            });
        }

        /// <summary>
        /// Because this is static, every AllDocuments window shares it, and it keeps only the most
        /// recently opened editor.
        /// </summary>
        private static CreateDocWpf createDocWpf { get; set; }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
