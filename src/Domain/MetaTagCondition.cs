/*
 * Stores one condition of a meta tag, with type, property and operator ids, a text value and a
 * value id.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public class MetaTagCondition : BaseEntity
    {
        /// <summary>
        /// New conditions start in group 1, not 0.
        /// </summary>
        public MetaTagCondition()
        {
            ConditionGroupId = 1;
        }
        public int MetaTagId { get; set; }
        public int ConditionGroupId { get; set; }
        public int ConditionTypeId { get; set; }
        public int ConditionPropertyId { get; set; }
        public int ConditionOperatorId { get; set; }
        public string ConditionValue { get; set; }
        public int ConditionValueId { get; set; }

        /// <summary>
        /// Both enum properties cast to and from the stored integer ids without range checks.
        /// </summary>
        public ConditionTypeAdjustment ConditionType
        {
            get { return (ConditionTypeAdjustment)ConditionTypeId; }
            set { ConditionTypeId = (int)value; }
        }
        public ConditionOperatorAdjustment ConditionOperator
        {
            get { return (ConditionOperatorAdjustment)ConditionOperatorId; }
            set { ConditionOperatorId = (int)value; }
        }
    }
}
