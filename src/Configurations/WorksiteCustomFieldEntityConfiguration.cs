/*
 * Maps worksite custom-field rows to WorksiteCustomFields. A three-part key limits each worksite
 * to one value per setting in each data container.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class WorksiteCustomFieldEntityConfiguration
    : IEntityTypeConfiguration<WorksiteCustomFieldEntity>
{
    public void Configure(EntityTypeBuilder<WorksiteCustomFieldEntity> builder)
    {
        builder.ToTable("WorksiteCustomFields");
        // A duplicate setting, worksite and container triple fails on save.
        builder.HasKey(w => new
        {
            w.CustomFieldSettingId,
            w.WorksiteId,
            w.DataContainerId
        });
    }
}
