/*
 * Defines the product link table's MetaTagId column as a foreign key to MetaTag, tying meta tags
 * to products.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data;

public class MetaTagProductBuilder : NopEntityBuilder<Domain.MetaTagProduct>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Cascade delete drops a MetaTag's product links along with it; ProductId is indexed
        // separately by the schema migration.
        table
            .WithColumn(nameof(MetaTagProduct.MetaTagId)).AsInt32()
            .ForeignKey<Domain.MetaTag>(onDelete: Rule.Cascade);
    }

    #endregion
}
