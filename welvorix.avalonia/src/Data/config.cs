/*
 * Holds one Entity Framework Core schema migration for MauiDataContext, which removes the
 * brandProfileId column from the Config table. Up drops that column. Down adds it back as a
 * nullable INTEGER column, so the two are inverse in shape, but any values the column held are
 * lost once Up has run. BuildTargetModel records the whole entity model as it stands after Up,
 * naming every entity, relationship and owned type by string rather than by CLR type. Because of
 * that, the snapshot stays readable even if the entity classes later change shape. The attributes
 * bind the class to its context and give it the id that ordering and the migrations history rely
 * on.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace welvorix.avalonia
{
    /// <summary>
    /// Ties the migration to MauiDataContext. EF Core lists and applies it only when migrating that
    /// context, which keeps it apart from the migration set of any other context in the assembly.
    /// </summary>
    [DbContext(typeof(MauiDataContext))]
    [Migration("20210303165627_config")]
    public class config : Migration
    {
        /// <summary>
        /// Runs when migrating forward past this id. It is a single schema operation with no data
        /// copy, so nothing elsewhere reads brandProfileId to move its values before they vanish.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both name and table must match the stored schema exactly. The table string here is
            // the same "Config" that the target model maps the Config entity to further down.
            // Every value in the column is discarded, and Down cannot bring those values back.
            migrationBuilder.DropColumn(name: "brandProfileId", table: "Config");
        }

        /// <summary>
        /// Runs when the database is migrated back to an earlier id. It restores only the column's
        /// shape, not its former contents.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // nullable: true lets rows that already exist when Down runs take NULL, so no default
            // value is needed. For example, a Config table holding two rows ends Down with
            // brandProfileId NULL in both. A non-nullable column added this way would need a
            // default to fill those rows.
            migrationBuilder.AddColumn<Int32>(name: "brandProfileId", table: "Config", type: "INTEGER", nullable: true);
        }

        /// <summary>
        /// Describes the model after Up, using string entity names and explicit store types. Each
        /// Entity block below either declares columns and keys, or, further on, relationships and
        /// inverse navigations. EF Core merges repeated Entity calls that use the same name into
        /// one entity.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "5.0.3");

            // Rows that belong to a Profile through AudioProfileId. The relationship itself is
            // declared in the second group of Entity blocks, after all entities have their
            // columns.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // ValueGeneratedOnAdd lets the store assign the key on insert, so new objects
                    // are added with Id left at its default. Every entity in this model declares
                    // its Id this way.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Foreign key to Profile.Id. It is a non-nullable int, so each row must
                    // reference an existing profile once the constraint is enforced.
                    b.Property<int>("AudioProfileId")
                        .HasColumnType("INTEGER");

                    // Bools are kept with store type INTEGER. The same mapping recurs for every
                    // bool property in this model.
                    b.Property<bool>("CodecEnabled")
                        .HasColumnType("INTEGER");

                    // IsRequired makes the column NOT NULL. String properties without it, such as
                    // CallSummary.Name, accept null.
                    b.Property<string>("CodecName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A plain INTEGER column. The model declares no index, uniqueness or check on
                    // it, so any order it carries is kept only by code that writes it.
                    b.Property<int>("SequenceNo")
                        .HasColumnType("INTEGER");

                    // Id is the single-column primary key. The key and its generated values come
                    // from the Id property above.
                    b.HasKey("Id");

                    // A non-unique index on the foreign key. It speeds up loading a profile's
                    // codec rows and the cascade deletes declared later.
                    b.HasIndex("AudioProfileId");

                    // Table name used in SQL. Entity blocks with ToTable map to names that
                    // sometimes differ from the entity name, as with CallSummaries below.
                    b.ToTable("AudioCodecView");
                });

            // One row per call leg or event grouped under a CallSummary through CallSummaryId.
            // Most of its string columns are required, so inserts must supply non-null values for
            // each one.
            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Required foreign key to CallSummary. Deleting the summary cascades to its
                    // detail rows, as configured further down.
                    b.Property<int>("CallSummaryId")
                        .HasColumnType("INTEGER");

                    // A Guid kept as TEXT. No relationship uses it, so matching it to a
                    // PersonModel.ContactIdentifier happens only in application code, with no
                    // constraint in the store.
                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    // callId is an ordinary column separate from the Id key. Nothing in the model
                    // links it to another table or requires it to be unique.
                    b.Property<int>("callId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("callType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("endCallState")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DateTime is kept with store type TEXT and is non-nullable. A row saved
                    // without setting it stores the default DateTime value rather than NULL.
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

                    // profileId has no relationship configured, so the store holds no foreign key
                    // here. Deleting a Profile leaves these rows and their profileId values
                    // unchanged.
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

                    // The start timestamp is also TEXT and non-nullable. The model places no check
                    // tying it to endDate.
                    b.Property<DateTime>("startdate")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Index backing the CallSummaryId foreign key and its cascade delete.
                    b.HasIndex("CallSummaryId");

                    b.ToTable("CallDetail");
                });

            // A call summary optionally linked to a PersonModel through ContactId, and the parent
            // of CallDetail rows.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // int? makes ContactId an optional foreign key. A summary for an unknown
                    // caller keeps NULL here while ContactIdentifier still holds a Guid.
                    b.Property<int?>("ContactId")
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    // Name and Number lack IsRequired, so unlike the CallDetail strings they may
                    // be NULL in the table.
                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .HasColumnType("TEXT");

                    // Type is stored as a bare INTEGER with no range constraint, so any int the
                    // code writes is accepted.
                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("ContactId");

                    // The table name is plural while the entity name is singular. Raw SQL must use
                    // CallSummaries.
                    b.ToTable("CallSummaries");
                });

            // The Config entity as it stands after Up. brandProfileId is absent here, matching the
            // column that Up drops; if the two drifted apart, the recorded target model would no
            // longer describe the schema Up produces.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // byte[] maps to BLOB. With no IsRequired, the image columns are nullable, so
                    // a config without an image stores NULL.
                    b.Property<byte[]>("AboutImage")
                        .HasColumnType("BLOB");

                    // Colour and text settings in this entity are required strings, so a row
                    // cannot be saved while any of them is null.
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

                    // brandedConfig is a plain INTEGER. No relationship is declared on it, so it
                    // references nothing at the store level.
                    b.Property<int>("brandedConfig")
                        .HasColumnType("INTEGER");

                    b.Property<string>("cloudid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("contactemail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Feature switches in this entity are non-nullable bools, so each row always
                    // has a definite true or false for every one of them.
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

                    // preconfiguredType is stored as an INTEGER with no constraint on its range.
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

                    // The provisioning strings are required columns like the rest. Absence of a
                    // value has to be stored as a non-null string, not NULL.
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

                    // version is an ordinary INTEGER column. The model does not mark it as a
                    // concurrency token, so EF Core does not compare it on update.
                    b.Property<int>("version")
                        .HasColumnType("INTEGER");

                    // Only Id forms the key. Nothing in the model limits the table to a single
                    // Config row.
                    b.HasKey("Id");

                    // Must stay "Config": Up and Down name the same table directly by string.
                    b.ToTable("Config");
                });

            // Dialling rules attached to a Profile through DialRuleProfileId. They are deleted
            // with that profile under cascade.
            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("DialRuleProfileId")
                        .HasColumnType("INTEGER");

                    // MatchPattern, PrefixAdd and PrefixRemove are all required, so a rule that
                    // adds or strips nothing still needs non-null strings in those columns.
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

                    // Index on DialRuleProfileId supporting both lookups per profile and cascade
                    // deletes.
                    b.HasIndex("DialRuleProfileId");

                    b.ToTable("DialRule");
                });

            // Named groups keyed by Id and carrying a Guid. No relationship is configured to
            // PersonGroup, so the two are linked only by equal GroupIdentifier values in code.
            modelBuilder.Entity("welvorix.core.Group", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Guid kept as TEXT. No unique index is declared, so duplicate identifiers are
                    // not rejected by the store.
                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The table is named Groups. This is separate from the PersonModel navigation
                    // also called Groups, which holds PersonGroup rows.
                    b.ToTable("Groups");
                });

            // Links attached to a Config row through ConfigId. They are removed with it under
            // cascade.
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

                    // Index on ConfigId backing the Config_FK relationship.
                    b.HasIndex("ConfigId");

                    b.ToTable("HelpLink");
                });

            // Error records attached to a TextMessage through TextMessageId.
            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<int>("Code")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Error")
                        .HasColumnType("INTEGER");

                    // A long stored as INTEGER. It is not the foreign key; TextMessageId is, so
                    // MessageId needs no matching row elsewhere.
                    b.Property<long>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TextMessageId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("TextMessageId");

                    b.ToTable("MessageError");
                });

            // The parent of TextMessage and TextMessageNumberDetail rows. Deleting a summary
            // removes both kinds of children under cascade.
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

                    // Profile here is a plain int column, not a relationship. Deleting a Profile
                    // does not touch message summaries.
                    b.Property<int>("Profile")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Text")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // newMsgCnt is a stored counter. The model does not derive it from
                    // MessageList, so code that adds or reads messages must keep it in step.
                    b.Property<int>("newMsgCnt")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("MessageSummaries");
                });

            // One contact detail per row, owned by a PersonModel through PersonModelId.
            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Detail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // DetailName and DetailType are stored as INTEGERs with no range constraints.
                    b.Property<int>("DetailName")
                        .HasColumnType("INTEGER");

                    b.Property<int>("DetailType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PersonModelId")
                        .HasColumnType("INTEGER");

                    // PrimaryDetail is a plain bool. No constraint stops several details of one
                    // person from all being primary.
                    b.Property<bool>("PrimaryDetail")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("PersonModelId");

                    b.ToTable("PersonDetail");
                });

            // Rows joining a PersonModel to a group by Guid. Only the PersonModel side is a real
            // foreign key.
            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("GroupIdentifier")
                        .HasColumnType("TEXT");

                    // Required foreign key to PersonModel. These rows go when the person is
                    // deleted.
                    b.Property<int>("GroupPersonModelId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("GroupPersonModelId");

                    b.ToTable("PersonGroup");
                });

            // The contact entity, which is the principal for PersonDetail and PersonGroup rows and
            // the optional target of CallSummary.Contact.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ContactIdentifier")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Favorite")
                        .HasColumnType("INTEGER");

                    // FirstName and LastName are nullable, unlike most strings in this model.
                    b.Property<string>("FirstName")
                        .HasColumnType("TEXT");

                    // Nullable BLOB, so a contact without a picture stores NULL.
                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB");

                    b.Property<string>("LastName")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PersonModels");
                });

            // Application preferences. Its six device selections are owned MediaDeviceInfo values
            // stored as extra columns of this same table, as configured further down.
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

                    // language and the two nameserver strings are required. A non-null value must
                    // be stored whatever customdns holds.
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

            // The Profile entity maps to the SIPAccounts table, so SQL against profiles must use
            // that name.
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

                    // Config here is a bool column on Profile. It has no link to the Config entity
                    // or table.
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

                    // ProfileId is a separate int column alongside the Id key. No relationship is
                    // configured on it.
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

                    // RTPPortEnd and RTPPortStart are independent INTEGERs. The store does not
                    // check that the start is at most the end.
                    b.Property<int>("RTPPortEnd")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RTPPortStart")
                        .HasColumnType("INTEGER");

                    // RegExpiry and SipPort carry no range constraints in the model.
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

                    // rinst is a plain INTEGER kept alongside the RInstance string. The model
                    // links them in no way.
                    b.Property<int>("rinst")
                        .HasColumnType("INTEGER");

                    // Only Id is the key. Nothing in the model makes AccountName or Username
                    // unique.
                    b.HasKey("Id");

                    b.ToTable("SIPAccounts");
                });

            // Push server entries owned by a Config row through ConfigId. They are deleted with it
            // under cascade.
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

            // Keyboard shortcuts owned by a Preferences row through PreferencesId.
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

                    // A char kept with store type TEXT. It is non-nullable, so each row holds one
                    // character value.
                    b.Property<char>("Character")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Ctrl")
                        .HasColumnType("INTEGER");

                    b.Property<string>("KeyCombination")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("KeyEnabled")
                        .HasColumnType("INTEGER");

                    // Required foreign key to Preferences, backing the ShortcutKeys_FK cascade.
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

            // Individual messages under a MessageSummary. Each can own MessageError rows.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTime>("Date")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Incoming")
                        .HasColumnType("INTEGER");

                    // Required foreign key to MessageSummary. Deleting the summary deletes its
                    // messages, and through them their errors.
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

            // Number entries under a MessageSummary through MessageSummaryId.
            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // ContactId here is a Guid with no relationship, unlike CallSummary.ContactId,
                    // which is a nullable int foreign key.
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

                    // ProfileId is a plain int with no foreign key to Profile.
                    b.Property<int>("ProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("sipAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("MessageSummaryId");

                    b.ToTable("TextMessageNumberDetail");
                });

            // Rows that belong to a Profile through VideoProfileId, mirroring AudioCodecView.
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

                    // Index backing the VideoProfile_FK cascade.
                    b.HasIndex("VideoProfileId");

                    b.ToTable("VideoCodecView");
                });

            // From here each Entity block declares relationships only. EF Core merges them with
            // the column declarations above that share the same entity name.
            modelBuilder.Entity("welvorix.core.AudioCodecView", b =>
                {
                    // Many AudioCodecView rows per Profile, reached from Profile as
                    // CodecsWifiArray. With cascade, deleting profile 7 also deletes every codec
                    // row whose AudioProfileId is 7. The constraint is named AudioProfile_FK.
                    b.HasOne("welvorix.core.Profile", "AudioProfile")
                        .WithMany("CodecsWifiArray")
                        .HasForeignKey("AudioProfileId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("AudioProfile_FK");

                    // Records AudioProfile as the navigation on the dependent side of the
                    // relationship above.
                    b.Navigation("AudioProfile");
                });

            modelBuilder.Entity("welvorix.core.CallDetail", b =>
                {
                    // Ties each CallDetail to its CallSummary, reached from the summary as
                    // CallDetailList. Deleting a summary removes all its detail rows.
                    b.HasOne("welvorix.core.CallSummary", "Summary")
                        .WithMany("CallDetailList")
                        .HasForeignKey("CallSummaryId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("Summary_FK");

                    b.Navigation("Summary");
                });

            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    // An optional relationship with no delete behaviour or constraint name given,
                    // so EF Core's defaults for an optional relationship apply. No inverse
                    // collection is declared on PersonModel.
                    b.HasOne("welvorix.core.PersonModel", "Contact")
                        .WithMany()
                        .HasForeignKey("ContactId");

                    b.Navigation("Contact");
                });

            modelBuilder.Entity("welvorix.core.DialRule", b =>
                {
                    // DialRules of a Profile. They cascade on delete under the DialRuleProfile_FK
                    // constraint.
                    b.HasOne("welvorix.core.Profile", "DialRuleProfile")
                        .WithMany("DialRules")
                        .HasForeignKey("DialRuleProfileId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("DialRuleProfile_FK");

                    b.Navigation("DialRuleProfile");
                });

            modelBuilder.Entity("welvorix.core.HelpLink", b =>
                {
                    // HelpLink rows hang off Config as helplinks and cascade when the Config row
                    // is deleted. PushServer uses the same ConfigId foreign key name under a
                    // different constraint.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("helplinks")
                        .HasForeignKey("ConfigId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("Config_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.MessageError", b =>
                {
                    // MessageError rows cascade from their TextMessage. Combined with the
                    // TextMessage cascade from MessageSummary, deleting one summary removes
                    // messages and errors in a single chain.
                    b.HasOne("welvorix.core.TextMessage", "TextMsg")
                        .WithMany("MessageErrors")
                        .HasForeignKey("TextMessageId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("TextMsg_FK");

                    b.Navigation("TextMsg");
                });

            modelBuilder.Entity("welvorix.core.PersonDetail", b =>
                {
                    // PersonDetail rows belong to a PersonModel as ContactDetails and cascade with
                    // it.
                    b.HasOne("welvorix.core.PersonModel", "DetailPersonModel")
                        .WithMany("ContactDetails")
                        .HasForeignKey("PersonModelId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("DetailPM_FK");

                    b.Navigation("DetailPersonModel");
                });

            modelBuilder.Entity("welvorix.core.PersonGroup", b =>
                {
                    // PersonGroup rows belong to a PersonModel as its Groups collection and
                    // cascade with it. The Group entity and its Groups table are not involved.
                    b.HasOne("welvorix.core.PersonModel", "GroupPersonModel")
                        .WithMany("Groups")
                        .HasForeignKey("GroupPersonModelId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("GroupPM_FK");

                    b.Navigation("GroupPersonModel");
                });

            // Declares six owned MediaDeviceInfo values on Preferences. Each has the same three
            // columns and is stored in the Preferences table itself.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    // An owned value has no table of its own. By EF Core's naming convention its
                    // columns take the navigation name as a prefix, so the six selections do not
                    // collide even though they share property names.
                    b.OwnsOne("welvorix.core.MediaDeviceInfo", "CameraDeviceSelection", b1 =>
                        {
                            // PreferencesId serves as both the key and the foreign key to the
                            // owner, so an owned value shares its owner's row and Id.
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

                            // Mapping the owned type to Preferences splits one row across owner
                            // and owned values. Giving it another table name would move the
                            // columns into a separate table.
                            b1.ToTable("Preferences");

                            // The foreign key to the owner uses PreferencesId, the same property
                            // declared as the owned key above.
                            b1.WithOwner()
                                .HasForeignKey("PreferencesId");
                        });

                    // Same shape as the camera selection. Its columns are distinguished only by
                    // the HeadsetPlayoutSelection navigation name.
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

                    // Same three columns again, for the HeadsetRecordSelection navigation.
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

                    // Same three columns for OnRingPlayoutSelection.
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

                    // Same three columns for SpeakerPlayoutSelection.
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

                    // Same three columns for SpeakerRecordSelection, the last of the six owned
                    // values.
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

                    // Marking an owned navigation required means every Preferences row must carry
                    // that selection. Its required DeviceName and UniqueId columns are then NOT
                    // NULL in the shared table rather than nullable.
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
                    // PushServer rows belong to Config as pushservers and cascade when that Config
                    // row is deleted.
                    b.HasOne("welvorix.core.Config", "Parent")
                        .WithMany("pushservers")
                        .HasForeignKey("ConfigId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("ConfigPushservers_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.ShortcutKey", b =>
                {
                    // ShortcutKey rows belong to Preferences as ShortcutKeys and cascade with it.
                    b.HasOne("welvorix.core.Preferences", "Parent")
                        .WithMany("ShortcutKeys")
                        .HasForeignKey("PreferencesId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("ShortcutKeys_FK");

                    b.Navigation("Parent");
                });

            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    // TextMessage rows belong to a MessageSummary as MessageList. Deleting the
                    // summary removes them under cascade.
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageList")
                        .HasForeignKey("MessageSummaryId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("MsgSummary_FK");

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("welvorix.core.TextMessageNumberDetail", b =>
                {
                    // A second collection under MessageSummary, MessageNumbersList, with its own
                    // constraint name, so a summary's number entries and messages cascade
                    // independently.
                    b.HasOne("welvorix.core.MessageSummary", "MsgSummary")
                        .WithMany("MessageNumbersList")
                        .HasForeignKey("MessageSummaryId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("MsgSummaryTN_FK");

                    b.Navigation("MsgSummary");
                });

            modelBuilder.Entity("welvorix.core.VideoCodecView", b =>
                {
                    // VideoCodecView rows belong to a Profile as VideoCodecsWifiArray, cascading
                    // like the audio codec rows.
                    b.HasOne("welvorix.core.Profile", "VideoProfile")
                        .WithMany("VideoCodecsWifiArray")
                        .HasForeignKey("VideoProfileId")
                        .IsRequired()
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("VideoProfile_FK");

                    b.Navigation("VideoProfile");
                });

            // From here each block names the collection navigations on the principal side,
            // matching the WithMany names given in the relationships above.
            modelBuilder.Entity("welvorix.core.CallSummary", b =>
                {
                    b.Navigation("CallDetailList");
                });

            // Config exposes both of its child collections, helplinks and pushservers.
            modelBuilder.Entity("welvorix.core.Config", b =>
                {
                    b.Navigation("helplinks");

                    b.Navigation("pushservers");
                });

            // MessageSummary exposes MessageList and MessageNumbersList, one per relationship
            // configured on it.
            modelBuilder.Entity("welvorix.core.MessageSummary", b =>
                {
                    b.Navigation("MessageList");

                    b.Navigation("MessageNumbersList");
                });

            // PersonModel exposes ContactDetails and Groups. CallSummary's optional link to it has
            // no inverse collection.
            modelBuilder.Entity("welvorix.core.PersonModel", b =>
                {
                    b.Navigation("ContactDetails");

                    b.Navigation("Groups");
                });

            // Preferences exposes only ShortcutKeys as a collection. Its device selections are
            // owned values rather than collections.
            modelBuilder.Entity("welvorix.core.Preferences", b =>
                {
                    b.Navigation("ShortcutKeys");
                });

            // Profile is the principal of three cascading collections: audio codecs, dial rules
            // and video codecs.
            modelBuilder.Entity("welvorix.core.Profile", b =>
                {
                    b.Navigation("CodecsWifiArray");

                    b.Navigation("DialRules");

                    b.Navigation("VideoCodecsWifiArray");
                });

            // TextMessage exposes MessageErrors, the inverse of the TextMsg_FK relationship.
            modelBuilder.Entity("welvorix.core.TextMessage", b =>
                {
                    b.Navigation("MessageErrors");
                });
#pragma warning restore 612, 618
        }
    }
}
