/*
 * Builds the app's SQLite schema from nothing as an Entity Framework Core migration: Up creates
 * twenty tables with their keys, foreign keys and sixteen indexes, and Down drops the same twenty
 * tables again. Up creates every principal table before the tables whose cascading foreign keys
 * point at it. The one exception is SIPAccounts.ConfigId, which names Config before Config exists,
 * because Config in turn points back at SIPAccounts. Down removes dependents before their
 * principals and ends with SIPAccounts. BuildTargetModel, in the designer half of this partial
 * class, holds the model snapshot that EF compares against when it scaffolds the next migration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace welvorix.avalonia
{
    /// <summary>
    /// First migration: creates the tables at the state the later migrations build on: the tables
    /// of this migration's target model, with the BLF table, PersonModels.BusyLamp and
    /// SIPAccounts.ConfigId that the model holds and no later migration adds.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20201001000000_init")]
    public partial class init : Migration
    {
        /// <summary>
        /// The migrations runner creates the migration through this public parameterless
        /// constructor, so it must stay even though it is empty.
        /// </summary>
        public init()
        {
        }

        /// <summary>
        /// EF calls this once per database, when the migration id in the Migration attribute is not
        /// yet recorded in the migrations history table. Every statement runs in that single pass.
        /// Changing a table here therefore has no effect on databases that already applied it; a
        /// new migration is needed instead.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Groups has no foreign keys in either direction, so it can be created first.
            // PersonGroup links to it only through the GroupIdentifier Guid value, with no
            // database constraint. A group can therefore be deleted without touching PersonGroup
            // rows.
            migrationBuilder.CreateTable(
                name: "Groups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupIdentifier = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The Sqlite:Autoincrement annotation on Id makes this an INTEGER PRIMARY KEY
                    // AUTOINCREMENT column. SQLite then never reuses the id of a deleted row:
                    // after ids 1 to 3 are inserted and 3 is deleted, the next insert gets 4.
                    table.PrimaryKey("PK_Groups", x => x.Id);
                });

            // MessageSummaries has no foreign keys of its own and must exist before TextMessage
            // and TextMessageNumberDetail, which both cascade from it. Profile is a plain integer
            // with no constraint to SIPAccounts, so deleting an account leaves its summaries in
            // place.
            migrationBuilder.CreateTable(
                name: "MessageSummaries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Profile = table.Column<int>(type: "INTEGER", nullable: false),
                    Text = table.Column<string>(type: "TEXT", nullable: false),
                    newMsgCnt = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key name is the table name with a PK_ prefix, the EF convention.
                    // A later migration that rebuilds this key has to use the same name.
                    table.PrimaryKey("PK_MessageSummaries", x => x.Id);
                });

            // PersonModels is the principal for BLFInfo, PersonDetail, PersonGroup and
            // CallSummaries, which is why it is created before all four. BusyLamp is NOT NULL with
            // no default, so every insert has to supply it. FirstName, LastName and Image are the
            // only nullable columns, so a contact can be stored with no name or picture.
            migrationBuilder.CreateTable(
                name: "PersonModels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ContactIdentifier = table.Column<Guid>(type: "TEXT", nullable: false),
                    BusyLamp = table.Column<bool>(type: "INTEGER", nullable: false),
                    Favorite = table.Column<bool>(type: "INTEGER", nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Image = table.Column<byte[]>(type: "BLOB", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // The Guid in ContactIdentifier is stored as TEXT and is not unique here.
                    // Lookups by that value are not backed by an index.
                    table.PrimaryKey("PK_PersonModels", x => x.Id);
                });

            // The six MediaDeviceInfo values owned by Preferences have no table of their own. Each
            // is flattened into three columns of this row, prefixed with its navigation name. All
            // eighteen columns are nullable, so a Preferences row can be inserted before any
            // camera, headset, ring or speaker device has been chosen.
            migrationBuilder.CreateTable(
                name: "Preferences",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EchoCancellation = table.Column<bool>(type: "INTEGER", nullable: false),
                    SpeakerMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    customdns = table.Column<bool>(type: "INTEGER", nullable: false),
                    language = table.Column<string>(type: "TEXT", nullable: false),
                    licensed = table.Column<bool>(type: "INTEGER", nullable: false),
                    nameserver1 = table.Column<string>(type: "TEXT", nullable: false),
                    nameserver2 = table.Column<string>(type: "TEXT", nullable: false),
                    playRingtone = table.Column<bool>(type: "INTEGER", nullable: false),
                    siplog = table.Column<bool>(type: "INTEGER", nullable: false),
                    verifytls = table.Column<bool>(type: "INTEGER", nullable: false),
                    videoQuality = table.Column<string>(type: "TEXT", nullable: false),
                    CameraDeviceSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    CameraDeviceSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    CameraDeviceSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    HeadsetPlayoutSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    HeadsetPlayoutSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    HeadsetPlayoutSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    HeadsetRecordSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    HeadsetRecordSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    HeadsetRecordSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    OnRingPlayoutSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    OnRingPlayoutSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    OnRingPlayoutSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    SpeakerPlayoutSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    SpeakerPlayoutSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    SpeakerPlayoutSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true),
                    SpeakerRecordSelection_DeviceName = table.Column<string>(type: "TEXT", nullable: true),
                    SpeakerRecordSelection_MediaIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    SpeakerRecordSelection_UniqueId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Preferences must exist before ShortcutKey, whose rows cascade from it
                    // through PreferencesId.
                    table.PrimaryKey("PK_Preferences", x => x.Id);
                });

            // SIPAccounts is the principal for AudioCodecView, VideoCodecView, DialRule and
            // Config, so it is created before all four. Nearly every text column is NOT NULL with
            // no default, so an insert has to give a value, even an empty string, for each one.
            // ProfileId is an ordinary integer column and not a key.
            migrationBuilder.CreateTable(
                name: "SIPAccounts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AccountEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    AccountName = table.Column<string>(type: "TEXT", nullable: false),
                    Authuser = table.Column<string>(type: "TEXT", nullable: false),
                    AutoSendVideo = table.Column<bool>(type: "INTEGER", nullable: false),
                    AutoSpeakerOn = table.Column<bool>(type: "INTEGER", nullable: false),
                    CallerId = table.Column<string>(type: "TEXT", nullable: false),
                    CallerIdMethod = table.Column<string>(type: "TEXT", nullable: false),
                    Config = table.Column<bool>(type: "INTEGER", nullable: false),
                    ConfigId = table.Column<int>(type: "INTEGER", nullable: true),
                    DTMFMode = table.Column<string>(type: "TEXT", nullable: false),
                    Displayname = table.Column<string>(type: "TEXT", nullable: false),
                    Domain = table.Column<string>(type: "TEXT", nullable: false),
                    EnableSipSMS = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableSipVideo = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableTunnel = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableUdpKeepalives = table.Column<bool>(type: "INTEGER", nullable: false),
                    EncryptAudio = table.Column<string>(type: "TEXT", nullable: false),
                    ForwardTo = table.Column<string>(type: "TEXT", nullable: false),
                    GlobalIP = table.Column<bool>(type: "INTEGER", nullable: false),
                    GlobalIP3g = table.Column<bool>(type: "INTEGER", nullable: false),
                    IPVersion = table.Column<string>(type: "TEXT", nullable: false),
                    IncomingCallerId = table.Column<string>(type: "TEXT", nullable: false),
                    IncomingCalls = table.Column<bool>(type: "INTEGER", nullable: false),
                    NAT64 = table.Column<bool>(type: "INTEGER", nullable: false),
                    NewAccount = table.Column<bool>(type: "INTEGER", nullable: false),
                    OfferSipVideo = table.Column<bool>(type: "INTEGER", nullable: false),
                    OutboundDomain = table.Column<string>(type: "TEXT", nullable: false),
                    OutboundEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    OutboundTransport = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: false),
                    ProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProvisionPassword = table.Column<string>(type: "TEXT", nullable: false),
                    ProvisionUsername = table.Column<string>(type: "TEXT", nullable: false),
                    Proxy = table.Column<string>(type: "TEXT", nullable: false),
                    ProxyRequire = table.Column<bool>(type: "INTEGER", nullable: false),
                    ProxyRequireNortel = table.Column<bool>(type: "INTEGER", nullable: false),
                    PushSingleRegister = table.Column<bool>(type: "INTEGER", nullable: false),
                    PushSynchRegister = table.Column<bool>(type: "INTEGER", nullable: false),
                    RInstance = table.Column<string>(type: "TEXT", nullable: false),
                    RTPPortEnd = table.Column<int>(type: "INTEGER", nullable: false),
                    RTPPortStart = table.Column<int>(type: "INTEGER", nullable: false),
                    RegExpiry = table.Column<int>(type: "INTEGER", nullable: false),
                    SipPort = table.Column<int>(type: "INTEGER", nullable: false),
                    SipTraversal = table.Column<string>(type: "TEXT", nullable: false),
                    StaticIP = table.Column<string>(type: "TEXT", nullable: false),
                    Stun3GEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    StunEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    StunServer = table.Column<string>(type: "TEXT", nullable: false),
                    Subdomain = table.Column<string>(type: "TEXT", nullable: false),
                    SubscribeMWI = table.Column<bool>(type: "INTEGER", nullable: false),
                    Transport = table.Column<string>(type: "TEXT", nullable: false),
                    TunnelIP = table.Column<string>(type: "TEXT", nullable: false),
                    UdpInterval = table.Column<int>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: false),
                    VoicemailNo = table.Column<string>(type: "TEXT", nullable: false),
                    active = table.Column<bool>(type: "INTEGER", nullable: false),
                    balanceCheck = table.Column<string>(type: "TEXT", nullable: false),
                    balanceUrl = table.Column<string>(type: "TEXT", nullable: false),
                    blockregpushcall = table.Column<bool>(type: "INTEGER", nullable: false),
                    ignoreDisplayName = table.Column<bool>(type: "INTEGER", nullable: false),
                    privateip = table.Column<bool>(type: "INTEGER", nullable: false),
                    rinst = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id here is the key that the AudioProfileId, VideoProfileId,
                    // DialRuleProfileId and brandProfileId columns of other tables refer to.
                    table.PrimaryKey("PK_SIPAccounts", x => x.Id);
                    // This constraint names Config, which is created further down. SQLite accepts
                    // the forward reference because it checks foreign keys only when rows change,
                    // not when the table is created. No onDelete is given, so the database does
                    // not cascade or null out ConfigId when its Config row is deleted. Because
                    // ConfigId is nullable, an account can exist with no Config.
                    table.ForeignKey(
                        name: "FK_SIPAccounts_Config_ConfigId",
                        column: x => x.ConfigId,
                        principalTable: "Config",
                        principalColumn: "Id");
                });

            // TextMessage rows belong to one MessageSummaries row through MessageSummaryId. The
            // table must exist before MessageError, which cascades from it in turn.
            migrationBuilder.CreateTable(
                name: "TextMessage",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MessageSummaryId = table.Column<int>(type: "INTEGER", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Incoming = table.Column<bool>(type: "INTEGER", nullable: false),
                    RemoteUser = table.Column<string>(type: "TEXT", nullable: false),
                    Text = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the target of MessageError.TextMessageId.
                    table.PrimaryKey("PK_TextMessage", x => x.Id);
                    // The cascade chains across tables. Deleting a MessageSummaries row deletes
                    // its TextMessage rows, and each of those deletes its MessageError rows. For
                    // example, a summary with 3 messages that have 2 errors each removes 1 + 3 + 6
                    // rows in one delete.
                    table.ForeignKey(
                        name: "MsgSummary_FK",
                        column: x => x.MessageSummaryId,
                        principalTable: "MessageSummaries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The ContactId column here is a Guid stored as TEXT, not an integer key. No
            // constraint ties it to PersonModels, so a deleted contact leaves these rows
            // untouched.
            migrationBuilder.CreateTable(
                name: "TextMessageNumberDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MessageSummaryId = table.Column<int>(type: "INTEGER", nullable: false),
                    ContactId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Number = table.Column<string>(type: "TEXT", nullable: false),
                    Phonetype = table.Column<string>(type: "TEXT", nullable: false),
                    ProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    sipAddress = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // One summary can hold many number rows, since nothing on MessageSummaryId is
                    // unique.
                    table.PrimaryKey("PK_TextMessageNumberDetail", x => x.Id);
                    // This uses the same cascade as TextMessage. Deleting a MessageSummaries row
                    // therefore clears both its messages and its number details.
                    table.ForeignKey(
                        name: "MsgSummaryTN_FK",
                        column: x => x.MessageSummaryId,
                        principalTable: "MessageSummaries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // BLFInfo rows belong to a PersonModels row. Apart from Id, PersonModelId and State,
            // every column is nullable, so a row can be stored holding only its state value.
            migrationBuilder.CreateTable(
                name: "BLFInfo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PersonModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    Entity = table.Column<string>(type: "TEXT", nullable: true),
                    Remote = table.Column<string>(type: "TEXT", nullable: true),
                    Local = table.Column<string>(type: "TEXT", nullable: true),
                    Domain = table.Column<string>(type: "TEXT", nullable: true),
                    From = table.Column<string>(type: "TEXT", nullable: true),
                    Error = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // BLFInfo is dropped first in Down, since nothing references it.
                    table.PrimaryKey("PK_BLFInfo", x => x.Id);
                    // The constraint name BLFInfo_FK is given explicitly rather than generated by
                    // EF. A later migration that drops or alters this constraint must refer to it
                    // by this exact name.
                    table.ForeignKey(
                        name: "BLFInfo_FK",
                        column: x => x.PersonModelId,
                        principalTable: "PersonModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ContactId is nullable, so a call summary can exist with no linked contact and only
            // the Name and Number text. The ContactIdentifier Guid is stored alongside it and is
            // required.
            migrationBuilder.CreateTable(
                name: "CallSummaries",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ContactId = table.Column<int>(type: "INTEGER", nullable: true),
                    ContactIdentifier = table.Column<Guid>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Number = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the target of CallDetail.CallSummaryId.
                    table.PrimaryKey("PK_CallSummaries", x => x.Id);
                    // No onDelete is given, so this link has no database cascade. Deleting a
                    // PersonModels row does not remove its call history, and the constraint name
                    // follows EF's FK_table_principal_column pattern because no name was set for
                    // it.
                    table.ForeignKey(
                        name: "FK_CallSummaries_PersonModels_ContactId",
                        column: x => x.ContactId,
                        principalTable: "PersonModels",
                        principalColumn: "Id");
                });

            // Each contact can have many detail rows. DetailName and DetailType are stored as
            // integers, and PrimaryDetail is a 0 or 1 flag; nothing in the schema limits it to one
            // primary row per contact.
            migrationBuilder.CreateTable(
                name: "PersonDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PersonModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    Detail = table.Column<string>(type: "TEXT", nullable: false),
                    DetailName = table.Column<int>(type: "INTEGER", nullable: false),
                    DetailType = table.Column<int>(type: "INTEGER", nullable: false),
                    PrimaryDetail = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is a plain auto-incremented id; detail rows are found
                    // through PersonModelId.
                    table.PrimaryKey("PK_PersonDetail", x => x.Id);
                    // Deleting a contact cascades here, so its details go with it, just as its
                    // BLFInfo and PersonGroup rows do.
                    table.ForeignKey(
                        name: "DetailPM_FK",
                        column: x => x.PersonModelId,
                        principalTable: "PersonModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the join from a contact to a group. The contact side is a real foreign key,
            // while the group side is only the GroupIdentifier Guid value. The same pair can
            // appear twice because nothing is unique.
            migrationBuilder.CreateTable(
                name: "PersonGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupPersonModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupIdentifier = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from the contact and group pair, so duplicate
                    // memberships are not rejected.
                    table.PrimaryKey("PK_PersonGroup", x => x.Id);
                    // Removing a contact cascades to its memberships. Removing a Groups row does
                    // not, because no constraint links that table.
                    table.ForeignKey(
                        name: "GroupPM_FK",
                        column: x => x.GroupPersonModelId,
                        principalTable: "PersonModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The char property Character is mapped to a TEXT column holding the single character.
            // The Ctrl, Alt, Shift and Win flags are stored separately from the KeyCombination
            // text.
            migrationBuilder.CreateTable(
                name: "ShortcutKey",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PreferencesId = table.Column<int>(type: "INTEGER", nullable: false),
                    Action = table.Column<string>(type: "TEXT", nullable: false),
                    ActionString = table.Column<string>(type: "TEXT", nullable: false),
                    Alt = table.Column<bool>(type: "INTEGER", nullable: false),
                    Character = table.Column<char>(type: "TEXT", nullable: false),
                    Ctrl = table.Column<bool>(type: "INTEGER", nullable: false),
                    KeyCombination = table.Column<string>(type: "TEXT", nullable: false),
                    KeyEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Shift = table.Column<bool>(type: "INTEGER", nullable: false),
                    Win = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key alone identifies a shortcut; nothing stops two rows for the
                    // same Preferences row from having the same key combination.
                    table.PrimaryKey("PK_ShortcutKey", x => x.Id);
                    // Deleting a Preferences row deletes all of its shortcut keys.
                    table.ForeignKey(
                        name: "ShortcutKeys_FK",
                        column: x => x.PreferencesId,
                        principalTable: "Preferences",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the first table that depends on SIPAccounts, so it comes after it.
            // SequenceNo is an ordinary integer column; the schema does not keep it unique per
            // account.
            migrationBuilder.CreateTable(
                name: "AudioCodecView",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AudioProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    CodecEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    CodecName = table.Column<string>(type: "TEXT", nullable: false),
                    SequenceNo = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is independent of AudioProfileId, so one account can hold
                    // any number of codec rows.
                    table.PrimaryKey("PK_AudioCodecView", x => x.Id);
                    // Deleting a SIPAccounts row removes its audio codec list.
                    table.ForeignKey(
                        name: "AudioProfile_FK",
                        column: x => x.AudioProfileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Config depends on SIPAccounts through the required brandProfileId, so every Config
            // row needs an existing account. Config is also the principal for HelpLink, PushServer
            // and SIPAccounts.ConfigId, which is why it sits between them in the creation order.
            // The three image columns are the only nullable ones.
            migrationBuilder.CreateTable(
                name: "Config",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    brandProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    AboutImage = table.Column<byte[]>(type: "BLOB", nullable: true),
                    CallBtnColor = table.Column<string>(type: "TEXT", nullable: false),
                    IncallImage = table.Column<byte[]>(type: "BLOB", nullable: true),
                    LogoImage = table.Column<byte[]>(type: "BLOB", nullable: true),
                    ThemeColor = table.Column<string>(type: "TEXT", nullable: false),
                    accountName = table.Column<string>(type: "TEXT", nullable: false),
                    allowRecording = table.Column<bool>(type: "INTEGER", nullable: false),
                    allowVideo = table.Column<bool>(type: "INTEGER", nullable: false),
                    brandedConfig = table.Column<int>(type: "INTEGER", nullable: false),
                    cloudid = table.Column<string>(type: "TEXT", nullable: false),
                    contactemail = table.Column<string>(type: "TEXT", nullable: false),
                    externalProvisioning = table.Column<bool>(type: "INTEGER", nullable: false),
                    externalPush = table.Column<bool>(type: "INTEGER", nullable: false),
                    incomingCallMode = table.Column<string>(type: "TEXT", nullable: false),
                    initialised = table.Column<bool>(type: "INTEGER", nullable: false),
                    licensed = table.Column<bool>(type: "INTEGER", nullable: false),
                    logobackgroundcolor = table.Column<string>(type: "TEXT", nullable: false),
                    logotextcolor = table.Column<string>(type: "TEXT", nullable: false),
                    operatorcode = table.Column<string>(type: "TEXT", nullable: false),
                    passwordPlaceholder = table.Column<string>(type: "TEXT", nullable: false),
                    preconfiguredType = table.Column<int>(type: "INTEGER", nullable: false),
                    privatePush = table.Column<bool>(type: "INTEGER", nullable: false),
                    provisionBackgroundColor = table.Column<string>(type: "TEXT", nullable: false),
                    provisionButtonColor = table.Column<string>(type: "TEXT", nullable: false),
                    provisionTextColor = table.Column<string>(type: "TEXT", nullable: false),
                    provisioningURL = table.Column<string>(type: "TEXT", nullable: false),
                    provisioning_errmsg = table.Column<string>(type: "TEXT", nullable: false),
                    provisioningpassword = table.Column<string>(type: "TEXT", nullable: false),
                    provisioningusername = table.Column<string>(type: "TEXT", nullable: false),
                    pushserverIP = table.Column<string>(type: "TEXT", nullable: false),
                    qrCodeText = table.Column<string>(type: "TEXT", nullable: false),
                    qrCodeTextColor = table.Column<string>(type: "TEXT", nullable: false),
                    sessioncloud = table.Column<bool>(type: "INTEGER", nullable: false),
                    softwareversion = table.Column<string>(type: "TEXT", nullable: false),
                    tlsverify = table.Column<bool>(type: "INTEGER", nullable: false),
                    unlimitedLicense = table.Column<bool>(type: "INTEGER", nullable: false),
                    updateprovisioning = table.Column<bool>(type: "INTEGER", nullable: false),
                    useEncryption = table.Column<bool>(type: "INTEGER", nullable: false),
                    useG729 = table.Column<bool>(type: "INTEGER", nullable: false),
                    useLog = table.Column<bool>(type: "INTEGER", nullable: false),
                    useQRCode = table.Column<bool>(type: "INTEGER", nullable: false),
                    useSMS = table.Column<bool>(type: "INTEGER", nullable: false),
                    useTunnel = table.Column<bool>(type: "INTEGER", nullable: false),
                    usernamePlaceholder = table.Column<string>(type: "TEXT", nullable: false),
                    usesubdomains = table.Column<bool>(type: "INTEGER", nullable: false),
                    version = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is what SIPAccounts.ConfigId, HelpLink.ConfigId and
                    // PushServer.ConfigId point at.
                    table.PrimaryKey("PK_Config", x => x.Id);
                    // This cascade means that deleting the account named in brandProfileId deletes
                    // the Config row. That delete then cascades on to that Config's HelpLink and
                    // PushServer rows. The constraint name is EF's generated pattern, since no
                    // name was set for this relationship.
                    table.ForeignKey(
                        name: "FK_Config_SIPAccounts_brandProfileId",
                        column: x => x.brandProfileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Dial rules hang off an account. PrefixAdd, PrefixRemove and MatchPattern are all
            // required text, so a rule with nothing to add or remove still stores empty strings.
            migrationBuilder.CreateTable(
                name: "DialRule",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DialRuleProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    MatchPattern = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    NewRule = table.Column<bool>(type: "INTEGER", nullable: false),
                    PrefixAdd = table.Column<string>(type: "TEXT", nullable: false),
                    PrefixRemove = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from the account key, so an account can carry
                    // any number of rules.
                    table.PrimaryKey("PK_DialRule", x => x.Id);
                    // Deleting an account deletes its dial rules along with its codec lists.
                    table.ForeignKey(
                        name: "DialRuleProfile_FK",
                        column: x => x.DialRuleProfileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This mirrors AudioCodecView column for column, with VideoProfileId in place of
            // AudioProfileId.
            migrationBuilder.CreateTable(
                name: "VideoCodecView",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    VideoProfileId = table.Column<int>(type: "INTEGER", nullable: false),
                    CodecEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    CodecName = table.Column<string>(type: "TEXT", nullable: false),
                    SequenceNo = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key identifies one codec entry; the pair of account and codec
                    // name is not unique.
                    table.PrimaryKey("PK_VideoCodecView", x => x.Id);
                    // Deleting an account removes its video codec list too.
                    table.ForeignKey(
                        name: "VideoProfile_FK",
                        column: x => x.VideoProfileId,
                        principalTable: "SIPAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // MessageError comes after TextMessage because it cascades from it. MessageId is a
            // long stored as INTEGER, which SQLite holds as a 64-bit value without loss.
            migrationBuilder.CreateTable(
                name: "MessageError",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TextMessageId = table.Column<int>(type: "INTEGER", nullable: false),
                    Code = table.Column<int>(type: "INTEGER", nullable: false),
                    Error = table.Column<bool>(type: "INTEGER", nullable: false),
                    MessageId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from TextMessageId, so one message can collect
                    // several error rows.
                    table.PrimaryKey("PK_MessageError", x => x.Id);
                    // This is the last step of the chain from MessageSummaries through TextMessage
                    // described above.
                    table.ForeignKey(
                        name: "TextMsg_FK",
                        column: x => x.TextMessageId,
                        principalTable: "TextMessage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // CallDetail is created after CallSummaries because each detail row must belong to an
            // existing summary. The startdate and endDate values are DateTime stored as TEXT.
            // profileId and sipAccount are plain values, not keys, so deleting an account leaves
            // call details in place.
            migrationBuilder.CreateTable(
                name: "CallDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CallSummaryId = table.Column<int>(type: "INTEGER", nullable: false),
                    ContactIdentifier = table.Column<Guid>(type: "TEXT", nullable: false),
                    callId = table.Column<int>(type: "INTEGER", nullable: false),
                    callType = table.Column<int>(type: "INTEGER", nullable: false),
                    endCallState = table.Column<string>(type: "TEXT", nullable: false),
                    endDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    filePlaying = table.Column<bool>(type: "INTEGER", nullable: false),
                    forwardNumber = table.Column<string>(type: "TEXT", nullable: false),
                    forwarded = table.Column<bool>(type: "INTEGER", nullable: false),
                    name = table.Column<string>(type: "TEXT", nullable: false),
                    number = table.Column<string>(type: "TEXT", nullable: false),
                    phonetype = table.Column<string>(type: "TEXT", nullable: false),
                    profileId = table.Column<int>(type: "INTEGER", nullable: false),
                    recordFile = table.Column<bool>(type: "INTEGER", nullable: false),
                    recordFileName = table.Column<string>(type: "TEXT", nullable: false),
                    remoteUser = table.Column<string>(type: "TEXT", nullable: false),
                    sipAccount = table.Column<string>(type: "TEXT", nullable: false),
                    sipAddress = table.Column<string>(type: "TEXT", nullable: false),
                    startdate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key identifies a single call leg or attempt, with many allowed
                    // per summary.
                    table.PrimaryKey("PK_CallDetail", x => x.Id);
                    // Deleting a call summary deletes all of its detail rows; the summary itself
                    // is not removed when a contact is.
                    table.ForeignKey(
                        name: "Summary_FK",
                        column: x => x.CallSummaryId,
                        principalTable: "CallSummaries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // HelpLink and PushServer both need Config to exist first, which is why they are
            // created last.
            migrationBuilder.CreateTable(
                name: "HelpLink",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConfigId = table.Column<int>(type: "INTEGER", nullable: false),
                    Link = table.Column<string>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from ConfigId, so each Config can list any
                    // number of links.
                    table.PrimaryKey("PK_HelpLink", x => x.Id);
                    // Deleting a Config row deletes its help links.
                    table.ForeignKey(
                        name: "Config_FK",
                        column: x => x.ConfigId,
                        principalTable: "Config",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Both Domain and Region are required text; nothing keeps a region unique within one
            // Config.
            migrationBuilder.CreateTable(
                name: "PushServer",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConfigId = table.Column<int>(type: "INTEGER", nullable: false),
                    Domain = table.Column<string>(type: "TEXT", nullable: false),
                    Region = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is separate from ConfigId, so each Config can list any
                    // number of push servers.
                    table.PrimaryKey("PK_PushServer", x => x.Id);
                    // Deleting a Config row deletes its push servers, including when that delete
                    // is itself a cascade from the SIPAccounts row named in brandProfileId.
                    table.ForeignKey(
                        name: "ConfigPushservers_FK",
                        column: x => x.ConfigId,
                        principalTable: "Config",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not index foreign key columns on its own. Each of these indexes keeps
            // cascading deletes and parent-to-child lookups from scanning the whole child table.
            migrationBuilder.CreateIndex(
                name: "IX_AudioCodecView_AudioProfileId",
                table: "AudioCodecView",
                column: "AudioProfileId");

            // Without this index, deleting a contact would scan all of BLFInfo to find its rows.
            migrationBuilder.CreateIndex(
                name: "IX_BLFInfo_PersonModelId",
                table: "BLFInfo",
                column: "PersonModelId");

            // This supports loading all the detail rows of one call summary.
            migrationBuilder.CreateIndex(
                name: "IX_CallDetail_CallSummaryId",
                table: "CallDetail",
                column: "CallSummaryId");

            // Because ContactId is nullable, rows without a contact are indexed too, under NULL.
            migrationBuilder.CreateIndex(
                name: "IX_CallSummaries_ContactId",
                table: "CallSummaries",
                column: "ContactId");

            // Deleting an account checks Config through this index before it cascades.
            migrationBuilder.CreateIndex(
                name: "IX_Config_brandProfileId",
                table: "Config",
                column: "brandProfileId");

            // This supports loading an account's dial rules.
            migrationBuilder.CreateIndex(
                name: "IX_DialRule_DialRuleProfileId",
                table: "DialRule",
                column: "DialRuleProfileId");

            // This supports loading a Config's help links.
            migrationBuilder.CreateIndex(
                name: "IX_HelpLink_ConfigId",
                table: "HelpLink",
                column: "ConfigId");

            // This supports loading a message's error rows.
            migrationBuilder.CreateIndex(
                name: "IX_MessageError_TextMessageId",
                table: "MessageError",
                column: "TextMessageId");

            // This supports loading a contact's detail rows.
            migrationBuilder.CreateIndex(
                name: "IX_PersonDetail_PersonModelId",
                table: "PersonDetail",
                column: "PersonModelId");

            // This supports loading a contact's group memberships.
            migrationBuilder.CreateIndex(
                name: "IX_PersonGroup_GroupPersonModelId",
                table: "PersonGroup",
                column: "GroupPersonModelId");

            // This supports loading a Config's push servers.
            migrationBuilder.CreateIndex(
                name: "IX_PushServer_ConfigId",
                table: "PushServer",
                column: "ConfigId");

            // This supports loading a Preferences row's shortcut keys.
            migrationBuilder.CreateIndex(
                name: "IX_ShortcutKey_PreferencesId",
                table: "ShortcutKey",
                column: "PreferencesId");

            // This is the only index on a foreign key that has no cascade behind it.
            migrationBuilder.CreateIndex(
                name: "IX_SIPAccounts_ConfigId",
                table: "SIPAccounts",
                column: "ConfigId");

            // This supports loading a summary's messages.
            migrationBuilder.CreateIndex(
                name: "IX_TextMessage_MessageSummaryId",
                table: "TextMessage",
                column: "MessageSummaryId");

            // This supports loading a summary's number details.
            migrationBuilder.CreateIndex(
                name: "IX_TextMessageNumberDetail_MessageSummaryId",
                table: "TextMessageNumberDetail",
                column: "MessageSummaryId");

            // Up ends with this index. Any later change to these tables belongs in a new
            // migration.
            migrationBuilder.CreateIndex(
                name: "IX_VideoCodecView_VideoProfileId",
                table: "VideoCodecView",
                column: "VideoProfileId");
        }

        /// <summary>
        /// Down reverts to an empty database and discards every row in these tables. Tables whose
        /// rows refer to others are dropped before the tables they refer to.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // BLFInfo has no dependents, so it can go first.
            migrationBuilder.DropTable(
                name: "BLFInfo");

            // Codec, dial rule and video codec tables are dropped well before SIPAccounts, their
            // principal.
            migrationBuilder.DropTable(
                name: "AudioCodecView");

            // CallDetail must go before CallSummaries.
            migrationBuilder.DropTable(
                name: "CallDetail");

            // DialRule has no dependents of its own.
            migrationBuilder.DropTable(
                name: "DialRule");

            // Groups has no constraints in either direction, so its position in this order is
            // free.
            migrationBuilder.DropTable(
                name: "Groups");

            // HelpLink and PushServer are dropped before Config.
            migrationBuilder.DropTable(
                name: "HelpLink");

            // MessageError is dropped before TextMessage.
            migrationBuilder.DropTable(
                name: "MessageError");

            // PersonDetail is dropped before PersonModels.
            migrationBuilder.DropTable(
                name: "PersonDetail");

            // PersonGroup is dropped before PersonModels.
            migrationBuilder.DropTable(
                name: "PersonGroup");

            // This removes the last table that depends on Config except SIPAccounts.
            migrationBuilder.DropTable(
                name: "PushServer");

            // ShortcutKey is dropped before Preferences.
            migrationBuilder.DropTable(
                name: "ShortcutKey");

            // TextMessageNumberDetail is dropped before MessageSummaries.
            migrationBuilder.DropTable(
                name: "TextMessageNumberDetail");

            // This removes the last codec table that hangs off SIPAccounts.
            migrationBuilder.DropTable(
                name: "VideoCodecView");

            // CallSummaries is dropped after CallDetail and before PersonModels, the table it
            // points at.
            migrationBuilder.DropTable(
                name: "CallSummaries");

            // TextMessage is dropped after MessageError and before MessageSummaries.
            migrationBuilder.DropTable(
                name: "TextMessage");

            // Config goes before SIPAccounts, the table its brandProfileId points at.
            migrationBuilder.DropTable(
                name: "Config");

            // The device-selection columns go with this table, since they live in it.
            migrationBuilder.DropTable(
                name: "Preferences");

            // Every table pointing at PersonModels is gone by this point.
            migrationBuilder.DropTable(
                name: "PersonModels");

            // Both of its dependent tables are gone by this point.
            migrationBuilder.DropTable(
                name: "MessageSummaries");

            // SIPAccounts is dropped last, after every table whose rows point at it.
            migrationBuilder.DropTable(
                name: "SIPAccounts");
        }
    }
}
