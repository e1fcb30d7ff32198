/*
 * Extends the Preferences table with eight boolean settings and describes the entity model that
 * results. Up adds each setting as a non-nullable column that defaults to false. Down drops the
 * same eight columns by the same names, so the two methods are exact inverses. BuildTargetModel
 * does not touch the database. It rebuilds, using entity names written as strings, every entity,
 * table, key, index, owned type and relationship as they stand after Up has run, and EF Core
 * exposes this as the migration's target model. Scalar properties for all entities are declared
 * first, and relationships follow in a second pass.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using WelvoRix.Core;

namespace WelvoRix.Services.Migrations
{
    /// <summary>
    /// Binds the migration to DataContext, so migration tooling only picks it up when it runs
    /// against that context type.
    /// </summary>
    [DbContext(typeof(DataContext))]
    [Migration("20201022102643_prefs")]
    public class prefs : Migration
    {
        /// <summary>
        /// Applies the schema change. Each call appends one add-column operation, and all eight
        /// target the same table. Their order only affects the order in which the columns are
        /// created; no operation depends on another.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so existing rows need a value when it is created. The
            // default of false supplies it. On a table that already holds three Preferences rows,
            // all three get false here and in each of the seven columns below. Without the
            // default, adding a NOT NULL column to a non-empty table would fail.
            migrationBuilder.AddColumn<bool>(
                name: "CallWaitingSounds",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // EnterNewLine and EnterSendMessage are stored as independent columns. Nothing in the
            // schema stops both from being true, or both false, and right after Up every existing
            // row has both set to false.
            migrationBuilder.AddColumn<bool>(
                name: "EnterNewLine",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // Same pattern as above: non-nullable, with false for every existing row. Any rule
            // tying this flag to EnterNewLine has to live in code that reads the row, because the
            // database keeps no such constraint.
            migrationBuilder.AddColumn<bool>(
                name: "EnterSendMessage",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // Note the singular "Call" in this name against the plural "Calls" in the next column.
            // Column names must match the model properties at the Preferences entity below
            // character for character, so neither spelling can be normalised here alone.
            migrationBuilder.AddColumn<bool>(
                name: "IncomingCallSounds",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // Spelled IncomingCallsAlerts with a plural "Calls", unlike IncomingCallSounds above.
            // The same spelling appears in the target model and in Down, and all three places must
            // stay in step.
            migrationBuilder.AddColumn<bool>(
                name: "IncomingCallsAlerts",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // Non-nullable boolean, false for every pre-existing row, and stored in an INTEGER
            // column as shown in the target model below.
            migrationBuilder.AddColumn<bool>(
                name: "MessageAlerts",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // Independent of MessageAlerts above. Both start as false, and the schema imposes no
            // relationship between the two flags.
            migrationBuilder.AddColumn<bool>(
                name: "MessageSounds",
                table: "Preferences",
                nullable: false,
                defaultValue: false);

            // The last of the eight additions. Existing rows read as false until something writes
            // to the column.
            migrationBuilder.AddColumn<bool>(
                name: "StartupEnabled",
                table: "Preferences",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Reverts Up by dropping the eight columns it added. Any values stored in them are lost,
        /// and the rest of the Preferences table, including columns that Up did not add, is left as
        /// it was.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each drop names the same column and table that the matching AddColumn in Up used. If
            // a name in Up is ever changed, the matching name here has to change with it, or the
            // rollback will target a column that does not exist.
            migrationBuilder.DropColumn(
                name: "CallWaitingSounds",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "EnterNewLine",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "EnterSendMessage",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "IncomingCallSounds",
                table: "Preferences");

            // Keeps the plural "Calls" spelling used in Up.
            migrationBuilder.DropColumn(
                name: "IncomingCallsAlerts",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "MessageAlerts",
                table: "Preferences");

            migrationBuilder.DropColumn(
                name: "MessageSounds",
                table: "Preferences");

            // The final drop. Once it runs, the table has the shape it had before Up ran.
            migrationBuilder.DropColumn(
                name: "StartupEnabled",
                table: "Preferences");
        }

        /// <summary>
        /// Describes the full model after this migration, one entity at a time. Entities and
        /// related types are named by string rather than by CLR type, so this description stays
        /// fixed even if the classes in WelvoRix.Core change later. The column types used
        /// throughout are INTEGER, TEXT and BLOB. bool, int, long and char-free numeric values go
        /// to INTEGER, while string, Guid, DateTime and char go to TEXT.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the version of the tooling that produced this model description, as a
            // model-level annotation. It has no effect on the schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.2");

            // A codec row that belongs to a Profile through AudioProfileId. The relationship
            // itself is declared in the second pass near the end of this method.
            modelBuilder.Entity("WelvoRix.Core.AudioCodecView", b =>
                {
                    // Every entity in this model uses the same pattern for its Id: an int key that
                    // the database generates on insert, so new rows are added without setting Id.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The foreign key column for the owning Profile. It is a non-nullable int, so
                    // every row must point at a Profile, which matches the IsRequired relationship
                    // declared below.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // A bool stored in an INTEGER column. False is stored as 0 and true as 1.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL. String properties declared without it,
                    // such as CallSummary.Name, are nullable.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A plain int column. No index or unique constraint is declared on it, so
                    // nothing here stops two codecs of the same profile from sharing a SequenceNo.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // An index on the foreign key column, which speeds up finding all codecs for
                    // one Profile, including the lookups made when cascade deletes run.
                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // One call record that hangs off a CallSummary through CallSummaryId. Most of its
            // string columns are required, so an insert must give each of them a non-null value,
            // even if that value is an empty string.
            modelBuilder.Entity("WelvoRix.Core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // A Guid stored as TEXT. It is not a foreign key, and no relationship uses it.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // A plain int column. In this model it is not a key and not part of any
                    // relationship.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime values are stored as TEXT. Both endDate and startdate are
                    // non-nullable, so every call detail row carries both.
                    b.Property<DateTime>("endDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("filePlaying")
                        .HasColumnType("INTEGER");

                    b.Property<string>("forwardNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("forwarded")
                        .HasColumnType("INTEGER");

                    b.Property<string>("name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("number")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("phonetype")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("profileId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("recordFile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("recordFileName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("remoteUser")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("sipAccount")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The column is named with a lowercase "d" (startdate), unlike endDate. Column
                    // names are taken exactly as written, so queries against the raw table must
                    // use this spelling.
                    b.Property<DateTime>("startdate")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Indexes the column that links each detail to its CallSummary, which makes it
                    // quick to load a summary's CallDetailList.
                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // Unlike most entities here, this one leaves Name and Number nullable, and links to a
            // contact through an optional key.
            modelBuilder.Entity("WelvoRix.Core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A nullable int, so a summary can exist without a PersonModel. This is what
                    // makes the CallSummary-to-PersonModel relationship below optional.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    // A non-nullable Guid kept alongside the optional ContactId. No relationship
                    // is declared on it, so the database does not check it against
                    // PersonModel.ContactIdentifier.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ContactId");

                    b.ToTable("CallSummaries");
                });

            // Mostly branding and provisioning settings. The three image properties are the only
            // nullable columns, and every string is required.
            modelBuilder.Entity("WelvoRix.Core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // A byte[] stored as BLOB with no IsRequired, so the column accepts NULL. The
                    // same holds for IncallImage and LogoImage.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("CallBtnColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("IncallImage")
                        .HasColumnType("BLOB");

                    b.Property<byte[]>("LogoImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("ThemeColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("accountName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("allowRecording")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("allowVideo")
                        .HasColumnType("INTEGER");

                    // A required foreign key to Profile, declared in the second pass without a
                    // custom constraint name.
                    b.Property<int>("brandProfileId")
                        .HasColumnType("INTEGER");

                    // An int column. It is not a foreign key, despite sitting next to
                    // brandProfileId.
                    b.Property<int>("brandedConfig")
                        .HasColumnType("INTEGER");

                    b.Property<string>("cloudid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("contactemail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("externalProvisioning")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("externalPush")
                        .HasColumnType("INTEGER");

                    b.Property<string>("incomingCallMode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("initialised")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("licensed")
                        .HasColumnType("INTEGER");

                    b.Property<string>("logobackgroundcolor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("logotextcolor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("operatorcode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("passwordPlaceholder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("preconfiguredType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("privatePush")
                        .HasColumnType("INTEGER");

                    b.Property<string>("provisionBackgroundColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisionButtonColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisionTextColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisioningURL")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisioning_errmsg")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisioningpassword")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("provisioningusername")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("pushserverIP")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("qrCodeText")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("qrCodeTextColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("sessioncloud")
                        .HasColumnType("INTEGER");

                    b.Property<string>("softwareversion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("tlsverify")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("unlimitedLicense")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("updateprovisioning")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useEncryption")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useG729")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useLog")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useQRCode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useSMS")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("useTunnel")
                        .HasColumnType("INTEGER");

                    b.Property<string>("usernamePlaceholder")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("usesubdomains")
                        .HasColumnType("INTEGER");

                    // A plain int. Nothing in this model increments it or uses it for concurrency
                    // checks.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Indexes brandProfileId, which is the column that cascade deletes from
                    // Profile search through.
                    b.HasIndex("brandProfileId");

                    b.ToTable("Config");
                });

            // A rule row owned by a Profile through DialRuleProfileId. MatchPattern, PrefixAdd and
            // PrefixRemove are required strings, so an empty value has to be stored as an empty
            // string rather than NULL.
            modelBuilder.Entity("WelvoRix.Core.DialRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DialRuleProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MatchPattern")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("NewRule")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PrefixAdd")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PrefixRemove")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("DialRuleProfileId");

                    b.ToTable("DialRule");
                });

            // Holds no foreign key. PersonGroup carries a GroupIdentifier of the same Guid type,
            // but no relationship joins the two, so the database does not check that a
            // PersonGroup's identifier matches any Group row.
            modelBuilder.Entity("WelvoRix.Core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Groups");
                });

            // A link row that belongs to Config through ConfigId. Both Link and Title are
            // required.
            modelBuilder.Entity("WelvoRix.Core.HelpLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ConfigId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Link")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfigId");

                    b.ToTable("HelpLink");
                });

            // An error record for a TextMessage. TextMessageId is the foreign key, while MessageId
            // is a separate long column stored as INTEGER that takes part in no relationship.
            modelBuilder.Entity("WelvoRix.Core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError");
                });

            // The parent of both TextMessage and TextMessageNumberDetail. Its Profile column is a
            // plain int, not a foreign key to the Profile entity.
            modelBuilder.Entity("WelvoRix.Core.MessageSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Profile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // An int counter column with no default beyond what the application writes.
                    // Its lowercase name must be used as written.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // One detail line for a PersonModel. DetailName and DetailType are stored as integers,
            // and PrimaryDetail is stored as a bool.
            modelBuilder.Entity("WelvoRix.Core.PersonDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Detail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("DetailName")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DetailType")
                        .HasColumnType("INTEGER");

                    // The foreign key column for the owning PersonModel, indexed just below.
                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // Links a PersonModel to a group identifier. Its only relationship is to PersonModel,
            // through GroupPersonModelId.
            modelBuilder.Entity("WelvoRix.Core.PersonGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<int>("GroupPersonModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("GroupPersonModelId");

                    b.ToTable("PersonGroup");
                });

            // FirstName, LastName and Image are nullable, so a contact row can exist with only its
            // key, ContactIdentifier and Favorite set.
            modelBuilder.Entity("WelvoRix.Core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Favorite")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // This entity lists the eight columns that Up adds, alongside the columns it already
            // had, so the described model matches the table after Up. The six media-device
            // selections owned by this entity, declared in the second pass, are stored in this
            // same table.
            modelBuilder.Entity("WelvoRix.Core.Preferences", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // One of the columns added by Up. Its name and type here must agree with the
                    // AddColumn call above.
                    b.Property<bool>("CallWaitingSounds")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EchoCancellation")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EnterNewLine")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EnterSendMessage")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IncomingCallSounds")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IncomingCallsAlerts")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("MessageAlerts")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("MessageSounds")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("SpeakerMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StartupEnabled")
                        .HasColumnType("INTEGER");

                    // A bool stored as INTEGER. The related nameserver1 and nameserver2 strings
                    // are required independently, so both must hold a value even when this flag is
                    // false.
                    b.Property<bool>("customdns")
                        .HasColumnType("INTEGER");

                    // A required string. Inserts need a non-null value, although nothing here
                    // restricts which values are allowed.
                    b.Property<string>("language")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("licensed")
                        .HasColumnType("INTEGER");

                    b.Property<string>("nameserver1")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("nameserver2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("playRingtone")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("siplog")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("verifytls")
                        .HasColumnType("INTEGER");

                    // A required TEXT column. Nothing here limits it to particular values.
                    b.Property<string>("videoQuality")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Preferences has no index besides its key. Its children, the ShortcutKey rows
                    // and the owned device selections, both refer back to this Id.
                    b.HasKey("Id");

                    b.ToTable("Preferences");
                });

            // The entity named Profile maps to the table SIPAccounts, so raw SQL must use that
            // table name, while the relationships below refer to the entity name.
            modelBuilder.Entity("WelvoRix.Core.Profile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AccountEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AccountName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Authuser")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("AutoSendVideo")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AutoSpeakerOn")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CallerId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CallerIdMethod")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A bool property named Config. This is a column on Profile and is unrelated
                    // to the Config entity.
                    b.Property<bool>("Config")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DTMFMode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Displayname")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("EnableSipSMS")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EnableSipVideo")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EnableTunnel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("EnableUdpKeepalives")
                        .HasColumnType("INTEGER");

                    b.Property<string>("EncryptAudio")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ForwardTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("GlobalIP")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("GlobalIP3g")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IPVersion")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("IncomingCallerId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("IncomingCalls")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("NAT64")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("NewAccount")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("OfferSipVideo")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OutboundDomain")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("OutboundEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OutboundTransport")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A plain int column that is separate from the generated Id key. No
                    // relationship uses it.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ProvisionPassword")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ProvisionUsername")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Proxy")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("ProxyRequire")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ProxyRequireNortel")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PushSingleRegister")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PushSynchRegister")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RInstance")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RTPPortEnd and RTPPortStart are independent int columns. The schema does not
                    // require the start to be less than or equal to the end.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    // An int column with no range constraint. Any int value is accepted.
                    b.Property<int>("RegExpiry")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SipPort")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SipTraversal")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("StaticIP")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Stun3GEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StunEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("StunServer")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Subdomain")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("SubscribeMWI")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Transport")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TunnelIP")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("UdpInterval")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("VoicemailNo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("balanceCheck")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("balanceUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("blockregpushcall")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ignoreDisplayName")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("privateip")
                        .HasColumnType("INTEGER");

                    // An int column that sits separately from the required string RInstance.
                    // Neither is a key.
                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // As noted on the entity, the table name here differs from the entity name.
                    b.ToTable("SIPAccounts");
                });

            // A row that belongs to Config through ConfigId, with Domain and Region both required.
            modelBuilder.Entity("WelvoRix.Core.PushServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("ConfigId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Domain")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Region")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ConfigId");

                    b.ToTable("PushServer");
                });

            // A key binding row that belongs to Preferences. The four modifier flags and the
            // character are stored as separate columns, next to a required KeyCombination string.
            modelBuilder.Entity("WelvoRix.Core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionString")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Alt")
                        .HasColumnType("INTEGER");

                    // A char property stored in a TEXT column.
                    b.Property<char>("Character")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Ctrl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyCombination")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeyEnabled")
                        .HasColumnType("INTEGER");

                    // The foreign key to Preferences, indexed below and made required with cascade
                    // delete in the second pass.
                    b.Property<int>("PreferencesId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Shift")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Win")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PreferencesId");

                    b.ToTable("ShortcutKey");
                });

            // A message row under a MessageSummary. Incoming is a bool, and both RemoteUser and
            // Text are required.
            modelBuilder.Entity("WelvoRix.Core.TextMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Incoming")
                        .HasColumnType("INTEGER");

                    b.Property<int>("MessageSummaryId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RemoteUser")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessage");
                });

            // Per-number details for a MessageSummary. Here ContactId is a Guid stored as TEXT,
            // unlike CallSummary's nullable int ContactId, and it is not a foreign key.
            modelBuilder.Entity("WelvoRix.Core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ContactId")
                        .HasColumnType("TEXT");

                    b.Property<int>("MessageSummaryId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Phonetype")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail");
                });

            // Mirrors AudioCodecView, but its foreign key, VideoProfileId, points to Profile
            // through a different collection.
            modelBuilder.Entity("WelvoRix.Core.VideoCodecView", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.Property<int>("VideoProfileId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("VideoProfileId");

                    b.ToTable("VideoCodecView");
                });

            // The second pass starts here and reopens entities to declare relationships. A
            // Profile's CodecsWifiArray collection holds its AudioCodecView rows, and deleting a
            // Profile deletes them.
            modelBuilder.Entity("WelvoRix.Core.AudioCodecView", b =>
                {
                    // Required with cascade delete: an AudioCodecView cannot exist without its
                    // Profile. The constraint is named explicitly instead of taking the generated
                    // default.
                    b.HasOne("WelvoRix.Core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .HasConstraintName("AudioProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Links each CallDetail to one CallSummary, whose CallDetailList collects them.
            // Deleting a summary deletes its details.
            modelBuilder.Entity("WelvoRix.Core.CallDetail", b =>
                {
                    b.HasOne("WelvoRix.Core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .HasConstraintName("Summary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // An optional relationship: ContactId is nullable and IsRequired is not called.
            // WithMany() is given no collection name, so PersonModel has no navigation back to its
            // call summaries. No delete behaviour or constraint name is set here.
            modelBuilder.Entity("WelvoRix.Core.CallSummary", b =>
                {
                    b.HasOne("WelvoRix.Core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId");
                });

            // Required with cascade delete, but with no collection on Profile and no custom
            // constraint name. Deleting a Profile that a Config row points to removes that Config
            // row, and that in turn removes the Config row's HelpLink and PushServer rows through
            // the relationships further below.
            modelBuilder.Entity("WelvoRix.Core.Config", b =>
                {
                    b.HasOne("WelvoRix.Core.Profile", "brandProfile")
                        .WithMany()
                        .HasForeignKey("brandProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // DialRules on Profile collects these rows, and deleting a Profile deletes its dial
            // rules along with its audio and video codec rows.
            modelBuilder.Entity("WelvoRix.Core.DialRule", b =>
                {
                    b.HasOne("WelvoRix.Core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .HasConstraintName("DialRuleProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // HelpLink rows depend on Config. For example, deleting Profile 7 deletes each Config
            // whose brandProfileId is 7, and then each HelpLink whose ConfigId matches one of
            // those Configs.
            modelBuilder.Entity("WelvoRix.Core.HelpLink", b =>
                {
                    b.HasOne("WelvoRix.Core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("Config_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The last link in a three-level cascade. Deleting a MessageSummary deletes its
            // TextMessage rows, and each of those deletes its MessageError rows.
            modelBuilder.Entity("WelvoRix.Core.MessageError", b =>
                {
                    b.HasOne("WelvoRix.Core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .HasConstraintName("TextMsg_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // ContactDetails on PersonModel collects these rows, and they are deleted with their
            // PersonModel.
            modelBuilder.Entity("WelvoRix.Core.PersonDetail", b =>
                {
                    b.HasOne("WelvoRix.Core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("DetailPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The Groups collection on PersonModel holds PersonGroup rows, which are deleted with
            // their PersonModel. Group rows themselves are not affected, because no relationship
            // reaches them.
            modelBuilder.Entity("WelvoRix.Core.PersonGroup", b =>
                {
                    b.HasOne("WelvoRix.Core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .HasConstraintName("GroupPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Six navigations of the owned type MediaDeviceInfo, each stored in the Preferences
            // table itself. Each is keyed by PreferencesId, which is both its key and its link to
            // the owner, so a Preferences row has at most one value for each selection.
            modelBuilder.Entity("WelvoRix.Core.Preferences", b =>
                {
                    // By EF Core's naming convention for owned types, this selection's columns
                    // live in Preferences under names prefixed with the navigation, such as
                    // CameraDeviceSelection_DeviceName.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                        {
                            // Declared as a property of the owned type, but it is not a separate
                            // column. It resolves to the owner's Id, since both map to the same
                            // table.
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            // Required within the owned type. When the selection is present,
                            // DeviceName and UniqueId must both be non-null.
                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            // Using the owner's key as this type's key is what limits each
                            // Preferences row to a single selection of this kind.
                            b1.HasKey("PreferencesId");

                            // Maps the owned type to its owner's own table, so no extra table or
                            // join is needed.
                            b1.ToTable("Preferences");

                            // Declares PreferencesId as the link back to the owning Preferences
                            // row.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same shape as CameraDeviceSelection, stored under its own
                    // navigation-prefixed columns in Preferences.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "HeadsetPlayoutSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Identical layout again. Only the navigation name differs, and it sets the
                    // column prefix.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "HeadsetRecordSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // The fourth selection, with the same required DeviceName and UniqueId rule.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "OnRingPlayoutSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // The fifth selection, stored in the same table.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "SpeakerPlayoutSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // The sixth and last owned selection. Together with the five above, it
                    // contributes six sets of three columns to Preferences, in addition to the
                    // shared key.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "SpeakerRecordSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });
                });

            // The pushservers collection on Config holds these rows, so they cascade from Config
            // and, through Config, from Profile.
            modelBuilder.Entity("WelvoRix.Core.PushServer", b =>
                {
                    b.HasOne("WelvoRix.Core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("ConfigPushservers_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // ShortcutKeys on Preferences collects these rows. Deleting a Preferences row deletes
            // its shortcut keys.
            modelBuilder.Entity("WelvoRix.Core.ShortcutKey", b =>
                {
                    b.HasOne("WelvoRix.Core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .HasConstraintName("ShortcutKeys_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a MessageSummary deletes its TextMessage rows through MessageList, which
            // sets off the MessageError cascade described above.
            modelBuilder.Entity("WelvoRix.Core.TextMessage", b =>
                {
                    b.HasOne("WelvoRix.Core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // A second child collection on MessageSummary. The same summary delete also removes
            // its TextMessageNumberDetail rows.
            modelBuilder.Entity("WelvoRix.Core.TextMessageNumberDetail", b =>
                {
                    b.HasOne("WelvoRix.Core.MessageSummary", "MsgSummary")
                        .WithMany("MessageNumbersList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummaryTN_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // VideoCodecsWifiArray on Profile holds these rows, keeping them separate from the
            // audio codec collection while following the same required cascade pattern.
            modelBuilder.Entity("WelvoRix.Core.VideoCodecView", b =>
                {
                    b.HasOne("WelvoRix.Core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .HasConstraintName("VideoProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
