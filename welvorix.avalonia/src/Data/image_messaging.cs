/*
 * Adds three nullable text columns to the SQLite TextMessage table so that a message row can hold
 * an image URL, a thumbnail URL and the image's MIME type, and removes them again on rollback. Up
 * and Down are exact inverses: Up issues three AddColumn operations on TextMessage, and Down drops
 * the same three columns by name, discarding whatever they held. BuildTargetModel describes the
 * whole entity model as it stands once Up has run, including the three new TextMessage properties,
 * and EF Core exposes that description as this migration's target model. The DbContext and
 * Migration attributes bind the class to MauiDataContext and give it the identifier that EF Core
 * records in its migrations history after Up succeeds.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260227000000_image_messaging")]
    public class image_messaging : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Making the column nullable is what lets it be added to a table that already has
            // rows. Each existing message gets NULL here, whereas a non-nullable column would need
            // a default value to fill those rows. Messages saved before this migration therefore
            // read back with ImageUrl null.
            migrationBuilder.AddColumn<string>(
                name: "ImageUrl",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);

            // No constraint ties ThumbnailUrl to ImageUrl at the database level. A row can hold
            // either one, both or neither, so any rule that pairs them has to be kept by the code
            // that writes messages.
            migrationBuilder.AddColumn<string>(
                name: "ThumbnailUrl",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);

            // ImageMimeType is plain TEXT with no length or format check. SQLite stores whatever
            // string it is given, so any check on the value has to happen before the row is saved.
            migrationBuilder.AddColumn<string>(
                name: "ImageMimeType",
                table: "TextMessage",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping is destructive: every image URL, thumbnail URL and MIME type stored since
            // Up ran is lost, and running Up again brings the columns back empty. SQLite's ALTER
            // TABLE support is limited, and the EF Core SQLite provider may rebuild the whole
            // table to remove a column, which can take noticeable time on a large message table.
            migrationBuilder.DropColumn(
                name: "ImageUrl",
                table: "TextMessage");

            // Each drop touches only its own column and none depends on another. Their order here
            // does not matter, but each name must exactly match the column that Up added, or the
            // drop fails.
            migrationBuilder.DropColumn(
                name: "ThumbnailUrl",
                table: "TextMessage");

            // As in Up, the table is named "TextMessage". This is the name that the TextMessage
            // entity is mapped to by ToTable in BuildTargetModel below.
            migrationBuilder.DropColumn(
                name: "ImageMimeType",
                table: "TextMessage");
        }
        /// <summary>
        /// Builds the model as it stands after Up. Entities are named by full type-name strings
        /// rather than CLR types, so this description stays valid even if the entity classes change
        /// later. Every property, key, index and relationship here must match what the database
        /// actually contains once Up has run. The body works in three passes: first each entity's
        /// columns, key and indexes; then the relationships between entities; and last the
        /// collection navigations on the principal entities.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.3");

            // First pass. Each entity is declared here with its columns before any relationship
            // refers to it by name. AudioCodecView rows belong to a Profile through
            // AudioProfileId. The relationship itself is configured in the second pass, and
            // HasIndex on the foreign key column gives lookups of a profile's codecs an index.
            // SequenceNo has no uniqueness constraint, so both the ordering of codecs and any
            // duplicate sequence numbers are left to the code that uses them.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // The same pattern repeats for every entity. An int Id marked
                    // ValueGeneratedOnAdd, together with HasKey("Id"), becomes an INTEGER primary
                    // key whose value SQLite assigns on insert. EF Core treats an Id of 0 as unset
                    // and reads the assigned value back after saving.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // SQLite has no boolean type, so booleans are stored as INTEGER. EF Core
                    // writes 0 or 1 and reads them back as false or true, and this mapping applies
                    // to every bool property in the model.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired on a string makes the column NOT NULL, so inserting a row whose
                    // CodecName is null fails at the database. An empty string is still accepted.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // This entity has the same shape as AudioCodecView but is tied to a Profile through
            // its own AudioProfileMobileId column and index. One Profile can therefore hold two
            // independent audio codec lists.
            modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioProfileMobileId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("AudioProfileMobileId");

                    b.ToTable("AudioMobileCodecView");
                });

            // CallDetail has many NOT NULL string columns, from endCallState to sipAddress. Each
            // of them must be set, even if only to an empty string, before a call detail can be
            // saved. CallSummaryId is indexed because every detail row is found through its
            // summary.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // SQLite has no native GUID type, so Guid values such as ContactIdentifier are
                    // stored as TEXT.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime values are stored as TEXT. The EF Core SQLite provider writes them
                    // in a year-first format, so sorting on endDate or startdate in SQL follows
                    // time order.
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

                    b.Property<DateTime>("startdate")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // CallSummary's link to a contact is optional: ContactId is int?, and the second pass
            // sets it to NULL when the PersonModel it points to is deleted. ContactIdentifier is a
            // separate nullable Guid kept next to it, and nothing in this model ties the two
            // values together.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Unlike most strings in this model, Name and Number lack IsRequired, so a
                    // call summary may store NULL in either column.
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

            // Config is the principal for HelpLink, PushServer and Profile rows, which are linked
            // to it in the second pass. Nearly all of its text settings are NOT NULL, so a new
            // Config row needs every required string filled in before it can be saved.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] maps to BLOB. AboutImage, IncallImage and LogoImage are not required,
                    // so a configuration without images stores NULL in those columns.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("CallBtnColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // HasMaxLength(5000) is recorded in the model, but SQLite does not enforce
                    // lengths on TEXT columns. A longer DeviceToken would still be stored, so any
                    // limit has to be checked before saving.
                    b.Property<string>("DeviceToken")
                        .IsRequired()
                        .HasMaxLength(5000)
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

                    // remotePhoneBookDisplayName is the only string in Config without IsRequired,
                    // so it is the only text setting in Config that may be NULL.
                    b.Property<string>("remotePhoneBookDisplayName")
                        .HasColumnType("TEXT");

                    b.Property<bool>("remotePhoneBookEnabled")
                        .HasColumnType("INTEGER");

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

                    // version is an ordinary integer column, not a concurrency token. Nothing in
                    // this model makes EF Core compare it when a Config row is updated.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Config");
                });

            // DialRule rows belong to a Profile through DialRuleProfileId. MatchPattern, PrefixAdd
            // and PrefixRemove are all NOT NULL, so a rule with nothing to add or remove has to
            // store empty strings instead.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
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

            // Groups has no relationship to PersonGroup in this model. PersonGroup stores a
            // GroupIdentifier Guid, but there is no foreign key and no unique index on
            // GroupIdentifier here, so the database does not check that such an identifier matches
            // a Groups row.
            modelBuilder.Entity("welvorix.core.Group", b =>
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

            // HelpLink rows belong to a Config through ConfigId. Title and Link are NOT NULL.
            modelBuilder.Entity("welvorix.core.HelpLink", b =>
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

            // TextMessageId is the foreign key to TextMessage, while MessageId is a separate long
            // value with no relationship. SQLite's INTEGER holds 64-bit values, so a long fits
            // without loss.
            modelBuilder.Entity("welvorix.core.MessageError", b =>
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

            // MessageSummary is the parent of both TextMessage and TextMessageNumberDetail rows,
            // and deleting a summary cascades to both. Profile is a plain integer column with no
            // foreign key.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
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

                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    // IsXmpp, XmppProfileId, Jid and IsGroupChat are ordinary columns.
                    // XmppProfileId has no foreign key to XmppProfiles here, so the database does
                    // not check that the profile exists, and Jid may be NULL.
                    b.Property<bool>("IsXmpp")
                        .HasColumnType("INTEGER");

                    b.Property<int>("XmppProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Jid")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsGroupChat")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // PersonDetail stores DetailName and DetailType as INTEGER values and Detail as
            // required text. PersonModelId is indexed because the details of a contact are found
            // through it.
            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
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

                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // PersonGroup is keyed by its own Id. Nothing here stops the same GroupIdentifier from
            // appearing twice for one GroupPersonModelId.
            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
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

            // AndroidId is NOT NULL, while FirstName, LastName, Image, XmppJid, RemoteChecksum and
            // RemoteContactId may all be NULL. A contact can be saved with only its required
            // fields set.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AndroidId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("BusyLamp")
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

                    b.Property<bool>("PresenceEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("XmppJid")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // Preferences' scalar settings are listed here. Its six MediaDeviceInfo device
            // selections are configured in the second pass as owned types, and their columns live
            // in this same table.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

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

                    b.Property<bool>("ShowFullScreenNotif")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("SpeakerMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StartupEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TelecomMode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("customdns")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("enableGlobalSMS")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("enableGlobalVideo")
                        .HasColumnType("INTEGER");

                    b.Property<string>("incomingCallsMode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("language")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // lastPushProbeUtc is DateTime?, the only nullable date in Preferences, so a
                    // row that has never recorded a value holds NULL.
                    b.Property<DateTime?>("lastPushProbeUtc")
                        .HasColumnType("TEXT");

                    b.Property<bool>("licensed")
                        .HasColumnType("INTEGER");

                    b.Property<string>("nameserver1")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("nameserver2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("nonVoIPdeviceToken")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("playRingtone")
                        .HasColumnType("INTEGER");

                    b.Property<string>("resolvedpush")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("resolvedpuship")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("siplog")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("verifytls")
                        .HasColumnType("INTEGER");

                    b.Property<string>("videoQuality")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Preferences");
                });

            // The Profile entity is mapped to the SIPAccounts table by ToTable below, so SQL that
            // inspects the database directly has to use that table name. ProfileId is an ordinary
            // integer column, separate from the generated Id key.
            modelBuilder.Entity("welvorix.core.Profile", b =>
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

                    // The bool property named Config and the nullable ConfigId are separate
                    // columns. Only ConfigId takes part in the relationship to Config configured
                    // in the second pass.
                    b.Property<bool>("Config")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ConfigId")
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

                    // PushProxy and PushRegistrationMode are among the few Profile strings without
                    // IsRequired, so they may be NULL. SipInstance below is another.
                    b.Property<string>("PushProxy")
                        .HasColumnType("TEXT");

                    b.Property<string>("PushRegistrationMode")
                        .HasColumnType("TEXT");

                    b.Property<bool>("PushSingleRegister")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PushSynchRegister")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RInstance")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RTPPortEnd and RTPPortStart are independent integers. No check constraint
                    // keeps the start below the end or inside any port range, so that has to be
                    // validated before saving.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RegCallId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("RegExpiry")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SipInstance")
                        .HasColumnType("TEXT");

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

                    b.Property<int>("registerCseq")
                        .HasColumnType("INTEGER");

                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("stripDomain")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ConfigId");

                    b.ToTable("SIPAccounts");
                });

            // PushServer rows belong to a Config through ConfigId. Domain and Region are both NOT
            // NULL.
            modelBuilder.Entity("welvorix.core.PushServer", b =>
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

            // A shortcut is stored as a Character plus four modifier flags (Alt, Ctrl, Shift,
            // Win), alongside the required KeyCombination text. ActionString is the only string
            // here that may be NULL.
            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionString")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Alt")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Character")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Ctrl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyCombination")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeyEnabled")
                        .HasColumnType("INTEGER");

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

            // This is the entity that Up alters. ImageMimeType, ImageUrl and ThumbnailUrl appear
            // without IsRequired, matching nullable: true in the AddColumn calls, so the model and
            // the database agree. Marking any of them required here would make the model describe
            // a column that Up did not create.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("ImageMimeType")
                        .HasColumnType("TEXT");

                    b.Property<string>("ImageUrl")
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

                    b.Property<string>("ThumbnailUrl")
                        .HasColumnType("TEXT");

                    // StanzaId may be NULL, while Delivered and Read are ordinary 0 or 1 flags
                    // that existing rows keep unchanged under this migration.
                    b.Property<string>("StanzaId")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Delivered")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Read")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessage");
                });

            // TextMessageNumberDetail's ContactId is a nullable Guid stored as TEXT, not an
            // integer key, and no relationship uses it. Name, Number, Phonetype and sipAddress are
            // NOT NULL.
            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid?>("ContactId")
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

            // VideoCodecView mirrors AudioCodecView, but its rows hang off a Profile through
            // VideoProfileId.
            modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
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

            // VideoMobileCodecView mirrors AudioMobileCodecView through VideoProfileMobileId. This
            // gives each Profile four separate codec lists in all.
            modelBuilder.Entity("welvorix.core.VideoMobileCodecView", b =>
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

                    b.Property<int>("VideoProfileMobileId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("VideoProfileMobileId");

                    b.ToTable("VideoMobileCodecView");
                });

            // XmppProfile has no relationships in this model. All of its strings may be NULL, and
            // Port and Priority are plain integers with no range check.
            modelBuilder.Entity("welvorix.core.XmppProfile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<bool>("AccountEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AccountName")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DisplayName")
                        .HasColumnType("TEXT");

                    b.Property<string>("Domain")
                        .HasColumnType("TEXT");

                    b.Property<string>("Jid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .HasColumnType("TEXT");

                    b.Property<int>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Priority")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Resource")
                        .HasColumnType("TEXT");

                    b.Property<string>("Server")
                        .HasColumnType("TEXT");

                    b.Property<bool>("UseTLS")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("VerifyCert")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("XmppProfiles");
                });

            // BLFInfo stores State as INTEGER, and its text fields may all be NULL. PersonModelId
            // links each row to a contact and is indexed for that lookup.
            modelBuilder.Entity("welvorix.core.BLFInfo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Domain")
                        .HasColumnType("TEXT");

                    b.Property<string>("Entity")
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .HasColumnType("TEXT");

                    b.Property<string>("From")
                        .HasColumnType("TEXT");

                    b.Property<string>("Local")
                        .HasColumnType("TEXT");

                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Remote")
                        .HasColumnType("TEXT");

                    b.Property<int>("State")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("BLFInfo");
                });

            // Second pass: relationships. Calling modelBuilder.Entity again with the same name
            // adds to that entity's configuration rather than replacing it. This relationship is
            // required and cascades, so deleting a Profile deletes its AudioCodecView rows.
            // WithMany names the collection on Profile that holds them, and HasConstraintName
            // fixes the foreign key constraint's name.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .HasConstraintName("AudioProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Registering the reference navigation records the dependent's end of the
                    // relationship, so the model knows about both AudioProfile and
                    // CodecsWifiArray.
                    b.Navigation("AudioProfile");
                });

            // This uses the separate AudioProfileMobileId key and CodecsMobileArray collection.
            // Deleting a Profile therefore cascades to both audio codec lists.
            modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
                {
                    b.HasOne("welvorix.core.Profile", "AudioProfileMobile")
                        .WithMany("CodecsMobileArray")
                        .HasForeignKey("AudioProfileMobileId")
                        .HasConstraintName("AudioProfileMobile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AudioProfileMobile");
                });

            // Deleting a CallSummary deletes every CallDetail row that points to it.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.HasOne("welvorix.core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .HasConstraintName("Summary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Summary");
                });

            // This relationship is optional and uses SetNull. WithMany() names no collection, so
            // PersonModel has no navigation back to its call summaries. Example: deleting the
            // PersonModel with Id 7 leaves the summaries that referenced it in place, with
            // ContactId set to NULL and their own Name and Number columns untouched.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Contact");
                });

            // Deleting a Profile also deletes its DialRule rows.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .HasConstraintName("DialRuleProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DialRuleProfile");
                });

            // Deleting a Config cascades to its HelpLink rows.
            modelBuilder.Entity("welvorix.core.HelpLink", b =>
                {
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("Config_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            // Deleting a TextMessage deletes its MessageError rows. Combined with the TextMessage
            // cascade further down, deleting a MessageSummary removes its messages and, through
            // them, their errors.
            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    b.HasOne("welvorix.core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .HasConstraintName("TextMsg_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("TextMsg");
                });

            // Deleting a PersonModel deletes its PersonDetail rows. Along with PersonGroup and
            // BLFInfo below, every dependent collection of a contact is removed with it.
            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("DetailPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DetailPersonModel");
                });

            // PersonGroup rows cascade with their PersonModel, but not with Groups, which has no
            // link to them.
            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .HasConstraintName("GroupPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("GroupPersonModel");
                });

            // The six MediaDeviceInfo selections are owned types, split into the Preferences table
            // rather than stored in their own tables. By default EF Core prefixes each owned
            // column with its navigation name, for example CameraDeviceSelection_DeviceName.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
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

                            // The owned type's key is PreferencesId, which is the owning row's own
                            // Id. A selection has no identity of its own and exists only inside
                            // its Preferences row.
                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            // WithOwner ties the selection back to its Preferences through that
                            // same key, which makes the relationship strictly one-to-one.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // HeadsetPlayoutSelection has the same shape as the camera selection, with its
                    // own set of prefixed columns in Preferences.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "HeadsetPlayoutSelection", b1 =>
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

                    // HeadsetRecordSelection is the third owned selection, again keyed by
                    // PreferencesId.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "HeadsetRecordSelection", b1 =>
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

                    // OnRingPlayoutSelection is configured exactly like the others, so it adds
                    // another DeviceName, MediaIndex and UniqueId column set.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "OnRingPlayoutSelection", b1 =>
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

                    // SpeakerPlayoutSelection is the fifth owned selection.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "SpeakerPlayoutSelection", b1 =>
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

                    // SpeakerRecordSelection is the sixth, which brings the Preferences table to
                    // six groups of device columns.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "SpeakerRecordSelection", b1 =>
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

                    // Marking an owned navigation as required makes it a required dependent, so
                    // each Preferences row is expected to carry all six selections. Their
                    // DeviceName and UniqueId columns are NOT NULL.
                    b.Navigation("CameraDeviceSelection")
                        .IsRequired();

                    b.Navigation("HeadsetPlayoutSelection")
                        .IsRequired();

                    b.Navigation("HeadsetRecordSelection")
                        .IsRequired();

                    b.Navigation("OnRingPlayoutSelection")
                        .IsRequired();

                    b.Navigation("SpeakerPlayoutSelection")
                        .IsRequired();

                    b.Navigation("SpeakerRecordSelection")
                        .IsRequired();
                });

            // This relationship is optional and has neither OnDelete nor a constraint name, so EF
            // Core's default for optional relationships applies. When a Config is deleted, EF
            // nulls ConfigId on the Profiles it is tracking, while the database constraint itself
            // takes no action.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("brandProfile")
                        .HasForeignKey("ConfigId");

                    b.Navigation("Parent");
                });

            // Deleting a Config deletes its PushServer rows.
            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("ConfigPushservers_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            // Deleting a Preferences row deletes its ShortcutKey rows.
            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    b.HasOne("welvorix.core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .HasConstraintName("ShortcutKeys_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            // Deleting a MessageSummary deletes its TextMessage rows, including the image URL,
            // thumbnail and MIME type values that this migration adds.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MsgSummary");
                });

            // TextMessageNumberDetail rows also cascade with their MessageSummary, under their own
            // constraint name.
            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageNumbersList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummaryTN_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MsgSummary");
                });

            // Deleting a Profile deletes its VideoCodecView rows.
            modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
                {
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .HasConstraintName("VideoProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfile");
                });

            // Deleting a Profile also deletes its VideoMobileCodecView rows.
            modelBuilder.Entity("welvorix.core.VideoMobileCodecView", b =>
                {
                    b.HasOne("welvorix.core.Profile", "VideoProfileMobile")
                        .WithMany("VideoCodecsMobileArray")
                        .HasForeignKey("VideoProfileMobileId")
                        .HasConstraintName("VideoProfileMobile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfileMobile");
                });

            // Deleting a PersonModel deletes its BLFInfo rows.
            modelBuilder.Entity("welvorix.core.BLFInfo", b =>
                {
                    b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                        .WithMany("BusyLampInfo")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("BLFInfo_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("BLFPersonModel");
                });

            // Third pass: the principals' collection navigations. These calls add no columns or
            // constraints; they record which collection property each relationship above fills.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config exposes three collections, one for each relationship in which it is the
            // parent.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("brandProfile");

                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageSummary exposes both its messages and its number details.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // PersonModel exposes its three dependent collections: BLFInfo, PersonDetail and
            // PersonGroup rows.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("BusyLampInfo");

                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // Preferences exposes only ShortcutKeys; its owned selections were registered in the
            // second pass.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile exposes the four codec lists and its dial rules. It has no collection for
            // the Config relationship, because Profile is the dependent side there.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsMobileArray");

                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsMobileArray");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // TextMessage exposes its MessageErrors, which completes the relationships that refer
            // to the entity this migration changes.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
