/*
 * Describes one meta tag condition for display and editing. Type, property, operator and value
 * each appear twice, as a numeric id and as a string field. ConditionGroupId places the condition
 * within a group, and MetaTagId ties it to its meta tag.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.MetaTagManager.Models
{
    /// <summary>
    /// Represents a MetaTagCondition model
    /// </summary>
    public record MetaTagConditionModel : BaseNopEntityModel
    {
        #region Ctor

        public MetaTagConditionModel()
        {
        }

        #endregion

        #region Properties

        public int MetaTagId { get; set; }

        public int ConditionGroupId { get; set; }

        public int ConditionTypeId { get; set; }

        public string ConditionType { get; set; }

        public int ConditionPropertyId { get; set; }

        public string ConditionProperty { get; set; }

        public int ConditionOperatorId { get; set; }

        public string ConditionOperator { get; set; }

        public int ConditionValueId { get; set; }

        public string ConditionValue { get; set; }
        
        #endregion
    }
}
