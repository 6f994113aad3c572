using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using System.Collections.Generic;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
    public static class MetaTagManagerExtensions
    {

        /// <summary>
        /// Searches for the metatagproduct in a metatag list by using the productid and metatagid
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="productId">Product identifier</param>
        /// <param name="metaTagId">MetaTag identifier</param>
        /// <returns>List location</returns>
        public static MetaTagProduct FindMetaTagProduct(this IList<MetaTagProduct> source, int productId, int metaTagId)
        {
            foreach (var metaTagProduct in source)
                if (metaTagProduct.ProductId == productId && metaTagProduct.MetaTagId == metaTagId)
                    return metaTagProduct;
            return null;
        }

        /// <summary>
        /// Searches for the metatagcategory in a metatag list by using the categoryid and metatagid
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="metaTagId">MetaTag identifier</param>
        /// <returns>List location</returns>
        public static MetaTagCategory FindMetaTagCategory(this IList<MetaTagCategory> source, int categoryId, int metaTagId)
        {
            foreach (var metaTagCategory in source)
                if (metaTagCategory.CategoryId == categoryId && metaTagCategory.MetaTagId == metaTagId)
                    return metaTagCategory;
            return null;
        }

        /// <summary>
        /// Searches for the metatagmanufacturer in a metatag list by using the manufacturerid and metatagid
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="manufacturerId">Manufacturer identifier</param>
        /// <param name="metaTagId">MetaTag identifier</param>
        /// <returns>List location</returns>
        public static MetaTagManufacturer FindMetaTagManufacturer(this IList<MetaTagManufacturer> source, int manufacturerId, int metaTagId)
        {
            foreach (var metaTagManufacturer in source)
                if (metaTagManufacturer.ManufacturerId == manufacturerId && metaTagManufacturer.MetaTagId == metaTagId)
                    return metaTagManufacturer;
            return null;
        }
    }
}
