/*
 * Records, by string name, every entity type of the SQLite model, with its columns and store
 * types, keys, indexes, relationships and owned types, for EF Core migrations to diff against.
 * BuildModel works in three passes over the same ModelBuilder. The first registers each entity's
 * scalar properties, primary key, foreign-key indexes and table. The second attaches each
 * dependent's HasOne link with its foreign key, delete rule and constraint name, and adds the six
 * owned device selections on Preferences. The third declares the collection navigations on the
 * principal side. The DbContext attribute binds the snapshot to MauiDataContext, so migration
 * tooling pairs it with that context alone.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using welvorix.avalonia;

#nullable disable

namespace welvorix.avalonia;

/// <summary>
/// Snapshot of the model as stored; migrations diff the current model against it, so hand edits
/// here change what the next generated migration contains.
/// </summary>
[DbContext(typeof(MauiDataContext))]
class DataContextModelSnapshot : ModelSnapshot
{
    /// <summary>
    /// Entities are named by string, not by CLR type, so the snapshot keeps building after a class
    /// is renamed or removed; the lookups resolve only against the string names below.
    /// </summary>
    protected override void BuildModel(ModelBuilder modelBuilder)
    {
#pragma warning disable 612, 618
        // Records the tool version that last wrote the snapshot. It is metadata only and adds no
        // schema.
        modelBuilder.HasAnnotation("ProductVersion", "7.0.3");

        // First pass for AudioCodecView sets only the scalar columns, key, index and table.
        // AudioProfileId is still a plain int at this point. Its link to SIPAccounts, its cascade
        // and its constraint name come from the relationship pass further down, so changing this
        // key means editing both places.
        modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
            {
                // Every entity uses an integer key generated on add, so SQLite assigns the value
                // at insert.
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // NOT NULL because the CLR type is a non-nullable int, and marked required in the
                // relationship pass. Inserting a codec row therefore needs the Id of an account
                // that already exists.
                b.Property<int>("AudioProfileId")
                    .HasColumnType("INTEGER");

                // The SQLite provider writes false as 0 and true as 1 into this INTEGER column, so
                // raw SQL sees only those two numbers here.
                b.Property<bool>("CodecEnabled")
                    .HasColumnType("INTEGER");

                // No string or byte[] property in this snapshot carries IsRequired. Each TEXT and
                // BLOB column, CodecName included, accepts NULL, and the code that reads them must
                // cope with a missing value.
                b.Property<string>("CodecName")
                    .HasColumnType("TEXT");

                // No index or uniqueness rule covers SequenceNo, so two codec rows of the same
                // account can hold the same number. Any order among them is kept only by the code
                // that writes it.
                b.Property<int>("SequenceNo")
                    .HasColumnType("INTEGER");

                // The primary key has no explicit name, so EF names the constraint after the
                // table, as PK_AudioCodecView.
                b.HasKey("Id");

                // Non-unique index on the foreign key, named by convention
                // IX_AudioCodecView_AudioProfileId. It lets the database find one account's codec
                // rows without a table scan, both when the list is loaded and when an account
                // delete cascades here.
                b.HasIndex("AudioProfileId");

                // The table name is set explicitly and differs from the plural DbSet-style names
                // used for CallSummaries and PersonModels. Keep these strings in sync with the
                // migrations.
                b.ToTable("AudioCodecView");
            });

        // The second codec list per account. Its columns match AudioCodecView except the key
        // column AudioProfileMobileId, which lets this table point at SIPAccounts through its own
        // relationship, independent of the first list.
        modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Foreign key into SIPAccounts for this list. One account's two audio lists live
                // in two tables, so reading both takes two includes or two queries.
                b.Property<int>("AudioProfileMobileId")
                    .HasColumnType("INTEGER");

                b.Property<bool>("CodecEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("CodecName")
                    .HasColumnType("TEXT");

                b.Property<int>("SequenceNo")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("AudioProfileMobileId");

                // If this string and the table name in the live model ever differ, the next
                // generated migration carries a table-name change to bring the database in line
                // with the model.
                b.ToTable("AudioMobileCodecView");
            });

        // CallDetail rows hang under a CallSummary through the required CallSummaryId. Its other
        // ids, ContactIdentifier and profileId, are kept as plain values with no relationship
        // behind them.
        modelBuilder.Entity("welvorix.core.CallDetail", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Required foreign key to CallSummaries, resolved in the relationship pass. A
                // detail row cannot be saved without the Id of an existing summary.
                b.Property<int>("CallSummaryId")
                    .HasColumnType("INTEGER");

                // Guid is stored as TEXT. Comparisons in SQL use its string form.
                b.Property<Guid>("ContactIdentifier")
                    .HasColumnType("TEXT");

                // callId, callType and the other lower-case names are used exactly as the CLR
                // properties are spelled. Renaming one here without a migration breaks the
                // mapping.
                b.Property<int>("callId")
                    .HasColumnType("INTEGER");

                // Stored as a bare integer with no check constraint, so any int value is accepted.
                // What each value means is decided by the code that reads it.
                b.Property<int>("callType")
                    .HasColumnType("INTEGER");

                // A string state column, unlike the integer callType. No set of allowed values is
                // enforced, so any text or NULL can be stored.
                b.Property<string>("endCallState")
                    .HasColumnType("TEXT");

                // DateTime values map to TEXT in SQLite. Ordering and comparison in SQL are then
                // string-based on the stored format.
                b.Property<DateTime>("endDate")
                    .HasColumnType("TEXT");

                b.Property<bool>("filePlaying")
                    .HasColumnType("INTEGER");

                b.Property<string>("forwardNumber")
                    .HasColumnType("TEXT");

                b.Property<bool>("forwarded")
                    .HasColumnType("INTEGER");

                b.Property<string>("name")
                    .HasColumnType("TEXT");

                b.Property<string>("number")
                    .HasColumnType("TEXT");

                b.Property<string>("phonetype")
                    .HasColumnType("TEXT");

                // Plain integer. No foreign key to an account is declared for it.
                b.Property<int>("profileId")
                    .HasColumnType("INTEGER");

                // recordFile and recordFileName are independent columns. The schema allows the
                // flag to be set while the name is NULL, or a name to be present while the flag is
                // cleared.
                b.Property<bool>("recordFile")
                    .HasColumnType("INTEGER");

                b.Property<string>("recordFileName")
                    .HasColumnType("TEXT");

                b.Property<string>("remoteUser")
                    .HasColumnType("TEXT");

                b.Property<string>("sipAccount")
                    .HasColumnType("TEXT");

                b.Property<string>("sipAddress")
                    .HasColumnType("TEXT");

                // Non-nullable DateTime like endDate, so a row saved without setting it stores the
                // CLR default rather than NULL. The schema does not check the two dates against
                // each other.
                b.Property<DateTime>("startdate")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // Index IX_CallDetail_CallSummaryId by convention. It lets the database find a
                // summary's detail rows without a scan, both when CallDetailList is loaded and
                // when a summary delete cascades.
                b.HasIndex("CallSummaryId");

                b.ToTable("CallDetail");
            });

        // CallSummary is the parent of CallDetail and can point at one PersonModel through
        // ContactId. Its Name and Number are values stored in its own row, not read through the
        // contact link.
        modelBuilder.Entity("welvorix.core.CallSummary", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Nullable because of the SetNull rule on the contact link. Rows whose contact was
                // deleted keep Name and Number as their only record of the other party.
                b.Property<int?>("ContactId")
                    .HasColumnType("INTEGER");

                // Nullable, unlike CallDetail.ContactIdentifier. A summary can exist without a
                // known contact GUID.
                b.Property<Guid?>("ContactIdentifier")
                    .HasColumnType("TEXT");

                // A single non-nullable DateTime. Nothing in the schema keeps it in step with the
                // startdate or endDate of the summary's detail rows.
                b.Property<DateTime>("Date")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<string>("Number")
                    .HasColumnType("TEXT");

                // Type is a plain int. Like callType in CallDetail, no constraint restricts its
                // values, and the two are separate columns in separate tables.
                b.Property<int>("Type")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // Index IX_CallSummaries_ContactId on the nullable key. When a contact is deleted,
                // SetNull has to find and update each summary that points at it, and this index
                // spares a full table scan.
                b.HasIndex("ContactId");

                // Plural table name, while its child table CallDetail is singular.
                b.ToTable("CallSummaries");
            });

        // Config has the widest column set in the model and no foreign key of its own. It is the
        // principal for HelpLink and PushServer, both required and cascading, and for SIPAccounts
        // through the nullable Profile.ConfigId.
        modelBuilder.Entity("welvorix.core.Config", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // byte[] maps to BLOB and is stored inline in the row, as are IncallImage and
                // LogoImage. Loading a whole Config entity therefore reads all three blobs unless
                // the query projects them out.
                b.Property<byte[]>("AboutImage")
                    .HasColumnType("BLOB");

                b.Property<string>("CallBtnColor")
                    .HasColumnType("TEXT");

                b.Property<bool>("CustomTabEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("CustomTabIcon")
                    .HasColumnType("TEXT");

                b.Property<string>("CustomTabTitle")
                    .HasColumnType("TEXT");

                b.Property<string>("CustomTabUrl")
                    .HasColumnType("TEXT");

                // The only column with a maximum length. SQLite stores TEXT without enforcing it,
                // so the limit is effectively metadata for other tools.
                b.Property<string>("DeviceToken")
                    .HasMaxLength(5000)
                    .HasColumnType("TEXT");

                b.Property<byte[]>("IncallImage")
                    .HasColumnType("BLOB");

                b.Property<byte[]>("LogoImage")
                    .HasColumnType("BLOB");

                b.Property<string>("ThemeColor")
                    .HasColumnType("TEXT");

                b.Property<string>("accountName")
                    .HasColumnType("TEXT");

                b.Property<bool>("allowRecording")
                    .HasColumnType("INTEGER");

                b.Property<bool>("allowVideo")
                    .HasColumnType("INTEGER");

                // brandedConfig and preconfiguredType are ints with no constraint, so unlike the
                // bool columns they can hold any integer.
                b.Property<int>("brandedConfig")
                    .HasColumnType("INTEGER");

                b.Property<bool>("busylampEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("cloudid")
                    .HasColumnType("TEXT");

                b.Property<string>("contactemail")
                    .HasColumnType("TEXT");

                b.Property<bool>("externalProvisioning")
                    .HasColumnType("INTEGER");

                b.Property<bool>("externalPush")
                    .HasColumnType("INTEGER");

                b.Property<bool>("imPresenceEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("incomingCallMode")
                    .HasColumnType("TEXT");

                // A stored flag with no default in the schema beyond the CLR false that EF sends
                // when the property was never set.
                b.Property<bool>("initialised")
                    .HasColumnType("INTEGER");

                b.Property<bool>("licensed")
                    .HasColumnType("INTEGER");

                b.Property<string>("logobackgroundcolor")
                    .HasColumnType("TEXT");

                b.Property<string>("logotextcolor")
                    .HasColumnType("TEXT");

                b.Property<string>("operatorcode")
                    .HasColumnType("TEXT");

                b.Property<string>("passwordPlaceholder")
                    .HasColumnType("TEXT");

                b.Property<int>("preconfiguredType")
                    .HasColumnType("INTEGER");

                b.Property<bool>("privatePush")
                    .HasColumnType("INTEGER");

                b.Property<string>("provisionBackgroundColor")
                    .HasColumnType("TEXT");

                b.Property<string>("provisionButtonColor")
                    .HasColumnType("TEXT");

                b.Property<string>("provisionTextColor")
                    .HasColumnType("TEXT");

                b.Property<string>("provisioningURL")
                    .HasColumnType("TEXT");

                b.Property<string>("provisioning_errmsg")
                    .HasColumnType("TEXT");

                b.Property<string>("provisioningpassword")
                    .HasColumnType("TEXT");

                b.Property<string>("provisioningusername")
                    .HasColumnType("TEXT");

                b.Property<string>("pushKeyId")
                    .HasColumnType("TEXT");

                b.Property<string>("pushTeamId")
                    .HasColumnType("TEXT");

                b.Property<string>("pushserverIP")
                    .HasColumnType("TEXT");

                b.Property<string>("qrCodeText")
                    .HasColumnType("TEXT");

                b.Property<string>("qrCodeTextColor")
                    .HasColumnType("TEXT");

                b.Property<string>("remotePhoneBookDisplayName")
                    .HasColumnType("TEXT");

                b.Property<bool>("remotePhoneBookEnabled")
                    .HasColumnType("INTEGER");

                b.Property<bool>("sessioncloud")
                    .HasColumnType("INTEGER");

                b.Property<string>("softwareversion")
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
                    .HasColumnType("TEXT");

                b.Property<bool>("usesubdomains")
                    .HasColumnType("INTEGER");

                b.Property<bool>("xmppEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("xmppDomain")
                    .HasColumnType("TEXT");

                // lastPresenceState is a plain int and lastCustomNote a nullable string. Neither
                // refers to another table.
                b.Property<int>("lastPresenceState")
                    .HasColumnType("INTEGER");

                b.Property<string>("lastCustomNote")
                    .HasColumnType("TEXT");

                // An ordinary int column. No concurrency token or row version is configured on it,
                // so EF neither compares nor increments it when it updates a Config row.
                b.Property<int>("version")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // The table is Config, singular. Its children HelpLink and PushServer are singular
                // too, while the accounts table SIPAccounts is named independently of its entity.
                b.ToTable("Config");
            });

        // DialRule rows belong to one account through DialRuleProfileId. MatchPattern, PrefixAdd
        // and PrefixRemove are free text with no format check in the schema.
        modelBuilder.Entity("welvorix.core.DialRule", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Required foreign key into SIPAccounts. The constraint name DialRuleProfile_FK
                // and the cascade are set in the relationship pass.
                b.Property<int>("DialRuleProfileId")
                    .HasColumnType("INTEGER");

                b.Property<string>("MatchPattern")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                // Stored like any other bool. A rule inserted without setting NewRule gets the CLR
                // false, written as 0.
                b.Property<bool>("NewRule")
                    .HasColumnType("INTEGER");

                b.Property<string>("PrefixAdd")
                    .HasColumnType("TEXT");

                b.Property<string>("PrefixRemove")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("DialRuleProfileId");

                b.ToTable("DialRule");
            });

        // Group appears only in this first pass. No relationship or navigation below names it, so
        // at the database level deleting a group touches no other table.
        modelBuilder.Entity("welvorix.core.Group", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // No unique index is declared on GroupIdentifier, so two groups can share a GUID.
                // A membership row matched by value would then match both.
                b.Property<Guid>("GroupIdentifier")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("Groups");
            });

        // HelpLink rows hang off a required Config row, and each carries a free-text Title and
        // Link.
        modelBuilder.Entity("welvorix.core.HelpLink", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // A required, non-nullable key. A HelpLink cannot be saved without the Id of an
                // existing Config row.
                b.Property<int>("ConfigId")
                    .HasColumnType("INTEGER");

                b.Property<string>("Link")
                    .HasColumnType("TEXT");

                b.Property<string>("Title")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("ConfigId");

                b.ToTable("HelpLink");
            });

        // MessageError rows are children of TextMessage, and one message can have any number of
        // them. Code and Error are stored as given, and no constraint ties one to the other.
        modelBuilder.Entity("welvorix.core.MessageError", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("Code")
                    .HasColumnType("INTEGER");

                b.Property<bool>("Error")
                    .HasColumnType("INTEGER");

                // Long key compared with the int row Id; it is a separate value, not a foreign
                // key.
                b.Property<long>("MessageId")
                    .HasColumnType("INTEGER");

                // Required foreign key into TextMessage. This column, not MessageId, is the one
                // that the TextMsg_FK constraint and the index below use.
                b.Property<int>("TextMessageId")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("TextMessageId");

                b.ToTable("MessageError");
            });

        // MessageSummary is the parent of TextMessage and TextMessageNumberDetail and has no
        // foreign key of its own. Its Profile and XmppProfileId columns hold ids by value only.
        modelBuilder.Entity("welvorix.core.MessageSummary", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Date and Text are stored on the summary itself. The schema does not derive them
                // from any TextMessage row, so they change only when the application saves them.
                b.Property<DateTime>("Date")
                    .HasColumnType("TEXT");

                b.Property<bool>("IsGroupChat")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsPublicRoom")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsXmpp")
                    .HasColumnType("INTEGER");

                b.Property<string>("Jid")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                // Separate from XmppProfileId. Neither column is a foreign key.
                b.Property<int>("Profile")
                    .HasColumnType("INTEGER");

                b.Property<string>("RoomDescription")
                    .HasColumnType("TEXT");

                b.Property<string>("RoomTopic")
                    .HasColumnType("TEXT");

                b.Property<string>("Text")
                    .HasColumnType("TEXT");

                // Plain integer with no relationship to XmppProfiles declared, so no cascade or
                // integrity check applies.
                b.Property<int>("XmppProfileId")
                    .HasColumnType("INTEGER");

                // A stored counter, not computed from TextMessage rows. Nothing in the schema ties
                // it to the number of child messages or to their Read flags.
                b.Property<int>("newMsgCnt")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("MessageSummaries");
            });

        // PersonDetail rows hold one detail each for a contact, linked to PersonModels by the
        // required PersonModelId.
        modelBuilder.Entity("welvorix.core.PersonDetail", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Detail")
                    .HasColumnType("TEXT");

                // DetailName and DetailType are both ints with no constraint, so any pair of
                // values is accepted.
                b.Property<int>("DetailName")
                    .HasColumnType("INTEGER");

                b.Property<int>("DetailType")
                    .HasColumnType("INTEGER");

                b.Property<int>("PersonModelId")
                    .HasColumnType("INTEGER");

                // No constraint limits a contact to a single row with PrimaryDetail set, so
                // several rows of one contact can all store 1.
                b.Property<bool>("PrimaryDetail")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("PersonModelId");

                b.ToTable("PersonDetail");
            });

        // PersonGroup is a membership row. It belongs to one PersonModel through a real foreign
        // key and names its group only by GUID.
        modelBuilder.Entity("welvorix.core.PersonGroup", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Matches Group.GroupIdentifier by value only; no relationship enforces it.
                b.Property<Guid>("GroupIdentifier")
                    .HasColumnType("TEXT");

                // Required foreign key into PersonModels. The constraint GroupPM_FK and its
                // cascade are set in the relationship pass.
                b.Property<int>("GroupPersonModelId")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // The index is non-unique, so one contact can have several membership rows, two of
                // them even carrying the same GroupIdentifier.
                b.HasIndex("GroupPersonModelId");

                b.ToTable("PersonGroup");
            });

        // PersonModel holds no foreign key. Other tables point at its Id: PersonDetail,
        // PersonGroup and BLFInfo through required keys, and CallSummary through a nullable one.
        modelBuilder.Entity("welvorix.core.PersonModel", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("AndroidId")
                    .HasColumnType("TEXT");

                b.Property<bool>("BusyLamp")
                    .HasColumnType("INTEGER");

                // No unique index covers ContactIdentifier, so two contacts can share a value. The
                // ContactIdentifier columns of CallDetail and CallSummary have the same TEXT type
                // but no relationship to this one.
                b.Property<Guid>("ContactIdentifier")
                    .HasColumnType("TEXT");

                b.Property<bool>("Favorite")
                    .HasColumnType("INTEGER");

                b.Property<string>("FirstName")
                    .HasColumnType("TEXT");

                // The contact image is stored inline as a BLOB, so loading whole PersonModel
                // entities also reads every image.
                b.Property<byte[]>("Image")
                    .HasColumnType("BLOB");

                b.Property<string>("LastName")
                    .HasColumnType("TEXT");

                b.Property<bool>("PresenceEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("RemoteChecksum")
                    .HasColumnType("TEXT");

                // RemoteContactId and RemoteChecksum are free text with no index, so finding a
                // contact by RemoteContactId scans the table.
                b.Property<string>("RemoteContactId")
                    .HasColumnType("TEXT");

                b.Property<string>("XmppJid")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // The table is PersonModels, plural, while its child tables PersonDetail and
                // PersonGroup are singular.
                b.ToTable("PersonModels");
            });

        // Preferences holds scalar settings in the first pass. Its six owned device selections and
        // the ShortcutKey children are added in the later passes.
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

                // TelecomMode is free text. The schema enforces no list of allowed values.
                b.Property<string>("TelecomMode")
                    .HasColumnType("TEXT");

                b.Property<bool>("customdns")
                    .HasColumnType("INTEGER");

                b.Property<bool>("enableGlobalSMS")
                    .HasColumnType("INTEGER");

                b.Property<bool>("enableGlobalVideo")
                    .HasColumnType("INTEGER");

                // Spelled incomingCallsMode, with an s, unlike Config.incomingCallMode. They are
                // separate columns in separate tables, and nothing keeps them equal.
                b.Property<string>("incomingCallsMode")
                    .HasColumnType("TEXT");

                b.Property<string>("language")
                    .HasColumnType("TEXT");

                // The only nullable DateTime in Preferences. Null means no value has been
                // recorded.
                b.Property<DateTime?>("lastPushProbeUtc")
                    .HasColumnType("TEXT");

                // Config has its own licensed column. The schema does not link the two, so they
                // can disagree.
                b.Property<bool>("licensed")
                    .HasColumnType("INTEGER");

                b.Property<string>("nameserver1")
                    .HasColumnType("TEXT");

                b.Property<string>("nameserver2")
                    .HasColumnType("TEXT");

                b.Property<string>("nonVoIPdeviceToken")
                    .HasColumnType("TEXT");

                b.Property<bool>("playRingtone")
                    .HasColumnType("INTEGER");

                // resolvedpush and resolvedpuship are nullable TEXT values stored as written. No
                // other column derives from them.
                b.Property<string>("resolvedpush")
                    .HasColumnType("TEXT");

                b.Property<string>("resolvedpuship")
                    .HasColumnType("TEXT");

                b.Property<bool>("siplog")
                    .HasColumnType("INTEGER");

                b.Property<bool>("verifytls")
                    .HasColumnType("INTEGER");

                b.Property<string>("videoQuality")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                // The six owned MediaDeviceInfo selections in the relationship pass are mapped to
                // this same table, so the Preferences table holds more columns than the properties
                // listed here.
                b.ToTable("Preferences");
            });

        // Profile maps to SIPAccounts and is the principal for four codec tables and DialRule, all
        // cascading. It is also a dependent of Config through the nullable ConfigId.
        modelBuilder.Entity("welvorix.core.Profile", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // AccountEnabled and the lower-case active further down are two separate bool
                // columns that the schema does not relate.
                b.Property<bool>("AccountEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("AccountName")
                    .HasColumnType("TEXT");

                b.Property<string>("Authuser")
                    .HasColumnType("TEXT");

                b.Property<bool>("AutoSendVideo")
                    .HasColumnType("INTEGER");

                b.Property<bool>("AutoSpeakerOn")
                    .HasColumnType("INTEGER");

                b.Property<string>("CallerId")
                    .HasColumnType("TEXT");

                b.Property<string>("CallerIdMethod")
                    .HasColumnType("TEXT");

                // This bool has the same name as the Config entity and sits beside ConfigId. The
                // two are separate columns.
                b.Property<bool>("Config")
                    .HasColumnType("INTEGER");

                // Nullable key to Config. Accounts without branding leave it null.
                b.Property<int?>("ConfigId")
                    .HasColumnType("INTEGER");

                b.Property<string>("DTMFMode")
                    .HasColumnType("TEXT");

                b.Property<string>("Displayname")
                    .HasColumnType("TEXT");

                b.Property<string>("Domain")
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
                    .HasColumnType("TEXT");

                b.Property<string>("ForwardTo")
                    .HasColumnType("TEXT");

                b.Property<bool>("GlobalIP")
                    .HasColumnType("INTEGER");

                b.Property<bool>("GlobalIP3g")
                    .HasColumnType("INTEGER");

                b.Property<string>("IPVersion")
                    .HasColumnType("TEXT");

                b.Property<string>("IncomingCallerId")
                    .HasColumnType("TEXT");

                b.Property<bool>("IncomingCalls")
                    .HasColumnType("INTEGER");

                // LocalSipPort, SipPort and PushSipPort are plain ints. The column sets no range,
                // so any check that a port lies between 0 and 65535 has to happen in code.
                b.Property<int>("LocalSipPort")
                    .HasColumnType("INTEGER");

                b.Property<bool>("NAT64")
                    .HasColumnType("INTEGER");

                b.Property<bool>("NewAccount")
                    .HasColumnType("INTEGER");

                b.Property<bool>("OfferSipVideo")
                    .HasColumnType("INTEGER");

                b.Property<string>("OutboundDomain")
                    .HasColumnType("TEXT");

                b.Property<bool>("OutboundEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("OutboundTransport")
                    .HasColumnType("TEXT");

                b.Property<string>("Password")
                    .HasColumnType("TEXT");

                // A plain integer column. No relationship in this model uses it as a foreign key.
                b.Property<int>("ProfileId")
                    .HasColumnType("INTEGER");

                b.Property<string>("ProvisionPassword")
                    .HasColumnType("TEXT");

                b.Property<string>("ProvisionUsername")
                    .HasColumnType("TEXT");

                b.Property<string>("Proxy")
                    .HasColumnType("TEXT");

                b.Property<bool>("ProxyRequire")
                    .HasColumnType("INTEGER");

                b.Property<bool>("ProxyRequireNortel")
                    .HasColumnType("INTEGER");

                b.Property<string>("PushProxy")
                    .HasColumnType("TEXT");

                b.Property<string>("PushRegistrationMode")
                    .HasColumnType("TEXT");

                b.Property<bool>("PushSingleRegister")
                    .HasColumnType("INTEGER");

                b.Property<int>("PushSipPort")
                    .HasColumnType("INTEGER");

                b.Property<bool>("PushSynchRegister")
                    .HasColumnType("INTEGER");

                // RInstance is TEXT, while the lower-case rinst further down is an int. Despite
                // the similar names they are two independent columns.
                b.Property<string>("RInstance")
                    .HasColumnType("TEXT");

                // Start and end of the RTP port range are stored independently. The schema does
                // not require start to be at most end.
                b.Property<int>("RTPPortEnd")
                    .HasColumnType("INTEGER");

                b.Property<int>("RTPPortStart")
                    .HasColumnType("INTEGER");

                b.Property<string>("RegCallId")
                    .HasColumnType("TEXT");

                // RegExpiry and UdpInterval are plain ints with no range rule or default in the
                // schema beyond the CLR zero.
                b.Property<int>("RegExpiry")
                    .HasColumnType("INTEGER");

                b.Property<string>("RegFromTag")
                    .HasColumnType("TEXT");

                b.Property<string>("SipInstance")
                    .HasColumnType("TEXT");

                b.Property<int>("SipPort")
                    .HasColumnType("INTEGER");

                b.Property<string>("SipTraversal")
                    .HasColumnType("TEXT");

                b.Property<string>("StaticIP")
                    .HasColumnType("TEXT");

                b.Property<bool>("Stun3GEnabled")
                    .HasColumnType("INTEGER");

                b.Property<bool>("StunEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("StunServer")
                    .HasColumnType("TEXT");

                b.Property<string>("Subdomain")
                    .HasColumnType("TEXT");

                b.Property<bool>("SubscribeMWI")
                    .HasColumnType("INTEGER");

                b.Property<string>("Transport")
                    .HasColumnType("TEXT");

                b.Property<string>("TunnelIP")
                    .HasColumnType("TEXT");

                b.Property<int>("UdpInterval")
                    .HasColumnType("INTEGER");

                b.Property<string>("Username")
                    .HasColumnType("TEXT");

                b.Property<string>("VoicemailNo")
                    .HasColumnType("TEXT");

                b.Property<bool>("active")
                    .HasColumnType("INTEGER");

                b.Property<string>("balanceCheck")
                    .HasColumnType("TEXT");

                b.Property<string>("balanceUrl")
                    .HasColumnType("TEXT");

                b.Property<bool>("blockregpushcall")
                    .HasColumnType("INTEGER");

                b.Property<bool>("ignoreDisplayName")
                    .HasColumnType("INTEGER");

                b.Property<bool>("privateip")
                    .HasColumnType("INTEGER");

                // A stored int that the database never increments. Its value changes only when the
                // application saves a new one.
                b.Property<int>("registerCseq")
                    .HasColumnType("INTEGER");

                b.Property<int>("rinst")
                    .HasColumnType("INTEGER");

                b.Property<bool>("stripDomain")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // Index IX_SIPAccounts_ConfigId by convention. It lets the database find a Config
                // row's accounts when brandProfile is loaded or when that Config row is deleted.
                b.HasIndex("ConfigId");

                // The Profile entity maps to the SIPAccounts table, not Profile.
                b.ToTable("SIPAccounts");
            });

        // PushServer rows hang off a required Config row, each with a free-text Domain and Region.
        modelBuilder.Entity("welvorix.core.PushServer", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // A required, non-nullable key. The ConfigPushservers_FK constraint and the
                // cascade are set in the relationship pass.
                b.Property<int>("ConfigId")
                    .HasColumnType("INTEGER");

                b.Property<string>("Domain")
                    .HasColumnType("TEXT");

                b.Property<string>("Region")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("ConfigId");

                b.ToTable("PushServer");
            });

        // ShortcutKey rows belong to one Preferences row. Each stores modifier flags, a Character
        // and the textual KeyCombination and Action side by side.
        modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Action")
                    .HasColumnType("TEXT");

                b.Property<string>("ActionString")
                    .HasColumnType("TEXT");

                b.Property<bool>("Alt")
                    .HasColumnType("INTEGER");

                b.Property<string>("Character")
                    .HasColumnType("TEXT");

                b.Property<bool>("Ctrl")
                    .HasColumnType("INTEGER");

                // KeyCombination is stored apart from the Alt, Ctrl, Shift, Win and Character
                // columns, and the schema does not keep it consistent with them.
                b.Property<string>("KeyCombination")
                    .HasColumnType("TEXT");

                b.Property<bool>("KeyEnabled")
                    .HasColumnType("INTEGER");

                // It has the same name as the owned types' PreferencesId key, but here it is an
                // ordinary foreign key column in ShortcutKey's own table.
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

        // TextMessage rows belong to a MessageSummary and are the parent of MessageError and
        // MessageReaction. Deleting a message cascades to both.
        modelBuilder.Entity("welvorix.core.TextMessage", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("Date")
                    .HasColumnType("TEXT");

                b.Property<bool>("Delivered")
                    .HasColumnType("INTEGER");

                b.Property<string>("EncryptionKey")
                    .HasColumnType("TEXT");

                b.Property<string>("FileName")
                    .HasColumnType("TEXT");

                // The only nullable numeric in TextMessage. NULL can be stored when there is no
                // file, while 0 is a distinct stored value.
                b.Property<long?>("FileSize")
                    .HasColumnType("INTEGER");

                b.Property<string>("FileUrl")
                    .HasColumnType("TEXT");

                b.Property<string>("ImageMimeType")
                    .HasColumnType("TEXT");

                b.Property<string>("ImageUrl")
                    .HasColumnType("TEXT");

                b.Property<bool>("Incoming")
                    .HasColumnType("INTEGER");

                // Required foreign key into MessageSummaries. A message cannot be saved without
                // the Id of an existing summary.
                b.Property<int>("MessageSummaryId")
                    .HasColumnType("INTEGER");

                b.Property<string>("PlaintextHash")
                    .HasColumnType("TEXT");

                b.Property<bool>("Read")
                    .HasColumnType("INTEGER");

                b.Property<string>("RemoteUser")
                    .HasColumnType("TEXT");

                // No index or uniqueness covers StanzaId, so looking a message up by it scans the
                // table, and two rows can share a value.
                b.Property<string>("StanzaId")
                    .HasColumnType("TEXT");

                b.Property<string>("Text")
                    .HasColumnType("TEXT");

                b.Property<string>("ThumbnailUrl")
                    .HasColumnType("TEXT");

                // Type is a plain int with no constraint, separate from the bool flags Incoming,
                // Read and Delivered.
                b.Property<int>("Type")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                // Index IX_TextMessage_MessageSummaryId by convention. It serves loading a
                // conversation's messages and the cascade on summary delete.
                b.HasIndex("MessageSummaryId");

                b.ToTable("TextMessage");
            });

        // MessageReaction rows record one reaction each, with its sender and date, under a
        // required TextMessage.
        modelBuilder.Entity("welvorix.core.MessageReaction", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // No index covers Emoji or FromJid. Finding one sender's reaction on a message
                // filters the rows reached through the TextMessageId index.
                b.Property<string>("Emoji")
                    .HasColumnType("TEXT");

                b.Property<string>("FromJid")
                    .HasColumnType("TEXT");

                // A non-nullable DateTime, so a reaction saved without a date stores the CLR
                // default rather than NULL.
                b.Property<DateTime>("Date")
                    .HasColumnType("TEXT");

                b.Property<int>("TextMessageId")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("TextMessageId");

                // Plural table name, while its parent table TextMessage is singular.
                b.ToTable("MessageReactions");
            });

        // TextMessageNumberDetail lists the numbers attached to a conversation. It has a required
        // MessageSummaryId and two ids, ContactId and ProfileId, held by value only.
        modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                // Named ContactId but typed as Guid?, unlike CallSummary.ContactId, which is an
                // int key. It holds a contact GUID, not a row id.
                b.Property<Guid?>("ContactId")
                    .HasColumnType("TEXT");

                // Required foreign key into MessageSummaries. Its rows go with the summary through
                // MsgSummaryTN_FK.
                b.Property<int>("MessageSummaryId")
                    .HasColumnType("INTEGER");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<string>("Number")
                    .HasColumnType("TEXT");

                b.Property<string>("Phonetype")
                    .HasColumnType("TEXT");

                // Plain integer with no declared relationship to SIPAccounts.
                b.Property<int>("ProfileId")
                    .HasColumnType("INTEGER");

                // sipAddress is lower-case here as in CallDetail. The column name follows the
                // property spelling, so SQL must use it exactly as written.
                b.Property<string>("sipAddress")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("MessageSummaryId");

                b.ToTable("TextMessageNumberDetail");
            });

        // Video counterpart of AudioCodecView. It has the same key, enabled flag, name and
        // sequence columns, with the foreign key VideoProfileId.
        modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("CodecEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("CodecName")
                    .HasColumnType("TEXT");

                b.Property<int>("SequenceNo")
                    .HasColumnType("INTEGER");

                // Required foreign key into SIPAccounts. The VideoProfile_FK constraint and the
                // cascade are set in the relationship pass.
                b.Property<int>("VideoProfileId")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("VideoProfileId");

                b.ToTable("VideoCodecView");
            });

        // The mobile video list, shaped like VideoCodecView but keyed by VideoProfileMobileId
        // through its own relationship.
        modelBuilder.Entity("welvorix.core.VideoMobileCodecView", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool>("CodecEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("CodecName")
                    .HasColumnType("TEXT");

                b.Property<int>("SequenceNo")
                    .HasColumnType("INTEGER");

                // Required foreign key into SIPAccounts for the mobile video list. It is
                // independent of VideoProfileId.
                b.Property<int>("VideoProfileMobileId")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("VideoProfileMobileId");

                b.ToTable("VideoMobileCodecView");
            });

        // No relationship anywhere in this model refers to XmppProfiles. MessageSummary keeps a
        // profile id only as a plain integer.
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

                // Port and Priority are ints with no range rule in the schema.
                b.Property<int>("Port")
                    .HasColumnType("INTEGER");

                b.Property<int>("Priority")
                    .HasColumnType("INTEGER");

                b.Property<string>("Resource")
                    .HasColumnType("TEXT");

                b.Property<string>("Server")
                    .HasColumnType("TEXT");

                // UseTLS and VerifyCert are stored as two independent 0 or 1 columns, and the
                // schema does not relate them.
                b.Property<bool>("UseTLS")
                    .HasColumnType("INTEGER");

                b.Property<bool>("VerifyCert")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("XmppProfiles");
            });

        // BLFInfo rows store busy-lamp entries for a contact, attached to PersonModels by the
        // required PersonModelId.
        modelBuilder.Entity("welvorix.core.BLFInfo", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Domain")
                    .HasColumnType("TEXT");

                b.Property<string>("Entity")
                    .HasColumnType("TEXT");

                // Here Error is TEXT, while MessageError.Error is a bool. The two same-named
                // columns hold different types.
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

                // State is a plain int with no constraint. Its meaning is decided by the code that
                // reads it.
                b.Property<int>("State")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.HasIndex("PersonModelId");

                b.ToTable("BLFInfo");
            });

        // Relationships are declared in a second pass, after every entity above exists, so a
        // foreign key can name a principal that is defined later in the file.
        modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
            {
                // Cascade: deleting an account removes its Wi-Fi audio codec rows. CodecsWifiArray
                // and CodecsMobileArray are separate tables, each with its own foreign key into
                // SIPAccounts.
                b.HasOne("welvorix.core.Profile", "AudioProfile")
                    .WithMany("CodecsWifiArray")
                    .HasForeignKey("AudioProfileId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("AudioProfile_FK");

                // With no HasConstraintName, EF would name this key
                // FK_AudioCodecView_SIPAccounts_AudioProfileId. The explicit AudioProfile_FK name
                // fixes it regardless of table names. The navigation adds no column, so renaming
                // the AudioProfile property changes no schema.
                b.Navigation("AudioProfile");
            });

        modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
            {
                // Same shape as the Wi-Fi codec list, keyed by AudioProfileMobileId, with the
                // constraint name AudioProfileMobile_FK.
                b.HasOne("welvorix.core.Profile", "AudioProfileMobile")
                    .WithMany("CodecsMobileArray")
                    .HasForeignKey("AudioProfileMobileId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("AudioProfileMobile_FK");

                // Its own constraint lets the mobile list cascade from SIPAccounts independently
                // of the Wi-Fi list, through the AudioProfileMobileId column.
                b.Navigation("AudioProfileMobile");
            });

        modelBuilder.Entity("welvorix.core.CallDetail", b =>
            {
                // Deleting a CallSummary deletes all of its CallDetail rows.
                b.HasOne("welvorix.core.CallSummary", "Summary")
                    .WithMany("CallDetailList")
                    .HasForeignKey("CallSummaryId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("Summary_FK");

                // Summary is the reference side of Summary_FK. The collection side,
                // CallDetailList, is declared on CallSummary in the last pass.
                b.Navigation("Summary");
            });

        modelBuilder.Entity("welvorix.core.CallSummary", b =>
            {
                // Optional link: ContactId is int? and the delete rule is SetNull, so deleting a
                // contact keeps its call history and only clears the reference. There is no
                // inverse collection on PersonModel.
                b.HasOne("welvorix.core.PersonModel", "Contact")
                    .WithMany()
                    .HasForeignKey("ContactId")
                    .OnDelete(DeleteBehavior.SetNull);

                // SetNull creates ON DELETE SET NULL in the database and also clears ContactId on
                // tracked summaries. Rows that are not loaded into the context are cleared by the
                // database.
                b.Navigation("Contact");
            });

        modelBuilder.Entity("welvorix.core.DialRule", b =>
            {
                // Dial rules are owned by one account and are deleted with it.
                b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                    .WithMany("DialRules")
                    .HasForeignKey("DialRuleProfileId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("DialRuleProfile_FK");

                // DialRuleProfile names the account side. The account's DialRules collection is
                // declared in the final pass.
                b.Navigation("DialRuleProfile");
            });

        modelBuilder.Entity("welvorix.core.HelpLink", b =>
            {
                // HelpLink, PushServer and the account list hang off Config. The first two cascade
                // on delete; the account list does not declare a cascade.
                b.HasOne("welvorix.core.Config", "Parent")
                    .WithMany("helplinks")
                    .HasForeignKey("ConfigId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("Config_FK");

                // The constraint name is Config_FK. PushServer uses ConfigPushservers_FK, while
                // the Profile link sets none, so its name comes from EF's convention.
                b.Navigation("Parent");
            });

        modelBuilder.Entity("welvorix.core.MessageError", b =>
            {
                // Errors are stored per message and go away when the message is deleted.
                b.HasOne("welvorix.core.TextMessage", "TextMsg")
                    .WithMany("MessageErrors")
                    .HasForeignKey("TextMessageId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("TextMsg_FK");

                // TextMsg is the reference side. MessageErrors on TextMessage, declared last, is
                // the collection side of the same TextMsg_FK link.
                b.Navigation("TextMsg");
            });

        modelBuilder.Entity("welvorix.core.MessageReaction", b =>
            {
                // Reactions are child rows of one message, and deleting the message removes them.
                // Nothing in the shown model prevents duplicate Emoji and FromJid pairs on one
                // message.
                b.HasOne("welvorix.core.TextMessage", "TextMessage")
                    .WithMany("Reactions")
                    .HasForeignKey("TextMessageId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("TextMsgReaction_FK");

                // Both MessageError and MessageReaction hang off TextMessage through
                // TextMessageId, under separate constraints.
                b.Navigation("TextMessage");
            });

        modelBuilder.Entity("welvorix.core.PersonDetail", b =>
            {
                // Contact details, groups and busy-lamp rows all cascade from PersonModel. Only
                // CallSummary survives a contact delete, via SetNull.
                b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                    .WithMany("ContactDetails")
                    .HasForeignKey("PersonModelId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("DetailPM_FK");

                // DetailPersonModel names the contact side, and ContactDetails on PersonModel is
                // its collection side.
                b.Navigation("DetailPersonModel");
            });

        modelBuilder.Entity("welvorix.core.PersonGroup", b =>
            {
                // Group membership stores the group by GUID (GroupIdentifier) with no foreign key
                // to Groups. Deleting a Group leaves these rows in place.
                b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                    .WithMany("Groups")
                    .HasForeignKey("GroupPersonModelId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("GroupPM_FK");

                // GroupPersonModel is the only navigation on PersonGroup. No navigation leads to
                // Group.
                b.Navigation("GroupPersonModel");
            });

        modelBuilder.Entity("welvorix.core.Preferences", b =>
            {
                // Each owned MediaDeviceInfo is table-split into the Preferences table, so the six
                // selections become prefixed columns on the same row rather than separate tables.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                    {
                        // The owned type's key. With table splitting it maps to the Preferences Id
                        // column itself, not to a new column.
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        // No column name is set, so EF's owned-type convention stores this as
                        // CameraDeviceSelection_DeviceName in the Preferences table.
                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        // When all of this selection's columns are NULL, EF materialises
                        // CameraDeviceSelection as null rather than as an object with MediaIndex
                        // zero.
                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        // UniqueId is free text like DeviceName, with no index or uniqueness rule.
                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        // An owned type takes its owner's key as its own. There is exactly one
                        // selection of each kind per Preferences row.
                        b1.HasKey("PreferencesId");

                        // Mapping the owned type to its owner's table is what makes the split. A
                        // different table name here would move the selection into its own table,
                        // keyed by PreferencesId.
                        b1.ToTable("Preferences");

                        // Ties the selection to its Preferences row. Owned types load with their
                        // owner automatically, so queries need no Include for them.
                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // Same four properties and key as the camera selection. Only the navigation name
                // differs, so the columns are prefixed HeadsetPlayoutSelection_.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "HeadsetPlayoutSelection", b1 =>
                    {
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        b1.HasKey("PreferencesId");

                        b1.ToTable("Preferences");

                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // The headset record selection, stored in the same row under the prefix
                // HeadsetRecordSelection_.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "HeadsetRecordSelection", b1 =>
                    {
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        b1.HasKey("PreferencesId");

                        b1.ToTable("Preferences");

                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // The ring playout selection, stored under the prefix OnRingPlayoutSelection_, and
                // read back as null when its columns are all NULL.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "OnRingPlayoutSelection", b1 =>
                    {
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        b1.HasKey("PreferencesId");

                        b1.ToTable("Preferences");

                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // The speaker playout selection, under the prefix SpeakerPlayoutSelection_.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "SpeakerPlayoutSelection", b1 =>
                    {
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        b1.HasKey("PreferencesId");

                        b1.ToTable("Preferences");

                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // The sixth and last selection, under the prefix SpeakerRecordSelection_. Together
                // the six add 18 columns to Preferences: three non-key properties each.
                b.OwnsOne("welvorix.core.MediaDeviceInfo", "SpeakerRecordSelection", b1 =>
                    {
                        b1.Property<int>("PreferencesId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("DeviceName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("MediaIndex")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("UniqueId")
                            .HasColumnType("TEXT");

                        b1.HasKey("PreferencesId");

                        b1.ToTable("Preferences");

                        b1.WithOwner()
                            .HasForeignKey("PreferencesId");
                    });

                // Optional owned navigations: their columns in Preferences are nullable.
                b.Navigation("CameraDeviceSelection");

                b.Navigation("HeadsetPlayoutSelection");

                b.Navigation("HeadsetRecordSelection");

                b.Navigation("OnRingPlayoutSelection");

                b.Navigation("SpeakerPlayoutSelection");

                b.Navigation("SpeakerRecordSelection");
            });

        modelBuilder.Entity("welvorix.core.Profile", b =>
            {
                // This is the only dependent without IsRequired and without an explicit OnDelete
                // or constraint name. ConfigId is int?, so an account can exist without a Config
                // row, and the delete rule falls back to the provider default.
                b.HasOne("welvorix.core.Config", "Parent")
                    .WithMany("brandProfile")
                    .HasForeignKey("ConfigId");

                // Parent is the reference side. Its collection side, brandProfile on Config, is
                // declared in the final pass.
                b.Navigation("Parent");
            });

        modelBuilder.Entity("welvorix.core.PushServer", b =>
            {
                b.HasOne("welvorix.core.Config", "Parent")
                    .WithMany("pushservers")
                    .HasForeignKey("ConfigId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("ConfigPushservers_FK");

                // PushServer rows cascade with their Config row, like HelpLink, under the
                // constraint ConfigPushservers_FK.
                b.Navigation("Parent");
            });

        modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
            {
                // Shortcut keys belong to one Preferences row and are deleted with it.
                b.HasOne("welvorix.core.Preferences", "Parent")
                    .WithMany("ShortcutKeys")
                    .HasForeignKey("PreferencesId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("ShortcutKeys_FK");

                // Parent on ShortcutKey is the reference side. ShortcutKeys on Preferences,
                // declared last, is the collection side.
                b.Navigation("Parent");
            });

        modelBuilder.Entity("welvorix.core.TextMessage", b =>
            {
                // Deleting a conversation summary cascades to its messages, and from there to
                // their errors and reactions. One summary delete can remove three levels of rows.
                b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                    .WithMany("MessageList")
                    .HasForeignKey("MessageSummaryId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("MsgSummary_FK");

                // For example, deleting one summary with 2 messages, each having 1 error and 3
                // reactions, removes 1 + 2 + 2 + 6 = 11 rows, plus the summary's
                // TextMessageNumberDetail rows.
                b.Navigation("MsgSummary");
            });

        modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
            {
                // Participant numbers of a conversation are removed together with the summary.
                b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                    .WithMany("MessageNumbersList")
                    .HasForeignKey("MessageSummaryId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("MsgSummaryTN_FK");

                // MsgSummary is the navigation name here too, with its own constraint
                // MsgSummaryTN_FK and its own collection MessageNumbersList.
                b.Navigation("MsgSummary");
            });

        modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
            {
                // Video codecs follow the audio pattern. Deleting an account cascades through all
                // four codec tables and its dial rules.
                b.HasOne("welvorix.core.Profile", "VideoProfile")
                    .WithMany("VideoCodecsWifiArray")
                    .HasForeignKey("VideoProfileId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("VideoProfile_FK");

                // For example, an account with 3 codecs in each audio list, 2 in each video list
                // and 4 dial rules takes 3 + 3 + 2 + 2 + 4 = 14 child rows with it.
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

                // VideoProfileMobile completes the four codec links from SIPAccounts. Each uses
                // its own key column and constraint name.
                b.Navigation("VideoProfileMobile");
            });

        modelBuilder.Entity("welvorix.core.BLFInfo", b =>
            {
                // Busy-lamp state rows per contact, removed when the contact is removed.
                b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                    .WithMany("BusyLampInfo")
                    .HasForeignKey("PersonModelId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .IsRequired()
                    .HasConstraintName("BLFInfo_FK");

                // BLFPersonModel names the contact side. BusyLampInfo on PersonModel is the
                // collection side.
                b.Navigation("BLFPersonModel");
            });

        // Inverse navigations are declared last, once both sides of each relationship exist. They
        // add no columns.
        modelBuilder.Entity("welvorix.core.CallSummary", b =>
            {
                // CallDetailList is the collection side of Summary_FK and is filled from the
                // CallSummaryId values in CallDetail.
                b.Navigation("CallDetailList");
            });

        modelBuilder.Entity("welvorix.core.Config", b =>
            {
                // brandProfile collects the accounts whose nullable ConfigId holds this Config
                // row's Id. Accounts with NULL belong to no Config row.
                b.Navigation("brandProfile");

                // helplinks and pushservers are the collection sides of Config_FK and
                // ConfigPushservers_FK.
                b.Navigation("helplinks");

                b.Navigation("pushservers");
            });

        modelBuilder.Entity("welvorix.core.MessageSummary", b =>
            {
                // MessageList and MessageNumbersList are the two cascading collections of a
                // conversation summary.
                b.Navigation("MessageList");

                b.Navigation("MessageNumbersList");
            });

        modelBuilder.Entity("welvorix.core.PersonModel", b =>
            {
                // BusyLampInfo, ContactDetails and Groups are the three cascading collections.
                // CallSummary has no collection here, matching its WithMany with no argument.
                b.Navigation("BusyLampInfo");

                b.Navigation("ContactDetails");

                b.Navigation("Groups");
            });

        modelBuilder.Entity("welvorix.core.Preferences", b =>
            {
                // ShortcutKeys is the only collection on Preferences. The six device selections
                // are owned references, not collections.
                b.Navigation("ShortcutKeys");
            });

        modelBuilder.Entity("welvorix.core.Profile", b =>
            {
                // The five collections match the five cascading links from SIPAccounts: two audio
                // codec lists, two video codec lists and the dial rules.
                b.Navigation("CodecsMobileArray");

                b.Navigation("CodecsWifiArray");

                b.Navigation("DialRules");

                b.Navigation("VideoCodecsMobileArray");

                b.Navigation("VideoCodecsWifiArray");
            });

        modelBuilder.Entity("welvorix.core.TextMessage", b =>
            {
                // MessageErrors and Reactions are the collection sides of TextMsg_FK and
                // TextMsgReaction_FK.
                b.Navigation("MessageErrors");

                b.Navigation("Reactions");
            });
#pragma warning restore 612, 618
    }
}
