/*
 * A window for composing a production act from menu products. The constructor loads the
 * hierarchical menu and keeps only products that are active, present in the server's department
 * list and under a configured root group. It shows them as at most 20 group or product buttons,
 * with drill-back through BackButtonClick. Chosen products sit in the `stack` panel as rows of
 * three controls: a name box, a count button and a delete or marker button. Save stores those rows
 * in ActToSendCache under `_cacheGuid`. Send saves first, then posts a production document and
 * records the returned number in ActToCheckCache.
 */
using LormeDor.Front.Plugin.Kitchen.Models;
using LormeDor.Front.UI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.DataTransferObjects;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MenuItem = LormeDor.Front.Plugin.Kitchen.Models.MenuItem;
using Product = LormeDor.Front.Plugin.Kitchen.Models.Product;

namespace LormeDor.Front.Plugin.Kitchen.WPF
{
	public partial class CreateDocWpf : Window
	{
		private const string UnicodeFolderIcon = "🗁";

		private readonly IReadOnlyList<IProduct> _products;

		private readonly List<Button> _allButtons = new List<Button>();

		private readonly IViewManager _viewManager;

		/// <summary>
		/// Built by a static method during field initialisation, before the constructor body runs.
		/// If a configured id fails to parse, the plugin is shut down and the list is empty, so no
		/// group passes the menu filters.
		/// </summary>
		private readonly List<Guid> _includedInMenuProductGroupIds = HandleConfigProductGroupIds();

		private readonly HierarchicalMenu _hierarchicalMenu = PluginContext.Operations.GetHierarchicalMenu();

		/// <summary>
		/// Key for both caches. It is random for a fresh act and replaced by the Guid in docNumber
		/// when one is given, so saving a reopened act goes to the same cache entry.
		/// </summary>
		private readonly Guid _cacheGuid = Guid.NewGuid();

		private List<LormeDor.Front.Plugin.Kitchen.Models.MenuItem> _menuItems;

		/// <summary>
		/// Shared TabIndex for the three controls of one row, starting at 1. BtnDeleteClick uses it
		/// to find and remove a whole row.
		/// </summary>
		private int _index = 1;

		private WeightProductsInputView _weightProductsInputView;

