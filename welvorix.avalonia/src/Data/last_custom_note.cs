/*
 * Adds a non-null text column lastCustomNote to the Config table for the MauiDataContext model,
 * and removes it again on rollback. Existing Config rows receive an empty string, because a NOT
 * NULL column added to a table that already has rows needs a default to fill them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260604000000_last_custom_note")]
    public class last_custom_note : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "lastCustomNote",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards whatever text rows held here, and a later Up refills them with
            // empty strings.
            migrationBuilder.DropColumn(
                name: "lastCustomNote",
                table: "Config");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
