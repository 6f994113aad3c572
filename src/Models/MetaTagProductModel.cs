using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

/// <summary>
/// MetaTag product model class
/// </summary>
public record MetaTagProductModel : BaseNopEntityModel
{
    #region Properties

    /// <summary>
    /// MetaTag id
    /// </summary>
    public int MetaTagId { get; set; }

    /// <summary>
    /// Product id
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// Product name
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Products.Fields.Product")]
    public string ProductName { get; set; }

    /// <summary>
    /// Product state
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Products.Fields.Published")]
    public bool Published { get; set; }

    #endregion
}
