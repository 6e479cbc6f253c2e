/*
 * Maps configurations to the Configurations table with a composite key of Id and DataContainerId.
 * Id comes from a client-side Guid generator or newid(), and DataContainerId defaults to
 * WorksiteConstants.DefaultDataContainerId. The asset link and the one-to-many custom field link
 * both include DataContainerId in their foreign keys, so related rows stay in the configuration's
 * container.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations
{
    internal class ConfigurationEntityConfiguration : IEntityTypeConfiguration<ConfigurationEntity>
    {
        public void Configure(EntityTypeBuilder<ConfigurationEntity> builder)
        {
            builder.ToTable("Configurations");
            builder.HasKey(t => new { t.Id, t.DataContainerId });

            builder.Property(t => t.Id)
                .HasDefaultValueSql("newid()")
                .HasValueGenerator<GuidValueGenerator>();

            builder.Property(t => t.DataContainerId)
                .HasDefaultValue(WorksiteConstants.DefaultDataContainerId);

            builder.HasOne(w => w.Asset)
                .WithMany()
            .HasForeignKey(c => new { c.AssetId, c.DataContainerId });

            builder.HasMany(w => w.ConfigurationCustomFields)
                .WithOne()
             .HasForeignKey(c => new { c.ConfigurationId, c.DataContainerId });

            // The database rejects any row whose StartDate is after its EndDate; equal dates pass.
            builder.HasCheckConstraint("CHK_Configuration_StartDate_EndDate", "StartDate <= EndDate");
        }
    }
}
