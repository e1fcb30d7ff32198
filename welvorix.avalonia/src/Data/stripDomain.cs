/*
 * Adds a boolean stripDomain column to the SIPAccounts table, which the model snapshot maps to
 * Profile, and drops it again on rollback.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace welvorix.avalonia
{
    public partial class stripDomain : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing rows are filled with false.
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
