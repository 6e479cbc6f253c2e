/*
 * Maps worksites to the Worksites table and keys them by Guid plus data container. It links the
 * worksite's configurations, custom fields, histories and reroutings through the same two columns,
 * caps text lengths and has the database reject start dates after end dates. Child rows therefore
 * have to carry the parent's container id, not only its worksite id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class
WorksiteEntityConfiguration : IEntityTypeConfiguration<WorksiteEntity>
{
    public void Configure(EntityTypeBuilder<WorksiteEntity> builder)
    {
        builder.ToTable("Worksites");
        // Every foreign key below must match this pair in order.
        builder.HasKey(t => new
        {
            t.Id,
            t.DataContainerId
        });
        // The client generates the Guid for EF inserts; newid() serves other inserts.
        builder.Property(t => t.Id).HasDefaultValueSql("newid()").HasValueGenerator<Microsoft.EntityFrameworkCore.ValueGeneration.GuidValueGenerator>()
            ;
        builder.Property(t => t.DataContainerId).HasDefaultValue(WorksiteConstants.DefaultDataContainerId);
        
        #region Navigation properties
        // This is the only relation with a navigation back to the worksite.
        builder
            .HasMany(w => w.Configurations)
            .WithOne(c => c.Worksite)
            .HasForeignKey(c =>
                new { c.WorksiteId, c.DataContainerId }
        );
        // These relations have no inverse navigation, so children reach their worksite only
        // through the key columns.
        builder
            .HasMany(w => w.CustomFields)
            .WithOne()
            .HasForeignKey(c => new { c.WorksiteId, c.DataContainerId }
        );
        builder
            .HasMany(w => w.Histories)
            .WithOne()
            .HasForeignKey(c => new { c.WorksiteId, c.DataContainerId }
        );
        builder
            .HasMany(w => w.Reroutings)
            .WithOne()
            .HasForeignKey(c => new { c.WorksiteId, c.DataContainerId }
        );
        #endregion

        builder.Property(t => t.Name).HasMaxLength(500);
        builder.Property(t => t.Code).HasMaxLength(500);

        // A row with StartDate later than EndDate is rejected; if either is null, the check is
        // unknown and the row passes.
        builder.HasCheckConstraint("CHK_Worksite_StartDate_EndDate", $"StartDate <= EndDate");
    }
}
