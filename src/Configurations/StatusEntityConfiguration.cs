/*
 * Maps statuses to the Status table, storing ids exactly as the application assigns them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class StatusEntityConfiguration : IEntityTypeConfiguration<StatusEntity>
{
    public void Configure(EntityTypeBuilder<StatusEntity> builder)
    {
        builder.ToTable("Status");
        // The key is never generated, so inserts must carry an explicit Id.
        builder.Property(s => s.Id).ValueGeneratedNever();
    }
}
