/*
 * Maps asset types to the AssetTypes table with value generation turned off for Id, so callers
 * must set each id before inserting.
 */
using Microsoft.EntityFrameworkCore;
using Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Entities;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Configurations
{
    internal class AssetTypeEntityConfiguration : IEntityTypeConfiguration<AssetTypeEntity>
    {
        public void Configure(EntityTypeBuilder<AssetTypeEntity> builder)
        {
            builder.ToTable("AssetTypes");
            builder.Property(a => a.Id).ValueGeneratedNever();
        }
    }
}
