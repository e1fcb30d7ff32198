/*
 * Adds a nullable RemoteChecksum TEXT column to the PersonModels table of the SQLite database used
 * by MauiDataContext, and removes it again when the migration is reverted. EF Core's migrator
 * calls Up when applying this migration and Down when reverting it, and it records or removes the
 * migration id in its history table to match. BuildTargetModel describes the whole entity model as
 * it stands after Up. It declares each entity's columns and SQLite types first, then the
 * foreign-key relationships, then the principal-side collection navigations. The builder needs
 * that order because a navigation can only be configured once its relationship exists. Only Up and
 * Down touch the schema; the model description runs no SQL.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    /// <summary>
    /// DbContext ties this migration to MauiDataContext, so it is applied only to that context's
    /// database. Migration supplies the id that EF Core sorts migrations by and writes to its
    /// history table once Up succeeds. If the id were renamed, a database that had already been
    /// migrated would treat it as new and try to add the column a second time.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20230403154524_remoteContactChecksum")]
    public class remoteContactChecksum : Migration
    {
        /// <summary>
        /// Runs when the database is migrated forward past this id. The only schema change is one
        /// new column, so every other table and column described in BuildTargetModel must already
        /// exist when this runs.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable and has no default, so SQLite can add it with a plain ALTER
            // TABLE ADD COLUMN. Every existing person row then reads NULL until a value is
            // written; for example, a row with Id 7 that existed before keeps its names and image
            // and gets RemoteChecksum NULL. A NOT NULL column added this way would need a default
            // value for those rows.
            migrationBuilder.AddColumn<string>(
               name: "RemoteChecksum",
               table: "PersonModels",
               type: "TEXT",
               nullable: true);
        }

        /// <summary>
        /// Reverses Up, so rolling back past this migration leaves PersonModels without the
        /// checksum column, and any checksum values stored in it are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Names the same column and table as Up. The two must stay in step, or a rollback
            // would drop the wrong column or fail on one that is not there.
            migrationBuilder.DropColumn(
                name: "RemoteChecksum",
                table: "PersonModels");
        }

        /// <summary>
        /// Describes the full model after this migration. Entities are named by their full type
        /// name as a string, so this description does not bind to the current CLR classes. EF
        /// Core's migration machinery can read it as the model state this migration leads to;
        /// nothing in this method runs against the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "5.0.7");

            // Audio codec entries that belong to a Profile through AudioProfileId. The link itself
            // is declared in the relationship section further down; this block only lists the
            // columns, the key and the index.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // With ValueGeneratedOnAdd, EF treats an Id of 0 as unset and leaves it to
                    // SQLite, which assigns the next rowid on insert; for example, the new row
                    // gets 12 when 11 is the highest Id used so far.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Plain int column that later becomes the foreign key to SIPAccounts. It has
                    // no IsRequired because a non-nullable int can never hold NULL anyway.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // SQLite has no boolean type, so bool columns are stored as INTEGER 0 or 1,
                    // and EF converts them back when reading.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL, so saving a codec whose CodecName is
                    // null fails at the database.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // No unique index covers SequenceNo, so two codecs under one profile may hold
                    // the same number. Any ordering by it is left to the code that reads the rows.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Index on the foreign-key column. It serves both loading all codecs of one
                    // profile and the cascade delete from SIPAccounts.
                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // One call record per row, attached to a CallSummary through CallSummaryId. Most text
            // fields here are NOT NULL, so a null in any of them fails on save; a missing value
            // has to be stored as a non-null string, such as an empty one.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Foreign key to CallSummaries.Id; the cascade rule for it is set in the
                    // relationship section.
                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // A Guid stored as TEXT. Unlike CallSummaryId, it has no foreign key in this
                    // model, so the database does not check it against any contact row.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // Column names are taken exactly from these strings, so the camel-case names
                    // such as callId and endCallState are the real column names in SQL.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime maps to TEXT in SQLite, as do Guid and char elsewhere in this
                    // model. EF converts the text back to the CLR type when reading.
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

                    // profileId is a plain integer with no foreign key, so a call row can keep a
                    // value that no longer matches any SIPAccounts row.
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

                    // Index on CallSummaryId, which supports both loading a summary's details and
                    // the cascade delete.
                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // Groups call records. Deleting a summary removes its CallDetail rows through the
            // cascade declared below.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Nullable foreign key to PersonModels.Id: a summary with no linked contact
                    // keeps ContactId NULL. The separate ContactIdentifier Guid is not part of
                    // this relationship.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Name and Number have no IsRequired, so unlike most strings in this model
                    // they may be NULL.
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ContactId");

                    // The table name is plural while the entity name is singular, so raw SQL must
                    // use CallSummaries.
                    b.ToTable("CallSummaries");
                });

            // Application-wide configuration that holds colors, images, flags and provisioning
            // strings. HelpLink and PushServer rows hang off it through ConfigId.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] maps to BLOB. Without IsRequired, the three image columns may be NULL
                    // when no image is stored.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    // Every Config string with IsRequired is NOT NULL, so a fresh Config row needs
                    // a non-null value for each of them before it can be saved.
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

                    b.Property<string>("remotePhoneBookDisplayName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Bool flags are stored as INTEGER 0 or 1, while the matching display name
                    // above is a required string, so that string still needs a value even when the
                    // flag is 0.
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

                    // Config has a key but no foreign keys of its own; it is only the principal
                    // for helplinks and pushservers.
                    b.HasKey("Id");

                    b.ToTable("Config");
                });

            // Dial rules of a Profile. MatchPattern, PrefixAdd and PrefixRemove are all NOT NULL,
            // so a rule that adds or removes nothing still stores a non-null string there.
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

                    // Index on DialRuleProfileId for loading a profile's rules and for the cascade
                    // from SIPAccounts.
                    b.HasIndex("DialRuleProfileId");

                    b.ToTable("DialRule");
                });

            // A group with a Guid identifier and a required name. PersonGroup rows refer to it
            // only by holding the same GroupIdentifier value.
            modelBuilder.Entity("welvorix.core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No unique index on GroupIdentifier, so the database does not stop two groups
                    // from sharing one Guid.
                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Groups");
                });

            // Title and link pairs owned by a Config through ConfigId. Both strings are NOT NULL.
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

            // Error entries for a TextMessage, found through TextMessageId, each carrying an
            // integer code and a flag.
            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    // long maps to SQLite INTEGER, which holds 64-bit values, so MessageId keeps
                    // its full range. It is not a foreign key, unlike TextMessageId.
                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError");
                });

            // Conversation summary. Its TextMessage and TextMessageNumberDetail rows are deleted
            // with it through the cascading foreign keys declared below.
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

                    // Profile is a plain integer with no relationship declared, so no constraint
                    // ties it to a SIPAccounts row.
                    b.Property<int>("Profile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Stored as a plain integer. The model derives nothing from the related
                    // TextMessage rows, so the value is only what the application writes.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // Detail rows of a PersonModel, each with a required text value, two integer
            // classifiers and a primary flag.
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

                    // PrimaryDetail is a plain flag with no unique index, so nothing in the schema
                    // limits a person to one primary detail.
                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // Links a PersonModel to a group. GroupPersonModelId is a foreign key to PersonModels,
            // while GroupIdentifier has no relationship to the Groups table in this model, so
            // removing a group leaves these rows in place.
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

            // The table that Up alters. Its RemoteChecksum entry below must describe the same
            // column that Up adds.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactIdentifier is non-nullable but has no unique index, so two people can
                    // share one Guid as far as the schema is concerned.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Favorite")
                        .HasColumnType("INTEGER");

                    // FirstName and LastName lack IsRequired, so either may be NULL.
                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT");

                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT");

                    // Nullable TEXT, matching the AddColumn call in Up; a person saved before any
                    // checksum is known can leave it null.
                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    // Also nullable TEXT. This migration does not change it, so the column must
                    // already exist in the table.
                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // User preferences. Six MediaDeviceInfo values are stored in this same table as owned
            // types, which are configured in the relationship section.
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

                    // nameserver1 and nameserver2 are NOT NULL whatever customdns holds, so an
                    // unused server entry still needs a non-null string.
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

            // SIP account settings. The entity is named Profile, but its table is SIPAccounts.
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

                    // Config here is a bool column on the account and is unrelated to the Config
                    // entity; no foreign key links them.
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

                    // ProfileId is an integer separate from the Id key, with no index or unique
                    // rule.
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

                    // The model puts no check on RTPPortStart, RTPPortEnd or SipPort, so any int
                    // is stored as given. Range rules have to be kept by the code that writes
                    // them.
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

                    // The table name differs from the entity name. Raw SQL and the three Profile
                    // relationships below both resolve to SIPAccounts.
                    b.ToTable("SIPAccounts");
                });

            // Push server entries belonging to a Config through ConfigId, each with a required
            // domain and region.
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

            // Keyboard shortcut rows belonging to one Preferences row. Alt, Ctrl, Shift and Win
            // are separate flags stored next to the KeyCombination text.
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

                    // char maps to TEXT in SQLite, and EF converts the single-character string
                    // back to a char when reading.
                    b.Property<char>("Character")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Ctrl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyCombination")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeyEnabled")
                        .HasColumnType("INTEGER");

                    // Foreign key to the Preferences row; the cascade is declared below.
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

            // One message inside a MessageSummary, with a direction flag and required remote user
            // and text.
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

            // Numbers attached to a MessageSummary, each with required name, number, type and SIP
            // address strings.
            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId here is a Guid stored as TEXT, not the nullable integer foreign
                    // key that CallSummary uses under the same name, and no relationship is
                    // declared on it.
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

                    // ProfileId is a plain integer with no foreign key to SIPAccounts.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail");
                });

            // Same shape as AudioCodecView, but keyed to a Profile through VideoProfileId instead
            // of AudioProfileId.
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

                    // Index on VideoProfileId, used both for loading a profile's video codecs and
                    // for the cascade delete.
                    b.HasIndex("VideoProfileId");

                    b.ToTable("VideoCodecView");
                });

            // Relationship section: calling Entity again with the same name extends the type
            // declared above rather than creating a new one. Each foreign-key property named here
            // must already have been declared with a matching type.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // Required one-to-many from Profile to its audio codecs, under the constraint
                    // name AudioProfile_FK. AudioProfileId cannot be null, and deleting a Profile
                    // deletes its codec rows. Profile exposes them as CodecsWifiArray.
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("AudioProfile_FK")
                        .IsRequired();

                    // Configures the reference navigation from each codec back to its Profile.
                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    // Deleting a CallSummary removes all of its CallDetail rows. The summary's
                    // collection of them is CallDetailList.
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
                    // Optional link with no OnDelete given, so EF Core's default for optional
                    // relationships applies: when a tracked PersonModel is deleted, its loaded
                    // summaries get ContactId set to NULL rather than being deleted. WithMany()
                    // has no argument, so PersonModel has no collection of summaries.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId");

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // Dial rules are deleted along with their Profile, which reaches them through
                    // DialRules.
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
                    // Help links are deleted along with their Config, which reaches them as
                    // helplinks.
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
                    // Errors are deleted along with their TextMessage, which is in turn deleted
                    // with its MessageSummary. For example, deleting one summary that has two
                    // messages, each with one error, removes five rows: the summary, both messages
                    // and both errors, plus any number details.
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
                    // Deleting a PersonModel deletes its ContactDetails rows through DetailPM_FK.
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
                    // Group memberships are deleted with their PersonModel too, so deleting a
                    // person removes both its detail rows and its PersonGroup rows, while
                    // CallSummary rows only lose their link.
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
                    // Owned type: the camera choice has no table of its own. Its properties become
                    // columns of the Preferences table, named by EF Core's default with the
                    // navigation name as a prefix, such as CameraDeviceSelection_DeviceName.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                        {
                            // Key of the owned value. It shares the owning Preferences row's
                            // primary key, so each Preferences row holds exactly one camera
                            // selection.
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            // DeviceName and UniqueId are NOT NULL in every selection, so a
                            // Preferences row cannot be saved while any selection holds a null
                            // name or id.
                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            // Mapping to Preferences places these columns in the owner's row
                            // instead of a separate table.
                            b1.ToTable("Preferences");

                            // The owner link runs over the shared key, so no extra foreign-key
                            // column is added.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same layout as the camera selection, repeated for headset playout. Each
                    // owned navigation gets its own set of prefixed columns, so all six selections
                    // sit side by side in one Preferences row.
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

                    // Headset recording device, with the same three columns under its own prefix.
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

                    // Playout device for ringing, with the same layout.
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

                    // Speaker playout device, with the same layout.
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

                    // Speaker recording device, the sixth and last owned selection.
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

                    // IsRequired on an owned navigation makes the selection a required dependent,
                    // so EF treats each of the six as always present rather than optional.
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
                    // Push servers are deleted along with their Config and are listed on it as
                    // pushservers, under the constraint name ConfigPushservers_FK.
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
                    // Shortcut keys are deleted along with their Preferences row, which lists them
                    // as ShortcutKeys.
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
                    // Messages are deleted along with their MessageSummary, which reaches them as
                    // MessageList.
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
                    // Number details are deleted along with the same MessageSummary, which reaches
                    // them as MessageNumbersList.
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
                    // Video codecs are deleted along with their Profile, which reaches them as
                    // VideoCodecsWifiArray.
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("VideoProfile_FK")
                        .IsRequired();

                    b.Navigation("VideoProfile");
                });

            // Principal-side collection navigations come last because Navigation can only
            // configure a navigation that a relationship above has already created. Moving these
            // blocks before the HasOne calls would make the builder throw for an unknown
            // navigation.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config has two collections, one for each child table that cascades from it.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // Both MessageSummary collections point to tables that cascade from it.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // PersonModel lists only ContactDetails and Groups. Its call summaries are not a
            // navigation because that relationship was declared with WithMany().
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // A single collection of the shortcut keys of one Preferences row.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile has three cascading collections, so deleting one SIPAccounts row removes its
            // audio codecs, dial rules and video codecs together.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // TextMessage's MessageErrors collection completes the chain from summary to message
            // to error.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
