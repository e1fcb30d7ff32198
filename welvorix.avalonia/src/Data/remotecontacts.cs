/*
 * Entity Framework Core migration that adds four text columns holding remote phone book settings
 * to the Config table, and removes them on rollback. Up creates them as non-nullable with an empty
 * default. Down drops the same four columns.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    public partial class remotecontacts : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each column is declared non-nullable, so the empty-string default is what gives rows
            // already in Config a value for the new column when the migration runs.
            migrationBuilder.AddColumn<string>(
                name: "remotePhoneBookDisplayName",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "remotePhoneBookPassword",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "remotePhoneBookUrl",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "remotePhoneBookUsername",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <summary>
        /// Dropping the columns discards any values already stored in them, so rolling back and
        /// reapplying leaves every row with empty strings.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "remotePhoneBookDisplayName",
                table: "Config");

            migrationBuilder.DropColumn(
                name: "remotePhoneBookPassword",
                table: "Config");

            migrationBuilder.DropColumn(
                name: "remotePhoneBookUrl",
                table: "Config");

            migrationBuilder.DropColumn(
                name: "remotePhoneBookUsername",
                table: "Config");
        }
    }
}
