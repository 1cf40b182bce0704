namespace LormeDor.Front.Plugin.Kitchen.Models
{
    /// <summary>
    /// Product is the zero value, so an unassigned MenuItemType reads as Product.
    /// </summary>
    public enum MenuItemType
    {
        /// <summary>
        /// Товар.
        /// </summary>
        Product,
        /// <summary>
        /// Группа товаров.
        /// </summary>
        ProductGroup
    }
}
