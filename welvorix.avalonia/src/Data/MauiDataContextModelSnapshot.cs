/*
 * Holds the database model of MauiDataContext as it stood after the latest migration, written out
 * entity by entity. The migrations tooling compares the current model with this one to work out
 * what the next migration must change. BuildModel runs three passes over the same entity names.
 * The first sets columns, keys, indexes and table names. The second sets each dependent's foreign
 * key, delete rule and reference navigation, and the last sets the collection navigations on the
 * principals. Adding a migration rewrites this method, so hand edits here do not survive the next
 * one.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using welvorix.core;

#nullable disable

namespace welvorix.avalonia
{
    /// <summary>
    /// Ties this snapshot to MauiDataContext; the migrations tooling finds the snapshot for a
    /// context through this attribute, so another context would need a snapshot class of its own.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    class MauiDataContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// The ModelSnapshot base calls this to build its Model from the builder passed in. Calling
        /// Entity with a name that was already used reopens that same entity rather than making a
        /// second one, which is what lets the later passes add relationships and navigations to
        /// entities declared earlier.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "7.0.3");

            // Mapped by name as a string, so renaming or moving the CLR type in welvorix.core
            // without a migration leaves the snapshot pointing at a type that no longer matches.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // Id is the key of this table, as it is for every entity below.
                    // ValueGeneratedOnAdd means that a row inserted with Id left at the default 0
                    // gets its value from the database, so three new codecs saved with Id 0 come
                    // back with, for example, 1, 2 and 3. A non-zero Id set before the insert is
                    // sent to the database as given.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AudioProfileId is the foreign key to Profile that the relationship pass sets
                    // up below. It is an int, not an int?, so it can never be null and each codec
                    // row has to point at an existing Profile row.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // A bool is kept in an INTEGER column, with true written as 1 and false as 0.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL, so saving a codec whose CodecName is
                    // null fails when SaveChanges runs, not when the property is set.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // SequenceNo is a plain integer. The model puts no uniqueness or ordering rule
                    // on it, so two codecs of one Profile may share a number, and any ordering by
                    // it has to be done in the query.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // The index on the foreign key column speeds up loading a Profile's codecs and
                    // finding the child rows that a cascading delete of a Profile must remove.
                    b.HasIndex("AudioProfileId");

                    // The second argument is the schema, and null keeps the provider's default.
                    // Here the table is named after the entity, but that is not true everywhere:
                    // CallSummary, Group, MessageSummary, PersonModel and Profile map to tables
                    // with other names.
                    b.ToTable("AudioCodecView", (string)null);
                });

            // Same columns as AudioCodecView, but the foreign key is AudioProfileMobileId, so
            // these rows form a second, separate codec list on Profile, CodecsMobileArray, in a
            // table of their own.
            modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // This is a non-null int, which makes the link to Profile required, as it is
                    // for AudioProfileId above.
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

                    // This index on the foreign key serves the Profile lookup and the cascading
                    // delete in the same way as the index on AudioProfileId.
                    b.HasIndex("AudioProfileMobileId");

                    b.ToTable("AudioMobileCodecView", (string)null);
                });

            // Each CallDetail row hangs off one CallSummary through CallSummaryId and is removed
            // together with it by the cascade set in the relationship pass.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // ContactIdentifier is a Guid kept in a TEXT column. No relationship is
                    // declared on it, so the database does not check it against
                    // PersonModel.ContactIdentifier.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // Column names come straight from the property names, lowercase ones included,
                    // so renaming a property such as callId renames its column in the next
                    // migration.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime values go into a TEXT column, so the provider turns them into a
                    // string when writing and parses them back when reading.
                    b.Property<DateTime>("endDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("filePlaying")
                        .HasColumnType("INTEGER");

                    // forwardNumber is required even though forwarded is a separate flag, so a
                    // call that was not forwarded still has to store a non-null value here, such
                    // as an empty string.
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

                    // profileId is a plain integer with no foreign key, unlike CallSummaryId.
                    // Deleting a Profile therefore leaves these rows untouched and does not check
                    // that a matching Profile exists.
                    b.Property<int>("profileId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("recordFile")
                        .HasColumnType("INTEGER");

                    // recordFileName is NOT NULL whatever the value of recordFile, so a call that
                    // was not recorded still needs a non-null name here.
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

                    // This index on CallSummaryId serves both loading CallDetailList and the
                    // cascading delete from CallSummary.
                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail", (string)null);
                });

            // This entity is stored in a table named CallSummaries, not CallSummary, so raw SQL
            // against it must use the table name given at the end of this block.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId is a nullable int, which makes the Contact link optional. The
                    // delete rule in the relationship pass sets it back to null when the
                    // PersonModel it points at is deleted.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    // A nullable Guid in a TEXT column. It is not part of any relationship, so it
                    // stays as it is when ContactId is cleared.
                    b.Property<Guid?>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Name and Number have no IsRequired, so unlike most strings in this model
                    // their columns accept null.
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ContactId");

                    // The plural table name differs from the entity name, which matters to any raw
                    // SQL or hand-written migration.
                    b.ToTable("CallSummaries", (string)null);
                });

            // Config is stored as one wide table of flat columns: colours, images, provisioning
            // and push settings, and flags. HelpLink, PushServer and Profile rows point back to it
            // through ConfigId.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AboutImage, IncallImage and LogoImage are byte arrays in BLOB columns
                    // without IsRequired, so each of them may be null.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    b.Property<string>("CallBtnColor")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DeviceToken is the only property in this model with a maximum length. The
                    // limit of 5000 is kept in the model metadata, while the column type stays
                    // TEXT.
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

                    // Every bool in Config is stored as a 0 or 1 integer and is NOT NULL, because
                    // bool is not nullable.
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

                    // incomingCallMode is a required string. The model puts no check on which
                    // values are allowed, so any non-null text is accepted.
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
                    // so it is the only one of them whose column takes null.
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

                    // version is a plain int column and not a concurrency token, so EF does not
                    // compare it when updating a Config row.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Config has no foreign key of its own; in this model it only ever acts as a
                    // principal.
                    b.ToTable("Config", (string)null);
                });

            // Each DialRule belongs to one Profile through DialRuleProfileId and is deleted
            // together with that Profile.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DialRuleProfileId")
                        .HasColumnType("INTEGER");

                    // MatchPattern is stored as plain text. Nothing in the model checks its
                    // format, so a value is only tested by whatever code later reads it.
                    b.Property<string>("MatchPattern")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("NewRule")
                        .HasColumnType("INTEGER");

                    // PrefixAdd and PrefixRemove are both required, so a rule that adds or removes
                    // nothing stores empty strings here rather than null.
                    b.Property<string>("PrefixAdd")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PrefixRemove")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("DialRuleProfileId");

                    b.ToTable("DialRule", (string)null);
                });

            // Group takes part in no relationship in this model. PersonGroup refers to groups only
            // through matching GroupIdentifier values, and the database does not enforce that
            // match.
            modelBuilder.Entity("welvorix.core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // GroupIdentifier has no unique index, so two Group rows with the same Guid
                    // are not rejected by the database.
                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The entity is stored in a table named Groups.
                    b.ToTable("Groups", (string)null);
                });

            modelBuilder.Entity("welvorix.core.HelpLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ConfigId is a non-null int, so each HelpLink needs an existing Config row
                    // and is deleted with it.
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

                    b.ToTable("HelpLink", (string)null);
                });

            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Code, Error and MessageId describe a single outcome for the TextMessage this
                    // row points at. One message may have several such rows, because nothing in
                    // the model limits the count.
                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    // MessageId is a long. It uses the same INTEGER column type as the int fields,
                    // so values beyond the int range fit here without any change to the schema.
                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    // TextMessageId is the required foreign key behind the cascade from
                    // TextMessage to MessageError.
                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError", (string)null);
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

                    // Profile is a plain int column, not a relationship to the Profile entity, so
                    // deleting a Profile leaves message summaries in place.
                    b.Property<int>("Profile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // newMsgCnt is a stored counter. Nothing in the model keeps it in step with
                    // the number of rows in MessageList, so the code that writes it must keep it
                    // current.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // The entity is stored in a table named MessageSummaries.
                    b.ToTable("MessageSummaries", (string)null);
                });

            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Detail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DetailName and DetailType are plain integers with no check constraint, so
                    // any int value is stored as given.
                    b.Property<int>("DetailName")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DetailType")
                        .HasColumnType("INTEGER");

                    // PersonModelId is the required foreign key behind the cascade that removes a
                    // person's details together with the person.
                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    // No constraint limits a PersonModel to a single PrimaryDetail row, so several
                    // details of one person may all be marked true.
                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail", (string)null);
                });

            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    // GroupPersonModelId is the required foreign key to PersonModel.
                    // GroupIdentifier above is only a value copied from Group and has no link
                    // behind it.
                    b.Property<int>("GroupPersonModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("GroupPersonModelId");

                    b.ToTable("PersonGroup", (string)null);
                });

            // PersonModel is the principal for PersonDetail, PersonGroup and BLFInfo, which are
            // all deleted with it. It is also the principal for CallSummary, whose rows are kept
            // and only lose their link.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AndroidId is required, while FirstName, LastName, RemoteChecksum and
                    // RemoteContactId are not, so a contact row can exist with no name but not
                    // without an AndroidId value.
                    b.Property<string>("AndroidId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("BusyLamp")
                        .HasColumnType("INTEGER");

                    // ContactIdentifier has no unique index, so the database does not stop two
                    // contacts from sharing one Guid.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Favorite")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT");

                    // Image is a nullable BLOB, so a contact without a picture simply stores null.
                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteChecksum")
                        .HasColumnType("TEXT");

                    b.Property<string>("RemoteContactId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The entity is stored in a table named PersonModels.
                    b.ToTable("PersonModels", (string)null);
                });

            // Preferences holds flat settings columns here. The relationship pass then adds six
            // owned MediaDeviceInfo values, which are stored in this same table.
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

                    // TelecomMode, incomingCallsMode, language and videoQuality are required
                    // strings with no check on their values, so any non-null text is stored as
                    // given.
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

                    b.Property<bool>("licensed")
                        .HasColumnType("INTEGER");

                    // nameserver1 and nameserver2 are required even when customdns is false, so a
                    // row that does not use them still needs non-null values here.
                    b.Property<string>("nameserver1")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("nameserver2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // nonVoIPdeviceToken and resolvedpush are NOT NULL, so a value that is not
                    // known yet has to be saved as an empty string, never null.
                    b.Property<string>("nonVoIPdeviceToken")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("playRingtone")
                        .HasColumnType("INTEGER");

                    b.Property<string>("resolvedpush")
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

                    b.ToTable("Preferences", (string)null);
                });

            // Profile is stored in a table named SIPAccounts, as set at the end of this block. EF
            // queries use the entity name, but raw SQL must use SIPAccounts.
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

                    // Config (a bool) and ConfigId (an int?) are two separate columns. The bool is
                    // an ordinary flag, and only ConfigId takes part in the optional link to a
                    // Config row declared later.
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

                    // ProfileId is an ordinary column separate from the key Id. No relationship
                    // uses it, so the database does not check its value.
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

                    // PushProxy and PushRegistrationMode are the only strings in Profile without
                    // IsRequired, so they are the only ones whose columns take null.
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

                    // RTPPortEnd and RTPPortStart are plain ints. No check constraint keeps the
                    // start below the end or inside the valid port range, so any int is accepted.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RegCallId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RegExpiry, SipPort and UdpInterval are ints with no range check at the
                    // database level.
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

                    // Property names are listed in ordinal order, uppercase before lowercase,
                    // which is why active and the other lowercase names come after VoicemailNo.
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

                    // registerCseq and rinst are plain int columns, and nothing in the model
                    // limits their values.
                    b.Property<int>("registerCseq")
                        .HasColumnType("INTEGER");

                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("stripDomain")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // The index on ConfigId serves the Config to brandProfile navigation.
                    b.HasIndex("ConfigId");

                    b.ToTable("SIPAccounts", (string)null);
                });

            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ConfigId is a non-null int, so each PushServer belongs to one Config and is
                    // deleted with it.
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

                    b.ToTable("PushServer", (string)null);
                });

            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Action is required while ActionString is not, so a shortcut row may leave
                    // ActionString null.
                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionString")
                        .HasColumnType("TEXT");

                    // Alt, Ctrl, Shift and Win are stored as 0 or 1. KeyCombination is a separate
                    // required string, so nothing in the database keeps it in line with these
                    // flags and Character.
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

                    // PreferencesId is the required foreign key behind the cascade from
                    // Preferences to ShortcutKey.
                    b.Property<int>("PreferencesId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Shift")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Win")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PreferencesId");

                    b.ToTable("ShortcutKey", (string)null);
                });

            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Incoming is a 0 or 1 flag. Like every other bool in this model, it cannot be
                    // null.
                    b.Property<bool>("Incoming")
                        .HasColumnType("INTEGER");

                    // MessageSummaryId is the required foreign key behind the cascade from
                    // MessageSummary to TextMessage.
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

                    b.ToTable("TextMessage", (string)null);
                });

            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId here is a nullable Guid in a TEXT column with no relationship.
                    // That differs from CallSummary.ContactId, which is an int foreign key to
                    // PersonModel.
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

                    // ProfileId is a plain int with no foreign key, so deleting a Profile does not
                    // touch these rows.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail", (string)null);
                });

            // Same columns as AudioCodecView, but the foreign key is VideoProfileId, so each
            // Profile gets a separate list of video codecs, VideoCodecsWifiArray.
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

                    b.ToTable("VideoCodecView", (string)null);
                });

            // The fourth codec table. VideoProfileMobileId links it to Profile, giving the list
            // VideoCodecsMobileArray.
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

                    b.ToTable("VideoMobileCodecView", (string)null);
                });

            // Every string column in BLFInfo lacks IsRequired, so each of them may be null. State
            // is kept as a plain int.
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

                    // PersonModelId is the required foreign key that ties each BLFInfo row to one
                    // contact.
                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Remote")
                        .HasColumnType("TEXT");

                    b.Property<int>("State")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    // The table is named after the entity, and like the others it uses the default
                    // schema.
                    b.ToTable("BLFInfo", (string)null);
                });

            // The relationship pass reopens each dependent entity by name. Each block declares one
            // many-to-one link, its delete rule and the reference navigation on the dependent
            // side.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // A required many-to-one link: each AudioCodecView needs a Profile, reached
                    // through AudioProfile, and the Profile lists them in CodecsWifiArray. Because
                    // of the cascade, deleting a Profile that has 5 such rows also deletes those 5
                    // rows. AudioProfile_FK is the name of the database constraint, so a different
                    // name in the current model would make a migration drop and recreate it.
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .HasConstraintName("AudioProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Records AudioProfile as the navigation property on the dependent side of
                    // this link.
                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("welvorix.core.AudioMobileCodecView", b =>
                {
                    // The same rule as for AudioProfile, but through AudioProfileMobileId into
                    // CodecsMobileArray. Deleting a Profile clears both codec tables.
                    b.HasOne("welvorix.core.Profile", "AudioProfileMobile")
                        .WithMany("CodecsMobileArray")
                        .HasForeignKey("AudioProfileMobileId")
                        .HasConstraintName("AudioProfileMobile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("AudioProfileMobile");
                });

            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    // Deleting a CallSummary cascades to its details, so a summary with 3
                    // CallDetail rows leaves none behind.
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
                    // WithMany() has no name, so PersonModel has no collection of its call
                    // summaries and the link is only reachable from CallSummary.Contact. SetNull
                    // keeps the summaries of a deleted contact and clears their ContactId. No
                    // constraint name is given, so the provider's default name applies. Without
                    // IsRequired the link is optional, which matches ContactId being an int?.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // Deleting a Profile also deletes all of its DialRules through the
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
                    // HelpLink, PushServer, ShortcutKey and Profile each call their reference
                    // navigation Parent. Here it points at Config and is paired with
                    // Config.helplinks, which are deleted with their Config.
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
                    // This gives a cascade over two levels. Deleting a MessageSummary removes its
                    // TextMessages, and each of those removes its MessageErrors. For example, a
                    // summary with 2 messages holding 1 error each deletes 1 + 2 + 2 = 5 rows, not
                    // counting any TextMessageNumberDetail rows.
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
                    // Deleting a PersonModel removes every PersonDetail in its ContactDetails.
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
                    // Deleting a PersonModel removes its PersonGroup rows, while the Group rows
                    // themselves stay, because no relationship connects them.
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
                    // An owned MediaDeviceInfo stored inside the Preferences table. By EF's
                    // default naming, its columns take the navigation name as a prefix, such as
                    // CameraDeviceSelection_DeviceName, and live in the owner's row.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                        {
                            // PreferencesId is both the key and the foreign key of the owned
                            // value. It equals the owning Preferences.Id and shares that column,
                            // so there is at most one CameraDeviceSelection for each Preferences
                            // row.
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            // DeviceName and UniqueId are required inside the owned value, while
                            // MediaIndex is a plain int with no range check.
                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.HasKey("PreferencesId");

                            // Naming the owner's table here is what makes this value share the
                            // Preferences row instead of getting a table of its own.
                            b1.ToTable("Preferences");

                            // Ties the owned value back to its owner through the shared
                            // PreferencesId key.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // The same layout as CameraDeviceSelection. Its columns carry the
                    // HeadsetPlayoutSelection prefix, so changing this navigation name would
                    // rename those columns.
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

                    // The third owned device choice, with the same shape and shared key. Its
                    // columns carry the HeadsetRecordSelection prefix.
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

                    // The fourth owned device choice. OnRingPlayoutSelection is stored next to the
                    // others in the Preferences row.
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

                    // The fifth owned device choice, with columns prefixed
                    // SpeakerPlayoutSelection.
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

                    // The sixth owned device choice, with columns prefixed SpeakerRecordSelection.
                    // Together the six add their columns to the one Preferences table.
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

                    // These six navigations are required, so every Preferences row is expected to
                    // carry all six device selections. That is why their required owned columns
                    // can be NOT NULL; an owned value left null does not fit this model.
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

            // An optional link: ConfigId is an int?, and no IsRequired, OnDelete or constraint
            // name is set, so EF's default for optional links (ClientSetNull) applies. Deleting a
            // Config clears ConfigId only on Profiles the context has loaded, and the database
            // constraint itself takes no action.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("brandProfile")
                        .HasForeignKey("ConfigId");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.PushServer", b =>
                {
                    // Each PushServer is deleted with its Config through ConfigPushservers_FK,
                    // which fills the pushservers collection.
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
                    // Deleting a Preferences row removes its ShortcutKeys. The owned device
                    // selections go with it anyway, because they share the row.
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
                    // MsgSummary_FK is the first level of the cascade from MessageSummary
                    // described at the MessageError link.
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
                    // This entity also calls its navigation MsgSummary, but it fills
                    // MessageNumbersList under its own constraint name, MsgSummaryTN_FK, so the
                    // two foreign keys stay apart in migrations.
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
                    // Deleting a Profile removes its VideoCodecView rows through VideoProfile_FK.
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .HasConstraintName("VideoProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfile");
                });

            modelBuilder.Entity("welvorix.core.VideoMobileCodecView", b =>
                {
                    // VideoProfileMobile_FK completes the four codec tables, all of which are
                    // cleared when their Profile is deleted.
                    b.HasOne("welvorix.core.Profile", "VideoProfileMobile")
                        .WithMany("VideoCodecsMobileArray")
                        .HasForeignKey("VideoProfileMobileId")
                        .HasConstraintName("VideoProfileMobile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfileMobile");
                });

            modelBuilder.Entity("welvorix.core.BLFInfo", b =>
                {
                    // Deleting a PersonModel removes its BusyLampInfo rows through BLFInfo_FK.
                    b.HasOne("welvorix.core.PersonModel", "BLFPersonModel")
                        .WithMany("BusyLampInfo")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("BLFInfo_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("BLFPersonModel");
                });

            // The last pass records the collection navigations on the principal side named in the
            // WithMany calls above, so the snapshot holds both ends of each link. CallDetailList
            // is the list of details under one summary.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    // brandProfile is the end of the optional Profile link, while helplinks and
                    // pushservers belong to links that cascade.
                    b.Navigation("brandProfile");

                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    // MessageSummary has two collections, MessageList and MessageNumbersList, and
                    // both are removed when the summary is deleted.
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    // PersonModel has three collections. No collection is declared for
                    // CallSummary, because that link was set with an unnamed WithMany().
                    b.Navigation("BusyLampInfo");

                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    // ShortcutKeys is the only collection navigation on Preferences; the six
                    // device selections are owned references, not collections.
                    b.Navigation("ShortcutKeys");
                });

            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    // These are the five collections that cascade from Profile. Four hold codec
                    // lists and one holds DialRules.
                    b.Navigation("CodecsMobileArray");

                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsMobileArray");

                    b.Navigation("VideoCodecsWifiArray");
                });

            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    // MessageErrors is the collection end of the link from MessageError to
                    // TextMessage, the second level of the message cascade.
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
