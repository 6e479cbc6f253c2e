/*
 * Maps reasons to the Reasons table, keeping ids supplied by the application rather than generated
 * ones.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class ReasonEntityConfiguration : IEntityTypeConfiguration<ReasonEntity>
{
    public void Configure(EntityTypeBuilder<ReasonEntity> builder)
    {
        builder.ToTable("Reasons");
        // With generation off, an unset Id is sent as-is, so inserts must assign it.
        builder.Property(a => a.Id).ValueGeneratedNever();
    }
}
