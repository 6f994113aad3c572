/*
 * Supplies the data layer with custom table names for the five plugin entities; the empty column
 * map leaves every column with its default name.
 */
using System;
using System.Collections.Generic;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data;

public class BaseNameCompatibility : INameCompatibility
{
    /// <summary>
    /// Expression-bodied, so every read builds a new dictionary.
    /// </summary>
    public Dictionary<Type, string> TableNames => new()
    {
        { typeof(MetaTag), "ZENDATRA_MetaTagManager_MetaTag" },
        { typeof(MetaTagProduct), "ZENDATRA_MetaTagManager_Products" },
        { typeof(MetaTagCategory), "ZENDATRA_MetaTagManager_Categories" },
        { typeof(MetaTagManufacturer), "ZENDATRA_MetaTagManager_Manufacturers" },
        { typeof(MetaTagCondition), "ZENDATRA_MetaTagManager_Conditions" },
    };

    public Dictionary<(Type, string), string> ColumnName => new()
    {

    };
}
