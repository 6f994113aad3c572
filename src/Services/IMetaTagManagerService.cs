/*
 * Data operations for meta tags and for their mappings to products, categories, manufacturers and
 * conditions, each of which can be read by meta tag id or by its own id. The controller reads a
 * meta tag's mappings by meta tag id and then looks for one entity before inserting or deleting.
 * It also fetches single rows by id for the grid delete actions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Services
{
    public partial interface IMetaTagManagerService
    {

        /// <summary>
        /// Each filter parameter defaults to 0, and the page size defaults to int.MaxValue - 1.
        /// </summary>
        Task<IPagedList<MetaTag>> GetAllMetaTagsAsync(int metaTagTypeId = 0,
                                      int productId = 0,
                                      int categoryId = 0,
                                      int manufacturerId = 0,
                                      int pageIndex = 0,
                                      int pageSize = int.MaxValue - 1,
                                      bool showHidden=false
                                  );

        Task InsertMetaTagAsync(MetaTag metaTag);

        Task<MetaTag> GetMetaTagByIdAsync(int metaTagId);

        Task UpdateMetaTagAsync(MetaTag metaTag);

        Task DeleteMetaTagAsync(MetaTag metaTag);


        /// <summary>
        /// Only product mappings are paged; categories, manufacturers and conditions come back as
        /// plain lists. The controller passes page 0 and size int.MaxValue to get every product
        /// mapping at once.
        /// </summary>
        Task<IPagedList<MetaTagProduct>> GetMetaTagProductsByMetaTagIdAsync(int metaTagId, int pageIndex, int pageSize);
        Task<MetaTagProduct> GetMetaTagProductByIdAsync(int metaTagProductId);
        Task DeleteMetaTagProductAsync(MetaTagProduct metaTagProduct);
        Task InsertMetaTagProductAsync(MetaTagProduct metaTagProduct);


        Task<IList<MetaTagCategory>> GetMetaTagCategoriesByMetaTagIdAsync(int metaTagId);
        Task<MetaTagCategory> GetMetaTagCategoryByIdAsync(int metaTagCategoryId);
        Task DeleteMetaTagCategoryAsync(MetaTagCategory metaTagCategory);
        Task InsertMetaTagCategoryAsync(MetaTagCategory metaTagCategory);
        Task UpdateMetaTagCategoryAsync(MetaTagCategory metaTagCategory);


        Task<IList<MetaTagManufacturer>> GetMetaTagManufacturersByMetaTagIdAsync(int metaTagId);
        Task<MetaTagManufacturer> GetMetaTagManufacturerByIdAsync(int metaTagManufacturerId);
        Task DeleteMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer);
        Task InsertMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer);
        Task UpdateMetaTagManufacturerAsync(MetaTagManufacturer metaTagManufacturer);


        Task<IList<MetaTagCondition>> GetMetaTagConditionsByMetaTagIdAsync(int metaTagId,bool showHidden = false);
        Task<MetaTagCondition> GetMetaTagConditionByIdAsync(int metaTagConditionId);
        Task DeleteMetaTagConditionAsync(MetaTagCondition metaTagCondition);
        Task InsertMetaTagConditionAsync(MetaTagCondition metaTagCondition);
        Task UpdateMetaTagConditionAsync(MetaTagCondition metaTagCondition);

        /// <summary>
        /// Each of these returns pairs of an id and a display name.
        /// </summary>
        Task<IList<(int ConditionTypeId, string ConditionTypeName)>> GetConditionTypeAdjustmentsByIdAsync(int conditionTypeId);
        Task<IList<(int ConditionProductId, string ConditionProductName)>> GetConditionProductAdjustmentsByIdAsync(int conditionProductId);

        /// <summary>
        /// The page is identified by its MetaTagType together with controller and action names. The
        /// entity id, store id and secondPage flag are optional and default to 0, 0 and false.
        /// </summary>
        Task<MetaTag> GetMetaTagByPageAsync( MetaTagType metaTagType, string controller, string action, int entityId = 0, int storeId = 0, bool secondPage = false);

    }
}
