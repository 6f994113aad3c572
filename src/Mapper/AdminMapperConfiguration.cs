/*
 * Sets up AutoMapper mappings in both directions between the meta tag and condition entities and
 * their admin models. Each Ignore keeps that member out of the automatic mapping. For models,
 * those are select lists, counts, combo boxes and token lists that the caller has to fill in after
 * mapping. For entities, type and grouping fields are left unchanged and are set outside this
 * mapping. Order 0 sets where this profile comes among the ordered mapper profiles.
 */
using AutoMapper;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Misc.MetaTagManager.Mapper
{
    public class AdminMapperConfiguration : Profile, IOrderedMapperProfile
    {
        public AdminMapperConfiguration()
        {
            // Only fields the entity shares with the model are copied; type, the
            // available-category and available-manufacturer counts and the allowed-token lists
            // stay unset for the caller to fill.
            CreateMap<MetaTag, MetaTagModel>()
                .ForMember(entity => entity.MetaTagType, options => options.Ignore())
                .ForMember(entity => entity.NumberOfAvailableCategories, options => options.Ignore())
                .ForMember(entity => entity.NumberOfAvailableManufacturers, options => options.Ignore())
                .ForMember(entity => entity.AvailableMetaTagTypes, options => options.Ignore())
                .ForMember(entity => entity.AllowedTokens, options => options.Ignore())
                .ForMember(entity => entity.AllowedProductTokens, options => options.Ignore())
                .ForMember(entity => entity.AllowedPagesTokens, options => options.Ignore())
            ;

            // MetaTagType is ignored, so mapping a posted model onto an entity leaves the entity's
            // type unchanged.
            CreateMap<MetaTagModel, MetaTag>()
                .ForMember(entity => entity.MetaTagType, options => options.Ignore())
            ;

            // The popup's condition type, property, operator and value choices are left empty here
            // for the caller to populate.
            CreateMap<MetaTagCondition, MetaTagConditionPopUpModel>()
                .ForMember(model => model.AvailableConditionTypes, options => options.Ignore())
                .ForMember(model => model.AvailableConditionProperties, options => options.Ignore())
                .ForMember(model => model.AvailableConditionOperators, options => options.Ignore())
                .ForMember(model => model.AvailableConditionValues, options => options.Ignore())
                .ForMember(model => model.ConditionValueComboBox, options => options.Ignore())
            ;

            // ConditionGroupId, ConditionType and ConditionOperator are skipped, so a form post
            // never overwrites them through this map.
            CreateMap<MetaTagConditionPopUpModel, MetaTagCondition>()
                .ForMember(entity => entity.ConditionGroupId, options => options.Ignore())
                .ForMember(entity => entity.ConditionType, options => options.Ignore())
                .ForMember(entity => entity.ConditionOperator, options => options.Ignore())
            ;
        }

        /// <summary>
        /// Order of this mapper implementation
        /// </summary>
        public int Order => 0;
    }
}
