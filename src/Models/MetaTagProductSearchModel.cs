using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

/// <summary>
/// MetaTag product search model class
/// </summary>
public record MetaTagProductSearchModel : BaseSearchModel
{
    #region Properties

    /// <summary>
    /// MetaTag id
    /// </summary>
    public int MetaTagId { get; set; }

    #endregion
}
