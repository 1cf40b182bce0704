/*
 * Shows a read-only list of the products and counts of one cached act, found by its document id,
 * and lets the user return to the document list. The constructor builds all rows at once; any
 * failure while building is shown in a popup and logged instead of being thrown. The Back handler
 * closes this window and then opens a new AllDocuments dialog through the UI dispatcher, passing
 * on the sent-document flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LormeDor.Front.UI;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace LormeDor.Plugins.Stickers4Kitchen.WPF
{
    /// <summary>
    /// Логика взаимодействия для ShowDocs.xaml
    /// </summary>
    public partial class ShowDocs : Window
    {
        /// <summary>
        /// Starts at 1 and is raised once per product, so the name box and count box of the same
        /// row share one TabIndex.
        /// </summary>
        private int _index = 1;
        private readonly IViewManager _viewManager;
        public string DocNumber = string.Empty;
        /// <summary>
        /// Static, so it holds the most recently opened list window across all ShowDocs instances.
        /// </summary>
        static AllDocuments _allDocs { get; set; }
        /// <summary>
        /// Kept only to be passed back to AllDocuments, so the reopened list gets the same flag.
        /// </summary>
        bool _isSendedDoc;

        public ShowDocs(IViewManager vm, bool isSendedDoc, string docId, string tagWithDocNumber)
        {
            try
            {
                _viewManager = vm;
                _isSendedDoc = isSendedDoc;
                InitializeComponent();

                // new Guid throws on a malformed id, and a missing act throws below; both land in
                // the catch block.
                var act = ActsToSendColl.CheckAct(new Guid(docId));

                if (act == null)
                    throw new Exception($"{tagWithDocNumber} не найден в кэше отправленных документов.");

                LabelTitle.Content = tagWithDocNumber;
                                                   
                foreach (var p in act.Products)
                {

                    // The display name comes from the product id of each act line, not from the
                    // act itself.
                    var textBox = new TextBox
                    {
                        IsReadOnly = true,
                        Text = PluginContext.Operations.GetProductById(Guid.Parse(p.ProductId)).Name,
                        Margin = new Thickness(0, 0, -146, 0),
                        Uid = p.ProductId,
                        TabIndex = _index,
                        FontSize = 15,
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        Height = 50,

                    };

                    var countBox = new TextBox
                    {
                        IsReadOnly = true,
                        Text = p.Count.ToString(),
                        Margin = new Thickness(146, 0, 0, 0),
                        TabIndex = _index,
                        FontSize = 15,
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        Height = 50
                    };

                    _index++;
                    stack.Children.Add(textBox);
                    stack.Children.Add(countBox);

                }


            }
            catch (Exception e)
            {
                // The window is still constructed after an error, showing only the rows added
                // before the failure.
                vm.ShowErrorPopup(e.Message);
                PluginContext.Log.Error(String.Format("Got {0} in {1}", e.GetType(), "CreateDocWpf"), e);
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            Close();

            // This window is closed before the list dialog is created, so the two are never open
            // together from this path.
            UiDispatcher.DispatcherCallback(
                () =>
            {
                // The click's sender and event arguments are handed to the new window together
                // with the flag.
                _allDocs = new AllDocuments(_viewManager, sender, e, _isSendedDoc) { Topmost = true };
                _allDocs.ShowDialog();
            }
            );
        }
    }
}
