/*
 * Tells a single product apart from a product group; Product is 0 and ProductGroup is 1.
 */
namespace LormeDor.Plugins.Stickers4Kitchen.Models
{
    public enum MenuItemType
    {
        Product,
        ProductGroup
    }
}
