/*
 * Product properties a product condition can test, with None at 0 and the others numbered 1 to 10.
 */
namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public enum ConditionProductAdjustment
    {
        None = 0,
        Category = 1,
        Manufacturer = 2,
        Price = 3,
        Quantity = 4,
        PreOrder = 5,
        FreeShipping = 6,
        HasSpecialPrice = 7,
        ProductAgeDays = 8,
        HasOldPrice = 9,
        HasDiscount = 10,
    }
}
