/*
 * Maps the MetaTagProduct entity to its table under the configured schema with Id as key, and
 * links each row to one MetaTag through MetaTagId, with that tag's MetaTagProductRecords
 * collection as the inverse side.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents a fox meta tag product mapping configuration
    /// </summary>
    public class MetaTagProductMap : NopEntityTypeConfiguration<MetaTagProduct>
    {
        public override void Configure(EntityTypeBuilder<MetaTagProduct> builder)
        {
            builder.ToTable(FoxMetaTagDefaults.MetaTagProductTableName, DataSettingsManager.SchemaName);
            builder.HasKey(metaTagProduct => metaTagProduct.Id);

            builder.Property(metaTagProduct => metaTagProduct.MetaTagId);
            builder.Property(metaTagProduct => metaTagProduct.ProductId);

            // Marking the link required makes MetaTagId a non-null foreign key, so a product row
            // cannot be saved without an existing meta tag behind it.
            builder.HasOne(metaTagProduct => metaTagProduct.MetaTag)
                .WithMany(fm => fm.MetaTagProductRecords)
                .HasForeignKey(metaTagProduct => metaTagProduct.MetaTagId)
                .IsRequired();

            base.Configure(builder);
        }
    }
}
