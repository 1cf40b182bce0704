/*
 * Builds the list of product groups and products that the plugin offers in its menu.
 * GetActiveByRestaurantSectionProducts must run first: it fills the static _products with active
 * products that have department data and whose top-level group is listed in the
 * IncludedInMenuProductGroupIds setting. That department data comes from the server, or from the
 * local cache when Ping fails. GetHierarchicalMenu then returns configured groups that contain
 * such products at any depth, followed by each menu product found in _products, with kilogram
 * products marked as weighted. The configured group ids are parsed once when the type is first
 * used, and unparsable ids shut the plugin down.
 */
using LormeDor.Plugins.Stickers4Kitchen.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using LormeDor.Plugins.Stickers4Kitchen.Api;
using LormeDor.Plugins.Stickers4Kitchen.DB;
using LormeDor.Plugins.Stickers4Kitchen.Models;

namespace LormeDor.Plugins.Stickers4Kitchen.Handlers
{
    class MenuHandler
    {
        readonly static HierarchicalMenu _hierarchicalMenu = PluginContext.Operations.GetHierarchicalMenu();
        /// <summary>
        /// A bad entry here takes HandleConfigProductGroupIds' shutdown path.
        /// </summary>
        readonly static List<Guid> _includedInMenuProductGroupIds = HandleConfigProductGroupIds();
        /// <summary>
        /// Empty until GetActiveByRestaurantSectionProducts succeeds, so GetHierarchicalMenu
        /// returns nothing before that.
        /// </summary>
        static List<IProduct> _products = new List<IProduct>();
        static List<MenuItem> _menuItems;

        internal static List<MenuItem> GetHierarchicalMenu()
        {
            // A fresh list on each call; the previous result is replaced, not extended.
            _menuItems = new List<MenuItem>();
            foreach (var productGroup in _hierarchicalMenu.ProductGroups.Where(g => _includedInMenuProductGroupIds.Contains(g.Id)).Where(CanBeShowGroupInMenuHierarchy))
            {
                _menuItems.Add(new(productGroup.Id, productGroup.Name, MenuItemType.ProductGroup));
            }
            foreach (var product in _hierarchicalMenu.Products.Where(CanBeProductShowInMenuHierarchy))
            {
                _menuItems.Add(new(product.Id, product.Name, MenuItemType.Product,
                            isWeightProduct: IsWeightProduct(product)));
            }

            return _menuItems;
        }

        internal static bool CanBeProductShowInMenuHierarchy(IProduct product)
        {
            return _products.Any(p => p.Id.Equals(product.Id));
        }

        internal static bool CanBeShowGroupInMenuHierarchy(IProductGroup productGroup)
        {
            // Recursive: a group qualifies if any child group qualifies or any direct child
            // product is in _products. For example, group A whose child B holds a listed product
            // qualifies through B even though A has no products of its own.
            var hierarchicalGroupSet = PluginContext.Operations.GetChildGroupsByProductGroup(productGroup).Where(CanBeShowGroupInMenuHierarchy);
            var hierarchicalProductsByGroup = PluginContext.Operations.GetChildProductsByProductGroup(productGroup)
                                              .Where(CanBeProductShowInMenuHierarchy);
            return hierarchicalGroupSet.Any() || hierarchicalProductsByGroup.Any();
        }

        internal static bool IsWeightProduct(IProduct product)
        {
            // Weight items are recognised only by the unit name кг, compared ignoring case.
            return string.Equals(product.MeasuringUnitName, "кг", StringComparison.InvariantCultureIgnoreCase);
        }

        internal static List<IProduct> GetActiveByRestaurantSectionProducts()
        {
            try
            {
                // An empty menu aborts early; the catch below logs it and returns an empty list.
                if (_hierarchicalMenu.Products.Count == 0)
                {
                    throw new ArgumentOutOfRangeException("Не удалось получить ни одного элемента номенклатуры из приказа! Пожалуйста, свяжитесь со службой техничекой поддержки или повторите попытку позже!");
                }
                var activeProducts = PluginContext.Operations.GetActiveProducts().ToList();

                // Ping chooses the source: server products when it succeeds, otherwise the locally
                // stored department list.
                var productsFromServer = ApiClient.Instance.Ping() ? ApiClient.Instance.GetProducts() : ProductsByDepartmentsColl.Get();

                // Keeps active products whose Guid text matches some ProductId, ignoring case, so
                // upper-case ids from the server still match.
                var productsHasDepartmentData = activeProducts.Where(
                        p => productsFromServer.Any(productByDepartment =>
                            string.Equals(p.Id.ToString(), productByDepartment.ProductId, StringComparison.OrdinalIgnoreCase))).ToList();

                var activeByRestaurantSectionProducts = new Dictionary<IProduct, Guid>();
                foreach (var product in productsHasDepartmentData)
                {
                    // Products without a parent group are skipped.
                    var productGroup = product.TryGetParent();
                    if (productGroup is not null)
                    {
                        // Walks up to the root: a product in C, under B, under A is filed under
                        // A's Id.
                        var topLevelProductGroup = GetHierarchicalGroup(productGroup);
                        activeByRestaurantSectionProducts.Add(product, topLevelProductGroup.Id);
                    }
                }

                var productsInMenu = activeByRestaurantSectionProducts
                    .Where(g => _includedInMenuProductGroupIds.Contains(g.Value)).Select(p => p.Key).ToList();

                // The cache is refreshed with the fetched list only outside offline mode.
                if (!Stickers4KitchenPlugin.IsOfflineMode)
                {
                    ProductsByDepartmentsColl.Update(productsFromServer);
                }
                // Saves the result in _products, which the CanBe filters read.
                return _products = new(productsInMenu);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"Got {ex.GetType()} in {nameof(GetActiveByRestaurantSectionProducts)}", ex);
                // On failure an empty list is returned and _products keeps its previous contents.
                return Enumerable.Empty<IProduct>().ToList();
            }
        }

        private static List<Guid> HandleConfigProductGroupIds()
        {
            try
            {
                // ToList forces the lazy parse inside the try, so a malformed GUID is caught here.
                return ConvertToGuids(Properties.Settings.Default.IncludedInMenuProductGroupIds).ToList();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("Got exception in HandleConfigProductGroupIds", ex);
                PluginContext.Operations.AddErrorMessage("Не удается преобразовать id групп продуктов из конфигурационного файла, проверьте правильность заполнения и повторите попытку!", "Kitchen");
                // After the shutdown request an empty list is returned, so no group passes the
                // menu filters.
                PluginContext.Shutdown("Can't parse product group ids from config, check IncludedInMenuProductGroupIds field!");
                return Enumerable.Empty<Guid>().ToList();
            }
        }

        private static IEnumerable<Guid> ConvertToGuids(System.Collections.Specialized.StringCollection stringCollectionFromConfig)
        {
            foreach (var item in stringCollectionFromConfig)
            {
                yield return Guid.Parse(item);
            }
        }

        private static IProductGroup GetHierarchicalGroup(IProductGroup currentProductGroup)
        {
            // Recursion ends at a group with no parent, which is returned as the top level.
            var parentProductGroup = currentProductGroup.TryGetParent();
            if (parentProductGroup is not null)
            {
                parentProductGroup = GetHierarchicalGroup(parentProductGroup);
                return parentProductGroup;
            }
            return currentProductGroup;
        }
    }
}
