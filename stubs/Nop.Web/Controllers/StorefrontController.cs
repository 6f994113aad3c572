// Stand-in for nopCommerce (stubs/, README): the storefront, one page whose head comes from INopHtmlHelper.
using Microsoft.AspNetCore.Mvc;

namespace Nop.Web.Controllers;

public class StorefrontController : Controller
{
    /// <summary>The route value that each action's id goes into, as slug routing gives it: a number, or text</summary>
    private static readonly Dictionary<string, (string Name, bool IsText)> _idRouteValues = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Product"] = ("productId", false), ["ProductReviews"] = ("productId", true), ["Category"] = ("categoryId", false),
        ["Manufacturer"] = ("manufacturerId", false), ["Vendor"] = ("vendorId", false), ["ProductsByTag"] = ("productTagId", false),
        ["Collection"] = ("collectionId", false), ["BlogPost"] = ("blogPostId", false), ["BlogByTag"] = ("tag", true),
        ["ByMonth"] = ("dateValue", true), ["NewsItem"] = ("newsItemId", false), ["ArticleDetails"] = ("articleId", false)
    };

    public IActionResult Page(string pageController, string pageAction, string id)
    {
        RouteData.Values["controller"] = pageController;
        RouteData.Values["action"] = pageAction;
        if (_idRouteValues.TryGetValue(pageAction, out var routeValue) && id != null)
            RouteData.Values[routeValue.Name] = routeValue.IsText ? id : int.TryParse(id, out var number) ? number : 0;
        return View("~/Views/Storefront/Page.cshtml");
    }
}
