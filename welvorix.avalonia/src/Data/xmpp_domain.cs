/*
 * Adds a non-null text column xmppDomain to the Config table and drops it on rollback.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260318000000_xmpp_domain")]
    public class xmpp_domain : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Configurations saved before this step read back an empty string here, never null.
            migrationBuilder.AddColumn<string>(
                name: "xmppDomain",
                table: "Config",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "xmppDomain",
                table: "Config");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Only the product-version annotation is recorded on the target model built for this
            // migration.
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");
        }
    }
}
