/*
 * Maps operators to the Operators table and stores ids exactly as the application supplies them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations;

internal class OperatorEntityConfiguration : IEntityTypeConfiguration<OperatorEntity>
{
    public void Configure(EntityTypeBuilder<OperatorEntity> builder)
    {
        builder.ToTable("Operators");
        // EF Core generates no key value here, so every insert must set Id itself.
        builder.Property(a => a.Id).ValueGeneratedNever();
    }
}
