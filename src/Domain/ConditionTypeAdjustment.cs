/*
 * Kinds of meta tag condition: None at 0, then Product and ProductSpecification.
 */
namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public enum ConditionTypeAdjustment
    {
        None = 0,
        Product = 1,
        ProductSpecification = 2,
    }
}
