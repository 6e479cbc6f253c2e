using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Migrations
{
    [DbContext(typeof(WorksitesDbContext))]
    [Migration("20201209085013_InitialMigration")]
    public partial class InitialMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Configurations and ConfigurationCustomFieldsSettings must already exist, because
            // both foreign keys point at their Id columns.
            migrationBuilder.CreateTable(
                name: "ConfigurationCustomFields",
                columns: table => new
                {
                    ConfigurationId = table.Column<int>(nullable: false),
                    CustomFieldSettingId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Key order puts CustomFieldSettingId first, so the clustered index serves
                    // lookups by setting, and a lookup by ConfigurationId alone cannot seek on it.
                    // The pair can appear only once, so linking the same setting to a
                    // configuration twice fails.
                    table.PrimaryKey("PK_ConfigurationCustomFields", x => new { x.CustomFieldSettingId, x.ConfigurationId });
                    // Deleting a configuration removes its link rows, and deleting a setting does
                    // the same, so neither delete is blocked by links.
                    table.ForeignKey(
                        name: "FK_ConfigurationCustomFields_Configurations_ConfigurationId",
                        column: x => x.ConfigurationId,
                        principalTable: "Configurations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ConfigurationCustomFields_ConfigurationCustomFieldsSettings_CustomFieldSettingId",
                        column: x => x.CustomFieldSettingId,
                        principalTable: "ConfigurationCustomFieldsSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Only Up is shown, so this migration defines no matching drop of these tables.
            migrationBuilder.CreateTable(
                name: "WorksiteCustomFields",
                columns: table => new
                {
                    WorksiteId = table.Column<int>(nullable: false),
                    CustomFieldSettingId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // As with configurations, the setting id leads the key and each worksite and
                    // setting pair is unique.
                    table.PrimaryKey("PK_WorksiteCustomFields", x => new { x.CustomFieldSettingId, x.WorksiteId });
                    table.ForeignKey(
                        name: "FK_WorksiteCustomFields_WorksiteCustomFieldsSettings_CustomFieldSettingId",
                        column: x => x.CustomFieldSettingId,
                        principalTable: "WorksiteCustomFieldsSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WorksiteCustomFields_Worksites_WorksiteId",
                        column: x => x.WorksiteId,
                        principalTable: "Worksites",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
