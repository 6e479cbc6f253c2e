using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Lordetro.Aquadvanced.Worksites.Infrastructure.Data.Migrations
{
    public partial class InitialMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The referential tables come first, then the tables that point at them, so that every
            // foreign key finds its principal table.
            migrationBuilder.CreateTable(
                name: "AssetTypes",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false),
                    AssetCode = table.Column<string>(nullable: false),
                    CssClassIcon = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AssetTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ConfigurationCustomFieldsSettings",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 450, nullable: false),
                    Label = table.Column<string>(nullable: false),
                    Type = table.Column<string>(nullable: false),
                    Size = table.Column<int>(nullable: true),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfigurationCustomFieldsSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Operators",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Operators", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Reasons",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reasons", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Status",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false),
                    SystemStatusId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Status", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StringValue",
                columns: table => new
                {
                    Value = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "Units",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Units", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WorksiteCustomFieldsSettings",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 450, nullable: false),
                    Label = table.Column<string>(nullable: false),
                    Type = table.Column<string>(nullable: false),
                    Size = table.Column<int>(nullable: true),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorksiteCustomFieldsSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Assets",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false, defaultValueSql: "newid()"),
                    DataContainerId = table.Column<int>(nullable: false, defaultValue: 1),
                    Label = table.Column<string>(nullable: false),
                    ParentId = table.Column<Guid>(nullable: true),
                    AssetTypeId = table.Column<int>(nullable: true),
                    IsSelectable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Assets", x => new { x.Id, x.DataContainerId });
                    table.ForeignKey(
                        name: "FK_Assets_AssetTypes_AssetTypeId",
                        column: x => x.AssetTypeId,
                        principalTable: "AssetTypes",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Assets_Assets_ParentId_DataContainerId",
                        columns: x => new { x.ParentId, x.DataContainerId },
                        principalTable: "Assets",
                        principalColumns: new[] { "Id", "DataContainerId" });
                });

            migrationBuilder.CreateTable(
                name: "Worksites",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false, defaultValueSql: "newid()"),
                    DataContainerId = table.Column<int>(nullable: false, defaultValue: 1),
                    Name = table.Column<string>(maxLength: 500, nullable: false),
                    Code = table.Column<string>(maxLength: 500, nullable: true),
                    CustomReason = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    StartDate = table.Column<DateTime>(nullable: false),
                    EndDate = table.Column<DateTime>(nullable: false),
                    CreationUser = table.Column<string>(nullable: false),
                    CreationDate = table.Column<DateTime>(nullable: false),
                    StatusId = table.Column<int>(nullable: false),
                    OperatorId = table.Column<int>(nullable: true),
                    ReasonId = table.Column<int>(nullable: true),
                    ExternApplication = table.Column<string>(nullable: true),
                    ExternId = table.Column<string>(nullable: true),
                    IsActive = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Worksites", x => new { x.Id, x.DataContainerId });
                    table.CheckConstraint("CHK_Worksite_StartDate_EndDate", "StartDate <= EndDate");
                    table.ForeignKey(
                        name: "FK_Worksites_Operators_OperatorId",
                        column: x => x.OperatorId,
                        principalTable: "Operators",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Worksites_Reasons_ReasonId",
                        column: x => x.ReasonId,
                        principalTable: "Reasons",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Worksites_Status_StatusId",
                        column: x => x.StatusId,
                        principalTable: "Status",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Constraints",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Label = table.Column<string>(nullable: false),
                    AssetTypeId = table.Column<int>(nullable: false),
                    ConstraintConflictGroupID = table.Column<int>(nullable: true),
                    ValueRequired = table.Column<bool>(nullable: true),
                    AllowNegative = table.Column<bool>(nullable: true),
                    TimeRoundedInMinute = table.Column<int>(nullable: true),
                    UnitId = table.Column<int>(nullable: true),
                    QuantityId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Constraints", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Constraints_AssetTypes_AssetTypeId",
                        column: x => x.AssetTypeId,
                        principalTable: "AssetTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Constraints_Units_UnitId",
                        column: x => x.UnitId,
                        principalTable: "Units",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Reroutings",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false, defaultValueSql: "newid()"),
                    DataContainerId = table.Column<int>(nullable: false, defaultValue: 1),
                    StartDate = table.Column<DateTime>(nullable: false),
                    EndDate = table.Column<DateTime>(nullable: false),
                    ReroutedSubModel = table.Column<string>(nullable: false),
                    ReroutedNode = table.Column<string>(nullable: false),
                    DestinationSubModel = table.Column<string>(nullable: false),
                    DestinationNode = table.Column<string>(nullable: false),
                    Mode = table.Column<int>(nullable: false),
                    Value = table.Column<decimal>(nullable: false),
                    WorksiteId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reroutings", x => new { x.Id, x.DataContainerId });
                    table.ForeignKey(
                        name: "FK_Reroutings_Worksites_WorksiteId_DataContainerId",
                        columns: x => new { x.WorksiteId, x.DataContainerId },
                        principalTable: "Worksites",
                        principalColumns: new[] { "Id", "DataContainerId" },
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WorksitesHistory",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    WorksiteId = table.Column<Guid>(nullable: false),
                    DataContainerId = table.Column<int>(nullable: false),
                    FieldName = table.Column<string>(nullable: false),
                    User = table.Column<string>(nullable: false),
                    OldValue = table.Column<string>(nullable: true),
                    NewValue = table.Column<string>(nullable: true),
                    ModificationDate = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorksitesHistory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WorksitesHistory_Worksites_WorksiteId_DataContainerId",
                        columns: x => new { x.WorksiteId, x.DataContainerId },
                        principalTable: "Worksites",
                        principalColumns: new[] { "Id", "DataContainerId" },
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Configurations",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false, defaultValueSql: "newid()"),
                    DataContainerId = table.Column<int>(nullable: false, defaultValue: 1),
                    StartDate = table.Column<DateTime>(nullable: false),
                    EndDate = table.Column<DateTime>(nullable: false),
                    AssetId = table.Column<Guid>(nullable: false),
                    Label = table.Column<string>(nullable: false),
                    Value = table.Column<decimal>(nullable: true),
                    UnitId = table.Column<int>(nullable: true),
                    ConstraintId = table.Column<int>(nullable: false),
                    WorksiteId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Configurations", x => new { x.Id, x.DataContainerId });
                    table.CheckConstraint("CHK_Configuration_StartDate_EndDate", "StartDate <= EndDate");
                    table.ForeignKey(
                        name: "FK_Configurations_Assets_AssetId_DataContainerId",
                        columns: x => new { x.AssetId, x.DataContainerId },
                        principalTable: "Assets",
                        principalColumns: new[] { "Id", "DataContainerId" },
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Configurations_Constraints_ConstraintId",
                        column: x => x.ConstraintId,
                        principalTable: "Constraints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Configurations_Units_UnitId",
                        column: x => x.UnitId,
                        principalTable: "Units",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Configurations_Worksites_WorksiteId_DataContainerId",
                        columns: x => new { x.WorksiteId, x.DataContainerId },
                        principalTable: "Worksites",
                        principalColumns: new[] { "Id", "DataContainerId" },
                        onDelete: ReferentialAction.Cascade);
                });

            // Configurations and ConfigurationCustomFieldsSettings must already exist, because
            // both foreign keys point at their Id columns.
            migrationBuilder.CreateTable(
                name: "ConfigurationCustomFields",
                columns: table => new
                {
                    CustomFieldSettingId = table.Column<string>(maxLength: 450, nullable: false),
                    ConfigurationId = table.Column<Guid>(nullable: false),
                    DataContainerId = table.Column<int>(nullable: false),
                    Number = table.Column<int>(nullable: true),
                    Text = table.Column<string>(nullable: true),
                    DateTime = table.Column<DateTime>(nullable: true),
                    Boolean = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // Key order puts CustomFieldSettingId first, so the clustered index serves
                    // lookups by setting, and a lookup by ConfigurationId alone cannot seek on it.
                    // The triple can appear only once, so linking the same setting to a
                    // configuration twice in one data container fails.
                    table.PrimaryKey("PK_ConfigurationCustomFields", x => new { x.CustomFieldSettingId, x.ConfigurationId, x.DataContainerId });
                    // Deleting a configuration removes its link rows, and deleting a setting does
                    // the same, so neither delete is blocked by links.
                    table.ForeignKey(
                        name: "FK_ConfigurationCustomFields_Configurations_ConfigurationId_DataContainerId",
                        columns: x => new { x.ConfigurationId, x.DataContainerId },
                        principalTable: "Configurations",
                        principalColumns: new[] { "Id", "DataContainerId" },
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
                    CustomFieldSettingId = table.Column<string>(maxLength: 450, nullable: false),
                    WorksiteId = table.Column<Guid>(nullable: false),
                    DataContainerId = table.Column<int>(nullable: false),
                    Number = table.Column<int>(nullable: true),
                    Text = table.Column<string>(nullable: true),
                    DateTime = table.Column<DateTime>(nullable: true),
                    Boolean = table.Column<bool>(nullable: true)
                },
                constraints: table =>
                {
                    // As with configurations, the setting id leads the key and each worksite and
                    // setting pair is unique within a data container.
                    table.PrimaryKey("PK_WorksiteCustomFields", x => new { x.CustomFieldSettingId, x.WorksiteId, x.DataContainerId });
                    table.ForeignKey(
                        name: "FK_WorksiteCustomFields_WorksiteCustomFieldsSettings_CustomFieldSettingId",
                        column: x => x.CustomFieldSettingId,
                        principalTable: "WorksiteCustomFieldsSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WorksiteCustomFields_Worksites_WorksiteId_DataContainerId",
                        columns: x => new { x.WorksiteId, x.DataContainerId },
                        principalTable: "Worksites",
                        principalColumns: new[] { "Id", "DataContainerId" },
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
