/*
 * Maps assets to the Assets table with a composite key of Id and DataContainerId. Id is filled by
 * a client-side Guid generator or by newid() in the database, and DataContainerId defaults to
 * WorksiteConstants.DefaultDataContainerId.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations
{
    internal class AssetEntityConfiguration : IEntityTypeConfiguration<AssetEntity>
    {
        public void Configure(EntityTypeBuilder<AssetEntity> builder)
        {
            builder.ToTable("Assets");
            builder.HasKey(t => new { t.Id, t.DataContainerId });

            builder.Property(t => t.Id).HasDefaultValueSql("newid()").HasValueGenerator<GuidValueGenerator>();
            builder.Property(t => t.DataContainerId).HasDefaultValue(WorksiteConstants.DefaultDataContainerId);

            // The parent foreign key reuses the child's DataContainerId, so a referenced parent
            // must be in the same container as the child.
            builder.HasOne(w => w.Parent).WithMany()
            .HasForeignKey(c => new { c.ParentId, c.DataContainerId });
        }
    }
}
