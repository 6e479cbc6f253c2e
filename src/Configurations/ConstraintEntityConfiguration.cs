/*
 * Maps constraints to the Constraints table with value generation turned off for Id, so ids must
 * be assigned before rows are inserted.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations
{
    internal class ConstraintEntityConfiguration : IEntityTypeConfiguration<ConstraintEntity>
    {
        public void Configure(EntityTypeBuilder<ConstraintEntity> builder)
        {
            builder.ToTable("Constraints");
            builder.Property(a => a.Id).ValueGeneratedNever();
        }
    }
}
