/*
 * Creates the MessageReactions table, where each row ties one emoji from one sender JID at one
 * time to a row of TextMessage, and drops that table on rollback. Up builds the table with its
 * keys first and the index afterwards, because the index needs the table to exist.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260228000000_message_reactions")]
    public class message_reactions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The columns carry the names and types of MessageReaction's properties.
            migrationBuilder.CreateTable(
                name: "MessageReactions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TextMessageId = table.Column<int>(type: "INTEGER", nullable: false),
                    Emoji = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    FromJid = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Id is an autoincrement key, so inserted reactions get increasing keys
                    // without the app supplying one.
                    table.PrimaryKey("PK_MessageReactions", x => x.Id);
                    // With Cascade, deleting a TextMessage row deletes every reaction that points
                    // at it; TextMessage must already have an Id column when this runs.
                    table.ForeignKey(
                        name: "TextMsgReaction_FK",
                        column: x => x.TextMessageId,
                        principalTable: "TextMessage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index is not unique, so a message can hold many reactions; nothing in this
            // schema stops the same sender from adding the same emoji twice.
            migrationBuilder.CreateIndex(
                name: "IX_MessageReactions_TextMessageId",
                table: "MessageReactions",
                column: "TextMessageId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and foreign key, so Down needs no separate
            // steps for them.
            migrationBuilder.DropTable(
                name: "MessageReactions");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
