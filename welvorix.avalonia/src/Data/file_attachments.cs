/*
 * Adds three nullable file columns to TextMessage: FileUrl and FileName as TEXT, and FileSize as
 * INTEGER holding a long. Down drops the same three columns. Because the columns are nullable,
 * existing message rows get null in each and need no default value.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    /// <summary>
    /// The file columns of TextMessage. MauiDataContext.FixOrphanedColumns adds the same columns to
    /// an existing database and marks this migration applied there.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260313000000_file_attachments")]
    public class file_attachments : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "FileUrl",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "FileName",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);

            // The long property maps to an INTEGER column, so file sizes above the int range still
            // fit.
            migrationBuilder.AddColumn<long>(
                name: "FileSize",
                table: "TextMessage",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down reverses Up column by column, and rolling back loses any file data stored in
            // these columns.
            migrationBuilder.DropColumn(
                name: "FileUrl",
                table: "TextMessage");

            migrationBuilder.DropColumn(
                name: "FileName",
                table: "TextMessage");

            migrationBuilder.DropColumn(
                name: "FileSize",
                table: "TextMessage");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The target model here records only this annotation and no entity mappings.
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
