/*
 * Adds three columns to the app's SQLite store and records the full entity model as it stands once
 * they exist. Up adds SipInstance to the SIPAccounts table, and lastPushProbeUtc and
 * resolvedpuship to the Preferences table; Down drops the same three columns to return the schema
 * to its earlier shape. BuildTargetModel changes no table. It describes every entity type, its
 * column types, keys, indexes, owned parts and relationships, and EF Core reads it when it needs
 * the schema at this step rather than the live entity classes. The column types INTEGER, TEXT and
 * BLOB are the SQLite provider's storage classes for ints and bools, strings, Guids and DateTimes,
 * and byte arrays.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace welvorix.avalonia
{
    /// <summary>
    /// The DbContext attribute ties this migration to MauiDataContext, so only that context's
    /// migration list picks it up. The Migration attribute's id string is what EF Core sorts
    /// migrations by and writes into the database's migrations history table once Up has run.
    /// Renaming the id makes a database that already applied this step treat it as new and try to
    /// add the same columns again, which fails because they already exist.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260218073319_push_server_probing")]
    public class push_server_probing : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The SIPAccounts table is where the Profile entity is stored (see the ToTable call in
            // the Profile block below), which is why the table name here differs from the entity
            // name. The column is nullable, so every existing account row gets NULL and no default
            // is needed. The Profile block in the target model declares SipInstance as a string
            // with no IsRequired, so the two stay in step.
            migrationBuilder.AddColumn<string>(
                name: "SipInstance",
                table: "SIPAccounts",
                type: "TEXT",
                nullable: true);

            // A DateTime column is stored as TEXT by the SQLite provider. Because it is nullable,
            // existing Preferences rows read back as a null DateTime? until code writes a value.
            // This matches the DateTime? property declared in the Preferences block of the target
            // model; making either side non-nullable without the other would leave the schema and
            // the model out of agreement.
            migrationBuilder.AddColumn<DateTime>(
                name: "lastPushProbeUtc",
                table: "Preferences",
                type: "TEXT",
                nullable: true);

            // Unlike the other two columns this one is NOT NULL. SQLite refuses to add a NOT NULL
            // column to a table with rows unless a non-null default is supplied, so the
            // defaultValue is what lets Up succeed on a populated database and what every
            // pre-existing Preferences row receives. The target model marks resolvedpuship as
            // required, matching the NOT NULL constraint.
            migrationBuilder.AddColumn<string>(
                name: "resolvedpuship",
                table: "Preferences",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up column by column, in the same order the columns were added. Running
            // it removes the stored values in these columns for good, so rolling the database back
            // past this migration and forward again leaves SipInstance and lastPushProbeUtc as
            // NULL and resolvedpuship at its default.
            migrationBuilder.DropColumn(
                name: "SipInstance",
                table: "SIPAccounts");

            // Reverses the second AddColumn in Up on the Preferences table.
            migrationBuilder.DropColumn(
                name: "lastPushProbeUtc",
                table: "Preferences");

            // Reverses the third AddColumn; after this the Preferences table no longer has
            // resolvedpuship.
            migrationBuilder.DropColumn(
                name: "resolvedpuship",
                table: "Preferences");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");

            // Entity types are named by string rather than by typeof, so this description keeps
            // working even if the classes in welvorix.core are later renamed or changed. Each
            // entity block first lists scalar properties, then key, indexes and table.
            // Relationships are added later in the method by opening the same entity name again,
            // which configures the same type rather than creating a second one.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // Each entity type with its own table here has an int Id marked
                    // ValueGeneratedOnAdd. On SQLite an INTEGER primary key is assigned by the
                    // database on insert, so code adding a row leaves Id at zero and EF Core reads
                    // the assigned value back after SaveChanges.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AudioProfileId is the foreign key column to the Profile entity; the
                    // relationship itself, with its cascade delete, is declared in the
                    // relationships section further down.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // A bool is stored as an INTEGER column by the SQLite provider, holding 0 or
                    // 1.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // SequenceNo is a plain int with no uniqueness or index in the model, so any
                    // ordering of codecs by it is up to the code that reads these rows; the
                    // database will accept duplicates.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // An index on the foreign key column lets lookups of all codecs for one
                    // profile, and the cascade delete from Profile, find rows without scanning the
                    // whole table.
                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // Same shape as AudioCodecView but a separate table keyed to Profile through
            // AudioProfileMobileId. Further down it is tied to the Profile collection
            // CodecsMobileArray, while AudioCodecView is tied to CodecsWifiArray, so each profile
            // holds two independent audio codec lists.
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

            // Each CallDetail row belongs to one CallSummary through CallSummaryId. That
            // relationship cascades, so deleting a summary removes all its detail rows. Most
            // string columns here are required, so inserts must supply a value for each of them,
            // even an empty one, or SQLite rejects the NOT NULL column.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // A Guid is stored as TEXT by the SQLite provider. ContactIdentifier is
                    // non-nullable here, but the model defines no relationship on it; it is a
                    // stored value, not a foreign key.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime columns such as endDate and startdate are stored as TEXT, so any
                    // date comparison done in SQL works on the stored text form the provider
                    // writes.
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

            // CallSummary has two ways of pointing at a contact. ContactId is a nullable foreign
            // key to PersonModel, set to NULL when that contact is deleted (see the SetNull
            // relationship below). ContactIdentifier is a nullable Guid with no relationship at
            // all, so it survives contact deletion unchanged.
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

                    // Name and Number have no IsRequired, so unlike most strings in this model
                    // they are nullable columns and may be absent on a summary row.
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

            // Config holds one set of branding and provisioning settings and is the principal for
            // the Profile, HelpLink and PushServer entities through their ConfigId columns. It has
            // no foreign key of its own. Most of its strings are required, so a new Config row
            // needs a value for each before SaveChanges.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] properties are stored as BLOB. AboutImage, IncallImage and LogoImage
                    // have no IsRequired, so each may be NULL when no image is set.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("CallBtnColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // HasMaxLength(5000) is kept in the model, but SQLite does not enforce a
                    // length on TEXT columns, so the database itself will store a longer value
                    // without complaint.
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

                    // brandedConfig and preconfiguredType are stored as plain INTEGER values; the
                    // model gives them no range or lookup table, so whatever int code writes is
                    // stored as is.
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

                    // pushserverIP is a required string on Config, stored apart from the
                    // resolvedpush and resolvedpuship values kept in Preferences; the model links
                    // the two tables by no relationship.
                    b.Property<string>("pushserverIP")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("qrCodeText")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("qrCodeTextColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // remotePhoneBookDisplayName is the only Config string without IsRequired, so
                    // it is the only one that may be NULL in this table.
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

                    // version is an ordinary int column with no concurrency-token or generation
                    // setting, so EF Core does not change it on its own; only code that assigns it
                    // does.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Config");
                });

            // Each DialRule belongs to a Profile through DialRuleProfileId. MatchPattern,
            // PrefixAdd and PrefixRemove are required text, so a rule with nothing to add or
            // remove still stores a value for each. Deleting the owning profile deletes its rules
            // through the cascade declared below.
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

            // Group has its own GroupIdentifier Guid besides its int Id. PersonGroup rows refer to
            // a group by storing that Guid, and no foreign key or index connects the two tables.
            // The database therefore neither checks that a referenced group exists nor removes
            // PersonGroup rows when a group is deleted.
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

            // HelpLink rows hang off Config through ConfigId, and are removed by cascade when
            // their Config row is deleted. Link and Title are both required.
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

            // MessageId is a long; SQLite INTEGER columns hold 64-bit values, so the full long
            // range fits. TextMessageId is the foreign key to TextMessage, declared with cascade
            // below.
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

            // MessageSummary is the principal for both TextMessage and TextMessageNumberDetail.
            // Its Profile column is a plain int, not a foreign key, so it is not checked against
            // the SIPAccounts table.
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

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // PersonDetail rows belong to a PersonModel through PersonModelId. DetailName and
            // DetailType are stored as INTEGER, and PrimaryDetail as a 0 or 1 flag. The database
            // does not enforce that only one detail per contact is primary.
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

            // PersonGroup is the join between a contact and a group: GroupPersonModelId is a real
            // foreign key to PersonModel with cascade, while GroupIdentifier only holds the Guid
            // of a Group row.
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

            // PersonModel has no foreign key of its own; it is the principal for PersonDetail,
            // PersonGroup and BLFInfo, which cascade, and for CallSummary, which is set to NULL.
            // Deleting one contact therefore removes its details, group links and busy-lamp rows,
            // and unlinks but keeps its call summaries.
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

                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // Besides the columns listed here, the Preferences table also carries the six
            // MediaDeviceInfo parts configured further down, which are mapped into this same
            // table, and it is the principal for ShortcutKey.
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

                    // lastPushProbeUtc is the nullable column added by Up; the DateTime? type here
                    // must stay nullable to match the NULLs that existing rows received.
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

                    // resolvedpush was already part of the schema before this migration;
                    // resolvedpuship, just below, is the one Up adds. Both are required strings.
                    b.Property<string>("resolvedpush")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // resolvedpuship is required, matching the NOT NULL column Up creates with a
                    // default.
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

            // The Profile entity is stored in the SIPAccounts table (see ToTable at the end of
            // this block), so migrations that change account columns name SIPAccounts, as Up and
            // Down do for SipInstance.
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

                    // Profile has both a bool named Config and a nullable int ConfigId. Only
                    // ConfigId takes part in the relationship to the Config entity.
                    b.Property<bool>("Config")
                        .HasColumnType("INTEGER");

                    // ConfigId is nullable, so a profile may exist with no Config row; the
                    // optional relationship is declared near the end of the method.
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

                    // ProfileId is an ordinary int column distinct from the primary key Id, and
                    // the model declares no relationship on it.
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

                    // PushProxy and PushRegistrationMode have no IsRequired and may be NULL,
                    // unlike most Profile strings.
                    b.Property<string>("PushProxy")
                        .HasColumnType("TEXT");

                    b.Property<string>("PushRegistrationMode")
                        .HasColumnType("TEXT");

                    b.Property<bool>("PushSingleRegister")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PushSynchRegister")
                        .HasColumnType("INTEGER");

                    // RInstance is required, while SipInstance below is the nullable column this
                    // migration adds to SIPAccounts.
                    b.Property<string>("RInstance")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RegCallId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("RegExpiry")
                        .HasColumnType("INTEGER");

                    // SipInstance matches the AddColumn in Up: string type, TEXT column, nullable.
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

                    // The index on ConfigId serves lookups of all profiles under one Config and
                    // the relationship check on that column.
                    b.HasIndex("ConfigId");

                    b.ToTable("SIPAccounts");
                });

            // PushServer rows belong to a Config through ConfigId with cascade, so replacing a
            // Config row also drops its push server entries. Domain and Region are both required.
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

            // ShortcutKey rows belong to Preferences through PreferencesId. This is a separate
            // table; the PreferencesId key used by the owned MediaDeviceInfo parts lives inside
            // the Preferences table itself and is unrelated to this column.
            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // ActionString is the only ShortcutKey string without IsRequired, so it may be
                    // NULL while Action, Character and KeyCombination must be set.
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

            // TextMessage rows belong to a MessageSummary and are in turn the principal for
            // MessageError. Deleting a summary therefore cascades two levels: its TextMessage rows
            // go, and with them every MessageError row tied to those messages.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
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

            // TextMessageNumberDetail belongs to a MessageSummary through MessageSummaryId. Its
            // ContactId is a nullable Guid with no relationship, not an int foreign key like
            // CallSummary's ContactId, so the two must not be joined as if they were the same kind
            // of key.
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

            // VideoCodecView mirrors AudioCodecView for video, keyed to Profile through
            // VideoProfileId and paired with the collection VideoCodecsWifiArray.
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

            // VideoMobileCodecView is the fourth codec list per profile, keyed through
            // VideoProfileMobileId and paired with VideoCodecsMobileArray.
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

            // BLFInfo rows belong to a PersonModel. All of their string columns lack IsRequired
            // and may be NULL, while State is a non-null INTEGER.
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

            // From here on, each block reopens an entity already described above and adds its
            // relationships. HasOne and WithMany pair the navigation on the dependent with the
            // collection name on the principal. Cascade means deleting a Profile deletes its codec
            // rows in the database. The constraint name is what the foreign key is called in the
            // schema, so changing it is a schema change of its own.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("AudioProfile_FK");

                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
                {
                    // Same pattern as the Wi-Fi codec list, under its own constraint name; both
                    // codec tables are removed with their Profile.
                    b.HasOne("welvorix.core.Profile", "AudioProfileMobile")
                        .WithMany("CodecsMobileArray")
                        .HasForeignKey("AudioProfileMobileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("AudioProfileMobile_FK");

                    b.Navigation("AudioProfileMobile");
                });

            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    // Deleting a CallSummary removes every CallDetail listing it, through the
                    // Summary_FK constraint.
                    b.HasOne("welvorix.core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("Summary_FK");

                    b.Navigation("Summary");
                });

            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    // This is the only relationship here with SetNull: deleting a PersonModel
                    // keeps its CallSummary rows and sets their ContactId to NULL, which works
                    // only because ContactId is nullable. No constraint name is given, so the
                    // default naming applies.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // A Profile's dial rules are deleted with it.
                    b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("DialRuleProfile_FK");

                    b.Navigation("DialRuleProfile");
                });

            modelBuilder.Entity("welvorix.core.HelpLink", b =>
                {
                    // Config_FK links HelpLink to Config. PushServer's link to Config uses a
                    // different name, ConfigPushservers_FK, so each constraint stays unique.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("Config_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    // Deleting a TextMessage deletes its MessageError rows, which also makes the
                    // cascade from MessageSummary reach them.
                    b.HasOne("welvorix.core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("TextMsg_FK");

                    b.Navigation("TextMsg");
                });

            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    // A contact's detail rows cascade with it under DetailPM_FK.
                    b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("DetailPM_FK");

                    b.Navigation("DetailPersonModel");
                });

            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    // Group membership rows cascade with the contact; deleting a Group row does
                    // not touch them, because no relationship links PersonGroup to Group.
                    b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("GroupPM_FK");

                    b.Navigation("GroupPersonModel");
                });

            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    // OwnsOne with ToTable("Preferences") stores MediaDeviceInfo inside the
                    // owner's own table rather than in a table of its own. Each owned part's
                    // properties become columns of the Preferences table named after the
                    // navigation, so the six parts below share one table without clashing.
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

                            // The owned part's key is PreferencesId, and with table sharing it
                            // maps onto the owner's primary key column. Each Preferences row
                            // therefore has exactly one camera selection, and the part has no Id
                            // of its own.
                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            // WithOwner makes PreferencesId both the key and the link back to the
                            // owning Preferences row, so the part is loaded, saved and deleted
                            // together with that row.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same MediaDeviceInfo shape for headset playout, stored under its own column
                    // names in the Preferences table.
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

                    // Headset recording selection, again stored as columns of the Preferences row.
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

                    // Playout selection for ringing, stored in the same table with the same key as
                    // its owner.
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

                    // Speaker playout selection, the fifth of the six owned device parts.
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

                    // Speaker recording selection, the last owned part. DeviceName and UniqueId
                    // are required here as in the other five.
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

                    // Marking each owned navigation as required makes EF Core treat all six device
                    // parts as always present with their Preferences row, so each Preferences
                    // instance is expected to carry all six when it is saved.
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

            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    // Profile's link to Config sets no delete behavior and no constraint name, so
                    // EF Core's defaults for an optional relationship apply, unlike the explicit
                    // cascades on every other Config child.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("brandProfile")
                        .HasForeignKey("ConfigId");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    // A Config row's push servers are deleted with it.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("ConfigPushservers_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    // Deleting a Preferences row deletes its shortcut keys under ShortcutKeys_FK.
                    b.HasOne("welvorix.core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("ShortcutKeys_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    // TextMessage rows cascade from their summary; MsgSummary_FK is distinct from
                    // the MsgSummaryTN_FK name used for number details below.
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("MsgSummary_FK");

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    // Number details cascade from the same MessageSummary, so deleting one summary
                    // clears both of its child tables.
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageNumbersList")
                        .HasForeignKey("MessageSummaryId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("MsgSummaryTN_FK");

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
                {
                    // Video codec rows go with their Profile, as the audio lists do.
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("VideoProfile_FK");

                    b.Navigation("VideoProfile");
                });

            modelBuilder.Entity("welvorix.core.VideoMobileCodecView", b =>
                {
                    // Deleting a Profile removes this fourth codec list as well, which together
                    // with DialRule makes five tables emptied of that profile's rows.
                    b.HasOne("welvorix.core.Profile", "VideoProfileMobile")
                        .WithMany("VideoCodecsMobileArray")
                        .HasForeignKey("VideoProfileMobileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("VideoProfileMobile_FK");

                    b.Navigation("VideoProfileMobile");
                });

            modelBuilder.Entity("welvorix.core.BLFInfo", b =>
                {
                    // Busy-lamp rows are deleted with their contact.
                    b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                        .WithMany("BusyLampInfo")
                        .HasForeignKey("PersonModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("BLFInfo_FK");

                    b.Navigation("BLFPersonModel");
                });

            // This last group names the collection navigations on the principal side. Each name
            // must match the WithMany argument in the matching relationship above, or the two ends
            // would describe different relationships.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config exposes brandProfile, helplinks and pushservers, matching the Profile,
            // HelpLink and PushServer relationships.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("brandProfile");

                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageList holds TextMessage rows and MessageNumbersList holds
            // TextMessageNumberDetail rows of one summary.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // PersonModel exposes the three cascading child collections; its optional link from
            // CallSummary has no collection, because that relationship uses WithMany with no name.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("BusyLampInfo");

                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // ShortcutKeys is the only collection on Preferences; the six device parts are single
            // owned navigations, not collections.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile's five collections: the four codec lists and DialRules, each paired with a
            // cascade relationship above.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsMobileArray");

                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsMobileArray");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // MessageErrors closes the chain from MessageSummary through TextMessage to
            // MessageError.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
