/*
 * Maps configuration custom field settings to the ConfigurationCustomFieldsSettings table with
 * value generation turned off for Id, so every row needs a caller-assigned id before it is saved.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations
{
    internal class ConfigurationCustomFieldSettingEntityConfiguration : IEntityTypeConfiguration<ConfigurationCustomFieldSettingEntity>
    {
        public void Configure(EntityTypeBuilder<ConfigurationCustomFieldSettingEntity> builder)
        {
            builder.ToTable("ConfigurationCustomFieldsSettings");
            builder.Property(a => a.Id).ValueGeneratedNever();
        }
    }
}
