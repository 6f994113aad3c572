/*
 * Validates a MetaTagModel: when its type is Custom, both a controller name and an action name are
 * required. Each failure is recorded against its own property name, so the admin form shows it
 * next to that field. Models of any other type pass this rule with no checks.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using MelveVo.Plugin.Misc.MetaTagManager.Models;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.MetaTagManager.Validators
{
    /// <summary>
    /// Represents the MetaTagManager's MetaTag model validator.
    /// </summary>
    public class MetaTagValidator : BaseNopValidator<MetaTagModel>
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="MetaTagValidator"/> class.
        /// </summary>
        /// <param name="localizationService"></param>
        public MetaTagValidator(ILocalizationService localizationService)
        {
            // A single Custom rule over the whole model lets the type and both name fields be
            // checked together. Both failures can be reported at once.
            RuleFor(x => x).Custom((x, context) =>
            {
                if (x.MetaTagTypeId == (int)MetaTagType.Custom)
                {
                    //controllername required
                    if (string.IsNullOrWhiteSpace(x.ControllerName))
                    {
                        // The localized text is fetched synchronously with .Result because the
                        // Custom callback is not async. A name made only of whitespace counts as
                        // missing.
                        context.AddFailure(new FluentValidation.Results.ValidationFailure("ControllerName", localizationService.GetResourceAsync("Plugins.ZENDATRA.MetaTagManager.MetaTag.Fields.AreaController.Required").Result));
                    }

                    //actionname required
                    if (string.IsNullOrWhiteSpace(x.ActionName))
                    {
                        context.AddFailure(new FluentValidation.Results.ValidationFailure("ActionName", localizationService.GetResourceAsync("Plugins.ZENDATRA.MetaTagManager.MetaTag.Fields.AreaAction.Required").Result));
                    }
                  }
            });
        }

        #endregion
    }
}
