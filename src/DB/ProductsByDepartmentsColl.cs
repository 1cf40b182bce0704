/*
 * Stores the product-by-department list as a whole in a static collection named
 * "HierarchicalMenu", with no explicit keys. Update replaces all contents by clearing the
 * collection and then writing each item, and Get returns everything currently stored.
 */
using LormeDor.Plugins.Stickers4Kitchen.Models;
using Get.Common.Cache;
using Resto.Front.Api;
using System;
using System.Collections.Generic;

namespace LormeDor.Plugins.Stickers4Kitchen.DB
{
    internal class ProductsByDepartmentsColl
    {
        private const string _name = "HierarchicalMenu";
        private static LiteDatabaseCollection<ProductByDepartment> _productsByDepartments;

        public ProductsByDepartmentsColl()
        {
        }

        public static void CreateCollection(DataBase dataBase)
        {
            try
            {
                _productsByDepartments = dataBase.CreateNewCollection<ProductByDepartment>(_name);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static List<ProductByDepartment> Get()
        {
            try
            {
                // Gives an empty list when the collection was never created but null when reading
                // throws, so callers must handle both.
                return _productsByDepartments?.GetAllEntities() ?? new List<ProductByDepartment>();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
                return null;
            }
        }

        internal static void Update(List<ProductByDepartment> productByDepartments)
        {
            try
            {
                // Clearing comes first, so a failure partway through the loop leaves only the
                // items written so far, and a null list throws right after the clear and leaves
                // the collection empty.
                Clear();
                foreach (var item in productByDepartments)
                {
                    _productsByDepartments?.AddOrUpdate(item);
                }
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{e}");
            }
        }

        internal static void Clear()
        {
            _productsByDepartments?.RemoveAll();
        }
    }
}
