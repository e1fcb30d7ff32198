/*
 * Adds the non-nullable text columns pushKeyId and pushTeamId to the Config table in Up, and drops
 * them in Down, so the schema matches the model built in the designer partial.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    public partial class config_push_keys : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so existing Config rows need a default value to be
            // added.
            migrationBuilder.AddColumn<string>(
                name: "pushKeyId",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "pushTeamId",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops both columns and loses any values stored in them.
            migrationBuilder.DropColumn(
                name: "pushKeyId",
                table: "Config");

            migrationBuilder.DropColumn(
                name: "pushTeamId",
                table: "Config");
        }
    }
}
