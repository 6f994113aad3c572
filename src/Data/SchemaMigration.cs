/*
 * Builds the plugin schema at installation: existing plugin tables are dropped, the five tables
 * are created from their entity builders, and indexes are added on the product, category and
 * manufacturer id columns. Down only drops, so it removes the tables together with their data.
 */
using FluentMigrator;
using Nop.Data.Extensions;
using Nop.Data.Migrations;
using MelveVo.Plugin.Misc.MetaTagManager.Domain;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data;

/// <summary>
/// Represents a plugin schema migration
/// </summary>
[NopMigration("2020/07/29 23:32:23:6451431", "MelveVo.MetaTagManager base schema", MigrationProcessType.Installation)]
public class SchemaMigration : Migration
{
    #region Methods

    /// <summary>
    /// Collect the UP migration expressions
    /// </summary>
    public override void Up()
    {
        // Runs before creation so that the new tables do not collide with tables left from an
        // earlier install; any stored meta tags are lost.
        RemoveOldTables();

        //create the necessary tables.
        Create.TableFor<MetaTag>();
        // The link and condition tables come after MetaTag because their foreign keys reference
        // its table.
        Create.TableFor<MetaTagProduct>();
        Create.TableFor<MetaTagCategory>();
        Create.TableFor<MetaTagManufacturer>();
        Create.TableFor<MetaTagCondition>();

        // These table names must match those in BaseNameCompatibility; the condition table gets no
        // index.
        Create.Index("IX_MetaTagProduct_ProductId").OnTable("ZENDATRA_MetaTagManager_Products").OnColumn(nameof(MetaTagProduct.ProductId)).Ascending().WithOptions().NonClustered();
        Create.Index("IX_MetaTagCategory_CategoryId").OnTable("ZENDATRA_MetaTagManager_Categories").OnColumn(nameof(MetaTagCategory.CategoryId)).Ascending().WithOptions().NonClustered();
        Create.Index("IX_MetaTagManufacturer_ManufacturerId").OnTable("ZENDATRA_MetaTagManager_Manufacturers").OnColumn(nameof(MetaTagManufacturer.ManufacturerId)).Ascending().WithOptions().NonClustered();
    }

    /// <summary>
    /// Collects the DOWN migration expressions
    /// </summary>
    public override void Down()
    {
        RemoveOldTables();
    }

    private void RemoveOldTables()
    {
        // The Id column check serves as the existence test, so tables that are absent are skipped.
        if (Schema.Table("ZENDATRA_MetaTagManager_MetaTag").Column("Id").Exists())
            Delete.Table("ZENDATRA_MetaTagManager_MetaTag");

        if (Schema.Table("ZENDATRA_MetaTagManager_Products").Column("Id").Exists())
            Delete.Table("ZENDATRA_MetaTagManager_Products");

        if (Schema.Table("ZENDATRA_MetaTagManager_Categories").Column("Id").Exists())
            Delete.Table("ZENDATRA_MetaTagManager_Categories");

        if (Schema.Table("ZENDATRA_MetaTagManager_Manufacturers").Column("Id").Exists())
            Delete.Table("ZENDATRA_MetaTagManager_Manufacturers");

        if (Schema.Table("ZENDATRA_MetaTagManager_Conditions").Column("Id").Exists())
            Delete.Table("ZENDATRA_MetaTagManager_Conditions");
    }

    #endregion
}
