/*
 * Gives a product's special price: its lowest quantity-1 tier price for the current customer and
 * store, or null when none exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Localization;
using Nop.Services.Plugins;
using Nop.Core.Domain.Catalog;

namespace MelveVo.Plugin.Misc.MetaTagManager.Extensions;

/// <summary>
/// Represents extensions of product
/// </summary>
public static class ProductExtensions
{
    #region Methods

    /// <summary>
    /// Gets the product special price
    /// </summary>
    /// <param name="product">Product</param>
    /// <returns>Product special price; null if special price is not set</returns>
    public static async Task<decimal?> GetSpecialPriceAsync(this Product product)
    {
        if (product is null)
        {
            throw new ArgumentNullException(nameof(product));
        }

        // Skips all service lookups when the product has no tier prices.
        if (!product.HasTierPrices)
        {
            return null;
        }

        // Resolved from the engine container, since a static method has no constructor injection.
        var productService = EngineContext.Current.Resolve<IProductService>();
        var storeContext = EngineContext.Current.Resolve<Nop.Core.IStoreContext>();
        var workContext = EngineContext.Current.Resolve<Nop.Core.IWorkContext>();

        // Example: tiers of 9.99 at quantity 1, 8.50 at quantity 1 and 7.00 at quantity 5 give
        // 8.50; with no quantity-1 tier the result is null.
        var specialPrice = (await productService.GetTierPricesAsync(product,await workContext.GetCurrentCustomerAsync(), await storeContext.GetCurrentStoreAsync()))
            .Where(tp => tp.Quantity == 1).OrderBy(tp => tp.Price).FirstOrDefault();

        return specialPrice?.Price;
    }

    #endregion
}
