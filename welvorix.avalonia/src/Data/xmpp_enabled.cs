/*
 * Adds a non-null boolean column xmppEnabled to the Config table and drops it on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260314000000_xmpp_enabled")]
    public class xmpp_enabled : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is INTEGER because SQLite has no boolean type; existing rows get false,
            // stored as 0, so the setting starts off for configurations saved earlier.
            migrationBuilder.AddColumn<bool>(
                name: "xmppEnabled",
                table: "Config",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards each row's setting, and applying Up again resets it to false.
            migrationBuilder.DropColumn(
                name: "xmppEnabled",
                table: "Config");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
