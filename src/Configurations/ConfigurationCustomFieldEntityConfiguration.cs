/*
 * Maps configuration custom-field rows to the ConfigurationCustomFields table and gives them a
 * three-part key, so one configuration has at most one value per custom-field setting in each data
 * container.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class ConfigurationCustomFieldEntityConfiguration
    : IEntityTypeConfiguration<ConfigurationCustomFieldEntity>
{
    public void Configure(EntityTypeBuilder<ConfigurationCustomFieldEntity> builder)
    {
        builder.ToTable("ConfigurationCustomFields");
        // Composite key: a second row with the same setting, configuration and container fails on
        // save as a duplicate key.
        builder.HasKey(w => new
        {
            w.CustomFieldSettingId,
            w.ConfigurationId,
            w.DataContainerId
        });
    }
}
