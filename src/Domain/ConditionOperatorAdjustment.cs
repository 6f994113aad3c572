/*
 * Comparison operators for meta tag conditions, each with an explicit integer value starting at 0
 * for EqualTo.
 */
namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public enum ConditionOperatorAdjustment
    {
        EqualTo = 0,
        NotEqualTo = 1,
        LessThan = 2,
        GreaterThan = 3,
        LessThanOrEqualTo = 4,
        GreaterThanOrEqualTo = 5,
    }
}
