/*
 * Adds a required text column, RegCallId, to the SIPAccounts table, and drops it again on
 * rollback, as one step in MauiDataContext's migration history. Only Up and Down change the
 * database. BuildTargetModel describes, by string-named entities and properties, the whole model
 * the database should match once Up has run. That description runs in three passes: every entity
 * with its columns, key and indexes; then the relationships with their delete rules; then the
 * collection navigations on the principal side. SIPAccounts is the table of the Profile entity,
 * and Profile's RegCallId property in the target model is the column this migration adds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// DbContext ties this migration to MauiDataContext, so only that context's migration tooling
    /// applies it. The Migration attribute gives the identifier EF Core sorts migrations by and
    /// records in its history table after Up succeeds. Changing that identifier makes an applied
    /// database treat this migration as not yet applied.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20231223114504_registerCallId")]
    public class registerCallId : Migration
    {
        /// <summary>
        /// Runs when the database moves forward past this migration. It adds one column and changes
        /// nothing else in SIPAccounts. The only effect on existing rows is that they receive the
        /// default value below.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so rows already in SIPAccounts need a value for it. SQLite
            // will not add a NOT NULL column without a non-null default. The defaultValue given
            // here fills every existing account. Code that reads RegCallId afterwards therefore
            // gets a non-null string, not null, for accounts saved before this migration ran.
            migrationBuilder.AddColumn<string>(
                name: "RegCallId",
                table: "SIPAccounts",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }
        /// <summary>
        /// Reverses Up by removing the column. Any values stored in RegCallId are lost. Running Up
        /// again refills existing rows with the default and does not bring the old values back.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only RegCallId is named, so every other SIPAccounts column and all account rows are
            // kept.
            migrationBuilder.DropColumn(
                name: "RegCallId",
                table: "SIPAccounts");
        }
        /// <summary>
        /// Describes the complete model as it stands after Up, not just the one change. EF Core
        /// keeps it as this migration's target model, so it must agree with what Up leaves in the
        /// database. Editing it does not alter any table, because only Up and Down issue schema
        /// operations.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core product version as a model annotation only. It maps to no table
            // or column.
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.3");

            // Entities are named by type-name strings, so these blocks compile without referencing
            // the entity classes. In each block, an int Id with ValueGeneratedOnAdd becomes a key
            // that SQLite assigns on insert. AudioProfileId is the column that later links each
            // codec row to a Profile.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // ValueGeneratedOnAdd means inserts leave Id to the database. Code should not
                    // set it for new rows; it reads the assigned value back after saving.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // CodecEnabled is a bool stored as INTEGER, the SQLite mapping used for every
                    // bool in this model, holding 0 or 1.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes CodecName NOT NULL. A string property without it, such as
                    // CallSummary.Name, allows null.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // SequenceNo is a plain int column. Nothing in this model makes it unique per
                    // profile, so any ordering depends only on the values the code writes.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    // HasKey declares Id as the primary key. Every entity in this model has an int
                    // Id key except the owned device selections, which are keyed by PreferencesId.
                    b.HasKey("Id");

                    // Each foreign-key column gets an index like this one, so looking up the
                    // codecs of one profile does not scan the whole table.
                    b.HasIndex("AudioProfileId");

                    // ToTable gives the exact table name, so the mapping stays fixed even where
                    // that name equals the entity name.
                    b.ToTable("AudioCodecView");
                });

            // CallDetail rows hang off one CallSummary through CallSummaryId. The relationship
            // section below makes deleting the summary delete these rows too.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // ContactIdentifier is a Guid stored as TEXT. No relationship is declared on
                    // it, so the database does not check that it matches any PersonModel.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // callId is an int column of CallDetail and is separate from the text
                    // RegCallId column this migration adds to SIPAccounts.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime properties such as endDate and startdate are stored as TEXT, the
                    // SQLite provider's mapping for dates.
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

                    // profileId is a plain int. Unlike the codec and dial-rule tables, no foreign
                    // key ties it to SIPAccounts, so deleting an account leaves these call rows in
                    // place.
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

                    // CallDetail's key is its own Id, so one summary can hold any number of detail
                    // rows.
                    b.HasKey("Id");

                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // CallSummary is the parent of CallDetail and may point to a PersonModel through the
            // nullable ContactId.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId is int?, so a summary can exist with no contact. The relationship
                    // below sets it to null when the referenced contact is deleted, instead of
                    // deleting the summary.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    // ContactIdentifier here is a Guid?, and no relationship is declared on it. It
                    // is kept apart from ContactId, which is the actual foreign key.
                    b.Property<Guid?>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Name and Number carry no IsRequired, so they are nullable TEXT, unlike most
                    // strings in this model.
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

            // Config holds settings, with its images stored as BLOBs. It is the principal for help
            // links, push servers and, optionally, Profiles, and has no foreign key of its own.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] maps to BLOB and, without IsRequired, is nullable, so AboutImage,
                    // IncallImage and LogoImage may each be absent.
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

                    // remotePhoneBookDisplayName is the only Config string without IsRequired, so
                    // it is the one Config string that may be null.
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

                    // version is an ordinary int column of Config and is unrelated to the
                    // product-version annotation above.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Config has no HasIndex call because no foreign key points out of it.
                    b.ToTable("Config");
                });

            // DialRule rows belong to a Profile through DialRuleProfileId and are deleted along
            // with it.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DialRuleProfileId")
                        .HasColumnType("INTEGER");

                    // MatchPattern, PrefixAdd and PrefixRemove are all required. A rule with
                    // nothing to add or remove must therefore store an empty string rather than
                    // null.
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

            // No relationship is declared for Groups. PersonGroup refers to a group only through
            // the GroupIdentifier value, so the database keeps no enforced link between the two
            // tables.
            modelBuilder.Entity("welvorix.core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // GroupIdentifier is the Guid that PersonGroup rows carry. No unique index is
                    // declared on it here.
                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Groups");
                });

            // HelpLink rows belong to a Config through ConfigId, and the cascade delete for them
            // is set up below.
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

            // MessageError hangs off a TextMessage through TextMessageId. MessageId is a long,
            // stored as INTEGER like every integer type in this model.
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

            // MessageSummary is the parent of both TextMessage and TextMessageNumberDetail and has
            // no foreign key. Its Profile column is a plain int with no link to SIPAccounts.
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

                    // newMsgCnt is a stored column on the summary row. Nothing in the model
                    // derives it from the TextMessage rows, so the code that adds or reads
                    // messages must keep it in step itself.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // PersonDetail rows belong to one PersonModel. DetailName and DetailType are stored as
            // ints, and the schema records nothing about what those values stand for.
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

            // PersonGroup joins a PersonModel to a group by the Guid GroupIdentifier rather than
            // by the Groups table's int key. Only the PersonModel side is a foreign key.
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

            // PersonModel is the principal that PersonDetail, PersonGroup, BLFInfo and CallSummary
            // point to. It has no foreign key itself.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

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

                    // RemoteChecksum and RemoteContactId are nullable TEXT, so a contact without
                    // those values stores null in them.
                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // Preferences holds plain settings columns in this block. Its six MediaDeviceInfo
            // device selections are added to this same table as owned types in the relationship
            // section below.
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

                    b.Property<bool>("SpeakerMode")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("StartupEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("customdns")
                        .HasColumnType("INTEGER");

                    // language, nameserver1, nameserver2 and videoQuality are the required strings
                    // of Preferences. Every other column in this block except Id is a bool.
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

                    b.Property<string>("videoQuality")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Preferences");
                });

            // Profile maps to the SIPAccounts table, so the table name used in Up and Down refers
            // to this entity. Its RegCallId property below is the column this migration
            // introduces.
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

                    // This Config is a bool column on Profile and is distinct from the Config
                    // entity. The link to that entity goes through the nullable ConfigId below.
                    b.Property<bool>("Config")
                        .HasColumnType("INTEGER");

                    // ConfigId is int?, so a Profile can exist without a Config. The relationship
                    // section below makes that link optional.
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

                    b.Property<bool>("PushSingleRegister")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("PushSynchRegister")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RInstance")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RTPPortStart and RTPPortEnd are independent int columns. The schema does not
                    // require the start to be lower than the end.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    // RegCallId matches the column added in Up: TEXT, and NOT NULL through
                    // IsRequired. A Profile saved with a null RegCallId is therefore rejected
                    // rather than stored.
                    b.Property<string>("RegCallId")
                        .IsRequired()
                        .HasColumnType("TEXT");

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

                    // registerCseq and rinst are int columns stored on the same account row as
                    // RegCallId.
                    b.Property<int>("registerCseq")
                        .HasColumnType("INTEGER");

                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("stripDomain")
                        .HasColumnType("INTEGER");

                    // The ConfigId index serves the optional link to Config declared further down.
                    b.HasKey("Id");

                    b.HasIndex("ConfigId");

                    // The table name SIPAccounts differs from the entity name. Hand-written SQL
                    // against this data must use SIPAccounts, not Profile.
                    b.ToTable("SIPAccounts");
                });

            // PushServer rows belong to a Config and are removed with it.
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

            // ShortcutKey belongs to one Preferences row through PreferencesId.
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

                    // Character is a char stored as TEXT, which holds a single-character string in
                    // SQLite.
                    b.Property<char>("Character")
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

            // TextMessage rows sit under a MessageSummary and are the principal for MessageError
            // rows. Deleting a summary removes its messages and, through them, their errors.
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

            // TextMessageNumberDetail also sits under MessageSummary. Its ContactId is a Guid?
            // stored as TEXT with no relationship, unlike CallSummary.ContactId, which is an int
            // foreign key.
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

            // VideoCodecView has the same columns as AudioCodecView, with VideoProfileId as its
            // link to Profile.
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

            // BLFInfo rows hang off a PersonModel. All of their strings are nullable, and State is
            // stored as an int.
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

            // From here on, the blocks configure relationships only; all columns were declared
            // above. A second Entity call for the same type adds to its configuration instead of
            // replacing it. A required relationship with Cascade means deleting the principal row
            // deletes its dependents. For example, removing a Profile removes its AudioCodecView
            // rows.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // HasConstraintName fixes the foreign-key constraint's name in the database.
                    // WithMany names the collection on Profile that holds these codecs.
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .HasConstraintName("AudioProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Navigation registers AudioProfile as the reference from each codec back to
                    // its Profile.
                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    // Deleting a CallSummary cascades to every CallDetail whose CallSummaryId
                    // points at it.
                    b.HasOne("welvorix.core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .HasConstraintName("Summary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Summary");
                });

            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    // WithMany is given no collection name, so PersonModel has no collection of
                    // call summaries. SetNull clears ContactId on the summaries when the contact
                    // row is deleted, so the summary rows remain.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // Dial rules are removed together with their Profile through the
                    // DialRuleProfile_FK constraint.
                    b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .HasConstraintName("DialRuleProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DialRuleProfile");
                });

            modelBuilder.Entity("welvorix.core.HelpLink", b =>
                {
                    // Config_FK names the help-link constraint. The Profile-to-Config link further
                    // down gives no constraint name.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("Config_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    // Deleting a TextMessage cascades to its MessageError rows.
                    b.HasOne("welvorix.core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .HasConstraintName("TextMsg_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("TextMsg");
                });

            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    // Deleting a PersonModel cascades to its PersonDetail rows through
                    // DetailPM_FK.
                    b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("DetailPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DetailPersonModel");
                });

            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    // Deleting a PersonModel also cascades to its PersonGroup rows. The Groups
                    // rows they name by GroupIdentifier are left untouched.
                    b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .HasConstraintName("GroupPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("GroupPersonModel");
                });

            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    // OwnsOne stores a MediaDeviceInfo inside the Preferences row instead of in a
                    // table of its own. Its key, PreferencesId, is the owner's Id, so each
                    // Preferences row has one camera selection.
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

                            // The owned part shares its key with the owner, which is what allows
                            // ToTable to place it in the Preferences table.
                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            // WithOwner marks PreferencesId as the link back to the owning
                            // Preferences row, the same value as its key.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // The same MediaDeviceInfo type is owned five more times under different
                    // navigation names. Each gets its own columns in Preferences, so the six
                    // selections are independent of one another.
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

                    // SpeakerRecordSelection is the last of the six owned selections. All six have
                    // the same properties: DeviceName, MediaIndex and UniqueId.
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

                    // Marking the owned navigations required means every Preferences row carries
                    // all six selections. This keeps their required DeviceName and UniqueId
                    // columns NOT NULL rather than nullable.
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
                    // The Profile-to-Config link is optional through the int? ConfigId, and it
                    // names neither a constraint nor a delete behavior, unlike the cascading links
                    // above. A profile not tied to a Config keeps ConfigId null.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("brandProfile")
                        .HasForeignKey("ConfigId");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    // Deleting a Config cascades to its push servers and help links, but this
                    // cascade rule does not reach Profiles.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("ConfigPushservers_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    // Deleting a Preferences row cascades to its ShortcutKey rows.
                    b.HasOne("welvorix.core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .HasConstraintName("ShortcutKeys_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    // MsgSummary_FK here and MsgSummaryTN_FK below are distinct constraint names
                    // for the two child tables of MessageSummary.
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MsgSummary");
                });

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

            modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
                {
                    // Video codecs cascade with their Profile just as the audio codecs do, but
                    // through the separate VideoCodecsWifiArray collection.
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .HasConstraintName("VideoProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfile");
                });

            modelBuilder.Entity("welvorix.core.BLFInfo", b =>
                {
                    // Deleting a PersonModel also removes its BLFInfo rows, alongside its details
                    // and group memberships.
                    b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                        .WithMany("BusyLampInfo")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("BLFInfo_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("BLFPersonModel");
                });

            // The last blocks declare only the collection navigations on the principal side, such
            // as CallDetailList, so the model knows both ends of each relationship above.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config is the principal for three collections: profiles, help links and push
            // servers.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("brandProfile");

                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageSummary's two collections both cascade, so deleting a summary removes its
            // messages and its number details.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("BusyLampInfo");

                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // All three of Profile's collections cascade on delete, so removing an account removes
            // its audio codecs, dial rules and video codecs.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // TextMessage completes the chain MessageSummary to TextMessage to MessageError, with
            // cascade delete at each link.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
        }
    }
}
