using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

/// <summary>
/// Represente a MetaTag search model
/// </summary>
public record MetaTagSearchModel : BaseSearchModel
{
    #region Ctor

    public MetaTagSearchModel()
    {
        AvailableStores = new List<SelectListItem>();
        AvailableMetaTagTypes = new List<SelectListItem>();
    }

    #endregion
    #region Properties

    /// <summary>
    /// Search store
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.List.SearchStore")]
    public int SearchStoreId { get; set; }

    /// <summary>
    /// Available stores
    /// </summary>
    public IList<SelectListItem> AvailableStores { get; set; }

    /// <summary>
    /// Search metaTag type
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.List.SearchMetaTagType")]
    public int SearchMetaTagTypeId { get; set; }

    /// <summary>
    /// Available metaTag types
    /// </summary>
    public IList<SelectListItem> AvailableMetaTagTypes { get; set; }

    /// <summary>
    /// Is hide stores list
    /// </summary>
    public bool HideStoresList { get; set; }

    /// <summary>
    /// MetaTag id
    /// </summary>
    public int MetaTagId { get; set; }

    #endregion
}