		/// <summary>
		/// New and Saved open an editable act; any other state shows a cached act read-only. Every
		/// exception, including a docNumber that is not a Guid, is caught here, shown in a popup
		/// and logged, and the window is still created.
		/// </summary>
		public CreateDocWpf(IViewManager vm, ActState actState, string docNumber)
		{
			try
			{
				if (!string.IsNullOrEmpty(docNumber))
				{
					_cacheGuid = new Guid(docNumber);
				}
				_viewManager = vm;
				InitializeComponent();

				if (actState == ActState.New || actState == ActState.Saved)
				{
					if (_hierarchicalMenu.Products.Count == 0)
					{
						throw new ArgumentOutOfRangeException("Не удалось получить ни одного элемента номенклатуры из приказа! Пожалуйста, свяжитесь со службой техничекой поддержки или повторите попытку позже!");
					}
					// Must be set before FillMenuHierarchical, because
					// CanBeProductShowInMenuHierarchy filters against `_products`.
					_products = GetActiveByRestaurantSectionProducts();
					FillMenuHierarchical();
					GenerateButtons(_menuItems);

					if (actState == ActState.Saved)
					{
						var actCache = new ActToSendCache();
						// Rebuilds the rows of a saved act from the send cache. The count button
						// gets no Uid, which is how GetProductsList tells amount cells from id
						// cells.
						foreach (Product product in actCache.CheckAct(new Guid(docNumber)).Products)
						{
							var nameBox = new TextBox
							{
								IsReadOnly = true,
								Text = PluginContext.Operations.GetProductById(product.ProductId).Name,
								Margin = new Thickness(0, 0, -68, 0),
								Uid = product.ProductId.ToString(),
								TabIndex = _index,
								FontSize = 15,
								TextWrapping = TextWrapping.Wrap
							};
							var countButton = new Button
							{
								Content = product.Count.ToString(),
								Margin = new Thickness(68, 0, -43, 0),
								TabIndex = _index,
								Tag = product.IsWeightProduct,
								Background = Brushes.White,
								FontSize = 15
							};
							var deleteButton = new Button
							{
								Content = "❌",
								Margin = new Thickness(43, 0, 0, 0),
								TabIndex = _index,
								Background = Brushes.White,
								Uid = product.ProductId.ToString(),
								FontSize = 15
							};
							deleteButton.Click += BtnDeleteClick;
							countButton.Click += BtnAddCountClick;
							_index++;
							stack.Children.Add(nameBox);
							stack.Children.Add(countButton);
							stack.Children.Add(deleteButton);
						}
					}
				}
				else
				{
					// Read-only branch: the rows get no TabIndex and no click handlers. The third
					// button carries the product Uid only so that the id-cell pairing in
					// GetProductsList still holds.
					BackButton.IsEnabled = false;
					BackButton.Foreground = Brushes.DimGray;
					var actCache = new ActToSendCache();
					foreach (Product product in actCache.CheckAct(new Guid(docNumber)).Products)
					{
						var nameBox = new TextBox
						{
							IsReadOnly = true,
							Text = PluginContext.Operations.GetProductById(product.ProductId).Name,
							Margin = new Thickness(0, 0, -68, 0),
							Uid = product.ProductId.ToString(),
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
						var markButton = new Button
						{
							Content = "",
							Margin = new Thickness(43, 0, 0, 0),
							Background = Brushes.White,
							Uid = product.ProductId.ToString(),
							FontSize = 15
						};
						stack.Children.Add(nameBox);
						stack.Children.Add(countButton);
						stack.Children.Add(markButton);
						// These hides sit inside the loop, so they run once per row, and an act
						// with no products leaves the buttons visible.
						SaveButton.Visibility = Visibility.Hidden;
						SendButton.Visibility = Visibility.Hidden;
						btnSearch.Visibility = Visibility.Hidden;
						KeyboardButton.Visibility = Visibility.Hidden;
					}
				}
			}
			catch (Exception ex)
			{
				vm.ShowErrorPopup(ex.Message);
				PluginContext.Log.Error(string.Format("Got {0} in {1}", ex.GetType(), nameof(CreateDocWpf)), ex);
			}
		}

		/// <summary>
		/// Lists top-level entries only. Groups qualify when their id is configured and some
		/// descendant is shown; products qualify when they are in `_products`. Every item gets a
		/// null parent id, and Back is disabled because this is the root level.
		/// </summary>
		private void FillMenuHierarchical()
		{
			_menuItems = new List<MenuItem>();
			foreach (IProductGroup group in _hierarchicalMenu.ProductGroups
				.Where(g => _includedInMenuProductGroupIds.Contains(g.Id))
				.Where(CanBeShowGroupInMenuHierarchy))
			{
				_menuItems.Add(new MenuItem(group.Id, group.Name, MenuItemType.ProductGroup, null, false));
			}
			foreach (IProduct product in _hierarchicalMenu.Products.Where(CanBeProductShowInMenuHierarchy))
			{
				_menuItems.Add(new MenuItem(product.Id, product.Name, MenuItemType.Product, null, IsWeightProduct(product)));
			}
			BackButton.IsEnabled = false;
			BackButton.Foreground = Brushes.DimGray;
		}

		/// <summary>
		/// Intersects active products with the server list by comparing ids as strings,
		/// case-insensitively. It then keeps products whose topmost ancestor group is configured,
		/// dropping those with no parent group. On failure it logs, posts an error message and
		/// returns an empty list.
		/// </summary>
		private List<IProduct> GetActiveByRestaurantSectionProducts()
		{
			try
			{
				List<IProduct> activeProducts = PluginContext.Operations.GetActiveProducts().ToList();
				List<ProductByDepartment> productsFromServer = IikoApiClient.Instance.GetProducts();
				List<IProduct> departmentProducts = activeProducts
					.Where(p => productsFromServer.Any(productByDepartment =>
						string.Equals(p.Id.ToString(), productByDepartment.ProductId, StringComparison.OrdinalIgnoreCase)))
					.ToList();

				var productRootGroups = new Dictionary<IProduct, Guid>();
				foreach (IProduct product in departmentProducts)
				{
					IProductGroup parent = product.TryGetParent();
					if (parent != null)
					{
						IProductGroup rootGroup = GetHierarchicalGroup(parent);
						productRootGroups.Add(product, rootGroup.Id);
					}
				}

				return productRootGroups
					.Where(g => _includedInMenuProductGroupIds.Contains(g.Value))
					.Select(p => p.Key)
					.ToList();
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error(string.Format("Got {0} in {1}", ex.GetType(), nameof(GetActiveByRestaurantSectionProducts)), ex);
				PluginContext.Operations.AddErrorMessage("Не удалось получить продукты с сервера", "Kitchen", null);
				return new List<IProduct>();
			}
		}

		/// <summary>
		/// Walks parents recursively to the top. For a product in group C under B under A, passing
		/// C returns A.
		/// </summary>
		private IProductGroup GetHierarchicalGroup(IProductGroup currentProductGroup)
		{
			IProductGroup parent = currentProductGroup.TryGetParent();
			if (parent != null)
			{
				return GetHierarchicalGroup(parent);
			}
			return currentProductGroup;
		}

		private void KeyboardButtonClick(object sender, RoutedEventArgs e)
		{
			// Starts the on-screen keyboard through cmd. The sysnative path lets a 32-bit process
			// reach the 64-bit system folder.
			Process.Start(new ProcessStartInfo
			{
				FileName = "c:\\windows\\sysnative\\cmd.exe",
				Arguments = "/k start osk && exit",
				CreateNoWindow = true,
				WindowStyle = ProcessWindowStyle.Hidden
			});
		}

		/// <summary>
		/// A weight product gets one label that carries its amount. Any other product gets one
		/// label per unit, and the loop runs while i &lt; Amount, so an amount of 2.5 prints three
		/// labels (i = 0, 1, 2). A null list from GetProductsList throws here, and the exception is
		/// logged.
		/// </summary>
		private void PrintButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				foreach (Item item in GetProductsList())
				{
					IProduct product = PluginContext.Operations.GetProductById(new Guid(item.Product));
					if (IsWeightProduct(product))
					{
						string label = Labels.ProductLabel.GetActLabel(product, item.Amount);
						PluginContext.Log.Info("ZPL for weight product:\n" + label);
						Printer.PrintLabel("Kitchen", label);
					}
					else
					{
						for (int i = 0; i < item.Amount; i++)
						{
							string label = Labels.ProductLabel.GetActLabel(product, null);
							PluginContext.Log.Info("ZPL for product:\n" + label);
							Printer.PrintLabel("Kitchen", label);
						}
					}
				}
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error(ex.ToString());
			}
		}

