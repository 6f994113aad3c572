/*
 * Configures the condition table: MetaTagId references MetaTag with cascade delete, and
 * ConditionValue holds free text of up to 1000 characters.
 */
using System.Data;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data;

public class MetaTagConditionBuilder : NopEntityBuilder<MetaTagCondition>
{
    #region Methods

    /// <summary>
    /// Apply entity configuration
    /// </summary>
    /// <param name="table">Create table expression builder</param>
    public override void MapEntity(CreateTableExpressionBuilder table)
    {
        // Because of the cascade rule, deleting a MetaTag also deletes its condition rows, and a
        // null ConditionValue is accepted.
        table
            .WithColumn(nameof(MetaTagCondition.MetaTagId)).AsInt32()
            .ForeignKey<MetaTag>(onDelete: Rule.Cascade)
            .WithColumn(nameof(MetaTagCondition.ConditionValue)).AsString(1000).Nullable();
    }

    #endregion
}
