/*
 * Page kinds a meta tag can target, numbered 1 through 19 with Custom at 9999. No member has the
 * value 0, so a default MetaTagType matches none of them.
 */
namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public enum MetaTagType
    {
        Product = 1,
        Category = 2,
        Manufacturer = 3,
        HomePage = 4,
        Collection = 5,
        Vendor = 6,
        SearchPage = 7,
        ArticleTopPage = 8,
        NewsTopPage = 9,
        BlogsTopPage = 10,
        NewProducts = 11,
        ContactUs = 12,
        ArticleOnePage = 13,
        NewsOnePage = 14,
        BlogsOnePage = 15,
        ProductTagPage = 16,
        BlogPostTagPage = 17,
        ProductReviewPage = 18,
        BlogByMonthPage = 19,
        Custom = 9999,
    }
}