		/// <summary>
		/// Pairs buttons by order in `stack`. Each Uid-less button adds an amount and a weight
		/// flag, and each button with a Uid adds a product id. Because a row puts its count button
		/// before its id button, the i-th id matches the i-th amount. Num is zero-based, and any
		/// error returns null.
		/// </summary>
		private List<Item> GetProductsList()
		{
			try
			{
				var productIds = new List<string>();
				var amounts = new List<decimal>();
				var weightFlags = new List<bool>();
				foreach (object child in stack.Children)
				{
					var button = child as Button;
					if (button == null)
					{
						continue;
					}
					if (string.IsNullOrEmpty(button.Uid))
					{
						// The weight flag is read from Tag, which row creation sets to a bool. A
						// Tag of another type makes the cast throw.
						amounts.Add(ConvertNumberToCurrentLocale(button.Content.ToString()));
						weightFlags.Add((bool)button.Tag);
					}
					else
					{
						productIds.Add(button.Uid);
					}
				}

				var items = new List<Item>();
				for (int i = 0; i < productIds.Count; i++)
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
				PluginContext.Log.Error(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Rewrites both separator characters to the current culture's decimal separator before
		/// parsing. With a "," culture, "1.5" becomes "1,5" and parses as 1.5. Unparsable text
		/// yields 0 without an error, and other separators leave the input untouched.
		/// </summary>
		private decimal ConvertNumberToCurrentLocale(string input)
		{
			string separator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			switch (separator)
			{
				case ".":
					input = input?.Replace(",", ".");
					break;
				case ",":
					input = input?.Replace(".", ",");
					break;
			}
			decimal result;
			decimal.TryParse(input, out result);
			return result;
		}

		/// <summary>
		/// Saves first, so the act is in the send cache even if posting fails. An empty list
		/// therefore reports the empty-document message twice: once from Save and once here.
		/// </summary>
		private void SendButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				SaveButtonClick(sender, e);
				List<Item> items = GetProductsList();
				if (items.Count > 0)
				{
					var document = new ProductionDocumentModel
					{
						StoreTo = Properties.Configuration.Default.StoteTo,
						StoreFrom = Properties.Configuration.Default.StoreFrom,
						DateIncoming = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0),
						Status = "PROCESSED",
						Conception = Properties.Configuration.Default.Conception,
						Items = new Items { Item = items }
					};
					DocumentValidationResult result = IikoApiClient.Instance.ProductionDocument(document);
					var actCache = new ActToCheckCache();
					// Only a valid result stores the server document number, keyed by the same
					// `_cacheGuid` as the saved act, and closes the window. An exception also
					// closes it, after an error message.
					if (result.Valid)
					{
						var actCode = new ActCodeCache { Code = result.DocumentNumber, GuidCache = _cacheGuid };
						actCache.CheckAndAdd(actCode, _cacheGuid);
						PluginContext.Operations.AddNotificationMessage("Документ отправлен на сервер", "Kitchen", null);
						Close();
					}
					else
					{
						PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen", null);
					}
				}
				else
				{
					PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen", null);
				}
			}
			catch (Exception ex)
			{
				PluginContext.Operations.AddErrorMessage("Документ не отправлен", "Kitchen", null);
				PluginContext.Log.Error(ex.ToString());
				Close();
			}
		}

