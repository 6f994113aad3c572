/*
 * Stores one meta tag: its title, keywords and description texts, plus an enable flag, a priority,
 * a target controller and action, and store limiting and localization through the platform
 * interfaces.
 */
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain
{
    public class MetaTag : BaseEntity, IStoreMappingSupported, ILocalizedEntity
    {
        public int MetaTagTypeId { get; set; }
        public bool Enabled { get; set; }
        public int Priority { get; set; }
        public bool ForSecondPages { get; set; }
        public string MetaTitle { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string AdminComment { get; set; }
        public string ControllerName { get; set; }
        public string ActionName { get; set; }
        public bool LimitedToStores { get; set; }
        /// <summary>
        /// Casts to and from MetaTagTypeId; an integer with no matching enum member passes through
        /// as an undefined value.
        /// </summary>
        public MetaTagType MetaTagType
        {
            get => (MetaTagType)MetaTagTypeId;
            set => MetaTagTypeId = (int)value;
        }
    }
}
