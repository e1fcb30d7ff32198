/*
 * Adds a required boolean stripDomain column to the SIPAccounts table and drops it again on
 * rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace WelvoRix.Services.Migrations
{
    public partial class stripDomain : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows get false, because a non-nullable column needs a value for rows
            // already present.
            migrationBuilder.AddColumn<bool>(
                name: "stripDomain",
                table: "SIPAccounts",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "stripDomain",
                table: "SIPAccounts");
        }
    }
}