		/// <summary>
		/// Converts the row list into cached products and writes them with CheckAndAdd under
		/// `_cacheGuid`. SendDateTime keeps only the date, in yyyy.MM.dd form.
		/// </summary>
		private void SaveButtonClick(object sender, RoutedEventArgs e)
		{
			List<Item> items = GetProductsList();
			if (items.Count > 0)
			{
				var actCache = new ActToSendCache();
				var products = new List<Product>();
				for (int i = 0; i < items.Count; i++)
				{
					products.Add(new Product
					{
						Count = items[i].Amount,
						ProductId = new Guid(items[i].Product),
						IsWeightProduct = items[i].IsWeightProduct
					});
				}
				var newAct = new NewActCache
				{
					Products = products,
					GuidCache = _cacheGuid,
					SendDateTime = DateTime.Now.ToString("yyyy.MM.dd")
				};
				actCache.CheckAndAdd(newAct, _cacheGuid);
				PluginContext.Operations.AddNotificationMessage("Документ сохранен", "Kitchen", null);
				return;
			}
			PluginContext.Operations.AddErrorMessage("Нельзя сохранить пустой документ", "Kitchen", null);
		}

		/// <summary>
		/// Removes every TextBox and Button whose TabIndex equals the clicked button's, which is
		/// the whole row. Read-only rows have no TabIndex and no handler here.
		/// </summary>
		private void BtnDeleteClick(object sender, RoutedEventArgs e)
		{
			try
			{
				int tabIndex = ((Button)e.OriginalSource).TabIndex;
				// Iterates a snapshot because the loop removes from `stack.Children` itself.
				foreach (UIElement element in stack.Children.OfType<UIElement>().ToList())
				{
					var textBox = element as TextBox;
					if (textBox != null && textBox.TabIndex == tabIndex)
					{
						stack.Children.Remove(element);
					}
					var button = element as Button;
					if (button != null && button.TabIndex == tabIndex)
					{
						stack.Children.Remove(element);
					}
				}
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error(ex.ToString());
			}
		}

		/// <summary>
		/// Runs on text changes in the search box. It clears the product buttons and then either
		/// restores the root menu, when the text is empty, or lists every product in `_products`
		/// whose name contains the text, ignoring case and group, capped at 20 by GenerateButtons.
		/// </summary>
		private void BtnSearchClick(object sender, TextChangedEventArgs e)
		{
			var searchBox = (TextBox)e.OriginalSource;
			BackButton.IsEnabled = false;
			BackButton.Foreground = Brushes.DimGray;
			foreach (Button button in _allButtons)
			{
				productGrid.Children.Remove(button);
			}
			_allButtons.Clear();
			if (string.IsNullOrEmpty(searchBox.Text.ToLower()))
			{
				FillMenuHierarchical();
				GenerateButtons(_menuItems);
				return;
			}
			var found = new List<MenuItem>();
			foreach (IProduct product in _products)
			{
				if (product.Name.ToLower().Contains(searchBox.Text.ToLower()))
				{
					found.Add(new MenuItem(product.Id, product.Name, MenuItemType.Product, IsWeightProduct(product)));
				}
			}
			GenerateButtons(found);
		}

