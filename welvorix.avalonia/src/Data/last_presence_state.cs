/*
 * Adds a non-null integer column lastPresenceState to the Config table and drops it on rollback.
 * EF Core runs the migrations of MauiDataContext in ordinal order of their Migration ids, so the
 * id string decides where this step falls among the other Config column additions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260316000000_last_presence_state")]
    public class last_presence_state : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Rows already present get 0 as their stored state.
            migrationBuilder.AddColumn<int>(
                name: "lastPresenceState",
                table: "Config",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "lastPresenceState",
                table: "Config");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
