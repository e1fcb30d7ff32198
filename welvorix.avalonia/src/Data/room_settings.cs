/*
 * Adds three non-null columns to MessageSummaries: a room description, a room topic and a public
 * flag. Down drops the same three columns that Up adds, so applying and then reverting leaves the
 * table's columns as they were before.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260312000000_room_settings")]
    public class room_settings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing summaries start with empty description and topic strings rather than null.
            migrationBuilder.AddColumn<string>(
                name: "RoomDescription",
                table: "MessageSummaries",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "RoomTopic",
                table: "MessageSummaries",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // SQLite has no boolean type, so the flag is stored as INTEGER; the default of true is
            // stored as 1, which means every row that already exists reads back as a public room.
            migrationBuilder.AddColumn<bool>(
                name: "IsPublicRoom",
                table: "MessageSummaries",
                type: "INTEGER",
                nullable: false,
                defaultValue: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "RoomDescription",
                table: "MessageSummaries");

            migrationBuilder.DropColumn(
                name: "RoomTopic",
                table: "MessageSummaries");

            // Dropped values are not kept anywhere, so a later Up resets every room to public with
            // an empty topic and description.
            migrationBuilder.DropColumn(
                name: "IsPublicRoom",
                table: "MessageSummaries");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
