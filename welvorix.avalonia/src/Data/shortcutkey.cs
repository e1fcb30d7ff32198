using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    public partial class shortcutkey : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {

        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
