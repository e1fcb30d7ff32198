/*
 * Switches the delete rule of the CallSummaries.ContactId foreign key to PersonModels.Id. Up makes
 * deleting a contact set ContactId to null in its call summaries, and Down puts back the key with
 * no explicit delete action. Each direction drops the key first, then re-adds it under the same
 * name.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    public partial class f6 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Removed first because the key added below reuses this constraint name.
            migrationBuilder.DropForeignKey(
                name: "FK_CallSummaries_PersonModels_ContactId",
                table: "CallSummaries");

            // SetNull keeps call summary rows when their contact is deleted; ContactId is int?, so
            // null is allowed.
            migrationBuilder.AddForeignKey(
                name: "FK_CallSummaries_PersonModels_ContactId",
                table: "CallSummaries",
                column: "ContactId",
                principalTable: "PersonModels",
                principalColumn: "Id",
                onDelete: ReferentialAction.SetNull);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_CallSummaries_PersonModels_ContactId",
                table: "CallSummaries");

            // With onDelete omitted, AddForeignKey's default ReferentialAction.NoAction applies,
            // so ContactId is not cleared on delete.
            migrationBuilder.AddForeignKey(
                name: "FK_CallSummaries_PersonModels_ContactId",
                table: "CallSummaries",
                column: "ContactId",
                principalTable: "PersonModels",
                principalColumn: "Id");
        }
    }
}
