/*
 * Maps reroutings to the Reroutings table with a key made of a generated Guid and a data container
 * id. A container id left unset falls back to the shared default constant.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

public class ReroutingEntityConfiguration
    : IEntityTypeConfiguration<ReroutingEntity>
{
    public void Configure(EntityTypeBuilder<ReroutingEntity> builder)
    {
        builder.ToTable("Reroutings");
        // The same Guid may repeat across data containers; uniqueness holds only for the pair.
        builder.HasKey(t => new
        {
            t.Id,
            t.DataContainerId
        });
        // EF fills an unset Guid on the client before insert; the newid() default covers rows
        // inserted outside EF.
        builder.Property(t => t.Id).HasDefaultValueSql("newid()").HasValueGenerator<Microsoft.EntityFrameworkCore.ValueGeneration.GuidValueGenerator>()
            ;
        // EF leaves a CLR default of 0 out of the insert, so a 0 is stored as 1.
        builder.Property(t => t.DataContainerId).HasDefaultValue(WorksiteConstants.DefaultDataContainerId);
    }
}
