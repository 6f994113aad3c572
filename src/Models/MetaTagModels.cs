/*
 * View models for the admin side of a meta tag manager. MetaTagModel holds one meta tag entry: its
 * type, flags, priority, title, keywords, description, controller and action names, token text,
 * store selection and per-language values. MetaTagLocalizedModel carries the language-specific
 * title, keywords and description for one language. The constructor fills every collection and
 * nested model, so a new model can be rendered or bound with no null checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

public partial record MetaTagModel : BaseNopEntityModel, ILocalizedModel<MetaTagLocalizedModel>, IStoreMappingSupportedModel
{
    /// <summary>
    /// Each list starts empty and each nested model is a fresh default instance. Select options and
    /// locales stay empty until code elsewhere fills them.
    /// </summary>
    public MetaTagModel()
    {
        Locales = new List<MetaTagLocalizedModel>();
        AvailableMetaTagTypes = new List<SelectListItem>();

        SelectedStoreIds = new List<int>();
        AvailableStores = new List<SelectListItem>();
        MetaTagSearchModel = new MetaTagSearchModel();

        AddMetaTagCategory = new MetaTagCategoryModel();
        AddMetaTagManufacturer = new MetaTagManufacturerModel();
        AddMetaTagCondition = new MetaTagConditionModel();

        AvailableCategories = new List<SelectListItem>();
        AvailableManufacturers = new List<SelectListItem>();
    }

    /// <summary>
    /// MetaTagType and MetaTagTypeId use the same display resource key, so both show the same
    /// label.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTagType")]
    public string MetaTagType { get; set; }
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTagType")]
    public int MetaTagTypeId { get; set; }
    /// <summary>
    /// Options for the meta tag type selector. It is empty until populated.
    /// </summary>
    public IList<SelectListItem> AvailableMetaTagTypes { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.Enabled")]
    public bool Enabled { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.Priority")]
    public int Priority { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.ForSecondPages")]
    public bool ForSecondPages { get; set; }

   
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTitle")]
    public string MetaTitle { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaKeywords")]
    public string MetaKeywords { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaDescription")]
    public string MetaDescription { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.AdminComment")]
    public string AdminComment { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.ControllerName")]
    public string ControllerName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.ActionName")]
    public string ActionName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.AllowedTokens")]
    public string AllowedTokens { get; set; }

    public string AllowedProductTokens { get; set; }
    public string AllowedPagesTokens { get; set; }

    /// <summary>
    /// The MultiSelect hint renders the ids as a multi-select list. AvailableStores, which starts
    /// empty, supplies the choices.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.LimitedToStores")]
    [UIHint("MultiSelect")]
    public IList<int> SelectedStoreIds { get; set; }
    public IList<SelectListItem> AvailableStores { get; set; }

    /// <summary>
    /// Holds one entry per language, each tagged by its LanguageId. This is part of the
    /// ILocalizedModel contract.
    /// </summary>
    public IList<MetaTagLocalizedModel> Locales { get; set; }

    public string Stores { get; set; }

    public int NumberOfAvailableCategories { get; set; }
    public int NumberOfAvailableManufacturers { get; set; }
    /// <summary>
    /// These child models are never null after construction, because the constructor assigns a
    /// default instance to each.
    /// </summary>
    public MetaTagSearchModel MetaTagSearchModel { get; set; }
    public MetaTagCategoryModel AddMetaTagCategory { get; set; }
    public MetaTagManufacturerModel AddMetaTagManufacturer { get; set; }
    public MetaTagConditionModel AddMetaTagCondition { get; set; }
    public IList<SelectListItem> AvailableCategories { get; set; }
    public IList<SelectListItem> AvailableManufacturers { get; set; }
}

public partial class MetaTagLocalizedModel : ILocalizedLocaleModel
{
    /// <summary>
    /// Identifies the language whose values this entry holds.
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// The same resource keys as MetaTagModel's fields are reused, so localized inputs carry the
    /// same labels.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaTitle")]
    public string MetaTitle { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaKeywords")]
    public string MetaKeywords { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.MetaTag.Fields.MetaDescription")]
    public string MetaDescription { get; set; }
}
