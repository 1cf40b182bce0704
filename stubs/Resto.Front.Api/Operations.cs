// Заглушка API плагинов iikoFront (Resto.Front.Api): операции кассы над номенклатурой, которую кладёт хост (тест, пример).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.DataTransferObjects;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Host;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class Operations
    {
        public List<Product> Products { get; } = new List<Product>();
        public List<ProductGroup> ProductGroups { get; } = new List<ProductGroup>();
        public Restaurant HostRestaurant { get; set; } = new Restaurant();
        public User CurrentUser { get; set; } = new User();
        public List<string> Messages { get; } = new List<string>();

        // Меню плагинов рисует касса; здесь кнопку нажать некому.
        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager, IReceiptPrinter)> callback) => Disposable.Empty;

        /// <summary>
        /// Messages are not shown on screen as iikoFront shows them: each one is only added to
        /// Messages and written to the log, and sender is ignored.
        /// </summary>
        public void AddErrorMessage(string message, string sender) => AddMessage(message);
        public void AddWarningMessage(string message, string sender) => AddMessage(message);
        public void AddNotificationMessage(string message, string sender) => AddMessage(message);

        private void AddMessage(string message)
        {
            lock (Messages)
                Messages.Add(message);
            PluginContext.Log.Info($"Message: {message}");
        }

        public Restaurant GetHostRestaurant() => HostRestaurant;
        public User GetCurrentUser() => CurrentUser;
        public HierarchicalMenu GetHierarchicalMenu() => new HierarchicalMenu(ProductGroups.ToList<IProductGroup>(), Products.ToList<IProduct>());
        /// <summary>
        /// Returns every product the host added, with no check that it is active.
        /// </summary>
        public IEnumerable<IProduct> GetActiveProducts() => Products;
        public IEnumerable<IProductGroup> GetProductGroups() => ProductGroups;
        public IProduct GetProductById(Guid id) => Products.First(p => p.Id == id);
        public IProductGroup GetProductGroupById(Guid id) => ProductGroups.First(g => g.Id == id);
        public IProductGroup TryGetParentByProduct(IProduct product) => (product as Product)?.Parent;
        public IProductGroup TryGetParentByProductGroup(IProductGroup group) => (group as ProductGroup)?.Parent;
        public IEnumerable<IProduct> GetChildProductsByProductGroup(IProductGroup group) => Products.Where(p => p.Parent == group);
        public IEnumerable<IProductGroup> GetChildGroupsByProductGroup(IProductGroup group) => ProductGroups.Where(g => g.Parent == group);
    }
}

namespace Resto.Front.Api.Data.Assortment
{
    public interface IProductGroup
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
        string ForeignName { get; }
        string Description { get; }
        string DescriptionForeign { get; }
        string MeasuringUnitName { get; }
        decimal Price { get; }
        TimeSpan? ExpirationTime { get; }
        IReadOnlyList<BarcodeContainer> BarcodeContainers { get; }
    }
}

namespace Resto.Front.Api.Host
{
    /// <summary>
    /// Номенклатура, которую хост кладёт в Operations.
    /// </summary>
    public class ProductGroup : IProductGroup
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public ProductGroup Parent { get; set; }
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public string Description { get; set; } = "";
        public string DescriptionForeign { get; set; }
        public string MeasuringUnitName { get; set; } = "порц";
        public decimal Price { get; set; }
        public TimeSpan? ExpirationTime { get; set; }
        public IReadOnlyList<BarcodeContainer> BarcodeContainers { get; set; } = new List<BarcodeContainer>();
        public ProductGroup Parent { get; set; }
    }
}

namespace Resto.Front.Api.Data.View
{
    public class BarcodeContainer
    {
        public string Barcode { get; set; }
    }
}

namespace Resto.Front.Api.Data.DataTransferObjects
{
    public class HierarchicalMenu
    {
        public HierarchicalMenu(IReadOnlyList<IProductGroup> productGroups, IReadOnlyList<IProduct> products)
        {
            ProductGroups = productGroups;
            Products = products;
        }

        public IReadOnlyList<IProductGroup> ProductGroups { get; }
        public IReadOnlyList<IProduct> Products { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public class Restaurant
    {
        public Guid? DepartmentId { get; set; }
        public string LegalName { get; set; }
        public string LegalAddress { get; set; }
        public string Address { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public class User
    {
        public string Name { get; set; }
    }
}
