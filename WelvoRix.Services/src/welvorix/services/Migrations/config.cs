/*
 * Entity Framework Core migration that removes the brandProfileId column from the Config table on
 * upgrade and re-adds it on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace WelvoRix.Services.Migrations
{
    public partial class config : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "brandProfileId",
                table: "Config");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Values lost by Up are not brought back, so existing rows get null here, which the
            // nullable column allows.
            migrationBuilder.AddColumn<int>(
                name: "brandProfileId",
                table: "Config",
                type: "INTEGER",
                nullable: true);
        }
    }
}
