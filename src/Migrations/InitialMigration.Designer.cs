namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(WorksitesDbContext))]
    [Migration("20201209085013_InitialMigration")]
    public partial class InitialMigration : Migration
    {
    }
}
