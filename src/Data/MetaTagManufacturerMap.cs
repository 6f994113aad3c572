/*
 * Maps the MetaTagManufacturer entity to its table under the configured schema with Id as key, and
 * ties each row to one MetaTag through MetaTagId, with that tag's MetaTagManufacturerRecords
 * collection as the inverse side.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents a fox meta tag manufacturer mapping configuration
    /// </summary>
    public class MetaTagManufacturerMap : NopEntityTypeConfiguration<MetaTagManufacturer>
    {
        public override void Configure(EntityTypeBuilder<MetaTagManufacturer> builder)
        {
            builder.ToTable(FoxMetaTagDefaults.MetaTagManufacturerTableName, DataSettingsManager.SchemaName);
            builder.HasKey(metaTagCategory => metaTagCategory.Id);

            builder.Property(metaTagCategory => metaTagCategory.MetaTagId);
            builder.Property(metaTagCategory => metaTagCategory.ManufacturerId);
            // The link is required, so MetaTagId is a non-null foreign key and every row must
            // point at an existing meta tag; saving a row with an unknown MetaTagId fails.
            builder.HasOne(metaTagCategory => metaTagCategory.MetaTag)
                .WithMany(fm => fm.MetaTagManufacturerRecords)
                .HasForeignKey(metaTagCategory => metaTagCategory.MetaTagId)
                .IsRequired();

            base.Configure(builder);
        }
    }
}
