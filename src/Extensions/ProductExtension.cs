/*
 * Extension methods that let a product or product group fetch its parent group in one call; each
 * one forwards to the matching parent lookup in PluginContext.Operations.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;

namespace LormeDor.Plugins.Stickers4Kitchen.Extensions
{
    internal static class ProductExtension
    {
        internal static IProductGroup TryGetParent(this IProduct product)
        {
            return PluginContext.Operations.TryGetParentByProduct(product);
        }

        internal static IProductGroup TryGetParent(this IProductGroup productGroup)
        {
            return PluginContext.Operations.TryGetParentByProductGroup(productGroup);
        }
    }
}
