/*
 * Replaces the three remote phone book address and credential columns in the Config table with one
 * non-null boolean flag, and records the full model that applies after that change. EF Core calls
 * Up when migrating forward and Down when rolling back. Down undoes Up: it drops the flag and
 * re-creates the three string columns. BuildTargetModel lists every entity, key, index, owned type
 * and relationship by string name. It has to agree with the schema Up leaves behind, so Config
 * shows remotePhoneBookEnabled and none of the three dropped columns.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.core;

namespace welvorix.avalonia;

/// <summary>
/// DbContext ties this migration to MauiDataContext, so it is only picked up for that context. EF
/// Core sorts migrations by the Migration attribute's ID and records that ID once the migration is
/// applied. Changing the ID makes a database that already ran this migration see it as a new,
/// pending one.
/// </summary>
[DbContext(typeof(MauiDataContext))]
[Migration("20230401094346_phonebook")]
public class phonebook : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {

        // Dropping a column discards its values, and Up copies nothing out beforehand, so the URL,
        // username and password stored in each Config row are gone after this step. Down can
        // re-create the columns but not their contents.
        migrationBuilder.DropColumn(
            name: "remotePhoneBookPassword",
            table: "Config"
            );

        migrationBuilder.DropColumn(
            name: "remotePhoneBookUrl",
            table: "Config"
            );

         migrationBuilder.DropColumn(
            name: "remotePhoneBookUsername",
            table: "Config"
            );

         // The column is non-null with a default of false, so every existing Config row gets a
         // value when it is added and starts with the flag off. It is stored as INTEGER, the
         // column type the model below uses for every bool.
         migrationBuilder.AddColumn<bool>(
            name: "remotePhoneBookEnabled",
            table: "Config",
            type: "INTEGER",
            nullable: false,
            defaultValue: false
        );

    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Down works in the reverse order of Up: it first drops the flag that Up added last, then
        // brings back the three string columns that Up dropped first.
        migrationBuilder.DropColumn(
            table: "Config",
            name: "remotePhoneBookEnabled"
        );

        // Each column comes back as required TEXT with a default. Up already discarded the old
        // values, so every existing row after a rollback holds that default rather than what it
        // held before Up ran.
        migrationBuilder.AddColumn<string>(
            name: "remotePhoneBookPassword",
            table: "Config",
            type: "TEXT",
            nullable: false,
            defaultValue: ""
            );

         // Same shape as the password column above. The three re-added columns do not depend on
         // each other, so their order within Down does not matter.
         migrationBuilder.AddColumn<string>(
            name: "remotePhoneBookUrl",
            table: "Config",
            type: "TEXT",
            nullable: false,
            defaultValue: ""
            );

         // The last of the three columns Up dropped; after this step the Config table again has
         // the shape it had before Up.
         migrationBuilder.AddColumn<string>(
            name: "remotePhoneBookUsername",
            table: "Config",
            type: "TEXT",
            nullable: false,
            defaultValue: ""
            );

    }

    /// <summary>
    /// Describes the whole model as it should stand once Up has run, including every table this
    /// migration leaves alone. EF Core exposes it as this migration's TargetModel.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        // Only records which EF Core tools version produced this model; it adds or changes no
        // table or column.
        modelBuilder
            .HasAnnotation("ProductVersion", "5.0.7");

        // Entities are named by string, not by CLR type. This snapshot therefore keeps describing
        // the schema at this point even when the classes in welvorix.core later change or are
        // renamed.
        modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
        {
            // Every entity here keys on an integer Id that the database generates on insert, so
            // new rows are added with Id left at its default and EF Core reads the generated value
            // back after saving.
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // Plain foreign-key column. The relationship that uses it, with its cascade delete, is
            // set up in the second pass further down. The index below is the usual index on a
            // foreign-key column.
            b.Property<int>("AudioProfileId")
                .HasColumnType("INTEGER");

            b.Property<bool>("CodecEnabled")
                .HasColumnType("INTEGER");

            // IsRequired on a string property makes the column NOT NULL. String properties without
            // it, such as CallSummary's Name and Number, map to nullable columns.
            b.Property<string>("CodecName")
                .IsRequired()
                .HasColumnType("TEXT");

            b.Property<int>("SequenceNo")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "AudioProfileId");

            // Table names are given explicitly. Here the table name matches the entity name, but
            // several differ, for example Profile maps to SIPAccounts and CallSummary to
            // CallSummaries.
            b.ToTable("AudioCodecView");
        });

        modelBuilder.Entity("welvorix.core.CallDetail", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            b.Property<int>("CallSummaryId")
                .HasColumnType("INTEGER");

            // ContactIdentifier is a Guid stored as TEXT and takes part in no relationship, so the
            // database does not check that any contact with that value exists.
            b.Property<Guid>("ContactIdentifier")
                .HasColumnType("TEXT");

            b.Property<int>("callId")
                .HasColumnType("INTEGER");

            b.Property<int>("callType")
                .HasColumnType("INTEGER");

            b.Property<string>("endCallState")
                .IsRequired()
                .HasColumnType("TEXT");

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

            // profileId is a plain int with no relationship configured, unlike CallSummaryId.
            // Deleting a Profile row therefore leaves these values unchanged.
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

            // Indexed because CallSummaryId is the foreign key that groups details under their
            // summary in the cascade relationship configured later.
            b.HasIndex(
                "CallSummaryId");

            b.ToTable("CallDetail");
        });

        modelBuilder.Entity("welvorix.core.CallSummary", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // ContactId is a nullable int, so a call summary can exist without a linked
            // PersonModel. Checked across all relationships in this model, it is the only foreign
            // key declared nullable.
            b.Property<int?>("ContactId")
                .HasColumnType("INTEGER");

            // Stored next to ContactId but not linked to PersonModel by any relationship; only
            // ContactId is a foreign key.
            b.Property<Guid>("ContactIdentifier")
                .HasColumnType("TEXT");

            b.Property<DateTime>("Date")
                .HasColumnType("TEXT");

            // Name and Number have no IsRequired, so unlike most strings in this model they accept
            // null.
            b.Property<string>("Name")
                .HasColumnType("TEXT");

            b.Property<string>("Number")
                .HasColumnType("TEXT");

            b.Property<int>("Type")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "ContactId");

            b.ToTable("CallSummaries");
        });

        // This block must match what Up leaves in the Config table. It lists
        // remotePhoneBookEnabled and no longer lists the URL, username or password columns that Up
        // drops.
        modelBuilder.Entity("welvorix.core.Config", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // byte[] properties are stored as BLOB. Without IsRequired they may be null, so a
            // Config row can exist with no image data.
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

            // Up does not touch remotePhoneBookDisplayName, so it stays a required TEXT column
            // next to the new flag.
            b.Property<string>("remotePhoneBookDisplayName")
                .IsRequired()
                .HasColumnType("TEXT");
            
            // Matches the column Up adds. It needs no IsRequired call because a non-nullable bool
            // can never be null, and the column is NOT NULL either way.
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

            b.Property<int>("version")
                .HasColumnType("INTEGER");

            // Config has a key but no foreign keys of its own. HelpLink and PushServer both point
            // at it through their ConfigId columns.
            b.HasKey("Id");

            b.ToTable("Config");
        });

        modelBuilder.Entity("welvorix.core.DialRule", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // Each rule belongs to exactly one Profile row through this column; deleting that
            // profile deletes its rules through the cascade configured later.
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

            b.HasIndex(
                "DialRuleProfileId");

            b.ToTable("DialRule");
        });

        // Group has no relationship to PersonGroup in this model. Both carry a GroupIdentifier
        // Guid, so any match between them is made by value and is not enforced by the database.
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

            b.HasIndex(
                "ConfigId");

            b.ToTable("HelpLink");
        });

        modelBuilder.Entity("welvorix.core.MessageError", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            b.Property<int>("Code")
                .HasColumnType("INTEGER");

            b.Property<bool>("Error")
                .HasColumnType("INTEGER");

            // MessageId is a long stored as INTEGER and is separate from TextMessageId, the int
            // foreign key to TextMessage. Only TextMessageId takes part in a relationship.
            b.Property<long>("MessageId")
                .HasColumnType("INTEGER");

            b.Property<int>("TextMessageId")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "TextMessageId");

            b.ToTable("MessageError");
        });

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

            // Profile here is a plain int column with no relationship, so its value is not checked
            // against any row in SIPAccounts.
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

            // Nothing in the model limits a person to a single row with PrimaryDetail set; no
            // unique index or filter is declared for it.
            b.Property<bool>("PrimaryDetail")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "PersonModelId");

            b.ToTable("PersonDetail");
        });

        modelBuilder.Entity("welvorix.core.PersonGroup", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // GroupIdentifier links to a Group only by matching value; the foreign key actually
            // enforced for this row is GroupPersonModelId.
            b.Property<Guid>("GroupIdentifier")
                .HasColumnType("TEXT");

            b.Property<int>("GroupPersonModelId")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "GroupPersonModelId");

            b.ToTable("PersonGroup");
        });

        // PersonModel has no foreign keys of its own. PersonDetail, PersonGroup and CallSummary
        // all point at it.
        modelBuilder.Entity("welvorix.core.PersonModel", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            b.Property<Guid>("ContactIdentifier")
                .HasColumnType("TEXT");

            b.Property<bool>("Favorite")
                .HasColumnType("INTEGER");

            // FirstName and LastName have no IsRequired, so a contact row may have either name, or
            // both, null.
            b.Property<string>("FirstName")
                .HasColumnType("TEXT");

            b.Property<byte[]>("Image")
                .HasColumnType("BLOB");

            b.Property<string>("LastName")
                .HasColumnType("TEXT");

            b.HasKey("Id");

            b.ToTable("PersonModels");
        });

        // Besides the columns listed here, the Preferences table also holds the six owned
        // MediaDeviceInfo values configured in the second pass below.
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

            b.Property<string>("language")
                .IsRequired()
                .HasColumnType("TEXT");

            b.Property<bool>("licensed")
                .HasColumnType("INTEGER");

            // nameserver1 and nameserver2 are required columns regardless of what customdns holds,
            // so every Preferences row needs non-null values in both.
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

        // The Profile entity is stored in the SIPAccounts table, so raw SQL must use that table
        // name, not the entity name.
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

            // Config here is a bool column of Profile. It has no link to the Config table.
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

            // ProfileId is a separate int column next to the generated key Id. No relationship or
            // index in this model uses it.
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

            // RTPPortEnd and RTPPortStart are independent INTEGER columns, and no constraint
            // requires the start to be below the end.
            b.Property<int>("RTPPortEnd")
                .HasColumnType("INTEGER");

            b.Property<int>("RTPPortStart")
                .HasColumnType("INTEGER");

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

            b.Property<int>("rinst")
                .HasColumnType("INTEGER");

            b.Property<bool>("stripDomain")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.ToTable("SIPAccounts");
        });

        modelBuilder.Entity("welvorix.core.PushServer", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // PushServer is Config's second child table alongside HelpLink; its rows are removed
            // with their Config through the cascade configured later.
            b.Property<int>("ConfigId")
                .HasColumnType("INTEGER");

            b.Property<string>("Domain")
                .IsRequired()
                .HasColumnType("TEXT");

            b.Property<string>("Region")
                .IsRequired()
                .HasColumnType("TEXT");

            b.HasKey("Id");

            b.HasIndex(
                "ConfigId");

            b.ToTable("PushServer");
        });

        modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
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

            // The char property Character is stored as TEXT, while the modifier flags around it
            // are stored as INTEGER like every other bool.
            b.Property<char>("Character")
                .HasColumnType("TEXT");

            b.Property<bool>("Ctrl")
                .HasColumnType("INTEGER");

            b.Property<string>("KeyCombination")
                .IsRequired()
                .HasColumnType("TEXT");

            b.Property<bool>("KeyEnabled")
                .HasColumnType("INTEGER");

            // Foreign key to Preferences; shortcut keys are deleted together with their
            // Preferences row through the cascade configured later.
            b.Property<int>("PreferencesId")
                .HasColumnType("INTEGER");

            b.Property<bool>("Shift")
                .HasColumnType("INTEGER");

            b.Property<bool>("Win")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "PreferencesId");

            b.ToTable("ShortcutKey");
        });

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

            b.HasIndex(
                "MessageSummaryId");

            b.ToTable("TextMessage");
        });

        modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
        {
            b.Property<int>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnType("INTEGER");

            // ContactId here is a Guid and no relationship is built on it, unlike CallSummary,
            // where ContactId is a nullable int foreign key to PersonModel.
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

            // ProfileId is a plain int with no relationship, so it is not checked against
            // SIPAccounts.
            b.Property<int>("ProfileId")
                .HasColumnType("INTEGER");

            b.Property<string>("sipAddress")
                .IsRequired()
                .HasColumnType("TEXT");

            b.HasKey("Id");

            b.HasIndex(
                "MessageSummaryId");

            b.ToTable("TextMessageNumberDetail");
        });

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

            // Same layout as AudioCodecView, with VideoProfileId as the foreign key to Profile in
            // place of AudioProfileId.
            b.Property<int>("VideoProfileId")
                .HasColumnType("INTEGER");

            b.HasKey("Id");

            b.HasIndex(
                "VideoProfileId");

            b.ToTable("VideoCodecView");
        });

        // Relationships are set up in this second pass, after every entity has been declared
        // above, so that each entity HasOne names already exists in the model.
        modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
        {
            // Required many-to-one relationship: each codec row belongs to one Profile and appears
            // in that profile's CodecsWifiArray collection. Deleting the profile deletes its codec
            // rows. The foreign-key constraint is named AudioProfile_FK.
            b.HasOne("welvorix.core.Profile", "AudioProfile")
                .WithMany("CodecsWifiArray")
                .HasForeignKey("AudioProfileId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("AudioProfile_FK")
                .IsRequired();

            // Declares AudioProfile as the reference navigation on the dependent side, the other
            // end of the CodecsWifiArray collection.
            b.Navigation("AudioProfile");
        });

        modelBuilder.Entity("welvorix.core.CallDetail", b =>
        {
            // Deleting a CallSummary deletes every CallDetail that points at it, because
            // CallSummaryId is required and the relationship cascades.
            b.HasOne("welvorix.core.CallSummary", "Summary")
                .WithMany("CallDetailList")
                .HasForeignKey("CallSummaryId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("Summary_FK")
                .IsRequired();

            b.Navigation("Summary");
        });

        modelBuilder.Entity("welvorix.core.CallSummary", b =>
        {
            // Optional relationship with no OnDelete and no constraint name, so deleting a
            // PersonModel does not cascade to call summaries; EF Core's default for an optional
            // relationship applies. WithMany() is called without a name, so PersonModel has no
            // collection of summaries.
            b.HasOne("welvorix.core.PersonModel", "Contact")
                .WithMany()
                .HasForeignKey("ContactId");

            b.Navigation("Contact");
        });

        modelBuilder.Entity("welvorix.core.DialRule", b =>
        {
            // Same pattern as the codec relationships: DialRules is the collection on Profile, and
            // deleting a profile removes its rules.
            b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                .WithMany("DialRules")
                .HasForeignKey("DialRuleProfileId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("DialRuleProfile_FK")
                .IsRequired();

            b.Navigation("DialRuleProfile");
        });

        modelBuilder.Entity("welvorix.core.HelpLink", b =>
        {
            // A help link cannot exist without its Config row. Deleting that Config deletes its
            // help links.
            b.HasOne("welvorix.core.Config", "Parent")
                .WithMany("helplinks")
                .HasForeignKey("ConfigId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("Config_FK")
                .IsRequired();

            b.Navigation("Parent");
        });

        modelBuilder.Entity("welvorix.core.MessageError", b =>
        {
            // Deleting a TextMessage removes its MessageError rows. Combined with the cascade from
            // MessageSummary to TextMessage below, deleting one summary removes its messages and
            // then their errors, in that chain.
            b.HasOne("welvorix.core.TextMessage", "TextMsg")
                .WithMany("MessageErrors")
                .HasForeignKey("TextMessageId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("TextMsg_FK")
                .IsRequired();

            b.Navigation("TextMsg");
        });

        modelBuilder.Entity("welvorix.core.PersonDetail", b =>
        {
            // Each PersonDetail is owned by one contact through PersonModelId, and deleting the
            // contact deletes its details.
            b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                .WithMany("ContactDetails")
                .HasForeignKey("PersonModelId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("DetailPM_FK")
                .IsRequired();

            b.Navigation("DetailPersonModel");
        });

        modelBuilder.Entity("welvorix.core.PersonGroup", b =>
        {
            // Deleting a contact also deletes its PersonGroup rows. Group rows are not affected,
            // since they are linked to PersonGroup only by GroupIdentifier value.
            b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                .WithMany("Groups")
                .HasForeignKey("GroupPersonModelId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("GroupPM_FK")
                .IsRequired();

            b.Navigation("GroupPersonModel");
        });

        modelBuilder.Entity("welvorix.core.Preferences", b =>
        {
            // Each OwnsOne stores a MediaDeviceInfo inside the Preferences table itself rather
            // than in a table of its own. By EF's default naming, the owned columns are prefixed
            // with the navigation name, which keeps the six copies apart even though they share
            // property names.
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

                    // The owned type's key is also its foreign key to the owner, so each
                    // Preferences row has exactly one camera selection and it has no Id of its
                    // own.
                    b1.HasKey("PreferencesId");

                    b1.ToTable("Preferences");

                    b1.WithOwner()
                        .HasForeignKey("PreferencesId");
                });

            // Same layout as CameraDeviceSelection. All six blocks use the same CLR type, so each
            // one has to list the same MediaDeviceInfo properties.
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

            // Another copy of the same owned layout, stored under its own navigation name in the
            // Preferences table.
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

            // The sixth and last owned selection; like the other five, it shares the Preferences
            // key as both key and owner foreign key.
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

            // Marking the owned navigations as required means a Preferences row is expected to
            // carry all six selections. Their required DeviceName and UniqueId columns are
            // therefore NOT NULL in the Preferences table.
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

        modelBuilder.Entity("welvorix.core.PushServer", b =>
        {
            // Same pattern as HelpLink, also keyed on ConfigId, but with its own constraint name,
            // ConfigPushservers_FK, so the two foreign keys on Config are named apart.
            b.HasOne("welvorix.core.Config", "Parent")
                .WithMany("pushservers")
                .HasForeignKey("ConfigId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("ConfigPushservers_FK")
                .IsRequired();

            b.Navigation("Parent");
        });

        modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
        {
            // Deleting a Preferences row deletes its shortcut keys. The owned device selections go
            // with it as well, since they are columns of the same row.
            b.HasOne("welvorix.core.Preferences", "Parent")
                .WithMany("ShortcutKeys")
                .HasForeignKey("PreferencesId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("ShortcutKeys_FK")
                .IsRequired();

            b.Navigation("Parent");
        });

        modelBuilder.Entity("welvorix.core.TextMessage", b =>
        {
            // Both TextMessage and TextMessageNumberDetail cascade from MessageSummary, so
            // deleting a summary clears its messages and its number details together.
            b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                .WithMany("MessageList")
                .HasForeignKey("MessageSummaryId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("MsgSummary_FK")
                .IsRequired();

            b.Navigation("MsgSummary");
        });

        modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
        {
            // Its constraint name, MsgSummaryTN_FK, differs from MsgSummary_FK above even though
            // both foreign keys point at MessageSummary.
            b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                .WithMany("MessageNumbersList")
                .HasForeignKey("MessageSummaryId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("MsgSummaryTN_FK")
                .IsRequired();

            b.Navigation("MsgSummary");
        });

        modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
        {
            // Mirrors the audio relationship; VideoCodecsWifiArray is the collection on Profile,
            // and deleting the profile deletes its video codec rows.
            b.HasOne("welvorix.core.Profile", "VideoProfile")
                .WithMany("VideoCodecsWifiArray")
                .HasForeignKey("VideoProfileId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("VideoProfile_FK")
                .IsRequired();

            b.Navigation("VideoProfile");
        });

        // This final pass declares the collection navigations on the principal side. Each name
        // here matches a WithMany argument above, for example CallDetailList from CallDetail's
        // Summary relationship.
        modelBuilder.Entity("welvorix.core.CallSummary", b =>
        {
            b.Navigation("CallDetailList");
        });

        modelBuilder.Entity("welvorix.core.Config", b =>
        {
            // helplinks and pushservers are the two child collections of Config, each removed with
            // it through its cascade.
            b.Navigation("helplinks");

            b.Navigation("pushservers");
        });

        modelBuilder.Entity("welvorix.core.MessageSummary", b =>
        {
            // MessageList and MessageNumbersList are the two collections that the cascades from
            // MessageSummary empty when a summary is deleted.
            b.Navigation("MessageList");

            b.Navigation("MessageNumbersList");
        });

        modelBuilder.Entity("welvorix.core.PersonModel", b =>
        {
            // PersonModel exposes details and groups but no call summaries, since that
            // relationship called WithMany() without a navigation name.
            b.Navigation("ContactDetails");

            b.Navigation("Groups");
        });

        modelBuilder.Entity("welvorix.core.Preferences", b =>
        {
            b.Navigation("ShortcutKeys");
        });

        modelBuilder.Entity("welvorix.core.Profile", b =>
        {
            // Profile has three child collections, audio codecs, dial rules and video codecs, and
            // all three are deleted with the profile through the cascades above.
            b.Navigation("CodecsWifiArray");

            b.Navigation("DialRules");

            b.Navigation("VideoCodecsWifiArray");
        });

        // MessageErrors is the last link of the delete chain that runs from MessageSummary to
        // TextMessage to MessageError.
        modelBuilder.Entity("welvorix.core.TextMessage", b =>
        {
            b.Navigation("MessageErrors");
        });
    }
}
