/*
 * Serializable copy of a meta tag's id and its title, keywords and description texts.
 */
using System;
using Nop.Core;

namespace MelveVo.Plugin.Misc.MetaTagManager.Domain;

[Serializable]
public class MetaTagForCaching
{
    public int Id { get; set; }
    public string MetaTitle { get; set; }
    public string MetaKeywords { get; set; }
    public string MetaDescription { get; set; }
}
