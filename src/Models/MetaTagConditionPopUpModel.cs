/*
 * Holds the state of a pop-up form for one condition. It links the condition to a meta tag and a
 * condition group by id. For each of type, property, operator and value, it pairs the selected
 * integer id with a list of options to choose from. A free-text ConditionValue and the
 * ConditionValueComboBox flag sit alongside ConditionValueId.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models;

public record MetaTagConditionPopUpModel : BaseNopEntityModel
{
    public int MetaTagId { get; set; }
    public int ConditionGroupId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionType")]
    public int ConditionTypeId { get; set; }
    public IList<SelectListItem> AvailableConditionTypes { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionProperty")]
    public int ConditionPropertyId { get; set; }
    public IList<SelectListItem> AvailableConditionProperties { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionOperator")]
    public int ConditionOperatorId { get; set; }
    public IList<SelectListItem> AvailableConditionOperators { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionValueId")]
    public int ConditionValueId { get; set; }
    public IList<SelectListItem> AvailableConditionValues { get; set; }
    public bool ConditionValueComboBox { get; set; }

    /// <summary>
    /// Uses the same display resource key as ConditionValueId, so both value inputs get one label.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.MetaTagManager.Condition.Fields.ConditionValueId")]
    public string ConditionValue { get; set; }

    /// <summary>
    /// Starts all four option lists empty rather than null, so callers can add items and views can
    /// enumerate them at once.
    /// </summary>
    public MetaTagConditionPopUpModel()
    {
        AvailableConditionTypes = new List<SelectListItem>();
        AvailableConditionProperties = new List<SelectListItem>();
        AvailableConditionOperators = new List<SelectListItem>();
        AvailableConditionValues = new List<SelectListItem>();
    }
}