		/// <summary>
		/// Creates at most 20 buttons; extra items are not shown. Uid holds the item id and Tag the
		/// MenuItem that BackButtonClick reads back. Group names get the folder icon appended.
		/// </summary>
		private void GenerateButtons(List<MenuItem> menuItems)
		{
			int count = menuItems.Count > 20 ? 20 : menuItems.Count;
			for (int i = 0; i < count; i++)
			{
				var button = new Button
				{
					Content = menuItems[i].Type != MenuItemType.Product
						? menuItems[i].Name + "  " + UnicodeFolderIcon
						: menuItems[i].Name ?? string.Empty,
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

		private void CloseButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Takes the parent of the first shown button that has one, then that parent's own parent.
		/// It shows the `_menuItems` entries under that grandparent, or the entries with no parent
		/// id when there is none, which also disables Back.
		/// </summary>
		private void BackButtonClick(object sender, RoutedEventArgs e)
		{
			IProductGroup parent = null;
			foreach (Button button in productGrid.Children.OfType<Button>())
			{
				var menuItem = button.Tag as MenuItem;
				if (menuItem != null && menuItem.Type == MenuItemType.ProductGroup)
				{
					IProductGroup group = PluginContext.Operations.GetProductGroupById(Guid.Parse(button.Uid));
					parent = PluginContext.Operations.TryGetParentByProductGroup(group);
				}
				else
				{
					IProduct product = PluginContext.Operations.GetProductById(Guid.Parse(button.Uid));
					parent = PluginContext.Operations.TryGetParentByProduct(product);
				}
				if (parent != null)
				{
					break;
				}
			}

			foreach (Button button in _allButtons)
			{
				productGrid.Children.Remove(button);
			}
			_allButtons.Clear();

			var items = new List<MenuItem>();
			IProductGroup parentGroup = PluginContext.Operations.TryGetParentByProductGroup(parent);
			if (parentGroup != null)
			{
				foreach (MenuItem item in _menuItems.Where(p => p.ParentProductGroupId.HasValue && p.ParentProductGroupId.Value.Equals(parentGroup.Id)))
				{
					// Rebuilt items carry no weight flag.
					items.Add(new MenuItem(item.Id, item.Name, item.Type, false));
				}
			}
			else
			{
				foreach (MenuItem item in _menuItems.Where(p => !p.ParentProductGroupId.HasValue))
				{
					items.Add(new MenuItem(item.Id, item.Name, item.Type, false));
				}
				BackButton.IsEnabled = false;
				BackButton.Foreground = Brushes.DimGray;
			}
			GenerateButtons(items);
		}

		/// <summary>
		/// A product appears in menus only if it survived the filtering in
		/// GetActiveByRestaurantSectionProducts.
		/// </summary>
		private bool CanBeProductShowInMenuHierarchy(IProduct product)
		{
			return _products.Any(p => p.Id.Equals(product.Id));
		}

		private bool IsWeightProduct(IProduct product)
		{
			// A product is treated as weighed when its unit name equals "кг", ignoring case.
			return string.Equals(product.MeasuringUnitName, "кг", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Recurses over the whole subtree: a group is shown when any descendant group is shown or
		/// any direct child product is in `_products`. This makes groups with no shown products
		/// disappear at every depth.
		/// </summary>
		private bool CanBeShowGroupInMenuHierarchy(IProductGroup productGroup)
		{
			IEnumerable<IProductGroup> childGroups = PluginContext.Operations.GetChildGroupsByProductGroup(productGroup)
				.Where(CanBeShowGroupInMenuHierarchy);
			IEnumerable<IProduct> childProducts = PluginContext.Operations.GetChildProductsByProductGroup(productGroup)
				.Where(CanBeProductShowInMenuHierarchy);
			return childGroups.Any() || childProducts.Any();
		}

		/// <summary>
		/// Static so the `_includedInMenuProductGroupIds` initializer can call it. A parse failure
		/// logs the error, posts an error message, shuts the plugin down and returns an empty list.
		/// </summary>
		private static List<Guid> HandleConfigProductGroupIds()
		{
			try
			{
				return ConvertToGuids(Properties.Configuration.Default.IncludedInMenuProductGroupIds).ToList();
			}
			catch (Exception ex)
			{
				PluginContext.Log.Error("Got exception in HandleConfigProductGroupIds", ex);
				PluginContext.Operations.AddErrorMessage("Не удается преобразовать id групп продуктов из конфигурационного файла, проверьте правильность заполнения и повторите попытку!", "Kitchen", null);
				PluginContext.Shutdown("Can't parse product group ids from config, check IncludedInMenuProductGroupIds field!");
				return new List<Guid>();
			}
		}

		/// <summary>
		/// Lazy iterator: Guid.Parse errors surface only when ToList enumerates it, which happens
		/// inside the try block of HandleConfigProductGroupIds.
		/// </summary>
		private static IEnumerable<Guid> ConvertToGuids(StringCollection stringCollectionFromConfig)
		{
			foreach (string value in stringCollectionFromConfig)
			{
				yield return Guid.Parse(value);
			}
		}

		/// <summary>
		/// Shows the weight dialog through UiDispatcher and reads its fields once
		/// DispatcherCallback returns. It returns the entered value as invariant-culture text, or
		/// null when the window was closed.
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
			{
				return _weightProductsInputView.InputResult.ToString(CultureInfo.InvariantCulture);
			}
			return null;
		}

		/// <summary>
		/// True when no entry in `_menuItems` has the same id.
		/// </summary>
		private bool IsNewMenuItem(MenuItem item)
		{
			return !_menuItems.Any(m => m.Id.Equals(item.Id));
		}
	}
}
