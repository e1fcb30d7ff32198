/*
 * Adds a nullable XmppJid text column to the PersonModels table on upgrade and drops it again on
 * rollback. Up and Down are exact inverses, so any JID stored between them is lost when Down runs.
 * BuildTargetModel rebuilds the whole model as it stands after Up, using string entity names so
 * the recorded state does not depend on the live entity classes. The DbContext attribute ties all
 * three methods to MauiDataContext. The Migration id string places this migration among the others
 * and is the value EF Core writes to its migrations history table once Up succeeds.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia
{
    /// <inheritdoc />
    [DbContext(typeof(MauiDataContext))]
    [Migration("20260226000000_xmpp_jid")]
    public class xmpp_jid : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable and has no default, so every existing contact row simply
            // reads NULL afterwards. For example, a database holding 3 PersonModels rows ends with
            // 3 NULL XmppJid values, and code reading the column has to treat NULL as no JID
            // stored. The name, table and TEXT type must agree with the XmppJid entry declared for
            // PersonModel in BuildTargetModel, so that the recorded model and the real schema
            // match.
            migrationBuilder.AddColumn<string>(
                name: "XmppJid",
                table: "PersonModels",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Undoes Up by removing the column, which discards any JIDs saved since Up ran.
            // Running Up again afterwards brings the column back with all values NULL. The name
            // and table must stay identical to Up; otherwise rollback would aim at a column that
            // does not exist.
            migrationBuilder.DropColumn(
                name: "XmppJid",
                table: "PersonModels");
        }

        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "7.0.3");

            // Each AudioCodecView row belongs to one Profile through AudioProfileId. The
            // relationship is configured further down under AudioProfile_FK, with cascade delete.
            // SequenceNo is a plain integer with no unique index, so the schema allows two rows of
            // the same profile to share a number.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // ValueGeneratedOnAdd on an INTEGER key lets SQLite assign the id on insert.
                    // New entities are added with Id left at 0, and EF reads the assigned value
                    // back after SaveChanges.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // Booleans are stored as INTEGER columns holding 0 for false and 1 for true,
                    // following the SQLite provider's usual mapping.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL. Because nullable reference types are
                    // disabled here, a string without IsRequired is optional by convention
                    // instead.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Indexes the foreign key column, so loading a profile's codec rows, or
                    // cascading a delete to them, does not scan the whole table.
                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // Same shape as AudioCodecView, but with its own table and its own key column,
            // AudioProfileMobileId. Its rows fill Profile.CodecsMobileArray instead of
            // CodecsWifiArray. The two lists are independent, so one codec name can appear in both
            // with different CodecEnabled and SequenceNo values.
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

            // Each CallDetail row belongs to a CallSummary through the required CallSummaryId, and
            // deleting the summary deletes all its detail rows. Most string columns here are NOT
            // NULL, so every one of them needs a value on insert.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // The SQLite provider stores a Guid as TEXT. The property is non-nullable and
                    // has no relationship declared, so it links to a contact by value only and
                    // must hold a value on every row.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // callId, callType and profileId are plain integers with no relationship
                    // declared. Deleting a Profile therefore leaves profileId values on existing
                    // call rows unchanged.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime is stored as TEXT by the SQLite provider, so date filters and
                    // ordering in queries run against that stored text form.
                    b.Property<DateTime>("endDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("filePlaying")
                        .HasColumnType("INTEGER");

                    // forwardNumber is NOT NULL even though a forwarded flag sits beside it. A
                    // call that was not forwarded must still be saved with a non-null string here.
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

                    // recordFileName is NOT NULL regardless of recordFile, so rows for unrecorded
                    // calls still carry a string value.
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

            // CallSummary rows hold per-contact call history. ContactId is nullable, and the
            // relationship below sets it to NULL when the linked PersonModel is deleted, so the
            // history outlives the contact. ContactIdentifier is a separate optional Guid carried
            // by value only.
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

                    // Unlike in CallDetail, Name and Number here are optional, so a summary can be
                    // saved with either one left NULL.
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Indexes ContactId, so the SetNull update that runs when a contact is
                    // deleted, and contact-based lookups, can find the matching rows without a
                    // table scan.
                    b.HasIndex("ContactId");

                    // The entity CallSummary maps to the plural table name CallSummaries, so raw
                    // SQL has to use that name.
                    b.ToTable("CallSummaries");
                });

            // A Config row is the principal for HelpLink and PushServer rows, which are required
            // and cascade-deleted, and for Profile rows, which are optional; all of them link by
            // ConfigId. Most of its string columns are NOT NULL, so creating a Config means
            // supplying every one of them.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // The image columns are BLOB byte arrays without IsRequired, so each one is
                    // NULL when no image is stored.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("CallBtnColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // HasMaxLength(5000) is kept in the model, but SQLite does not enforce
                    // declared lengths on TEXT. A longer value is therefore not rejected by the
                    // database itself.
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

                    // brandedConfig, preconfiguredType and version are stored as raw integers. Any
                    // meaning attached to particular values lives outside this schema.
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

                    // remotePhoneBookDisplayName is the only optional string in Config, so it is
                    // the one text column here that may hold NULL.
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

                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    // Config declares no navigations to other rows on this side; its collections
                    // are attached further down, once the dependents' relationships exist.
                    b.HasKey("Id");

                    b.ToTable("Config");
                });

            // DialRule rows belong to a Profile through DialRuleProfileId and appear in
            // Profile.DialRules. They are deleted together with the profile.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DialRuleProfileId")
                        .HasColumnType("INTEGER");

                    // MatchPattern, PrefixAdd and PrefixRemove are all NOT NULL. A rule that adds
                    // or removes nothing must still store non-null strings in these columns.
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

            // Group has an integer key and also a GroupIdentifier Guid. PersonGroup rows refer to
            // a group by that Guid value only, with no foreign key. Deleting a Group therefore
            // leaves its PersonGroup rows in place.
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

            // Each HelpLink row needs a Config through ConfigId, under the constraint name
            // Config_FK, and is deleted along with that Config.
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

            // MessageError rows hang off a TextMessage through the required TextMessageId.
            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    // MessageId is a long stored as INTEGER. SQLite keeps INTEGER values as 64-bit
                    // signed numbers, so the full long range fits.
                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError");
                });

            // MessageSummary is the principal for TextMessage and TextMessageNumberDetail rows.
            // Profile and XmppProfileId are plain integers with no relationship in this model, so
            // the database does not check them against SIPAccounts or XmppProfiles rows.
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

                    // Of the four XMPP-related columns, only Jid accepts NULL. IsXmpp,
                    // XmppProfileId and IsGroupChat are non-null, so every summary stores a bool
                    // or integer for each of them.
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

            // PersonDetail rows belong to a PersonModel through PersonModelId and are removed with
            // it. DetailName and DetailType are integers, so whatever values they carry are stored
            // as numbers.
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

                    // PrimaryDetail is a flag on each row. No index or constraint limits a person
                    // to one primary detail, so several rows of the same person can all be marked
                    // true.
                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // A PersonGroup row pairs one PersonModel, through GroupPersonModelId, with a group's
            // GroupIdentifier value. The same pair can appear twice, because no unique index
            // covers both columns.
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

            // PersonModels is the contact table. It is the principal for PersonDetail, PersonGroup
            // and BLFInfo rows, which are cascade-deleted, and for CallSummary rows, whose
            // ContactId is set to NULL when the contact is deleted.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AndroidId is NOT NULL while FirstName and LastName are optional, so a
                    // contact needs an AndroidId string even when it has no name.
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

                    // This is the column Up adds. It is declared optional here to match nullable:
                    // true in Up, and it carries no index, so looking a contact up by JID scans
                    // PersonModels.
                    b.Property<string>("XmppJid")
                        .HasColumnType("TEXT");

                    // RemoteChecksum and RemoteContactId are optional, so contacts with no remote
                    // counterpart keep both NULL.
                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // Besides the columns listed here, Preferences holds six owned MediaDeviceInfo values
            // configured further down. Their columns live in this same Preferences table rather
            // than in a table of their own.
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

                    // TelecomMode, incomingCallsMode, language, videoQuality and the other
                    // non-bool strings here are NOT NULL, so a new Preferences row must supply all
                    // of them.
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

                    // lastPushProbeUtc is a nullable DateTime, so a Preferences row can exist with
                    // no probe time recorded. It is stored as TEXT when present.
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

            // Profile carries the per-account settings and is the principal for the four codec
            // lists and for DialRules. It maps to the table SIPAccounts instead of a table named
            // after the entity.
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

                    // The bool Config is an ordinary column. The relationship to the Config entity
                    // goes through ConfigId and the navigation Parent, not through this flag.
                    b.Property<bool>("Config")
                        .HasColumnType("INTEGER");

                    // ConfigId is nullable, unlike the required ConfigId on HelpLink and
                    // PushServer, so a Profile can exist without any Config.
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

                    // PushProxy, PushRegistrationMode and SipInstance are among the few optional
                    // strings in Profile. The rest are NOT NULL and must be filled on insert.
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

                    // The RTP range is held as two separate integers. The schema does not check
                    // that RTPPortStart is at most RTPPortEnd.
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

                    // Indexes ConfigId, so finding the profiles of a Config, or nulling their
                    // ConfigId on delete, avoids a table scan.
                    b.HasIndex("ConfigId");

                    // Raw SQL and any later migration touching Profile data must use the table
                    // name SIPAccounts.
                    b.ToTable("SIPAccounts");
                });

            // PushServer rows need a Config through ConfigId, under the constraint name
            // ConfigPushservers_FK, and are deleted with it. Domain and Region are both NOT NULL.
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

            // ShortcutKey rows belong to a Preferences row through PreferencesId and are deleted
            // with it. Alt, Ctrl, Shift and Win are separate bools beside the required
            // KeyCombination and Character strings.
            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Action is required while ActionString is optional, so a shortcut may store
                    // NULL in ActionString.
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

                    // No unique index covers the key columns, so two ShortcutKey rows of one
                    // Preferences row can hold the same combination.
                    b.HasKey("Id");

                    b.HasIndex("PreferencesId");

                    b.ToTable("ShortcutKey");
                });

            // Each TextMessage belongs to one MessageSummary through the required
            // MessageSummaryId.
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

                    // StanzaId is optional and unindexed. Rows without one are stored as NULL, and
                    // lookups by StanzaId scan the table.
                    b.Property<string>("StanzaId")
                        .HasColumnType("TEXT");

                    // Delivered and Read are non-null bools, so every message row stores 0 or 1
                    // for each.
                    b.Property<bool>("Delivered")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Read")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessage");
                });

            // TextMessageNumberDetail rows sit beside TextMessage rows under the same
            // MessageSummary.
            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId here is a nullable Guid rather than an integer key, and no
                    // relationship to PersonModel is declared, so it matches a contact by value
                    // only.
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

                    // ProfileId is a plain integer with no foreign key, so it is not checked
                    // against SIPAccounts.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail");
                });

            // VideoCodecView has the same layout as the audio codec table, keyed to a Profile by
            // VideoProfileId and feeding Profile.VideoCodecsWifiArray.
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

            // VideoMobileCodecView is the mobile counterpart, keyed by VideoProfileMobileId and
            // feeding Profile.VideoCodecsMobileArray, with its own separate rows.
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

            // XmppProfiles has no relationships in this model. MessageSummary.XmppProfileId points
            // at it by value only.
            modelBuilder.Entity("welvorix.core.XmppProfile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AccountEnabled, Active, UseTLS and VerifyCert are non-null bools, while
                    // every string column here is optional.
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

                    // Port and Priority are non-null integers, so every row stores a number for
                    // them even when no port or priority has been set.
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

            // BLFInfo rows belong to a PersonModel through PersonModelId and are deleted with the
            // contact. Every string column is optional, while State is a non-null integer.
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

            // From here on, each block adds relationships to an entity already declared above.
            // Calling modelBuilder.Entity again with the same name extends that entity rather than
            // defining a second one.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // This is a required many-to-one link from a codec row to its Profile.
                    // Deleting the Profile deletes its AudioCodecView rows: a profile with 6 wifi
                    // codecs and 6 mobile codecs loses all 12 rows through AudioProfile_FK and
                    // AudioProfileMobile_FK.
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
                    // This link works like the one above but names its own constraint,
                    // AudioProfileMobile_FK, and fills CodecsMobileArray instead of
                    // CodecsWifiArray.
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
                    // Deleting a CallSummary cascades through Summary_FK to every CallDetail row
                    // whose CallSummaryId points at it.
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
                    // This relationship is optional and uses SetNull: deleting a PersonModel keeps
                    // its CallSummary rows and sets their ContactId to NULL. WithMany() has no
                    // argument, so PersonModel has no collection of call summaries, and queries
                    // must start from CallSummary. No constraint name is given here, unlike most
                    // other relationships.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // Deleting a Profile removes its DialRule rows through DialRuleProfile_FK.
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
                    // The navigation is named Parent, as it is on Profile and PushServer. All
                    // three point at Config but fill different collections: helplinks here.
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
                    // Two cascade levels chain here. Deleting a MessageSummary removes its
                    // TextMessage rows, which in turn removes their MessageError rows: a summary
                    // with 5 messages holding 2 errors each takes 1 + 5 + 10 = 16 rows with it in
                    // one delete.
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
                    // PersonDetail rows disappear with their PersonModel through DetailPM_FK and
                    // are reached from the contact as ContactDetails.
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
                    // GroupPersonModelId links a row to the person, not to the group. Deleting the
                    // person removes the row, while deleting a Group does not, because the group
                    // side is only the GroupIdentifier value.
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
                    // OwnsOne stores this MediaDeviceInfo inside the Preferences table. The owned
                    // part's key, PreferencesId, is the owner's Id, and its DeviceName, MediaIndex
                    // and UniqueId become extra Preferences columns that EF names with the
                    // navigation name as a prefix by convention.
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

                            // Because the owned part's key is the owner's key, each Preferences
                            // row holds at most one camera selection.
                            b1.HasKey("PreferencesId");

                            b1.ToTable("Preferences");

                            // The shared key also acts as the foreign key to the owner, so each
                            // owned value is tied to exactly one Preferences row and is loaded
                            // with it.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same layout as the camera selection. Each further OwnsOne of the same type
                    // under another navigation name gets its own prefixed set of columns, so the
                    // six selections never share storage.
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

                    // The record selection for the headset is kept apart from the headset playout
                    // selection above, so each can point at a different device.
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

                    // OnRingPlayoutSelection is a separate owned value with its own columns, so
                    // the device used while ringing can differ from the ones used in a call.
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

                    // The speaker playout and record selections follow the same owned pattern,
                    // adding two more column sets to Preferences.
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

                    // Marking each owned navigation required means EF expects all six selections
                    // to exist whenever a Preferences row is saved or loaded. Their required
                    // DeviceName and UniqueId columns therefore stay NOT NULL in the shared table.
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
                    // No OnDelete or IsRequired is given, and ConfigId is nullable, so this is an
                    // optional relationship with EF's default ClientSetNull. When a Config is
                    // deleted, EF sets ConfigId to NULL on Profile entities it is tracking, but
                    // the database does not cascade.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("brandProfile")
                        .HasForeignKey("ConfigId");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    // Deleting a Config removes its PushServer rows through ConfigPushservers_FK,
                    // just as it removes HelpLink rows through Config_FK.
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
                    // Deleting a Preferences row removes its ShortcutKey rows through
                    // ShortcutKeys_FK. The owned device selections go with it too, since they live
                    // in the same row.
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
                    // MsgSummary_FK makes every TextMessage depend on its summary and gives the
                    // summary the MessageList collection.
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
                    // These rows hang off the same MessageSummary as TextMessage rows but use
                    // their own constraint, MsgSummaryTN_FK, so deleting a summary clears both
                    // lists.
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
                    // Deleting a Profile removes its video codec rows through VideoProfile_FK and
                    // VideoProfileMobile_FK, alongside the audio codec and dial rule cascades.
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
                    // BusyLampInfo on PersonModel is filled through BLFInfo_FK, and deleting a
                    // contact deletes its BLFInfo rows.
                    b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                        .WithMany("BusyLampInfo")
                        .HasForeignKey("PersonModelId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("BLFInfo_FK");

                    b.Navigation("BLFPersonModel");
                });

            // The blocks from here declare the principal-side collection navigations named in the
            // WithMany calls above. Each name must match the string given there exactly, for
            // example CallDetailList here and in the CallDetail relationship.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config exposes three collections: brandProfile holds optional Profile rows, while
            // helplinks and pushservers hold rows that are required and cascade-deleted.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("brandProfile");

                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageList and MessageNumbersList are the two collections that a summary delete
            // empties through cascade.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // The three collections named here are all cascade-deleted with the contact.
            // CallSummary rows are not among them, because that relationship declares no
            // collection on PersonModel.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("BusyLampInfo");

                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // ShortcutKeys is the only collection on Preferences. The six device selections are
            // owned single values, not collections.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile exposes five collections: four codec lists and DialRules, all
            // cascade-deleted with the profile through their own constraint names.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsMobileArray");

                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsMobileArray");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // MessageErrors completes the message chain, so a TextMessage loads its errors through
            // this collection.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
