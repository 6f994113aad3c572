/*
 * Maps the MetaTag entity to its table under the configured schema with Id as key, limits the
 * lengths of the text columns and keeps MetaTagType out of the stored model.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents a fox meta tag mapping configuration
    /// </summary>
    public class MetaTagMap : NopEntityTypeConfiguration<MetaTag>
    {
        public override void Configure(EntityTypeBuilder<MetaTag> builder)
        {
            builder.ToTable(FoxMetaTagDefaults.MetaTagTableName, DataSettingsManager.SchemaName);
            builder.HasKey(fm => fm.Id);

            builder.Property(fm => fm.MetaKeywords).HasMaxLength(400);
            builder.Property(fm => fm.MetaTitle).HasMaxLength(400);
            builder.Property(fm => fm.ControllerName).HasMaxLength(100);
            builder.Property(fm => fm.ActionName).HasMaxLength(100);

            // MetaTagType gets no column, so its value is neither written on save nor filled by
            // queries.
            builder.Ignore(fm => fm.MetaTagType);
            base.Configure(builder);
        }
    }
}
