/*
 * Adds a non-null integer Type column to TextMessage and removes it on rollback, so that each
 * stored message can carry a numeric kind.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260311000000_message_type")]
    public class message_type : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Messages saved before this migration are filled with 0, so readers see kind 0 for
            // all of them.
            migrationBuilder.AddColumn<int>(
                name: "Type",
                table: "TextMessage",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down discards every stored Type value.
            migrationBuilder.DropColumn(
                name: "Type",
                table: "TextMessage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
