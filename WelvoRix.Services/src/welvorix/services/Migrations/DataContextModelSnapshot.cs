/*
 * Describes the complete database model for DataContext: every entity with its columns and SQLite
 * storage types, keys, indexes, relationships and owned types. When a new migration is added, EF
 * Core compares the current model built from DataContext with this description and emits only the
 * differences, so editing it by hand changes what the next migration will create, alter or drop.
 * BuildModel makes three passes over the same entity names. The first declares properties, keys,
 * indexes and table names; the second declares each relationship from its dependent side plus the
 * owned device selections; the third names the collection navigations on the principal side.
 * Entities and properties are addressed by name strings rather than lambdas, so the description
 * records the model as stated here, apart from the current class definitions.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using WelvoRix.Services;

#nullable disable

namespace WelvoRix.Services.Migrations
{
    [DbContext(typeof(DataContext))]
    partial class DataContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core calls this to obtain the snapshot model, for example when a migration is added.
        /// It only records configuration on modelBuilder and touches no database. Calling Entity
        /// again for a name already seen adds to that entity's configuration rather than replacing
        /// it, which is what allows the three-pass layout below.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Stores the product version as a model annotation. It is metadata only and produces
            // no table, column or constraint.
            modelBuilder.HasAnnotation("ProductVersion", "5.0.3");

            // Each row is one audio codec entry belonging to a Profile. SequenceNo is a plain
            // integer with no index and no uniqueness rule, so ordering and duplicate numbers are
            // left to the code that reads and writes these rows.
            modelBuilder.Entity("WelvoRix.Core.AudioCodecView", b =>
                {
                    // The int key is generated on add: an entity saved with Id 0 gets its value
                    // from SQLite's integer primary key. Every entity below that has an Id key
                    // follows the same pattern, so code should never assign these keys itself.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AudioProfileId is the foreign key to Profile, and it is non-nullable, so a
                    // codec row cannot exist without a profile. The relationship and its delete
                    // rule are declared in the second pass.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // bool properties are stored in INTEGER columns, holding 0 for false and 1 for
                    // true under the SQLite provider.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes this a NOT NULL column, so saving a null CodecName fails.
                    // An empty string is still accepted, because no length or content rule is
                    // declared.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // An index on the foreign key column speeds loading all codecs of one profile.
                    // It is not unique, so one profile can own many codec rows.
                    b.HasIndex("AudioProfileId");

                    b.ToTable("AudioCodecView");
                });

            // Each CallDetail row is one record attached to a CallSummary. Its lowercase property
            // names become the column names unchanged, so queries and raw SQL must use them with
            // that exact spelling.
            modelBuilder.Entity("WelvoRix.Core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // CallSummaryId is a required foreign key. Its rows are removed together with
                    // their summary through the cascade rule set in the second pass.
                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // ContactIdentifier is a Guid stored as TEXT and takes part in no relationship
                    // here. Nothing in the model keeps it consistent with
                    // PersonModel.ContactIdentifier.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // callId, callType and profileId are plain integers with no foreign key or
                    // check constraint, so the database accepts any int value in them.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    // Required strings here, such as endCallState and forwardNumber, become NOT
                    // NULL columns. A call with nothing to record in them must store an empty
                    // string rather than null.
                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime values are stored as TEXT by the SQLite provider, so sorting and
                    // range filters on endDate and startdate compare the stored text form.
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

                    // recordFile is a flag kept apart from recordFileName. The file name column is
                    // still NOT NULL when the flag is false, so a call without a recording must
                    // store some non-null name value.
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

                    // Non-unique index on the foreign key, used when loading all details of one
                    // summary.
                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // CallSummary rows are stored in the CallSummaries table. Unlike most strings in this
            // model, Name and Number are not marked required, so both columns allow null.
            modelBuilder.Entity("WelvoRix.Core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId is int?, which is what makes the link to PersonModel optional: a
                    // summary can be saved with no contact at all.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    // This Guid is separate from ContactId and is not a foreign key. A summary can
                    // carry both, and the database does not check that they identify the same
                    // person.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // Date is a DateTime stored as TEXT, following the same storage rule as the
                    // dates on CallDetail.
                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    // Type is an int with no check constraint, so any value the caller writes is
                    // stored as it is.
                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Index on the optional foreign key. Rows with a null ContactId are allowed
                    // and are still indexed.
                    b.HasIndex("ContactId");

                    b.ToTable("CallSummaries");
                });

            // Config rows hold application, branding and provisioning settings in one wide table.
            // The entity has no foreign key of its own; HelpLink and PushServer rows point to it
            // instead.
            modelBuilder.Entity("WelvoRix.Core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] properties map to BLOB and are not marked required, so AboutImage,
                    // IncallImage and LogoImage may each be null.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    // Colour strings such as CallBtnColor and ThemeColor are required TEXT with no
                    // format rule, so any non-null string is stored.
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

                    // brandedConfig and preconfiguredType are plain ints without a check
                    // constraint; what each value means is decided by the code that reads them.
                    b.Property<int>("brandedConfig")
                        .HasColumnType("INTEGER");

                    b.Property<string>("cloudid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("contactemail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Each bool option on Config is its own INTEGER column, and the model declares
                    // no rule linking one flag to another.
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

                    // The provisioning strings are all required. A Config with provisioning unused
                    // still has to store non-null values, for example empty strings.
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

                    // version is an ordinary int column, unrelated to the product version
                    // annotation recorded at the top of BuildModel.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // No HasIndex appears for Config, because it has no foreign key column that
                    // would get one.
                    b.ToTable("Config");
                });

            // Dial rules belong to a Profile. MatchPattern, PrefixAdd and PrefixRemove are all
            // required, so a rule that adds or removes nothing must store empty strings rather
            // than null.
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

                    // NewRule is a stored flag only; nothing in the model sets or clears it.
                    b.Property<bool>("NewRule")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PrefixAdd")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PrefixRemove")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Non-unique index used when loading all dial rules of one profile.
                    b.HasIndex("DialRuleProfileId");

                    b.ToTable("DialRule");
                });

            // Groups has no declared relationship to PersonGroup. PersonGroup stores a
            // GroupIdentifier Guid, but no foreign key ties it to this table, so deleting a group
            // leaves membership rows in place.
            modelBuilder.Entity("WelvoRix.Core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // No unique index is declared on GroupIdentifier, so the database allows two
                    // groups with the same identifier.
                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Groups");
                });

            // Each HelpLink belongs to a Config through ConfigId. Title and Link are required text
            // with no format rule.
            modelBuilder.Entity("WelvoRix.Core.HelpLink", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Required foreign key to Config. Deleting the Config deletes these rows
                    // through the cascade rule in the second pass.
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

            // MessageError rows record outcome codes for a TextMessage. Code and Error are stored
            // values only, with no constraint between them.
            modelBuilder.Entity("WelvoRix.Core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    // MessageId is a long. SQLite INTEGER holds 64-bit values, so the full long
                    // range fits. It is not a foreign key; the link to the message is
                    // TextMessageId.
                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError");
                });

            // MessageSummary rows are stored in the MessageSummaries table. Name and Text are
            // required, so a summary cannot be saved with either one null.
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

                    // Profile is a plain int with no foreign key to the SIPAccounts table, so the
                    // database does not check that the profile exists.
                    b.Property<int>("Profile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // newMsgCnt is a stored counter. Nothing in the model derives it from
                    // TextMessage rows, so it only changes when code writes it.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // Each PersonDetail is one contact detail of a PersonModel. DetailName and DetailType
            // are int columns whose values the model leaves unchecked.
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

                    // Required foreign key to PersonModel. The details are deleted with their
                    // person by cascade.
                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    // PrimaryDetail has no uniqueness rule, so the database allows several details
                    // of one person to be marked primary.
                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // PersonGroup links one person to a group. The person side is a real foreign key; the
            // group side is only the stored GroupIdentifier Guid.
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

                    // Non-unique index on the person foreign key, used when loading the groups of
                    // a person.
                    b.HasIndex("GroupPersonModelId");

                    b.ToTable("PersonGroup");
                });

            // PersonModel rows are stored in PersonModels. FirstName, LastName and Image are not
            // required, so a contact may have no name parts and no picture.
            modelBuilder.Entity("WelvoRix.Core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactIdentifier has no unique index here. CallDetail, CallSummary and
                    // TextMessageNumberDetail may hold Guids that refer to it, but none of them is
                    // tied to it by a constraint.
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

            // Preferences holds user settings. Its table also receives the columns of six owned
            // MediaDeviceInfo selections declared in the second pass.
            modelBuilder.Entity("WelvoRix.Core.Preferences", b =>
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

                    // customdns is a flag only; nameserver1 and nameserver2 stay NOT NULL whether
                    // or not it is set, so unused server fields still need a non-null value.
                    b.Property<bool>("customdns")
                        .HasColumnType("INTEGER");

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

                    // videoQuality is required free text with no list of allowed values declared.
                    b.Property<string>("videoQuality")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Preferences");
                });

            // The Profile entity is stored in a table named SIPAccounts, not Profiles, so raw SQL
            // and database tools must use that table name.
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

                    // As elsewhere, each bool option is its own INTEGER column, and the model
                    // declares no dependency between options.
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

                    // Config here is a bool column on Profile and has no relation to the Config
                    // entity.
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

                    // ProfileId is an ordinary int column separate from the Id key. Nothing
                    // declares it unique or links it to another table.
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

                    // RTPPortStart and RTPPortEnd are independent ints. The database does not
                    // check that the start is below the end or that either is a valid port number.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    // RegExpiry, SipPort and UdpInterval are plain ints with no range rule, so
                    // zero or negative values are stored as written.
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

                    // rinst is an int column kept apart from the required RInstance string; the
                    // model does not relate the two.
                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("stripDomain")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Table name for the Profile entity; the three child tables reference its Id
                    // through named foreign key constraints.
                    b.ToTable("SIPAccounts");
                });

            // PushServer rows belong to a Config. Domain and Region are required text, so neither
            // may be null.
            modelBuilder.Entity("WelvoRix.Core.PushServer", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Required foreign key to Config. Deleting the Config deletes its push servers
                    // by cascade.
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

            modelBuilder.Entity("WelvoRix.Core.ShortcutKey", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Action, ActionString and KeyCombination are required text. The Alt, Ctrl,
                    // Shift and Win flags are stored separately from KeyCombination, and nothing
                    // keeps the two forms consistent.
                    b.Property<string>("Action")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionString")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Alt")
                        .HasColumnType("INTEGER");

                    // A char is stored as TEXT holding a single character.
                    b.Property<char>("Character")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Ctrl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyCombination")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeyEnabled")
                        .HasColumnType("INTEGER");

                    // Required foreign key to Preferences. Shortcut keys are removed with their
                    // Preferences row.
                    b.Property<int>("PreferencesId")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Shift")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Win")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Non-unique index on the foreign key, used when loading all shortcut keys of
                    // one Preferences row.
                    b.HasIndex("PreferencesId");

                    b.ToTable("ShortcutKey");
                });

            // Each TextMessage belongs to a MessageSummary. Incoming is a flag, and Date is stored
            // as TEXT like the other DateTime columns.
            modelBuilder.Entity("WelvoRix.Core.TextMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Incoming")
                        .HasColumnType("INTEGER");

                    // Required foreign key to MessageSummary, which is the start of the chain of
                    // cascading deletes described in the second pass.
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

            // TextMessageNumberDetail rows list the numbers attached to a message summary.
            // ContactId here is a Guid, not an int foreign key as on CallSummary, so it refers to
            // a contact only by value, with no constraint.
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

                    // ProfileId is a plain int with no foreign key, like the profile fields on
                    // CallDetail and MessageSummary.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Non-unique index on the summary foreign key.
                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail");
                });

            // Video codec entries mirror AudioCodecView, but point to Profile through
            // VideoProfileId, so a profile's audio and video codec lists are kept in separate
            // tables.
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

            // Second pass: relationships declared from the dependent side. Configuring
            // AudioCodecView again adds to the properties set above rather than replacing them.
            modelBuilder.Entity("WelvoRix.Core.AudioCodecView", b =>
                {
                    // Required many-to-one from codec to Profile with cascade delete, so deleting
                    // a Profile deletes its audio codec rows. HasConstraintName fixes the
                    // constraint name that migrations emit.
                    b.HasOne("WelvoRix.Core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .HasConstraintName("AudioProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Records Summary-style navigation AudioProfile on the dependent; the matching
                    // collection CodecsWifiArray is confirmed on Profile in the third pass.
                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("WelvoRix.Core.CallDetail", b =>
                {
                    // Required link to CallSummary with cascade delete: removing a summary removes
                    // every CallDetail row that points to it.
                    b.HasOne("WelvoRix.Core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .HasConstraintName("Summary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Summary");
                });

            modelBuilder.Entity("WelvoRix.Core.CallSummary", b =>
                {
                    // Optional link with no OnDelete and no constraint name, so EF's defaults for
                    // optional relationships apply: deleting a PersonModel does not delete its
                    // call summaries, and EF sets ContactId to null on summaries it is tracking.
                    // WithMany() has no name, so PersonModel has no collection of summaries.
                    b.HasOne("WelvoRix.Core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId");

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("WelvoRix.Core.DialRule", b =>
                {
                    // Required link to Profile with cascade delete. Together with both codec
                    // links, deleting one Profile removes its dial rules, audio codecs and video
                    // codecs.
                    b.HasOne("WelvoRix.Core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .HasConstraintName("DialRuleProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DialRuleProfile");
                });

            modelBuilder.Entity("WelvoRix.Core.HelpLink", b =>
                {
                    // Required link to Config with cascade delete, using the collection name
                    // helplinks on the Config side.
                    b.HasOne("WelvoRix.Core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("Config_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("WelvoRix.Core.MessageError", b =>
                {
                    // Cascade from TextMessage to MessageError. Deletes chain: removing a
                    // MessageSummary deletes its TextMessage rows, and each of those deletes its
                    // MessageError rows, so one delete can clear three tables.
                    b.HasOne("WelvoRix.Core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .HasConstraintName("TextMsg_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("TextMsg");
                });

            modelBuilder.Entity("WelvoRix.Core.PersonDetail", b =>
                {
                    // Required link to PersonModel with cascade delete through the DetailPM_FK
                    // constraint.
                    b.HasOne("WelvoRix.Core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .HasConstraintName("DetailPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DetailPersonModel");
                });

            modelBuilder.Entity("WelvoRix.Core.PersonGroup", b =>
                {
                    // Cascade from PersonModel to PersonGroup. Deleting a person removes its
                    // details and memberships, but leaves Group rows untouched because no
                    // relationship reaches them.
                    b.HasOne("WelvoRix.Core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .HasConstraintName("GroupPM_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("GroupPersonModel");
                });

            // Preferences owns six MediaDeviceInfo selections. Each one is configured separately
            // because each needs its own set of columns in the same table.
            modelBuilder.Entity("WelvoRix.Core.Preferences", b =>
                {
                    // Table splitting: the owned type's key PreferencesId is the owner's key, so
                    // the data sits on the same Preferences row. Its columns take default names
                    // prefixed with the navigation name, for example
                    // CameraDeviceSelection_DeviceName.
                    b.OwnsOne("WelvoRix.Core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                        {
                            b1.Property<int>("PreferencesId")
                                .HasColumnType("INTEGER");

                            // DeviceName and UniqueId are required, and MediaIndex is an int with
                            // no range rule.
                            b1.Property<string>("DeviceName")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            b1.Property<int>("MediaIndex")
                                .HasColumnType("INTEGER");

                            b1.Property<string>("UniqueId")
                                .IsRequired()
                                .HasColumnType("TEXT");

                            // The key equals the owner's key, so there can be at most one camera
                            // selection for each Preferences row.
                            b1.HasKey("PreferencesId");

                            // Mapping to the owner's table name is what places these columns in
                            // Preferences instead of a separate table.
                            b1.ToTable("Preferences");

                            // The owner link uses the same PreferencesId as the key, which makes
                            // this a one-to-one dependent of Preferences.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same shape as the camera selection; only the navigation name, and with it
                    // the column prefix, differs.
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

                    // Same owned layout again, with columns prefixed by HeadsetRecordSelection.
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

                    // Same owned layout, with columns prefixed by OnRingPlayoutSelection.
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

                    // Same owned layout, with columns prefixed by SpeakerPlayoutSelection.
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

                    // Last of the six selections, with columns prefixed by SpeakerRecordSelection.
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

                    // The six owned navigations are marked required, so their DeviceName and
                    // UniqueId columns stay NOT NULL; a Preferences row without one of these
                    // selections cannot store nulls in those columns.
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

            modelBuilder.Entity("WelvoRix.Core.PushServer", b =>
                {
                    // Required link to Config with cascade delete under the name
                    // ConfigPushservers_FK. With the HelpLink link, deleting a Config removes both
                    // its help links and its push servers.
                    b.HasOne("WelvoRix.Core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .HasConstraintName("ConfigPushservers_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("WelvoRix.Core.ShortcutKey", b =>
                {
                    // Required link to Preferences with cascade delete, using the collection name
                    // ShortcutKeys on the Preferences side.
                    b.HasOne("WelvoRix.Core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .HasConstraintName("ShortcutKeys_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("WelvoRix.Core.TextMessage", b =>
                {
                    // Required link to MessageSummary with cascade delete, the first step of the
                    // message delete chain.
                    b.HasOne("WelvoRix.Core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummary_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("WelvoRix.Core.TextMessageNumberDetail", b =>
                {
                    // A second cascade from MessageSummary, so deleting a summary also removes its
                    // number details, alongside its messages.
                    b.HasOne("WelvoRix.Core.MessageSummary", "MsgSummary")
                        .WithMany("MessageNumbersList")
                        .HasForeignKey("MessageSummaryId")
                        .HasConstraintName("MsgSummaryTN_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("WelvoRix.Core.VideoCodecView", b =>
                {
                    // Required link to Profile with cascade delete through a separate foreign key
                    // from the audio codecs, under the constraint VideoProfile_FK.
                    b.HasOne("WelvoRix.Core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .HasConstraintName("VideoProfile_FK")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VideoProfile");
                });

            // Third pass: names the collection navigations on each principal. Each name must match
            // a WithMany name used above, or the model describes a different relationship.
            modelBuilder.Entity("WelvoRix.Core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config has two collections: help links and push servers, both filled through
            // ConfigId.
            modelBuilder.Entity("WelvoRix.Core.Config", b =>
                {
                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageSummary has two collections, each backed by its own MessageSummaryId foreign
            // key.
            modelBuilder.Entity("WelvoRix.Core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // PersonModel's collections hold its details and its group memberships. It has no
            // collection of call summaries, because that link was declared without one.
            modelBuilder.Entity("WelvoRix.Core.PersonModel", b =>
                {
                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // Preferences holds its shortcut keys as a collection. The owned device selections are
            // not listed here because they were declared as owned navigations.
            modelBuilder.Entity("WelvoRix.Core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile has three child collections, each removed by cascade when the profile is
            // deleted.
            modelBuilder.Entity("WelvoRix.Core.Profile", b =>
                {
                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // TextMessage's error rows form the last level of the cascade chain that starts at
            // MessageSummary.
            modelBuilder.Entity("WelvoRix.Core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
