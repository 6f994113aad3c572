/*
 * Configures the MetaTag table's text columns when the migration creates it, setting their maximum
 * lengths and allowing nulls.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data;

public class MetaTagBuilder : NopEntityBuilder<MetaTag>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Only these four columns get explicit length and nullability here; MetaDescription uses
        // int.MaxValue for the largest length the provider allows.
        table
            .WithColumn(nameof(MetaTag.MetaTitle)).AsString(400).Nullable()
            .WithColumn(nameof(MetaTag.MetaKeywords)).AsString(400).Nullable()
            .WithColumn(nameof(MetaTag.MetaDescription)).AsString(int.MaxValue).Nullable()
            .WithColumn(nameof(MetaTag.AdminComment)).AsString(100).Nullable();
    }

    #endregion
}
