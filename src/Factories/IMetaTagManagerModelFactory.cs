using System.Threading.Tasks;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Factories
{
    /// <summary>
    /// Represents the MetaTagManager admin model factory
    /// </summary>
    public partial interface IMetaTagManagerModelFactory
    {
        /// <summary>
        /// Prepare MetaTag search model
        /// </summary>
        /// <param name="searchModel">MetaTag search model</param>
        /// <returns>MetaTag search model</returns>
        Task<MetaTagSearchModel> PrepareMetaTagSearchModelAsync(MetaTagSearchModel searchModel);

        /// <summary>
        /// Prepare paged MetaTag list model
        /// </summary>
        /// <param name="searchModel">MetaTag search model</param> 
        /// <returns>MetaTag list model</returns>
        Task<MetaTagListModel> PrepareMetaTagListModelAsync(MetaTagSearchModel searchModel);

        /// <summary>
        /// Prepare MetaTag model
        /// </summary>
        /// <param name="model">MetaTag model</param>
        /// <param name="metaTag">MetaTag</param>
        /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
        /// <returns>MetaTag model</returns>
        Task<MetaTagModel> PrepareMetaTagModelAsync(MetaTagModel model, MetaTag metaTag, bool excludeProperties);

        Task<MetaTagProductListModel> PrepareMetaTagProductListModelAsync(MetaTagProductSearchModel searchModel);


        Task<MetaTagCategoryListModel> PrepareMetaTagCategoryListModelAsync(MetaTagCategorySearchModel searchModel);
        Task<MetaTagManufacturerListModel> PrepareMetaTagManufacturerListModelAsync(MetaTagManufacturerSearchModel searchModel);


        Task<MetaTagConditionListModel> PrepareMetaTagConditionListModelAsync(MetaTagConditionSearchModel searchModel);
        Task<MetaTagConditionPopUpModel> PrepareMetaTagConditionPopUpModelAsync(MetaTagConditionPopUpModel model, MetaTagCondition metaTagCondition);


        Task<AddMetaTagModel> PrepareAddMetaTagModelAsync(AddMetaTagModel searchModel);

        Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel);
        Task<MetaTagListModel> PrepareMetaTagListModelAsync(TabContentSearchModel searchModel);



    }
}
