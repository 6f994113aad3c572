/*
 * Maps the MetaTagCondition entity to its table for Entity Framework Core. Each condition row
 * belongs to one meta tag through MetaTagId. ConditionValue is stored as text of at most 1000
 * characters. ConditionType and ConditionOperator stay on the class but get no columns.
 */
using MelveVo.Plugin.Misc.MetaTagManager.Domain;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.MetaTagManager.Data
{
    /// <summary>
    /// Represents map of MetaTagCondition
    /// </summary>
    public class MetaTagConditionMap : NopEntityTypeConfiguration<MetaTagCondition>
    {
        public override void Configure(EntityTypeBuilder<MetaTagCondition> builder)
        {
            builder.ToTable(MetaTagManagerDefaults.MetaTagConditionTable, DataSettingsManager.SchemaName);

            builder.HasKey(metaTagCondition => metaTagCondition.Id);
            builder.Property(metaTagCondition => metaTagCondition.MetaTagId);            
            builder.Property(metaTagCondition => metaTagCondition.ConditionValue).HasMaxLength(1000);
            // Ignored members are not persisted, so whatever they hold is not written by this
            // mapping.
            builder.Ignore(metaTagCondition => metaTagCondition.ConditionType);
            builder.Ignore(metaTagCondition => metaTagCondition.ConditionOperator);
                       
            // This is a required one-to-many relationship: every condition needs a MetaTag, which
            // lists its conditions in MetaTagConditionRecords.
            builder.HasOne(metaTagCondition => metaTagCondition.MetaTag)                
                .WithMany(metaTag => metaTag.MetaTagConditionRecords)
                .HasForeignKey(metaTagCondition => metaTagCondition.MetaTagId)
                .IsRequired();

            base.Configure(builder);
        }
    }
}
