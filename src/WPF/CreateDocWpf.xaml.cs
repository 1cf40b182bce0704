/*
 * Lets a user build a kitchen production act by picking products from a hierarchical menu or a
 * name search, then saving, sending and printing it. Each chosen product becomes three controls in
 * the stack panel: a read-only name box, a count button and a delete button, all sharing one
 * TabIndex. That panel is the only store of the act's contents, and GetProductsList reads it back
 * whenever the act is saved, sent or printed. The act is identified by _cacheGuid, which keys the
 * local save, the sent-document check entry and the unsent-act entry. Menu navigation swaps the
 * buttons in productGrid, tracked in _allButtons, while _menuItems gathers every item seen so that
 * Back can find siblings by parent id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LormeDor.Front.UI;
using LormeDor.Plugins.Stickers4Kitchen.Handlers;
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using MenuItem = LormeDor.Plugins.Stickers4Kitchen.Models.MenuItem;

namespace LormeDor.Plugins.Stickers4Kitchen.WPF
{
    /// <summary>
    /// Логика взаимодействия для CreateDocWpf.xaml
    /// </summary>
    public partial class CreateDocWpf
    {
        #region Fields
        /// <summary>
        /// Appended to group captions in GenerateButtons to mark them as folders.
        /// </summary>
        private const string UnicodeFolderIcon = @"🗁";
        /// <summary>
        /// Active products for the restaurant section, loaded only for new or saved acts;
        /// BtnSearchClick searches this list.
        /// </summary>
        private readonly IReadOnlyList<IProduct> _products;
        private readonly Resto.Front.Api.UI.IViewManager _viewManager;
        /// <summary>
        /// Starts as the top-level menu and grows with every group opened in BtnAddClick, without
        /// duplicate ids; BackButtonClick filters it by parent group id.
        /// </summary>
        private List<MenuItem> _menuItems;
        /// <summary>
        /// Holds the last weight dialog so ShowWeightInputForm can read its result after the
        /// callback that showed it.
        /// </summary>
        private WeightProductsInputView _weightProductsInputView;
        /// <summary>
        /// Menu buttons currently in productGrid; every navigation removes exactly these before
        /// adding new ones.
        /// </summary>
        private readonly List<Button> _allButtons = new List<Button>();
        /// <summary>
        /// Replaced in the constructor when a document number is given, so reopening an act reuses
        /// its cache key.
        /// </summary>
        private readonly Guid _cacheGuid = Guid.NewGuid();
        /// <summary>
        /// Next row number, used as the TabIndex of a row's three controls; it starts at 1 and only
        /// grows, so numbers stay distinct after deletions.
        /// </summary>
        private int _index = 1;
       
        #endregion

        #region Constructors

        public CreateDocWpf(Resto.Front.Api.UI.IViewManager vm, Models.ActState actState, string docNumber)
        {
            try
            {
                // The document number must be a Guid string, otherwise the Guid constructor throws
                // and the catch below shows the error; an empty number keeps the fresh Guid from
                // the field initializer.
                _cacheGuid = !string.IsNullOrEmpty(docNumber) ? new Guid(docNumber) : _cacheGuid;
                _viewManager = vm;
                InitializeComponent();

                // New and saved acts are editable and get the product menu; any other state shows
                // a read-only list.
                if (actState == ActState.New || actState == ActState.Saved)
                {
                    _products = MenuHandler.GetActiveByRestaurantSectionProducts();
                    FillMenuHierarchical();
                    GenerateButtons(_menuItems);

                    if (actState == ActState.Saved)
                    {
                        // Restores saved rows through AddRow, so they get the same delete and
                        // count handlers as rows added by hand.
                        foreach (var product in DB.ActsToSendColl.CheckAct(new Guid(docNumber)).Products)
                            AddRow(product.ProductId, PluginContext.Operations.GetProductById(Guid.Parse(product.ProductId)).Name,
                                product.Count.ToString(), product.IsWeightProduct);
                    }
                }
                else
                {
                    // Read-only branch: no menu is built, so navigation stays disabled.
                    BackButton.IsEnabled = false;
                    BackButton.Foreground = Brushes.DimGray;

                    // Rows here follow AddRow's layout but have a blank delete caption and no
                    // click handlers, so they cannot be edited. The count button still has no Uid
                    // and the delete button carries the product id, so GetProductsList can still
                    // read them.
                    foreach (var product in DB.ActsToSendColl.CheckAct(new Guid(docNumber)).Products)
                    {
                        var nameBox = new TextBox
                        {
                            IsReadOnly = true,
                            Text = PluginContext.Operations.GetProductById(Guid.Parse(product.ProductId)).Name,
                            Margin = new Thickness(0, 0, -68, 0),
                            Uid = product.ProductId,
                            FontSize = 15,
                            TextWrapping = TextWrapping.Wrap
                        };
                        var countButton = new Button
                        {
                            Content = product.Count.ToString(),
                            Tag = product.IsWeightProduct,
                            Margin = new Thickness(68, 0, -43, 0),
                            Background = Brushes.White,
                            FontSize = 15
                        };
                        var deleteButton = new Button
                        {
                            Content = "",
                            Margin = new Thickness(43, 0, 0, 0),
                            Background = Brushes.White,
                            Uid = product.ProductId,
                            FontSize = 15
                        };

                        stack.Children.Add(nameBox);
                        stack.Children.Add(countButton);
                        stack.Children.Add(deleteButton);

                        // These are hidden inside the loop, so they stay visible when the act has
                        // no products.
                        SendButton.Visibility = Visibility.Hidden;
                        btnSearch.Visibility = Visibility.Hidden;
                        KeyboardButton.Visibility = Visibility.Hidden;
                    }
                }

                // _menuItems is only filled in the editable branch, so the offline warning appears
                // only when a menu is shown.
                if (Stickers4KitchenPlugin.IsOfflineMode && _menuItems != null && _menuItems.Count > 0)
                {
                    PluginContext.Operations.AddWarningMessage(
                        "Плагин работает в оффлайн режиме. Отображаемая номенклатура может быть не актуальной.",
                        "Kitchen");
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the window ends up here as a popup plus a log entry,
                // including a bad document number or an act that cannot be loaded.
                vm.ShowErrorPopup(ex.Message);
                PluginContext.Log.Error($"Got {ex.GetType()} in {nameof(CreateDocWpf)}", ex);
            }
        }

        #endregion

        /// <summary>
        /// Resets the menu list to the top level and disables Back, since there is no parent to
        /// return to. Called at startup and when the search box is emptied.
        /// </summary>
        private void FillMenuHierarchical()
        {
            _menuItems = new List<MenuItem>(MenuHandler.GetHierarchicalMenu());
            BackButton.IsEnabled = false;
            BackButton.Foreground = Brushes.DimGray;
        }

        private void KeyboardButtonClick(object sender, RoutedEventArgs e)
        {
            // Launches the on-screen keyboard through cmd; the sysnative path lets a 32-bit
            // process reach the 64-bit system folder.
            Process.Start(new ProcessStartInfo
            {
                FileName = "c:\\windows\\sysnative\\cmd.exe",
                Arguments = "/k start osk && exit",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        /// <summary>
        /// Rebuilds the act from the stack panel. Buttons without a Uid are count buttons and
        /// buttons with one are delete buttons, and the n-th of each belong to the same row. For
        /// rows A with "3" and B with weight "0.5", amounts become [3, 0.5] and ids [A, B], giving
        /// items with Num 0 and 1. Returns null if any step throws.
        /// </summary>
        private List<Item> GetProductsList()
        {
            try
            {
                var productIds = new List<string>();
                var amounts = new List<decimal>();
                var weightFlags = new List<bool>();

                foreach (UIElement child in stack.Children)
                {
                    if (child is Button button)
                    {
                        if (string.IsNullOrEmpty(button.Uid))
                        {
                            // Weights come from the dialog in invariant format, so they are
                            // normalised to the current culture before parsing.
                            amounts.Add(ConvertNumberToCurrentLocale(button.Content.ToString()));
                            weightFlags.Add((bool)button.Tag);
                        }
                        else
                        {
                            productIds.Add(button.Uid);
                        }
                    }
                }

                var items = new List<Item>();
                for (var i = 0; i < productIds.Count; i++)
                {
                    items.Add(new Item
                    {
                        Product = new Guid(productIds[i]).ToString(),
                        Amount = amounts[i],
                        Num = i,
                        IsWeightProduct = weightFlags[i]
                    });
                }

                return items;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
                return null;
            }
        }

        /// <summary>
        /// Swaps either separator for the current culture's decimal separator before parsing: with
        /// a "," culture, "1.5" becomes "1,5" and parses to 1.5. Null, or text that still fails to
        /// parse, yields 0.
        /// </summary>
        private decimal ConvertNumberToCurrentLocale(string input)
        {
            var separator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            switch (separator)
            {
                case ".":
                    input = input?.Replace(",", ".");
                    break;
                case ",":
                    input = input?.Replace(".", ",");
                    break;
            }

            decimal.TryParse(input, out var result);
            return result;
        }

        private void SendButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving first keeps a local copy of the act even if sending then fails.
                SaveButtonClick(sender, e);
                Send();
                UpdateStoreReportColl();
                // Printing runs after the send attempt and the store report refresh, whether or
                // not the server accepted the document, since Send reports its own failures
                // without throwing.
                Print();
                Close();
            }
            catch (Exception ex)
            {
                // Reached only if a step throws past its own handler; the window is closed either
                // way.
                PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen");
                PluginContext.Log.Error($"{ex}");
                Close();
            }
        }

        /// <summary>
        /// Refreshes the local cache of sent documents from the server; a null report leaves the
        /// cache unchanged, and failures are reported without rethrowing.
        /// </summary>
        private void UpdateStoreReportColl()
        {
            try
            {
                var storeReport = Api.ApiClient.Instance.GetStoreReport();
                if (storeReport == null)
                    return;

                DB.StoreReportColl.Update(storeReport);
            }
            catch (Exception ex)
            {
                PluginContext.Operations.AddErrorMessage("Неизвестная ошибка. Не удалось обновить кэш отправленных документов.", "Kitchen");
                PluginContext.Log.Error($"{ex}");
            }
        }

        /// <summary>
        /// Also the handler of the save button. Stores the current rows under _cacheGuid, so saving
        /// the same window again passes the same key.
        /// </summary>
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            var items = GetProductsList();
            // An empty panel gives an empty list, and then nothing is stored.
            if (items.Count <= 0)
            {
                PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen");
                return;
            }

            var products = new List<Product>();
            foreach (var item in items)
            {
                products.Add(new Product
                {
                    Count = item.Amount,
                    ProductId = item.Product,
                    IsWeightProduct = item.IsWeightProduct
                });
            }

            // Keyed by _cacheGuid and stamped with the current local time.
            DB.ActsToSendColl.CheckAndAdd(new NewActCache
            {
                Products = products,
                GuidCache = _cacheGuid.ToString(),
                SendDateTime = DateTime.Now
            }, _cacheGuid);
            PluginContext.Operations.AddNotificationMessage("Документ сохранен", "Kitchen");
        }

        /// <summary>
        /// Sends the act as a production document. Only rows not excluded by
        /// ExcludedWordsInProductsName are sent; if that leaves nothing, the user is told and no
        /// request is made.
        /// </summary>
        private void Send()
        {
            NotSendedAct notSendedAct = null;
            var cacheGuid = _cacheGuid.ToString();
            try
            {
                var items = GetProductsToSendInProductionDocument(GetProductsList());
                if (items.Count <= 0)
                {
                    PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen");
                    return;
                }

                var now = DateTime.Now;
                // Drops milliseconds so the comment text carries whole seconds.
                var createDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

                // The incoming date is fixed at 10:00 of the current day, while the comment
                // records the actual creation time and the current user.
                var document = new ProductionDocumentModel
                {
                    StoreTo = Properties.Settings.Default.StoreTo,
                    StoreFrom = Properties.Settings.Default.StoreFrom,
                    DateIncoming = new DateTime(now.Year, now.Month, now.Day, 10, 0, 0),
                    Status = "PROCESSED",
                    Conception = Properties.Settings.Default.Conception,
                    Items = new Items { Item = items },
                    Comment = $"Create date: {createDate}; User: {PluginContext.Operations.GetCurrentUser().Name}; {nameof(Stickers4KitchenPlugin)}"
                };

                // Built before the server call so that, if the call throws, the catch can queue
                // the act in NotSendedActsColl.
                notSendedAct = new NotSendedAct(cacheGuid, document, items);

                // A null response is turned into an exception so it takes the same path as a
                // network failure, and the act is queued as unsent.
                var validationResult = Api.ApiClient.Instance.ProductionDocument(document)
                                       ?? throw new Exception("Error send production document.");
                // A rejected document is only reported; unlike an exception, it is not queued as
                // unsent.
                if (!validationResult.Valid)
                {
                    PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen");
                    return;
                }

                // The server's document number is cached against this act's Guid so it can be
                // checked later.
                DB.ActsToCheckColl.CheckAndAdd(new ActCodeCache
                {
                    Code = validationResult.DocumentNumber,
                    GuidCache = _cacheGuid.ToString()
                }, _cacheGuid);
                PluginContext.Operations.AddNotificationMessage("Документ отправлен на сервер", "Kitchen");
                Close();
            }
            catch (Exception ex)
            {
                // Null when the failure happened before the document was built, for example while
                // filtering products; then nothing is queued.
                if (notSendedAct != null)
                    DB.NotSendedActsColl.AddOrUpdate(notSendedAct);

                PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen");
                PluginContext.Log.Error($"{ex}");
                Close();
            }
        }

        /// <summary>
        /// Keeps the rows whose product name contains none of the non-blank words in
        /// ExcludedPrintingWordsInProductsName, compared in lower case. With the word "sauce", a
        /// row for "Garlic Sauce" is dropped; an empty word list keeps every row. Rows are matched
        /// back by product id, so several rows of one product stay or go together.
        /// </summary>
        private List<Item> GetProductsToPrintInProductionDocument(List<Item> products)
        {
            // Copies the settings collection into a plain array so LINQ can query it.
            var excludedPrintingWordsInProductsName = new string[Properties.Settings.Default.ExcludedPrintingWordsInProductsName.Count];
            Properties.Settings.Default.ExcludedPrintingWordsInProductsName.CopyTo(excludedPrintingWordsInProductsName, 0);

            var productsToPrint = products
                .Select(item => PluginContext.Operations.GetProductById(Guid.Parse(item.Product)))
                .Where(i => !excludedPrintingWordsInProductsName
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .Any(w => i.Name.ToLower().Contains(w.ToLower())))
                .ToList();

            return products.Where(i => productsToPrint.Any(p => p.Id.Equals(Guid.Parse(i.Product)))).ToList();
        }

        /// <summary>
        /// Print failures, including a null product list, are only logged and never stop the
        /// caller.
        /// </summary>
        private void Print()
        {
            try
            {
                Printer.Print(GetProductsToPrintInProductionDocument(GetProductsList())
                              ?? throw new Exception("Error when trying to receive products."));
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"{ex}");
            }
        }

        /// <summary>
        /// Appends one row as three controls that share TabIndex _index. The delete button's Uid is
        /// the product id and the count button has none, which is how GetProductsList tells them
        /// apart. The count is kept as display text, and the weight flag is kept in the count
        /// button's Tag.
        /// </summary>
        private void AddRow(string productId, string name, string count, bool isWeightProduct)
        {
            var nameBox = new TextBox
            {
                IsReadOnly = true,
                Text = name,
                Margin = new Thickness(0, 0, -68, 0),
                Uid = productId,
                TabIndex = _index,
                FontSize = 15,
                TextWrapping = TextWrapping.Wrap
            };
            var countButton = new Button
            {
                Content = count,
                Margin = new Thickness(68, 0, -43, 0),
                TabIndex = _index,
                Tag = isWeightProduct,
                Background = Brushes.White,
                FontSize = 15
            };
            var deleteButton = new Button
            {
                Content = "❌",
                Margin = new Thickness(43, 0, 0, 0),
                TabIndex = _index,
                Background = Brushes.White,
                Uid = productId,
                FontSize = 15
            };
            deleteButton.Click += BtnDeleteClick;
            countButton.Click += BtnAddCountClick;
            // Advanced after creating the controls so the next row gets a new number.
            _index++;

            stack.Children.Add(nameBox);
            stack.Children.Add(countButton);
            stack.Children.Add(deleteButton);
        }

        /// <summary>
        /// Handles every menu button. A group button opens that group in place; a product button
        /// adds a row, asking for a weight first when the product is sold by weight.
        /// </summary>
        private void BtnAddClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = (MenuItem)((Button)e.OriginalSource).Tag;
                if (menuItem.Type == MenuItemType.ProductGroup)
                {
                    var group = PluginContext.Operations.GetProductGroupById(menuItem.Id);
                    // Subgroups come first, then products, each filtered by MenuHandler's
                    // visibility rules and given the opened group as parent.
                    var children = PluginContext.Operations.GetChildGroupsByProductGroup(group)
                        .Where(MenuHandler.CanBeShowGroupInMenuHierarchy)
                        .Select(g => new MenuItem(g.Id, g.Name, MenuItemType.ProductGroup, group.Id))
                        .Concat(PluginContext.Operations.GetChildProductsByProductGroup(group)
                            .Where(MenuHandler.CanBeProductShowInMenuHierarchy)
                            .Select(p => new MenuItem(p.Id, p.Name, MenuItemType.Product, group.Id, MenuHandler.IsWeightProduct(p))))
                        .ToList();
                    // Remembering the children lets BackButtonClick list them later by parent id;
                    // ids already present are skipped.
                    _menuItems.AddRange(children.Where(IsNotInMenu).ToList());

                    foreach (var button in _allButtons)
                        productGrid.Children.Remove(button);
                    _allButtons.Clear();

                    GenerateButtons(children);
                    BackButton.IsEnabled = true;
                    BackButton.Foreground = Brushes.Black;
                    return;
                }

                var product = PluginContext.Operations.GetProductById(menuItem.Id);
                var isWeightProduct = MenuHandler.IsWeightProduct(product);
                // Non-weight products start at a count of 1; a closed weight dialog returns null
                // and no row is added. Adding the same product twice makes two rows.
                var count = isWeightProduct ? ShowWeightInputForm() : "1";
                if (count != null)
                    AddRow(product.Id.ToString(), product.Name, count, isWeightProduct);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Weight rows ask for a new weight and keep the old one if the dialog is closed; other
        /// rows add one, so "2" becomes "3".
        /// </summary>
        private void BtnAddCountClick(object sender, RoutedEventArgs e)
        {
            var countButton = (Button)e.OriginalSource;
            if ((bool)countButton.Tag)
            {
                var weight = ShowWeightInputForm();
                if (weight != null)
                    countButton.Content = weight;
                return;
            }

            countButton.Content = (ConvertNumberToCurrentLocale(countButton.Content.ToString()) + 1).ToString();
        }

        private void BtnDeleteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three controls of a row share this TabIndex, so matching it removes the
                // whole row.
                var rowIndex = ((Button)e.OriginalSource).TabIndex;
                // Iterates over a copy, because removing from Children while enumerating it
                // directly would fail.
                foreach (var element in stack.Children.OfType<UIElement>().ToList())
                {
                    if (element is TextBox textBox && textBox.TabIndex == rowIndex)
                        stack.Children.Remove(element);

                    if (element is Button button && button.TabIndex == rowIndex)
                        stack.Children.Remove(element);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Runs on every text change. An empty box restores the top-level menu; otherwise it lists
        /// products from _products whose name contains the text, ignoring case. Groups are not
        /// listed, and GenerateButtons caps the results at 20.
        /// </summary>
        private void BtnSearchClick(object sender, TextChangedEventArgs e)
        {
            var searchBox = (TextBox)e.OriginalSource;
            BackButton.IsEnabled = false;
            BackButton.Foreground = Brushes.DimGray;

            foreach (var button in _allButtons)
                productGrid.Children.Remove(button);
            _allButtons.Clear();

            if (string.IsNullOrEmpty(searchBox.Text.ToLower()))
            {
                FillMenuHierarchical();
                GenerateButtons(_menuItems);
                return;
            }

            var foundItems = new List<MenuItem>();
            foreach (var product in _products)
            {
                if (product.Name.ToLower().Contains(searchBox.Text.ToLower()))
                    foundItems.Add(new MenuItem(product.Id, product.Name, MenuItemType.Product, MenuHandler.IsWeightProduct(product)));
            }

            GenerateButtons(foundItems);
        }

        /// <summary>
        /// Shows at most the first 20 items. Each button keeps its MenuItem in Tag and the id in
        /// Uid, which BtnAddClick and BackButtonClick read back; non-product items get the folder
        /// icon.
        /// </summary>
        private void GenerateButtons(List<MenuItem> menuItems)
        {
            var count = menuItems.Count > 20 ? 20 : menuItems.Count;
            for (var i = 0; i < count; i++)
            {
                var button = new Button
                {
                    Content = menuItems[i].Type != MenuItemType.Product
                        ? $"{menuItems[i].Name}  {UnicodeFolderIcon}"
                        : menuItems[i].Name ?? "",
                    Background = Brushes.White,
                    Height = 40,
                    Width = 450,
                    BorderThickness = new Thickness(10),
                    BorderBrush = Brushes.Black,
                    Uid = menuItems[i].Id.ToString(),
                    Tag = menuItems[i],
                    FontSize = 15,
                    Style = FindResource("fie") as Style
                };
                button.Click += BtnAddClick;
                productGrid.Children.Add(button);
                _allButtons.Add(button);
            }
        }

        /// <summary>
        /// Finds the group on screen by asking for the parent of each shown button until one
        /// answers. It then shows the items whose parent is that group's parent; at the root it
        /// shows top-level items and disables Back.
        /// </summary>
        private void BackButtonClick(object sender, RoutedEventArgs e)
        {
            IProductGroup currentGroup = null;
            foreach (var button in productGrid.Children.OfType<Button>())
            {
                if (button.Tag is MenuItem menuItem && menuItem.Type.Equals(MenuItemType.ProductGroup))
                {
                    var group = PluginContext.Operations.GetProductGroupById(Guid.Parse(button.Uid));
                    currentGroup = PluginContext.Operations.TryGetParentByProductGroup(group);
                }
                else
                {
                    var product = PluginContext.Operations.GetProductById(Guid.Parse(button.Uid));
                    currentGroup = PluginContext.Operations.TryGetParentByProduct(product);
                }

                if (currentGroup != null)
                    break;
            }

            foreach (var button in _allButtons)
                productGrid.Children.Remove(button);
            _allButtons.Clear();

            // The rebuilt items carry a false weight flag; BtnAddClick recomputes weight from the
            // product, so rows are not affected.
            var items = new List<MenuItem>();
            var parentGroup = PluginContext.Operations.TryGetParentByProductGroup(currentGroup);
            if (parentGroup != null)
            {
                foreach (var item in _menuItems.Where(p => p.ParentProductGroupId.HasValue && p.ParentProductGroupId.Value.Equals(parentGroup.Id)))
                    items.Add(new MenuItem(item.Id, item.Name, item.Type, false));
            }
            else
            {
                // No grandparent means the target level is the root, that is, items without a
                // parent id.
                foreach (var item in _menuItems.Where(p => !p.ParentProductGroupId.HasValue))
                    items.Add(new MenuItem(item.Id, item.Name, item.Type, false));

                BackButton.IsEnabled = false;
                BackButton.Foreground = Brushes.DimGray;
            }

            GenerateButtons(items);
        }

        /// <summary>
        /// Same filter as GetProductsToPrintInProductionDocument but with
        /// ExcludedWordsInProductsName, deciding what goes to the server rather than the printer.
        /// </summary>
        private List<Item> GetProductsToSendInProductionDocument(List<Item> products)
        {
            var excludedWordsInProductsName = new string[Properties.Settings.Default.ExcludedWordsInProductsName.Count];
            Properties.Settings.Default.ExcludedWordsInProductsName.CopyTo(excludedWordsInProductsName, 0);

            var productToSend = products
                .Select(item => PluginContext.Operations.GetProductById(Guid.Parse(item.Product)))
                .Where(i => !excludedWordsInProductsName
                    .Where(v => !string.IsNullOrWhiteSpace(v))
                    .Any(w => i.Name.ToLower().Contains(w.ToLower())))
                .ToList();

            return products.Where(i => productToSend.Any(p => p.Id.Equals(Guid.Parse(i.Product)))).ToList();
        }

        /// <summary>
        /// Opens the weight dialog topmost through the UI dispatcher and reads it after the
        /// callback returns. The weight is formatted with the invariant culture, so it uses "." and
        /// is later normalised by ConvertNumberToCurrentLocale. A closed window yields null.
        /// </summary>
        private string ShowWeightInputForm()
        {
            UiDispatcher.DispatcherCallback(() =>
            {
                _weightProductsInputView = new WeightProductsInputView
                {
                    AllowsTransparency = true,
                    Owner = null,
                    Topmost = true
                };
                _weightProductsInputView.ShowDialog();
            });

            if (!_weightProductsInputView.WindowWasClosed)
                return _weightProductsInputView.InputResult.ToString(CultureInfo.InvariantCulture);

            return null;
        }

        /// <summary>
        /// Closes without saving, so rows that were never saved are lost.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Compares by id only, so an item reached through two paths is stored once.
        /// </summary>
        private bool IsNotInMenu(MenuItem item)
        {
            return !_menuItems.Any(m => m.Id.Equals(item.Id));
        }
    }
}
