/*
 * Adds XMPP conversation columns to MessageSummaries and per-message status columns to
 * TextMessage, and removes them again when the migration is rolled back. Up and Down touch the
 * same seven columns, so applying and reverting leaves the schema as it was.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.core;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260225000000_xmpp_messaging_fields")]
    public partial class xmpp_messaging_fields : Migration
    {
        /// <summary>
        /// Each non-nullable column carries a default so rows already in the table receive a value
        /// rather than violating NOT NULL when the column is added.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // MessageSummary — XMPP conversation fields
            migrationBuilder.AddColumn<bool>(
                name: "IsXmpp",
                table: "MessageSummaries",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Existing summaries end up with IsXmpp false and XmppProfileId 0, since no profile
            // was recorded for them.
            migrationBuilder.AddColumn<int>(
                name: "XmppProfileId",
                table: "MessageSummaries",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // Nullable with no default, so every pre-existing summary holds a null Jid.
            migrationBuilder.AddColumn<string>(
                name: "Jid",
                table: "MessageSummaries",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsGroupChat",
                table: "MessageSummaries",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // TextMessage — XMPP per-message delivery/receipt tracking
            migrationBuilder.AddColumn<string>(
                name: "StanzaId",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);

            // Messages stored before this migration start with Delivered and Read both false.
            migrationBuilder.AddColumn<bool>(
                name: "Delivered",
                table: "TextMessage",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "Read",
                table: "TextMessage",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Reverses Up column by column; any values written to these columns are discarded on
        /// rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(name: "IsXmpp", table: "MessageSummaries");
            migrationBuilder.DropColumn(name: "XmppProfileId", table: "MessageSummaries");
            migrationBuilder.DropColumn(name: "Jid", table: "MessageSummaries");
            migrationBuilder.DropColumn(name: "IsGroupChat", table: "MessageSummaries");

            migrationBuilder.DropColumn(name: "StanzaId", table: "TextMessage");
            migrationBuilder.DropColumn(name: "Delivered", table: "TextMessage");
            migrationBuilder.DropColumn(name: "Read", table: "TextMessage");
        }
    }
}
