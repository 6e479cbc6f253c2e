/*
 * Maps history rows to the WorksitesHistory table; keys and columns follow EF Core conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class WorksiteHistoryEntityConfiguration : IEntityTypeConfiguration<WorksiteHistoryEntity>
{
    public void Configure(EntityTypeBuilder<WorksiteHistoryEntity> builder)
    {
        builder.ToTable("WorksitesHistory");
    }
}
