/*
 * Maps the MetaTagCategory entity to its table for Entity Framework Core. Each row links one meta
 * tag, through MetaTagId, to a category id. CategoryId is stored as a plain column with no
 * relationship configured here.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents map of MetaTagCategory
    /// </summary>
    public class MetaTagCategoryMap : NopEntityTypeConfiguration<MetaTagCategory>
    {
        public override void Configure(EntityTypeBuilder<MetaTagCategory> builder)
        {
            builder.ToTable(MetaTagManagerDefaults.MetaTagCategoryTable, DataSettingsManager.SchemaName);
            
            builder.HasKey(metaTag => metaTag.Id);
            builder.Property(metaTag => metaTag.MetaTagId);
            builder.Property(metaTag => metaTag.CategoryId);
                     
            // This is a required one-to-many relationship: each row belongs to exactly one
            // MetaTag, which exposes its rows through MetaTagCategoryRecords.
            builder.HasOne(metaTagCategory => metaTagCategory.MetaTag)                
                .WithMany(metaTag => metaTag.MetaTagCategoryRecords)
                .HasForeignKey(metaTagCategory => metaTagCategory.MetaTagId)
                .IsRequired();          

            // The base configuration is applied after the mappings above.
            base.Configure(builder);
        }
    }
}
