/*
 * Adds a nullable TEXT column RemoteContactId to PersonModels when applied and removes it when
 * reverted, matching the model snapshot where that property has no IsRequired.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace welvorix.avalonia;

public partial class remoteContactId : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Nullable, so existing contact rows need no default value.
        migrationBuilder.AddColumn<string>(
            name: "RemoteContactId",
            table: "PersonModels",
            type: "TEXT",
            nullable: true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(
            name: "RemoteContactId",
            table: "PersonModels");
    }
}
