using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

/// <summary>
/// TabContent search model class
/// </summary>
public record TabContentSearchModel : BaseSearchModel
{
    #region Properties

    /// <summary>
    /// Entity group
    /// </summary>
    public string EntityGroup { get; set; }

    /// <summary>
    /// Entity id
    /// </summary>
    public int EntityId { get; set; }

    /// <summary>
    /// Form id
    /// </summary>
    public string FormId { get; set; }

    /// <summary>
    /// Is hide stores list
    /// </summary>
    public bool HideStoresList { get; set; }

    #endregion
}
