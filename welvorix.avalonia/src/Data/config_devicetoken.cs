/*
 * Migration that extends an existing SQLite schema. Up adds two nullable push columns to
 * SIPAccounts and several NOT NULL columns with defaults to Preferences, PersonModels and Config.
 * It then creates two codec tables, each tied to SIPAccounts by a cascading foreign key and given
 * an index on that key. Down drops the two new tables first and then every column that Up added.
 * The column types, nullability and length limits here must match the target model built in
 * BuildTargetModel of the same partial class.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    public partial class config_devicetoken : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This column and PushRegistrationMode are nullable, so existing account rows need no
            // default and hold null until a value is written.
            migrationBuilder.AddColumn<string>(
                name: "PushProxy",
                table: "SIPAccounts",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "PushRegistrationMode",
                table: "SIPAccounts",
                type: "TEXT",
                nullable: true);

            // A NOT NULL column added to a table that may already hold rows needs a defaultValue,
            // so every existing row gets a value. Booleans are stored as INTEGER, and existing
            // rows receive false.
            migrationBuilder.AddColumn<bool>(
                name: "ShowFullScreenNotif",
                table: "Preferences",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // The string columns added to Preferences follow the same rule: they are NOT NULL in
            // the model (IsRequired), so existing rows are filled with the stated default.
            migrationBuilder.AddColumn<string>(
                name: "TelecomMode",
                table: "Preferences",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<bool>(
                name: "enableGlobalSMS",
                table: "Preferences",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "enableGlobalVideo",
                table: "Preferences",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<string>(
                name: "incomingCallsMode",
                table: "Preferences",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "nonVoIPdeviceToken",
                table: "Preferences",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "resolvedpush",
                table: "Preferences",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // AndroidId is IsRequired on PersonModel in the target model, so it gets the same
            // non-null default for contacts that already exist.
            migrationBuilder.AddColumn<string>(
                name: "AndroidId",
                table: "PersonModels",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // maxLength 5000 mirrors HasMaxLength(5000) on Config.DeviceToken. SQLite does not
            // enforce a length on TEXT columns, so the limit lives only in the model and not in
            // the stored data.
            migrationBuilder.AddColumn<string>(
                name: "DeviceToken",
                table: "Config",
                type: "TEXT",
                maxLength: 5000,
                nullable: false,
                defaultValue: "");

            // The model maps the Profile entity to the SIPAccounts table, which is why this
            // table's foreign key points at SIPAccounts even though the navigation is named
            // AudioProfileMobile.
            migrationBuilder.CreateTable(
                name: "AudioMobileCodecView",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioProfileMobileId = table.Column<int>(type: "INTEGER", nullable: false),
                    SequenceNo = table.Column<int>(type: "INTEGER", nullable: false),
                    CodecName = table.Column<string>(type: "TEXT", nullable: false),
                    CodecEnabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioMobileCodecView", x => x.Id);
                    // With Cascade, deleting a SIPAccounts row also deletes its mobile audio codec
                    // rows. This matches DeleteBehavior.Cascade and the AudioProfileMobile_FK
                    // constraint name in the model.
                    table.ForeignKey(
                        name: "AudioProfileMobile_FK",
                        column: x => x.AudioProfileMobileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table has the same shape as AudioMobileCodecView, keyed by
            // VideoProfileMobileId, and also cascades from SIPAccounts.
            migrationBuilder.CreateTable(
                name: "VideoMobileCodecView",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    VideoProfileMobileId = table.Column<int>(type: "INTEGER", nullable: false),
                    SequenceNo = table.Column<int>(type: "INTEGER", nullable: false),
                    CodecName = table.Column<string>(type: "TEXT", nullable: false),
                    CodecEnabled = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VideoMobileCodecView", x => x.Id);
                    table.ForeignKey(
                        name: "VideoProfileMobile_FK",
                        column: x => x.VideoProfileMobileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // These indexes correspond to HasIndex on each foreign key column and serve lookups of
            // one account's codec list.
            migrationBuilder.CreateIndex(
                name: "IX_AudioMobileCodecView_AudioProfileMobileId",
                table: "AudioMobileCodecView",
                column: "AudioProfileMobileId");

            migrationBuilder.CreateIndex(
                name: "IX_VideoMobileCodecView_VideoProfileMobileId",
                table: "VideoMobileCodecView",
                column: "VideoProfileMobileId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the dependent tables also removes their indexes and their foreign keys to
            // SIPAccounts.
            migrationBuilder.DropTable(
                name: "AudioMobileCodecView");

            migrationBuilder.DropTable(
                name: "VideoMobileCodecView");

            // Data in each dropped column is lost. Applying Up again restores the NOT NULL columns
            // with their defaults and the nullable ones as null.
            migrationBuilder.DropColumn(
                name: "PushProxy",
                table: "SIPAccounts");

            migrationBuilder.DropColumn(
                name: "PushRegistrationMode",
                table: "SIPAccounts");

            migrationBuilder.DropColumn(
                name: "ShowFullScreenNotif",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "TelecomMode",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "enableGlobalSMS",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "enableGlobalVideo",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "incomingCallsMode",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "nonVoIPdeviceToken",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "resolvedpush",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "AndroidId",
                table: "PersonModels");

            migrationBuilder.DropColumn(
                name: "DeviceToken",
                table: "Config");
        }
    }
}
